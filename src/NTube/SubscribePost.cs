/*
 * Subscribes the account in YouTubeAccount.UserId to a channel by posting an Atom entry to that
 * account's subscriptions feed, with userId as yt:username. It calls the inherited Post with no
 * file or token.
 */
namespace NTube
{
	public class SubscribePost : YouTubePost
	{
		public void PostSubscription(string userId)
		{
			var resources = string.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?><entry xmlns=""http://www.w3.org/2005/Atom"" xmlns:yt=""http://gdata.youtube.com/schemas/2007""><category scheme=""http://gdata.youtube.com/schemas/2007/subscriptiontypes.cat"" term=""channel""/><yt:username>{0}</yt:username></entry>", userId);

			var uri = "https://gdata.youtube.com/feeds/api/users/" + YouTubeAccount.UserId +
				"/subscriptions";

			Post(uri, resources, PostType.None, "", "");
		}
	}
}
