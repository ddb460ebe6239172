/*
 * Rates a video by posting an Atom entry to that video's ratings feed, with yt:rating set to like
 * or dislike. Like and DisLike both go through PostLikeDislike, which calls the inherited Post
 * with no file or token.
 */
namespace NTube
{
	public class LikeDislikePost : YouTubePost
	{
		public void Like(string videoId)
		{
			PostLikeDislike(videoId, false);
		}

		public void DisLike(string videoId)
		{
			PostLikeDislike(videoId, true);
		}

		protected void PostLikeDislike(string videoId, bool dislike = false)
		{
			var actionId = "like";
			// Only a true flag gives dislike; an omitted flag gives like.
			if (dislike)
				actionId = "dislike";

			var resources = string.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?><entry xmlns=""http://www.w3.org/2005/Atom"" xmlns:yt=""http://gdata.youtube.com/schemas/2007""><yt:rating>{0}</yt:rating></entry>", actionId);

            var uri = "https://gdata.youtube.com/feeds/api/videos/" + videoId + "/ratings";

			Post(uri, resources, PostType.None, "", "");
		}
	}
}
