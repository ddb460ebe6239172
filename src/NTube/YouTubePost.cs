using System;

namespace NTube
{
	/// <summary>
	/// Base of the posts: sends one request through its YouTubeRequest and raises the request's
	/// notifications as its own events, with the post as sender.
	/// </summary>
	public class YouTubePost
	{
		public class PostStatusChangedEventArgs : EventArgs
		{
			public PostStatusChangedEventArgs(string value)
			{
				progressValue = value;
			}

			/// <summary>
			/// Upload progress as text, a fraction from 0 to 1.
			/// </summary>
			public string progressValue { get; private set; }
		}

		public event EventHandler OnPostStarted;
		public event EventHandler OnPostReady;
		public event EventHandler OnPostError;
		public event EventHandler OnPostStatusChanged;

		private YouTubeRequest _request;

		public YouTubeRequest Request
		{
			get
			{
				if (_request == null)
				{
					_request = new YouTubeRequest();
					_request.OnRequestStarted += () => Notify(OnPostStarted, EventArgs.Empty);
					_request.OnRequestReady += () => Notify(OnPostReady, EventArgs.Empty);
					_request.OnRequestFailure += ex => Notify(OnPostError, EventArgs.Empty);
					_request.OnRequestStatusChanged += value => Notify(OnPostStatusChanged, new PostStatusChangedEventArgs(value));
				}
				return _request;
			}
		}

		/// <summary>
		/// An empty token falls back to the ClientLogin token of YouTubeAccount. The PUT of a
		/// resumable upload carries no token; its location authorizes it.
		/// </summary>
		protected void Post(string uri, string resources, PostType postType, string filePath, string authToken)
		{
			if (string.IsNullOrEmpty(authToken))
				authToken = YouTubeAccount.AuthToken;

			if (postType == PostType.VideoUploadPut)
				Request.StartPutRequest(uri, filePath);
			else
				Request.StartPostRequest(uri, resources, YouTubeAccount.DeveloperKey, authToken, postType, filePath);
		}

		public void Cancel()
		{
			Request.AbortRequest();
		}

		private void Notify(EventHandler handler, EventArgs e)
		{
			if (handler != null)
				handler(this, e);
		}
	}
}
