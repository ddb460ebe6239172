/*
 * Wraps one HttpWebRequest at a time for GData calls and reports on it through four events. Each
 * Start method first aborts the current request, then configures a new one and begins it
 * asynchronously. POST and PUT go through SetContentCallback, which writes the body and then
 * begins the response, while GETs begin the response at once. WebRequestCallback stores Results
 * and Headers and raises OnRequestReady; failures inside the callbacks, other than cancellation,
 * raise OnRequestFailure. The Start methods leave Content, uploadVideoFilePath and
 * variableSendingBlock for SetContentCallback to read, so those fields belong to whichever request
 * was started last.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Microsoft.Phone.Net.NetworkInformation;
using System.IO.IsolatedStorage;
using YoutubeUploader.Utils;
using System.Windows;

namespace NTube
{
    public class YouTubeRequest
    {
        #region Private Fileds

        /// <summary>
        /// Read block sizes for streaming a PUT upload: 1 MiB on WLAN, 5 KiB on GPRS, 1 KiB by
        /// default.
        /// </summary>
        private const int FILE_READING_BLOCK_BIG = 1048576; /* 1024 * 1024 */
        private const int FILE_READING_BLOCK_MEDIUM = 1024 * 5; /* 1024 * 5 */
        private const int FILE_READING_BLOCK_SMALL = 1024; /* 1024 */
        /// <summary>
        /// Starts at the small block and keeps whatever StartPutRequest last set. A network type
        /// other than WLAN or GPRS leaves the previous value in place rather than going back to the
        /// small one.
        /// </summary>
        private int variableSendingBlock = FILE_READING_BLOCK_SMALL;
        /// <summary>
        /// Path of the file that SetContentCallback streams for a PUT. Only a non-empty path that
        /// differs from the stored one replaces it, so an empty path keeps the previous file.
        /// </summary>
        private string uploadVideoFilePath = string.Empty;

        #endregion Private Fileds

        #region Events

        /// <summary>
        /// OnRequestStarted fires after the response has been begun, and OnRequestStatusChanged
        /// carries upload progress. OnRequestReady and OnRequestFailure end a request.
        /// </summary>
        public event YouTubeRequestStartedHandler OnRequestStarted;
        public event YouTubeRequestReadyHandler OnRequestReady;
        public event YouTubeRequestErrorHandler OnRequestFailure;
        public event YouTubeRequestStatusChangeHandler OnRequestStatusChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Written by WebRequestCallback just before OnRequestReady, so handlers of that event read
        /// the latest response here.
        /// </summary>
        public string Results { get; private set; }
        public WebHeaderCollection Headers { get; private set; }
        /// <summary>
        /// The most recently created request; replacing it on each Start call is what lets
        /// AbortRequest cancel the newest call.
        /// </summary>
        private HttpWebRequest Request { get; set; }
        /// <summary>
        /// Body text that SetContentCallback sends as UTF-8 when it is not streaming a file.
        /// </summary>
        public string Content { get; set; }

        #endregion Properties

        #region Webrequests

        /// <summary>
        /// Aborts this instance of YouTubeRequest's associated webrequest.
        /// </summary>
        public void AbortRequest()
        {
            // Null until the first Start call, so aborting before then does nothing.
            if (Request != null)
                Request.Abort();
        }

        public void StartPostRequest(string uri, string content, string developerKey, string authenticationToken,
            PostType postType = PostType.None, string filePath = "", string contentType = "application/atom+xml")
        {
            // Aborting the previous request makes its pending callback fail with RequestCanceled,
            // which the callbacks ignore instead of raising OnRequestFailure.
            AbortRequest();
            var myUri = new Uri(uri);
            // Store data for later use.
            Content = content;

            Request = (HttpWebRequest)WebRequest.Create(myUri);

            // Configure This Request. An OAuth 2.0 upload carries its token as Bearer; any other
            // post carries its ClientLogin token, when it has one.
            if (postType == PostType.VideoUploadPostOAuth2)
                Request.Headers[HttpRequestHeader.Authorization] = "Bearer " + authenticationToken;
            else if (!String.IsNullOrEmpty(authenticationToken))
            {
                Request.Headers[HttpRequestHeader.Authorization] = "GoogleLogin auth=" + authenticationToken;
            }
            Request.Headers["GData-Version"] = "2";
            // The developer key is URL-encoded into the X-GData-Key value.
            Request.Headers["X-GData-Key"] = "key=" + HttpUtility.UrlEncode(developerKey);
            Request.Headers["Cache-Control"] = "no-cache";

            // Set for use of resumable upload API (supports progress tracking).
            if (postType == PostType.VideoUploadPost || postType == PostType.VideoUploadPostOAuth2)
            {
                // The Slug header carries the escaped brief file name. The path is stored, but
                // this POST itself sends only the Content string, because SetContentCallback
                // streams files only for PUT.
                Request.Headers["Slug"] = Uri.EscapeUriString(Utils.GetBriefFileName(filePath));
                if (!string.IsNullOrEmpty(filePath) && uploadVideoFilePath != filePath)
                {
                    uploadVideoFilePath = filePath;
                }
            }

            // Every request built here is a POST, including the start of a resumable upload; only
            // StartPutRequest uses PUT.
            Request.Method = "POST";
            Request.ContentType = contentType;
            // The length of the UTF-8 bytes that SetContentCallback writes.
            Request.ContentLength = Encoding.UTF8.GetByteCount(content);
            Request.AllowReadStreamBuffering = true;

            // The body is written once the request stream is ready, and the ContentLength set
            // above is the byte count the callback writes.
            Request.BeginGetRequestStream(SetContentCallback, Request);
        }

        /// <summary>
        /// Sets no authorization or GData headers; the target uri is used as given.
        /// </summary>
        public void StartPutRequest(string uri, string filePath)
        {
            AbortRequest();
            var myUri = new Uri(uri);

            Request = (HttpWebRequest)WebRequest.Create(myUri);
            Request.ContentType = "video/mpeg";
            if (!string.IsNullOrEmpty(filePath) && uploadVideoFilePath != filePath)
            {
                uploadVideoFilePath = filePath;
            }

            // Utils.GetFileSize returns the size as text, and an empty result gives a length of 0.
            // For example, "2048" sets both the header and ContentLength to 2048.
            var size = Utils.GetFileSize(filePath);
            if (size != string.Empty)
            {
                // SetContentCallback looks for this Content-Length header on a PUT to decide to
                // stream the file rather than Content.
                Request.Headers["Content-Length"] = size;
            }
            else
            {
                Request.Headers["Content-Length"] = "0";
            }
            Request.Method = "PUT";

            Request.AllowReadStreamBuffering = true;
            // The current network type picks the block size for this upload and later ones.
            if (Utils.GetCurrentNetworkTypeInMappedType() == Utils.NetworkTypeMapped.WLAN)
            {
                variableSendingBlock = FILE_READING_BLOCK_BIG;
            }
            else if (Utils.GetCurrentNetworkTypeInMappedType() == Utils.NetworkTypeMapped.GPRS)
            {
                variableSendingBlock = FILE_READING_BLOCK_MEDIUM;
            }
            // With write buffering off, each block goes out as it is written rather than being
            // held in memory, so progress reports follow the transfer.
            Request.AllowWriteStreamBuffering = false;

            // Int32.Parse throws for a size beyond Int32.MaxValue. Nothing here catches it, so the
            // exception reaches the caller before the request is begun.
            Request.ContentLength = size != string.Empty ? Int32.Parse(size) : 0;
            Request.BeginGetRequestStream(SetContentCallback, Request);
        }

        /// <summary>
        /// Sends a browser-like GET without GData headers, using a fresh cookie container. Unlike
        /// StartGetRequest it catches nothing, so a malformed uri throws to the caller.
        /// </summary>
        public void StartPlainGetRequest(string uri)
        {
            // Abort any current request.
            AbortRequest();

            // Initialize new request.
            var myUri = new Uri(uri);
            Request = (HttpWebRequest)WebRequest.Create(myUri);

            Request.CookieContainer = new CookieContainer();
            Request.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.0)";
            Request.Headers["Cache-Control"] = "no-cache";

            // Setup async call for server response.
            Request.BeginGetResponse(WebRequestCallback, Request);

            // Sound request started.
            NotifyRequestStarted();
        }

        /// <summary>
        /// Exceptions thrown while building or beginning the request are all swallowed, and the
        /// caller then gets no event at all. Only a null token omits the Authorization header; an
        /// empty one still sends it.
        /// </summary>
        public void StartGetRequest(string uri, string developerKey, string authenticationToken = null)
        {
            // Abort any current request.
            AbortRequest();

            try
            {
                // Initialize new request.
                var myUri = new Uri(uri);
                Request = (HttpWebRequest)WebRequest.Create(myUri);

                // Configure request to use application web service (hence the special settings).
                if (authenticationToken != null)
                    Request.Headers[HttpRequestHeader.Authorization] = "GoogleLogin auth=" + authenticationToken;

                Request.Headers["GData-Version"] = "2";
                Request.Headers["X-GData-Key"] = "key=" + HttpUtility.UrlEncode(developerKey);
                Request.Headers["Cache-Control"] = "no-cache";
                // Asks the phone to prefer a cellular connection for this request.
                Request.SetNetworkPreference(NetworkSelectionCharacteristics.Cellular);

                // Setup async call for server response.
                Request.BeginGetResponse(WebRequestCallback, Request);

                // Sound request started.
                NotifyRequestStarted();
            }
            catch (ArgumentNullException)
            {
                // Do nothing.
            }

            catch (UriFormatException)
            {
                // Do nothing.
            }

            catch (NotSupportedException)
            {
                // Do nothing.
            }

            catch (System.Security.SecurityException)
            {
                // Do nothing.
            }

            catch (NetworkException)
            {
                // Do nothing.
            }

            catch (InvalidOperationException)
            {
                // Do nothing.
            }

            catch (Exception)
            {
                // Do nothing.
            }
        }


        /// <summary>
        /// Same as the keyed overload, but sends no authorization or GData headers.
        /// </summary>
        public void StartGetRequest(string uri)
        {
            // Abort any current request.
            AbortRequest();

            try
            {
                // Initialize new request.
                var myUri = new Uri(uri);
                Request = (HttpWebRequest)WebRequest.Create(myUri);

                Request.SetNetworkPreference(NetworkSelectionCharacteristics.Cellular);
                // Setup async call for server response.
                Request.BeginGetResponse(WebRequestCallback, Request);

                // Sound request started.
                NotifyRequestStarted();
            }
            catch (ArgumentNullException)
            {
                // Do nothing.
            }

            catch (UriFormatException)
            {
                // Do nothing.
            }

            catch (NotSupportedException)
            {
                // Do nothing.
            }

            catch (System.Security.SecurityException)
            {
                // Do nothing.
            }

            catch (NetworkException)
            {
                // Do nothing.
            }

            catch (InvalidOperationException)
            {
                // Do nothing.
            }

            catch (Exception)
            {
                // Do nothing.
            }
        }

        #endregion Webrequests

        #region Callbacks

        /// <summary>
        /// Runs when the request stream is ready. For a PUT with a non-empty Content-Length header,
        /// it streams the stored file in blocks and reports progress; otherwise it writes Content.
        /// Either way it then begins the response, so OnRequestStarted fires here for POST and PUT.
        /// </summary>
        private void SetContentCallback(IAsyncResult callbackResult)
        {
            // Retrieve Web Request.
            var request = (HttpWebRequest)callbackResult.AsyncState;

            try
            {
                // Get request stream.
                Stream stream = request.EndGetRequestStream(callbackResult);
                // Set as soon as a file upload is chosen, so the Content string is not written as
                // well.
                var skipContent = false;

                // Send any data that's been set in the content string.

                // Support chunked media uploading.
                foreach (var key in request.Headers.AllKeys)
                {
                    // A non-empty Content-Length header on a PUT marks a file upload (a POST carries
                    // one too, for its Content). Only that case streams the file instead of the
                    // Content string.
                    if (!key.Equals("Content-Length") || request.Method != "PUT") continue;
                    var contentLengthString = request.Headers[key];
                    // An empty header leaves skipContent false, so Content is sent instead.
                    if (contentLengthString == string.Empty) break;

                    skipContent = true;
                    // Wait blocks this callback's thread until the file is open. If the open
                    // throws, the exception reaches the outer catch, which raises
                    // OnRequestFailure.
                    var uploadFileStreamTask = OpenFileStream(uploadVideoFilePath);
                    uploadFileStreamTask.Wait();
                    if (uploadFileStreamTask.Result == null) break;

                    // AsStream adapts the Windows Runtime stream so BinaryReader can read it.
                    var fileStream = uploadFileStreamTask.Result.AsStream();
                    var fileSize = Utils.GetFileSize(uploadVideoFilePath);

                    using (var binaryReader = new BinaryReader(fileStream))
                    {
                        // The buffer is sized by the block size in effect now; a later
                        // StartPutRequest can change the field but not this buffer.
                        var bytebuffer = new Byte[variableSendingBlock];
                        var bytesRead = 0;
                        var bytesSent = 0;
                        // Next progress threshold, stepping by 0.05. Example: a 10 MiB file sent
                        // in 1 MiB blocks reaches 0.1 after the first block, which meets 0.05, so
                        // "0.1" is reported and the threshold becomes 0.1. The second block gives
                        // 0.2 and raises the threshold to 0.15.
                        var divider = 0.05f;
                        try
                        {
                            // A size that is empty, unparsable or too large is caught below. The
                            // write loop is then skipped, and execution continues with the final
                            // report and close.
                            var fileSizeInt = Int32.Parse(fileSize);

                            // Read returns 0 at end of file, which ends the loop; each pass writes
                            // exactly the bytes read.
                            while ((bytesRead = binaryReader.Read(bytebuffer, 0, variableSendingBlock)) > 0)
                            {
				                stream.Write(bytebuffer, 0, bytesRead);

                                // Upload progress
                                YoutubeUploader.App.UploadingLocker.WaitOne();
                                bytesSent += bytesRead;
                                var bytesSentPercent = (float)bytesSent / fileSizeInt;
                                // Between thresholds a full block still reports, so most blocks
                                // raise an event. A short last block reports only when it crosses
                                // a threshold, and the threshold stops rising once it passes 0.95.
                                if (bytesSentPercent >= divider && divider <= 0.95)
                                {
                                    divider = divider + 0.05f;
                                    // The value comes from the float's ToString, so its decimal
                                    // separator follows the current culture.
                                    NotifyRequestStatusChanged(bytesSentPercent.ToString());
                                }
                                else if (bytesRead == variableSendingBlock)
                                {
                                    NotifyRequestStatusChanged(bytesSentPercent.ToString());
                                }
                            }
                        }
                        catch (ArgumentNullException)
                        {
                            // Do nothing.
                        }

                        catch (FormatException)
                        {
                            // Do nothing.
                        }

                        catch (OverflowException)
                        {
                            // Do nothing.
                        }

                        // Reports completion as "1" and closes the request stream before the
                        // response is awaited. The break ends the header scan after this one
                        // upload.
                        NotifyRequestStatusChanged("1");
                        stream.Close();
			            fileStream.Dispose();
                        break;
                    }
                }

                // POST bodies, and any PUT that did not stream a file, take this path. For a POST,
                // the byte count matches the ContentLength set in StartPostRequest.
                if (!skipContent)
                {
                    var postBody = Encoding.UTF8.GetBytes(Content);
                    stream.Write(postBody, 0, postBody.Length);
                    stream.Close();
                }
                
                // Setup async wait for server response.
                request.BeginGetResponse(WebRequestCallback, request);

                // Sound request started.
                NotifyRequestStarted();
            }
            catch (WebException ex)
            {
                // A canceled request comes from AbortRequest starting a newer one, so it is
                // dropped without an event.
                if (ex.Status != WebExceptionStatus.RequestCanceled)
                {
                    // Notify Error Handler.
                    NotifyRequestFailure(ex);
                }
            }
            catch (Exception ex)
            {
                // Notify Error Handler.
                NotifyRequestFailure(ex);
            }
        }

		/// <summary>
		/// Opens the file read-only by path through Windows.Storage; SetContentCallback waits on
		/// the result synchronously.
		/// </summary>
		private async Task<IRandomAccessStream> OpenFileStream(string filePath)
		{

            StorageFile videoFile = await StorageFile.GetFileFromPathAsync(filePath);
            return await videoFile.OpenAsync(FileAccessMode.Read);
		}

        /// <summary>
        /// Ends the response, reads the whole body as text into Results, keeps the headers and
        /// raises OnRequestReady. A non-success HTTP status makes EndGetResponse throw a
        /// WebException, which goes to OnRequestFailure unless the request was canceled.
        /// </summary>
        private void WebRequestCallback(IAsyncResult callbackResult)
        {
            try
            {
                // Retrieve Web Request.
                var request = (HttpWebRequest)callbackResult.AsyncState;

                // Retrieve server's response.
                var response = (HttpWebResponse)request.EndGetResponse(callbackResult);

                // Read the string result of the response.
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    // Retrieve results.
                    Results = reader.ReadToEnd();
                    // Set before the event, so handlers can read Results and Headers together.
                    Headers = response.Headers;

                    // Notify request completion and transfer data.
                    NotifyRequestReady();
                }

                // Close the response.
                response.Close();
            }
            catch (WebException ex)
            {
                // Same cancellation rule as in SetContentCallback.
                if (ex.Status != WebExceptionStatus.RequestCanceled)
                {
                    // Notify Error Handler.
                    NotifyRequestFailure(ex);
                }
            }
            catch (Exception ex)
            {
                // Notify Error Handler.
                NotifyRequestFailure(ex);
            }
        }

        #endregion Callbacks

        #region Notifications

        // Notify the request has been sent to the server.
        private void NotifyRequestStarted()
        {
            // Each Notify method raises its event only when a handler is attached.
            if (OnRequestStarted != null)
                OnRequestStarted();
        }

        // Notify the request has completed and data is available.
        private void NotifyRequestReady()
        {
            if (OnRequestReady != null)
                OnRequestReady();
        }

        // Notify the request has failed.
        private void NotifyRequestFailure(Exception e)
        {
            if (OnRequestFailure != null)
                OnRequestFailure(e);
        }

        /// <summary>
        /// statusValue is the upload's progress fraction as text, or "1" once the file has been
        /// written.
        /// </summary>
        private void NotifyRequestStatusChanged(string statusValue)
        {
            if (OnRequestStatusChanged != null)
                OnRequestStatusChanged(statusValue);
        }

        #endregion Notifications

        #region Handlers

        public delegate void YouTubeRequestStartedHandler();

        public delegate void YouTubeRequestReadyHandler();

        public delegate void YouTubeRequestErrorHandler(Exception ex);

        public delegate void YouTubeRequestStatusChangeHandler(string uploadingValue);

        #endregion Handlers
    }
}
