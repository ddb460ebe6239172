/*
 * Static helpers for a phone app that uploads videos to YouTube. They find video files in the
 * picture folders, load thumbnails onto UI images, format times, sizes and file names, and decide
 * whether a video may be uploaded over the current network. Video durations come from the shared
 * media list in zmedia, matched by bare file name, and travel between methods as millisecond
 * strings. The duration checks parse those strings and treat anything unparsable or non-positive
 * as failing. UploadNetworkConditionsAreMet turns a duration and the network type into an
 * UploadLimitCheckType, which HandleErrorCode turns into a dialog and an analytics event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Net.NetworkInformation;
using Nokia.Analytics;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using YoutubeUploader.Resources;

namespace YoutubeUploader.Utils
{
    public class Utils
    {
        public static readonly string version = GetApplicationVersion() == null ? "0.0.0.0" : GetApplicationVersion().ToString();

        //! please ref to MSDN: http://msdn.microsoft.com/en-us/library/ee697004(v=xnagamestudio.31).aspx
        public static MediaList.CMediaList zmedia = new MediaList.CMediaList();

        //!It's documented that YouTube can handle a video with max 15 mins at WLAN
        public const int WLAN_MAX_UPLOAD_VIDEO_DURATION_IN_MS = 900000; //! 15 mins

        //! It's found that when the 2G/3G networking is used to upload YouTube, it requires a video with max 15 seconds  
        public const int GPRS_MAX_UPLOAD_VIDEO_DURATION_IN_MS = 15000;

        //! if the file size is bigger than the watermark, the streamWrite should be sent at a size of file size / 4
        public const int DISABLE_NETWORKSTREAM_WRITE_CACHE_WATERMARK = 68157440; //! 65 MB

        //! The video title on YouTube has a restriction up to 100 chars.
        public const int MAX_UPLOAD_VIDEO_TITLE_SIZE = 100;
        
        /// <summary>
        /// Returns the .mp4 and .wmv files found in the subfolders of Saved Pictures that the media
        /// list knows with a positive duration. Only files inside subfolders are visited; files
        /// lying directly in the root folder are not enumerated.
        /// </summary>
        public static async Task<List<StorageFile>> ReadSavedPicturesAsync()
        {
            List<StorageFile> allSavedPicturesAndVideos = new List<StorageFile>();
            var folders = await KnownFolders.SavedPictures.GetFoldersAsync();

            foreach (var folder in folders)
            {
                var allFiles = await folder.GetFilesAsync();
                foreach (StorageFile f in allFiles)
                {
                    // The extension test is case-sensitive beyond the two spellings given, so
                    // ".Mp4" or ".Wmv" is not picked up.
                    if (f.Path.EndsWith(".mp4") || f.Path.EndsWith(".MP4") || f.Path.EndsWith(".wmv") || f.Path.EndsWith(".WMV"))
                    {
                        // Each file costs a full pass over the media list, because
                        // GetVideoDuration scans until it finds a match. An empty string means no
                        // entry matched by name or none had a positive duration.
                        if (Utils.GetVideoDuration(f.Path) != "")
                        {
                            allSavedPicturesAndVideos.Add(f);
                        }
                    }
                }
            }

            return allSavedPicturesAndVideos;
        }

        /// <summary>
        /// Same scan as ReadSavedPicturesAsync, applied to the subfolders of the Pictures library
        /// instead of Saved Pictures.
        /// </summary>
        public static async Task<List<StorageFile>> ReadPicturesLibraryAsync()
        {
            List<StorageFile> allPictures = new List<StorageFile>();
            var folders = await KnownFolders.PicturesLibrary.GetFoldersAsync();

            foreach (var folder in folders)
            {
                var allFiles = await folder.GetFilesAsync();
                foreach (StorageFile f in allFiles)
                {
                    if (f.Path.EndsWith(".mp4") || 
                        f.Path.EndsWith(".MP4") ||
                        f.Path.EndsWith(".wmv") ||
                        f.Path.EndsWith(".WMV"))
                    {
                        if (Utils.GetVideoDuration(f.Path) != "")
                        {
                            allPictures.Add(f);
                        }
                    }
                }
            }

            return allPictures;
        }

        //! portrait outputs "portrait"
        //! landscape outputs "landscape"
        public static string VideoOrientation(Image image)
        {
            // Compares the control's rendered size. A square size, or a null image, counts as
            // landscape.
            if (image != null)
            {
                return image.ActualWidth < image.ActualHeight ? "portrait" : "landscape";
            }
           
            return "landscape";
        }

        /// <summary>
        /// Takes ownership of the stream: it is closed once the bitmap has been set. A null stream
        /// returns without touching the image, so any previous Source stays in place.
        /// </summary>
        public static void SetThumbnail(Image image, Stream largeThumbnail)
        {
            if (largeThumbnail == null)
            {
                return;
            }

            // BitmapImage and Image are UI objects, so the decoding and assignment are queued on
            // the UI dispatcher. This method itself returns before that work has run.
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                var bitmap = new BitmapImage();
                bitmap.SetSource(largeThumbnail);
                largeThumbnail.Close();
                image.Source = bitmap;
                // The orientation string is stored in Tag for later readers. It is taken from the
                // image's size at the moment the new source is assigned.
                image.Tag = VideoOrientation(image);
            });
        }

        /// <summary>
        /// Blocks the calling thread until the ListView-mode thumbnail is ready, then returns it as
        /// a readable stream that the caller must close, for example by passing it to SetThumbnail.
        /// </summary>
        public static Stream LoadLargeThumbnail(string filename)
        {
            // An empty name returns null at once. A null name passes this test and fails inside
            // the lookup, which the catch also turns into null.
            if (filename != string.Empty)
            {
                try
                {
                    var fileThumbnail = OpenFilePreviewAsync(filename);
                    // If the task fails, Wait throws, and the catch below returns null. The
                    // IsFaulted test therefore only covers a faulted task that Wait did not throw
                    // for.
                    fileThumbnail.Wait();

                    if (fileThumbnail.IsFaulted)
                    {
                        return null;
                    }

                    return fileThumbnail.Result.AsStreamForRead();
                }
                catch (Exception)
                {
                    
                }
            }

            return null;
        }

        public static async Task<StorageItemThumbnail> OpenFilePreviewAsync(string filename)
        {
            StorageFile file = await StorageFile.GetFileFromPathAsync(filename);
            StorageItemThumbnail thumbnail = await file.GetThumbnailAsync(ThumbnailMode.ListView);
            return thumbnail;
        }

        /// <summary>
        /// Awaits the file lookup but then blocks on the thumbnail task. Any failure, a null
        /// thumbnail or a null stream yields null rather than an exception.
        /// </summary>
        public static async Task<BitmapImage> GetThumbnailAsync(string filename, ThumbnailMode thumbnailMode = ThumbnailMode.ListView)
        {
            try
            {
                StorageFile file = await StorageFile.GetFileFromPathAsync(filename);

                var thumbnailTask = file.GetThumbnailAsync(thumbnailMode).AsTask();
                thumbnailTask.Wait();

                if ((!thumbnailTask.IsFaulted) && (thumbnailTask.Result != null))
                {
                    BitmapImage img = new BitmapImage();
                    // DelayCreation defers decoding until the image is needed, rather than
                    // decoding it as soon as the source is set.
                    img.CreateOptions = BitmapCreateOptions.DelayCreation;

                    Stream stream = thumbnailTask.Result.AsStreamForRead();
                    if (stream != null)
                    {
                        // The stream is closed right after SetSource, so the bitmap does not
                        // depend on the thumbnail stream staying open.
                        img.SetSource(stream);
                        stream.Close();
                        stream.Dispose();
                        stream = null;
                        return img;
                    }
                }
            }
            catch (Exception)
            {
                
            }

            return null;
        }

        /// <summary>
        /// Rounds any fractional second up and then formats it as mm:ss, or as h:mm:ss once an hour
        /// is reached. For example, 59.2 s becomes 60 s and gives "01:00", and 3725.5 s becomes
        /// 3726 s and gives "01:02:06".
        /// </summary>
        public static string FormatTime(TimeSpan time)
        {
            // Only the millisecond component is tested, so a remainder below one millisecond is
            // not rounded up.
            if (time.Milliseconds > 0)
            {
                time = TimeSpan.FromSeconds(Math.Ceiling(time.TotalSeconds));
            }

            int seconds = time.Seconds;

            return time.TotalHours < 1
                ? string.Format("{0:00}:{1:00}", time.Minutes, seconds)
                : string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, seconds);
        }

        private static Version GetApplicationVersion()
        {
            Version version = null;

            // FullName has the form "Name, Version=a.b.c.d, Culture=..., PublicKeyToken=...".
            // Taking the text after the first '=' and before the next ',' leaves "a.b.c.d".
            var name = System.Reflection.Assembly.GetExecutingAssembly().FullName;
            var versionInfo = name.Split('=')[1];
            var versionNumber = versionInfo.Split(',')[0];

            try
            {
                version = new Version(versionNumber);
            }
            catch (ArgumentNullException argException)
            {
                Debug.WriteLine(argException.Message);
            }
            catch (ArgumentOutOfRangeException argOutOfRangeException)
            {
                Debug.WriteLine(argOutOfRangeException.Message);
            }
            catch (ArgumentException argException)
            {
                Debug.WriteLine(argException.Message);
            }
            catch (FormatException formatException)
            {
                Debug.WriteLine(formatException.Message);
            }
            catch (OverflowException overflowException)
            {
                Debug.WriteLine(overflowException.Message);
            }

            return version;
        }

        public static string GetBriefFileName(string fileFullPath, bool restrictLength = false)
        {
            // Backslash and slash separators are recognised. Split always yields at least one element,
            // so a path with no separator is returned whole.
            string[] parts = fileFullPath.Split('\\', '/');
            string fileName = string.Empty;

            if (parts.Length > 0)
            {
                fileName = parts[parts.Length - 1];
                if (restrictLength)
                {
                    // Shortening happens only when the name has a dot, its part before the first
                    // dot is longer than 96 characters, and the second part has three characters.
                    // The result is 96 characters, a dot and that part, for example a
                    // 120-character stem with ".mp4" becomes exactly 100 characters. Any text
                    // after a second dot is dropped. A long name that fails these tests is
                    // returned unchanged, even if it is longer than 100 characters.
                    if (fileName.Length > MAX_UPLOAD_VIDEO_TITLE_SIZE)
                    {
                        string[] components = fileName.Split('.');
                        if (components.Length >= 2 && components[0].Length > (MAX_UPLOAD_VIDEO_TITLE_SIZE - 4) &&
                            components[1].Length == "mp4".Length)
                        {
                            fileName = components[0].Substring(0, (MAX_UPLOAD_VIDEO_TITLE_SIZE - 4)) + "." + components[1];
                        }
                    }
                }
            }

            return fileName;
        }

        /// <summary>
        /// The caller owns the returned read-only stream and is responsible for disposing it.
        /// </summary>
        public static async Task<IRandomAccessStream> OpenFileStream(string filename)
        {
            StorageFile file = await StorageFile.GetFileFromPathAsync(filename);
            IRandomAccessStream stream = await file.OpenAsync(FileAccessMode.Read);
            return stream;
        }

        /// <summary>
        /// Returns the size in bytes as a plain integer string, or in megabytes with one decimal
        /// using the invariant culture: 68157440 bytes gives "65.0". A missing file or any listed
        /// exception gives an empty string.
        /// </summary>
        public static string GetFileSize(string fileName, bool fileSizeInMB = false)
        {
            string fileSize = string.Empty;

            try
            {
                FileInfo info = new FileInfo(fileName);
                if (info.Exists)
                {
                    if (fileSizeInMB)
                    {
                        // The formatted number is itself used as the format string. It contains no
                        // braces, so the "" argument is ignored and the number passes through
                        // unchanged.
                        fileSize = string.Format((info.Length/(1024.0f*1024.0f)).ToString("0.0",CultureInfo.InvariantCulture), "");
                    }
                    else
                    {
                        fileSize = info.Length.ToString();
                    }
                }
            }
            catch (ArgumentNullException argException)
            {
                Debug.WriteLine(argException.Message);
            }
            catch (System.Security.SecurityException securityException)
            {
                Debug.WriteLine(securityException.Message);
            }
            catch (ArgumentException argException)
            {
                Debug.WriteLine(argException.Message);
            }
            catch (UnauthorizedAccessException unAuthException)
            {
                Debug.WriteLine(unAuthException.Message);
            }
            catch (PathTooLongException pathTooLongException)
            {
                Debug.WriteLine(pathTooLongException.Message);
            }
            catch (NotSupportedException notSupportedException)
            {
                Debug.WriteLine(notSupportedException.Message);
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                Debug.WriteLine(fileNotFoundException.Message);
            }
            catch (IOException iOException)
            {
                Debug.WriteLine(iOException.Message);
            }
            catch (FormatException formatException)
            {
                Debug.WriteLine(formatException.Message);
            }

            return fileSize;
        }

        public static bool FileExisting(string filePath)
        {
            bool isExisting = false;
            // A null or empty path reports false without building a FileInfo.
            if (!String.IsNullOrEmpty(filePath))
            {
                FileInfo file = new FileInfo(filePath);
                isExisting = file.Exists;
            }
            return isExisting;
        }

        //http://msdn.microsoft.com/en-us/library/ee697004(v=xnagamestudio.31).aspx
        public static string GetVideoDuration(string fileName)
        {
            // Matches on file name only, ignoring folders. When two paths share a name, the first
            // list entry with a positive duration wins. Durations are returned in milliseconds as
            // text, and an empty string means no match or the list could not be loaded.
            if (zmedia != null && zmedia.GetVideoList() == MediaList.E_MEDIAMSG.MSG_OK)
            {
                int iPos;
                while ((iPos = zmedia.Next()) != -1)
                {
                    int duration; //! with the unit of ms
                    string strFileName = zmedia.GetFileName(iPos);
                    if (GetBriefFileName(fileName) == GetBriefFileName(strFileName) && 
                        zmedia.GetDuration(iPos, out duration) == MediaList.E_MEDIAMSG.MSG_OK &&
                        duration > 0)
                    {
                        return duration.ToString();
                    }
                }
            }

            return string.Empty;
        }

        public enum UploadLimitCheckType
        {
            UNKNOWN, 
            CELLULAR_LIMIT_MET,
            WLAN_LIMIT_MET,
            CELLULAR_LIMIT_NOT_MET,
            WLAN_LIMIT_NOT_MET
        };

        /// <summary>
        /// True only for a parsed duration in the range 1 to 900000 ms inclusive. "900000" passes,
        /// while "900001", "0", "-5" and text that does not parse, which leaves duration at 0, all
        /// fail.
        /// </summary>
        public static bool CheckWLANOrLANMaxUploadLimit(string videoFileDurationInMS)
        {
            Int32 duration = 0;
            try
            {
                duration = Int32.Parse(videoFileDurationInMS);
            }
            catch (ArgumentNullException argException)
            {
                Debug.WriteLine(argException.Message);
            }
            catch (FormatException formatException)
            {
                Debug.WriteLine(formatException.Message);
            }
            catch (OverflowException overflowException)
            {
                Debug.WriteLine(overflowException.Message);
            }

            return (duration <= 0 || duration > WLAN_MAX_UPLOAD_VIDEO_DURATION_IN_MS) ? false : true;
        }

        /// <summary>
        /// Same parsing as the WLAN check but with a 15000 ms ceiling. "15000" passes, while
        /// "15001" and unparsable text fail.
        /// </summary>
        public static bool CheckCellularUploadLimit(string videoFileDurationInMS)
        {
            Int32 duration = 0;
            try
            {
                duration = Int32.Parse(videoFileDurationInMS);
            }
            catch (ArgumentNullException argException)
            {
                Debug.WriteLine(argException.Message);
            }
            catch (FormatException formatException)
            {
                Debug.WriteLine(formatException.Message);
            }
            catch (OverflowException overflowException)
            {
                Debug.WriteLine(overflowException.Message);
            }

            return (duration <= 0 || duration > GPRS_MAX_UPLOAD_VIDEO_DURATION_IN_MS) ? false : true;        
        }

        /// <summary>
        /// The overall ceiling is the WLAN one, so any duration that passes here also passes
        /// CheckWLANOrLANMaxUploadLimit.
        /// </summary>
        public static bool CheckMaxAllowedUploadLimit(string videoFileDurationInMS)
        {
            return CheckWLANOrLANMaxUploadLimit(videoFileDurationInMS);
        }

        /// <summary>
        /// Wired Ethernet is shown under the same "Wi-Fi" label as wireless. Any other interface
        /// type, including none, gives an empty string.
        /// </summary>
        public static string GetCurrentNetworkTypeInString()
        {
            var type = NetworkInterface.NetworkInterfaceType;
            switch (type)
            {                
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Wireless80211:
                    {
                        return "Wi-Fi";
                    }                
                case NetworkInterfaceType.MobileBroadbandGsm:
                case NetworkInterfaceType.MobileBroadbandCdma:
                    {
                        return "Mobile data";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }

        /// <summary>
        /// GPRS stands for any mobile broadband connection, GSM or CDMA, mirroring the string
        /// mapping above.
        /// </summary>
        public enum NetworkTypeMapped
        {
            WLAN,
            GPRS,
            UNKNOWN
        }

        public static NetworkTypeMapped GetCurrentNetworkTypeInMappedType()
        {
            var type = NetworkInterface.NetworkInterfaceType;
            switch (type)
            {
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Wireless80211:
                    {
                        return NetworkTypeMapped.WLAN;
                    }
                case NetworkInterfaceType.MobileBroadbandGsm:
                case NetworkInterfaceType.MobileBroadbandCdma:
                    {
                        return NetworkTypeMapped.GPRS;
                    }
                default:
                    {
                        return NetworkTypeMapped.UNKNOWN;
                    }
            }
        }

        /// <summary>
        /// Steps back through the page history up to counter times. It stops early when the service
        /// is null or the history runs out, and does nothing when counter is zero or negative.
        /// </summary>
        public static void NavigateBack(System.Windows.Navigation.NavigationService navService, int counter)
        {
            for (int i = 0; i < counter; ++i)
            {
                if ((navService == null) || (!navService.CanGoBack))
                {
                    break;
                }

                navService.GoBack();
            }
        }

        public enum MessageboxType
        {
            INFO_TO_UPLOAD_OVER_WLAN,
            CONFIRM_TO_UPLOAD_OVER_WLAN,
            INFO_VIDEO_TOO_LARGE,
            INFO_LOGIN_FAILED,
            INFO_UPLOAD_FAILED,
            INFO_LOW_BATTERY,
            INFO_UPLOADING_PAUSED
        };

        /// <summary>
        /// Shows a blocking, localized dialog for the chosen case and returns the button pressed.
        /// Only CONFIRM_TO_UPLOAD_OVER_WLAN offers Cancel. A value outside the enum shows nothing
        /// and returns None.
        /// </summary>
        public static MessageBoxResult SelectAndInvokeMessageBox(MessageboxType action)
        {
            switch (action)
            {
                case MessageboxType.INFO_TO_UPLOAD_OVER_WLAN:
                    {
                        return MessageBox.Show(AppResources.NLYouTubeUploadWiOnlyDialogText,
                            AppResources.NLYouTubeUploadWiOnlyDialogTitleText,
                            MessageBoxButton.OK);                        
                    }
                case MessageboxType.CONFIRM_TO_UPLOAD_OVER_WLAN:
                    {
                        return MessageBox.Show(AppResources.NLYouTubeUploadSlowUploadDialogText,
                            AppResources.NLYouTubeUploadSlowUploadDialogTitleText,
                            MessageBoxButton.OKCancel);
                    }
                case MessageboxType.INFO_VIDEO_TOO_LARGE:
                    {
                        return MessageBox.Show(AppResources.NLYouTubeUploadTooLargeDialogText,
                            AppResources.NLYouTubeUploadTooLargeDialogTitleText,
                            MessageBoxButton.OK);
                    }
                case MessageboxType.INFO_LOGIN_FAILED:
                    {
                        return MessageBox.Show(AppResources.NLYouTubeUploadLoginFailedDialogText,
                            AppResources.NLYouTubeUploadLoginFailedDialogTitleText,
                            MessageBoxButton.OK);
                    }
                case MessageboxType.INFO_UPLOAD_FAILED:
                    {
                        return MessageBox.Show(AppResources.NLYouTubeUploadUploadFailedDialogText,
                            AppResources.NLYouTubeUploadUploadFailedDialogTitleText,
                            MessageBoxButton.OK);
                    }
                case MessageboxType.INFO_LOW_BATTERY:
                    {
                        return MessageBox.Show(AppResources.NLYouTubeUploadLowBatteryDialogText,
                            AppResources.NLYouTubeUploadLowBatteryDialogTitleText,
                            MessageBoxButton.OK);
                    }
                case MessageboxType.INFO_UPLOADING_PAUSED:
                    {
                        return MessageBox.Show(AppResources.NLYouTubeUploadPausedDialogText,
                          AppResources.NLYouTubeUploadPausedDialogTitleText,
                          MessageBoxButton.OK);
                    }
                    
            }

            return MessageBoxResult.None;
        }

        //! If the eventKey or eventValue is empty, call the wrapper without custom parameter.
        public static void NACLogUserActivityData(AnalyticsHandleAsyncProxy nacHandle, string screenName, string eventID, string eventKey = null, string eventValue = null)
        {
            // A null analytics handle means the event is silently not logged.
            if (nacHandle != null)
            {
                if (!String.IsNullOrEmpty(eventKey) && !String.IsNullOrEmpty(eventValue))
                {
                    var dict = new AnalyticsCustomParameters();
                    dict.Add(eventKey, eventValue);

                    nacHandle.LogUserActivity(screenName, eventID, dict);
                }
                else
                {
                    AnalyticsCustomParameters noParameters = null;
                    nacHandle.LogUserActivity(screenName, eventID, noParameters); //! pass null as the custom parameter Dictionary object
                }
            }
        }
        
        /// <summary>
        /// Checks run in this order: an empty duration gives UNKNOWN, and a duration outside the
        /// overall ceiling or unparsable gives WLAN_LIMIT_NOT_MET. Only after that does the network
        /// type decide. For example, "20000" on mobile data gives CELLULAR_LIMIT_NOT_MET and false,
        /// while on Wi-Fi it gives WLAN_LIMIT_MET and true.
        /// </summary>
        public static bool UploadNetworkConditionsAreMet(string videoFileDuration, out UploadLimitCheckType checkingCode)
        {
            bool itsOkayToUpload = false;
            // The network type is read before the duration is examined, so it reflects the
            // connection at the start of the call.
            NetworkTypeMapped netWorkTypeInUse = GetCurrentNetworkTypeInMappedType();
            
            if (String.IsNullOrEmpty(videoFileDuration))
            {
                checkingCode = UploadLimitCheckType.UNKNOWN;
            }
            else
            {
                if (CheckMaxAllowedUploadLimit(videoFileDuration))
                {
                    if (netWorkTypeInUse == NetworkTypeMapped.WLAN)
                    {
                        // Having passed CheckMaxAllowedUploadLimit, which applies this same test,
                        // this branch always yields true and WLAN_LIMIT_MET.
                        itsOkayToUpload = CheckWLANOrLANMaxUploadLimit(videoFileDuration);
                        checkingCode = itsOkayToUpload ? UploadLimitCheckType.WLAN_LIMIT_MET : UploadLimitCheckType.WLAN_LIMIT_NOT_MET;
                    }
                    else if (netWorkTypeInUse == NetworkTypeMapped.GPRS)
                    {
                        itsOkayToUpload = CheckCellularUploadLimit(videoFileDuration);
                        checkingCode = itsOkayToUpload ? UploadLimitCheckType.CELLULAR_LIMIT_MET : UploadLimitCheckType.CELLULAR_LIMIT_NOT_MET;
                    }
                    else
                    {
                        // With no recognised network, the code is UNKNOWN and the result stays
                        // false.
                        checkingCode = UploadLimitCheckType.UNKNOWN;
                    }
                }
                else
                {
                    checkingCode = UploadLimitCheckType.WLAN_LIMIT_NOT_MET;
                }
            }

            return itsOkayToUpload;
        }

        /// <summary>
        /// Expects a byte count as produced by GetFileSize without the MB flag. Text that fails to
        /// parse leaves the size at 0, and a size equal to the 65 MB watermark is not counted as
        /// bigger.
        /// </summary>
        public static bool FileSizeBiggerThanDisableWriteStreamWatermark(string fileSizeInString)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(fileSizeInString))
            {
                long filesize = 0L;
                long.TryParse(fileSizeInString, out filesize);
                if (filesize > DISABLE_NETWORKSTREAM_WRITE_CACHE_WATERMARK)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// WLAN_LIMIT_NOT_MET shows the too-large notice and returns None, discarding the button
        /// pressed. CELLULAR_LIMIT_NOT_MET returns the user's OK or Cancel from the slow-upload
        /// prompt. Every other code, including UNKNOWN and the two MET values, shows the
        /// upload-failed notice.
        /// </summary>
        public static MessageBoxResult HandleErrorCode(UploadLimitCheckType error, string videoDuration)
        {
            MessageBoxResult result = MessageBoxResult.None;
            switch (error)
            {
                case UploadLimitCheckType.WLAN_LIMIT_NOT_MET:
                    SelectAndInvokeMessageBox(Utils.MessageboxType.INFO_VIDEO_TOO_LARGE);

                    //! For load analysis and debug purposes. 
                    Utils.NACLogUserActivityData(App.Current.AsyncAnalytic, "HandleErrorCode", "UploadingMaxLimitNotMet", "Duration", videoDuration);                    
                    break;
                case UploadLimitCheckType.CELLULAR_LIMIT_NOT_MET:
                    result = SelectAndInvokeMessageBox(Utils.MessageboxType.CONFIRM_TO_UPLOAD_OVER_WLAN);

                    //! For load analysis and debug purposes. 
                    Utils.NACLogUserActivityData(App.Current.AsyncAnalytic, "HandleErrorCode", "UploadingGPRSLimitNotMet", "Duration", videoDuration);
                    break;
                default:
                    // Its result is returned here, unlike in the too-large case.
                    result = SelectAndInvokeMessageBox(Utils.MessageboxType.INFO_UPLOAD_FAILED);
                    break;
            }

            return result;
        }

    }
}
