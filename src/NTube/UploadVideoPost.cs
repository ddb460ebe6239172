/*
 * Builds the Atom metadata entry for a resumable video upload and passes it, with the file path,
 * to the inherited Post. A non-empty token selects the OAuth 2.0 post type. Put forwards a PUT of
 * the file to a given URI with an empty metadata string.
 */
using System;
using System.Xml.Linq;
using YoutubeUploader.Utils;

namespace NTube
{
	public class UploadVideoPost : YouTubePost
	{
		public string Content
		{
			get { return _content; }
			set { _content = value; }
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		private string postXML =
			"<?xml version=\"1.0\"?>\n<entry xmlns=\"http://www.w3.org/2005/Atom\"\nxmlns:media=\"http://search.yahoo.com/mrss/\"\nxmlns:yt=\"http://gdata.youtube.com/schemas/2007\">\n<media:group>\n<media:title type=\"plain\">{0} </media:title>\n<media:description type=\"plain\">\n \n</media:description>\n<yt:{1}/>\n<media:category\nscheme=\"http://gdata.youtube.com/schemas/2007/categories.cat\">People\n</media:category>\n</media:group>\n</entry>";

		private string _content = string.Empty;
		private string _title = string.Empty;

		public void Post(string filePath, string title="", string privacy="", string authToken="")
		{
			var resources = string.Empty;

			// A null or empty title falls back to the brief file name from Utils.GetBriefFileName,
			// called with true.
			var videoTitle = string.IsNullOrEmpty(title) ? Utils.GetBriefFileName(filePath, true) : title;

			// {0} is the title, escaped for XML, and {1} the privacy element name.
			resources = String.Format(postXML, new XText(videoTitle), privacy);

			// this URI enables resumable upload support.
			const string uri = "https://uploads.gdata.youtube.com/resumable/feeds/api/users/default/uploads";

			// An empty token keeps the plain upload type. A non-empty one selects
			// VideoUploadPostOAuth2, which YouTubeRequest.StartPostRequest signs with a Bearer
			// header instead of GoogleLogin.
			if (String.IsNullOrEmpty(authToken))
				Post(uri, resources, PostType.VideoUploadPost, filePath, authToken);
			else
				Post(uri, resources, PostType.VideoUploadPostOAuth2, filePath, authToken);
		}

		public void Put(string uri, string filePath, string authToken)
		{
			// The PUT is typed VideoUploadPut and sends no metadata entry.
			var resources = string.Empty;

			Post(uri, resources, PostType.VideoUploadPut, filePath, authToken);
		}
	}
}
