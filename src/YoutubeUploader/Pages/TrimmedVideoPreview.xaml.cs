/*
 * Previews one video file and runs its upload. The file path comes from the navigation query, or
 * from a media library token when the page is opened from the share picker, and the page then
 * fills in the thumbnail, size, duration and network labels. Uploads go through a static
 * NTube.UploadVideoPost whose four events this page handles, after an OAuth2 token is obtained
 * either from a stored refresh token or from the sign-in page. Progress reports update the bar and
 * an estimate of the remaining duration, which the network and battery handlers use to hold,
 * release or cancel the upload through the shared App.UploadingLocker gate. The static flags
 * userTriggeredUploading and comingFromSharePicker outlive page instances and steer back
 * navigation and back-stack trimming.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using YouTubeUploader.InterfaceImplementation;
using YoutubeUploader.Utils;
using NTube;
using System.ComponentModel;
using JeffWilcox.Utilities.ThirdParty;
using GenericUploader.InterfaceDeclaration;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Media.PhoneExtensions;
using Windows.Storage.FileProperties;
using YoutubeUploader.Resources;
using System.Linq;
using Windows.Phone.Devices.Power;
using System.Windows.Threading;
using System.Windows.Input;

namespace YoutubeUploader
{
    public partial class TrimmedVideoPreview : PhoneApplicationPage
    {
        /// <summary>
        /// Stays true until Loaded has run, and OnNavigatedTo treats a page that has not loaded
        /// like a New navigation, so its query string is still read.
        /// </summary>
        private bool                            pageNotLoaded = true;
        /// <summary>
        /// Set when the context menu opens. It is cleared by resume, cancel, back navigation or a
        /// forced cellular stop. While it is true, ContinueUploadingWhenBatteryIsGood leaves the
        /// gate alone and OnUploadVideoPostStarted keeps the paused text.
        /// </summary>
        private bool	                        uploadingPausedFromCM = false;
        /// <summary>
        /// Empty means no file. Every check compares it against string.Empty before using it as a
        /// relative Uri or a file path.
        /// </summary>
        private string                          passedFilePath = string.Empty;
        /// <summary>
        /// Holds milliseconds as a string. It is parsed with int.Parse in the progress handler and
        /// with long.Parse in OnOAuth2AuthenticationReady.
        /// </summary>
        private string                          videoFileDuration = string.Empty;
        /// <summary>
        /// A positive value tells the network handlers that an upload is under way. The progress
        /// handler updates it only when its estimate lies between 0 and the WLAN maximum.
        /// </summary>
        private long                            remainingUploadDurationInMS;
        /// <summary>
        /// Set from passedFilePath only after the file is found to exist. This is the path handed
        /// to Post, Put and the size lookups.
        /// </summary>
        private string                          existedVideoUri = string.Empty;
        /// <summary>
        /// Raw size string from GetFileSize(path, false). It is only tested for emptiness before
        /// the uploading text is shown.
        /// </summary>
        private string                          videoFileSizeInBytes = string.Empty;
        /// <summary>
        /// Recorded when Upload is pressed and again after a forced cellular stop. GPRSConnected
        /// compares it with the current network to detect a move off WLAN.
        /// </summary>
        private Utils.Utils.NetworkTypeMapped   previousNetworkType;
        private YouTubeSettings                 _settings = App.Settings;
        /// <summary>
        /// Static, so every page instance shares one post. Each constructor replaces it, teardown
        /// sets it to null, and OnOAuth2AuthenticationReady rebuilds it when it is null.
        /// </summary>
        private static NTube.UploadVideoPost    _uploadVideoPost;
        
        /// <summary>
        /// These two shared instances are swapped in and out by the manipulation handlers, which
        /// tell them apart with Equals.
        /// </summary>
        private static readonly BitmapImage PlayIcon = new BitmapImage(new Uri("/Icons/play_large_normal.png", UriKind.RelativeOrAbsolute));
        private static readonly BitmapImage PlayIconPressed = new BitmapImage(new Uri("/Icons/play_large_pressed.png", UriKind.RelativeOrAbsolute));

        /// <summary>
        /// True from an accepted Upload press until completion, cancel, logout, back navigation
        /// away or a forced cellular stop. A Back return to the page restarts the post only while
        /// it is set.
        /// </summary>
        static bool userTriggeredUploading = false;
        /// <summary>
        /// Set when the page is opened with Action and FileId. It picks the analytics label on
        /// completion and makes RemoveLoginPageFromHistory empty the whole back stack.
        /// </summary>
        static bool comingFromSharePicker = false;
        
        /// <summary>
        /// InitializeComponent must run first because ApplyLanguageSpecificSettings touches the
        /// context menu items. The app-level OAuth2 callback is pointed at this instance, so the
        /// most recently constructed page is the one that receives tokens.
        /// </summary>
        public TrimmedVideoPreview()
        {
            this.InitializeComponent();
            this.ApplyLanguageSpecificSettings();

            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
            this.InitializeNetworkHandlers();
            this.InitializeUploadVideoPost();

            // OAuth 2.0
            App.Current.OnOAuth2AuthenticationReady = new App.OnOAuth2AuthenticationReadyDelegate(this.OnOAuth2AuthenticationReady);
        }

        /// <summary>
        /// App bar entries are addressed by position: menu item 0 is login, menu item 1 is logout,
        /// button 0 is upload and button 1 is attributes. The count checks skip a bar with fewer
        /// entries.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.PlayPauseIcon.Source = PlayIcon;

            if (ApplicationBar != null)
            {
                if (ApplicationBar.MenuItems.Count >= 2)
                {
                    ApplicationBarMenuItem loginMenuItem    = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];
                    ApplicationBarMenuItem logoutMenuItem   = (ApplicationBarMenuItem)ApplicationBar.MenuItems[1];

                    loginMenuItem.Text  = AppResources.NLYouTubeUploadLoginButtonText;
                    logoutMenuItem.Text = AppResources.NLYouTubeUploadLogoutButtonText;
                }

                if (ApplicationBar.Buttons.Count >= 2)
                {
                    ApplicationBarIconButton uploadButton   = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                    ApplicationBarIconButton attributeButton = (ApplicationBarIconButton)ApplicationBar.Buttons[1];

                    uploadButton.Text       = AppResources.NLYouTubeUploadUploadButtonText;
                    attributeButton.Text    = AppResources.NLYouTubeUploadAttributesButtonText;
                }
            }

            this.pageNotLoaded = false;
        }

        /// <summary>
        /// A New navigation, or any navigation before Loaded, reads the query and loads the file. A
        /// Back return to a loaded page instead refreshes the network label and may restart an
        /// upload the user had started.
        /// </summary>
        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            
            string tag = string.Empty;
            
            // Share picker launch. The FileId token is turned into a path with
            // MediaLibrary.GetPathFromToken. If the path comes back empty, both passedFilePath and
            // the flag stay unchanged.
            if (NavigationContext.QueryString.ContainsKey("Action") && NavigationContext.QueryString.ContainsKey("FileId"))
            {
                if (e.NavigationMode == NavigationMode.New || this.pageNotLoaded)
                {
                    string fileLocation = new MediaLibrary().GetPathFromToken(NavigationContext.QueryString["FileId"]);

                    if (!string.IsNullOrEmpty(fileLocation))
                    {
                        this.passedFilePath = fileLocation;
                        comingFromSharePicker = true;
                    }
                }
            }
            
            if (e.NavigationMode == NavigationMode.New || this.pageNotLoaded)
            {
                // This is read after the share-picker path, so a filePath query value replaces it.
                if (NavigationContext.QueryString.ContainsKey("filePath"))
                {
                    this.passedFilePath = NavigationContext.QueryString["filePath"];
                }

                if (NavigationContext.QueryString.ContainsKey("tag"))
                {
                    tag = NavigationContext.QueryString["tag"];
                }

                // The app bar buttons stay disabled while the thumbnail is awaited and are
                // re-enabled at the end. Upload therefore cannot be pressed before the size and
                // duration are filled in.
                if (this.passedFilePath != string.Empty && Utils.Utils.FileExisting(this.passedFilePath))
                {
                    this.existedVideoUri = this.passedFilePath;
                    this.DisableAppBarUploadAttributesButtons();
                    this.Video.Source = new Uri(this.passedFilePath, UriKind.Relative);
                    this.VideoThumbnail.Source = await Utils.Utils.GetThumbnailAsync(this.passedFilePath, ThumbnailMode.SingleItem);
                    this.videoFileSizeInBytes = Utils.Utils.GetFileSize(this.passedFilePath, false);
                    this.videoFileDuration = Utils.Utils.GetVideoDuration(this.passedFilePath);
                    // Only the exact string "Wi-Fi" selects the WLAN text. Any other string,
                    // including an empty one, shows the cellular text.
                    this.NetworkType.Text = Utils.Utils.GetCurrentNetworkTypeInString() == "Wi-Fi" ? AppResources.NLYouTubeUploadWiFiProgressText : AppResources.NLYouTubeUploadCellularProgressText;
                    // Passing true to GetFileSize gives the display form that the localized
                    // uploading text formats in.
                    this.UploadingStatus.Text = string.Format(AppResources.NLYouTubeUploadUploadingText, Utils.Utils.GetFileSize(this.existedVideoUri, true));

                    SystemTray.ProgressIndicator.IsVisible = false;
                    SystemTray.IsVisible = false;
                    this.EnableAppBarUploadAttributesButtons();
                }

                // A tag containing "oauth2" marks a return from the sign-in flow. The page then
                // shows the progress panel, drops the sign-in page from history and uploads.
                if (tag.Contains("oauth2"))
                {
                    this.UpdateUIWhenUploadingHasStarted();
                    this.RemoveLoginPageFromHistory();
                    // Passes the stored access token. OnOAuth2AuthenticationReady does nothing
                    // when that token is empty.
                    this.OnOAuth2AuthenticationReady(OAuth2AccountHelper.OAuth2AccessToken);
                }
            }
            else if (e.NavigationMode == NavigationMode.Back && !this.pageNotLoaded)
            {
                // Here the label shows the raw network string, not the localized WLAN or cellular
                // text used on a first load.
                this.NetworkType.Text = Utils.Utils.GetCurrentNetworkTypeInString();

                if (Utils.Utils.CheckMaxAllowedUploadLimit(this.videoFileDuration) && userTriggeredUploading)
                {
                    // The mapped network type is read twice. Only WLAN and GPRS restart the
                    // upload; any other type leaves it idle.
                    if (Utils.Utils.GetCurrentNetworkTypeInMappedType() == Utils.Utils.NetworkTypeMapped.WLAN || Utils.Utils.GetCurrentNetworkTypeInMappedType() == Utils.Utils.NetworkTypeMapped.GPRS)
                    {
                        // The bar starts again from 0 because the post below starts the upload
                        // over.
                        UploadingProgressBar.Value = 0;

                        if (_uploadVideoPost != null && OAuth2AccountHelper.HasOAuth2AccessToken())
                        {
                            // The gate is handled before posting again, so a low battery or a
                            // context-menu pause still holds the new upload.
                            this.ContinueUploadingWhenBatteryIsGood();
                            _uploadVideoPost.Post(this.existedVideoUri, App.Current.VideoTitle, App.Current.VideoPrivacy, OAuth2AccountHelper.OAuth2AccessToken);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaving by Back tears down the post and its handlers and resets the shared title and
        /// privacy to an empty title and "private" for the next video. Leaving forward to another
        /// page holds the upload unless the context menu already paused it, and the menu item then
        /// reads Resume.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            if (e.NavigationMode == NavigationMode.Back)
            {
                userTriggeredUploading = false;
                this.uploadingPausedFromCM = false;
                this.UninitializeUploadVideoPost();
                this.UninitializeNetworkHandlers();
                App.Current.VideoTitle = "";
                App.Current.VideoPrivacy = "private";
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            }
            else if (e.NavigationMode == NavigationMode.New && !this.uploadingPausedFromCM)
            {
                // On a forward navigation the upload stays paused until it is resumed from the
                // context menu.
                App.UploadingLocker.Reset();
                this.UploadingStatus.Text = AppResources.NLYouTubeUploadPausedText;
                this.ContextMenuItemPause.Header = AppResources.NLYouTubeUploadResumeMenuItemText;
            }
        }

        /// <summary>
        /// Opens the file in the system media player, using the same relative Uri form as the
        /// inline Video element.
        /// </summary>
        private void VideoThumbnail_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (passedFilePath != string.Empty && Utils.Utils.FileExisting(passedFilePath))
            {
                MediaPlayerLauncher mediaPlayerLauncher = new MediaPlayerLauncher();
                mediaPlayerLauncher.Media = new Uri(passedFilePath, UriKind.Relative);
                mediaPlayerLauncher.Show();
            }
        }

        /// <summary>
        /// The event is not cancelled, so the back navigation goes ahead and OnNavigatingFrom then
        /// tears down the upload. The gate is only reset when the upload panel is showing.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            if (this.UploadingStatusPanel.Visibility == Visibility.Visible)
            {
                App.UploadingLocker.Reset();
            }

            this.RemoveLoginPageFromHistory();
            this.UpdateUIAsDefaultView();
        }

        /// <summary>
        /// The duration label comes from the player's NaturalDuration, not from videoFileDuration,
        /// and the details only become visible once the media has opened.
        /// </summary>
        private void Video_MediaOpened(object sender, RoutedEventArgs e)
        {
            this.VideoDuration.Text = Utils.Utils.FormatTime(this.Video.NaturalDuration.TimeSpan);
            this.VideoDetails.Visibility = Visibility.Visible;
        }
        
        /// <summary>
        /// The progress value arrives as a string fraction between 0 and 1. For example, a duration
        /// of 60000 ms with progress "0.25" gives 60000 × 0.75 = 45000 ms remaining.
        /// </summary>
        void OnUploadingVideoStatusChanged(object sender, EventArgs e)
        {
            string statusValueString = ((YouTubePost.PostStatusChangedEventArgs)e).progressValue;
            double statusValueDouble = 0;
            
            // Get remaining duration.
            try
            {
                // If the duration fails to parse, the progress string is never parsed and
                // statusValueDouble stays 0. The bar is then set to 0 and the remaining estimate
                // is left as it was.
                int totalDurationInMS = int.Parse(this.videoFileDuration);
                statusValueDouble = double.Parse(statusValueString);
                Int32 remainingDurationInMS = (Int32)(totalDurationInMS * (1 - statusValueDouble));

                // Sanity check: at most 15 minutes.
                if (remainingDurationInMS >= 0 && remainingDurationInMS <= Utils.Utils.WLAN_MAX_UPLOAD_VIDEO_DURATION_IN_MS)
                {
                    remainingUploadDurationInMS = remainingDurationInMS;
                }
            }
            catch (ArgumentNullException) { }
            catch (FormatException) { }
            catch (OverflowException) { }
            
            // Values outside 0 to 1 skip the UI update entirely. UI changes are queued on the
            // page's dispatcher.
            if (statusValueDouble >= 0 && statusValueDouble <= 1)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    this.UploadingProgressBar.Value = statusValueDouble;
                    this.UploadingProgressBar.IsHitTestVisible = true;

                    // Only an exact value of 1 counts as complete. Any smaller value takes the
                    // else branch.
                    if (this.UploadingProgressBar.Value == 1)
                    {
                        userTriggeredUploading = false;
                        this.DisableAppBarUploadAttributesButtons();
                        Utils.Utils.NACLogUserActivityData(App.Current.AsyncAnalytic, "UploadingCompleted", comingFromSharePicker ? "UploadFromSharePicker" : "UploadFromStandalone", "FileDuration", this.videoFileDuration);

                        // To show that uploading has completed, show a 100% progress bar for a few seconds and then go back to home screen.
                        DispatcherTimer delayTimer = new DispatcherTimer();
                        // The interval is two seconds.
                        delayTimer.Interval = new TimeSpan(0, 0, 0, 2);
                        delayTimer.Tick += new EventHandler(
                            delegate(object sd, EventArgs ev)
                            {
                                // The timer is stopped inside its own Tick so it fires only once.
                                // Teardown then happens after the full bar has been shown.
                                delayTimer.Stop();
                                delayTimer = null;
                                this.UninitializeNetworkHandlers();
                                this.UninitializeUploadVideoPost();
                                this.UpdateUIAsDefaultView();
                                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                            });
                        delayTimer.Start();
                    }
                    else
                    {
                        // Keeps the screen from idling during an upload. Completion, cancel, error
                        // and leaving by Back turn idle detection back on.
                        if (PhoneApplicationService.Current.UserIdleDetectionMode == IdleDetectionMode.Enabled)
                        {
                            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                        }

                        // Each progress report re-checks the battery, so a charge that drops to 5%
                        // holds the upload partway through.
                        this.ContinueUploadingWhenBatteryIsGood();
                    }
                });
            }
        }

        /// <summary>
        /// Registers the six handlers with the shared uploader. UninitializeNetworkHandlers unsets
        /// the same six.
        /// </summary>
        void InitializeNetworkHandlers()
        {
            YoutubeUploaderImpl.Instance.SetNetworkEventHandler(UploaderEventHandlerType.WLANCONNECTED, this.LANOrWLANConnected);
            YoutubeUploaderImpl.Instance.SetNetworkEventHandler(UploaderEventHandlerType.WLANDISCONNECTED, this.LANOrWLANDisconnected);
            YoutubeUploaderImpl.Instance.SetNetworkEventHandler(UploaderEventHandlerType.CELLULARCONNECTED, this.GPRSConnected);
            YoutubeUploaderImpl.Instance.SetNetworkEventHandler(UploaderEventHandlerType.CELLULARDISCONNECTED, this.GPRSDisconnected);
            YoutubeUploaderImpl.Instance.SetNetworkEventHandler(UploaderEventHandlerType.ROAMINGSTARTED, this.RoamingStarted);
            YoutubeUploaderImpl.Instance.SetNetworkEventHandler(UploaderEventHandlerType.ROAMINGSTOPPED, this.RoamingStopped);
        }

        void UninitializeNetworkHandlers()
        {
            YoutubeUploaderImpl.Instance.UnsetNetworkEventHandler(UploaderEventHandlerType.WLANCONNECTED, this.LANOrWLANConnected);
            YoutubeUploaderImpl.Instance.UnsetNetworkEventHandler(UploaderEventHandlerType.WLANDISCONNECTED, this.LANOrWLANDisconnected);
            YoutubeUploaderImpl.Instance.UnsetNetworkEventHandler(UploaderEventHandlerType.CELLULARCONNECTED, this.GPRSConnected);
            YoutubeUploaderImpl.Instance.UnsetNetworkEventHandler(UploaderEventHandlerType.CELLULARDISCONNECTED, this.GPRSDisconnected);
            YoutubeUploaderImpl.Instance.UnsetNetworkEventHandler(UploaderEventHandlerType.ROAMINGSTARTED, this.RoamingStarted);
            YoutubeUploaderImpl.Instance.UnsetNetworkEventHandler(UploaderEventHandlerType.ROAMINGSTOPPED, this.RoamingStopped);
        }

        /// <summary>
        /// Removing through new delegates works because C# delegates compare equal when they have
        /// the same method and target. Setting the field to null is what makes
        /// OnOAuth2AuthenticationReady build a new post.
        /// </summary>
        void UninitializeUploadVideoPost()
        {
            if (_uploadVideoPost != null)
            {
                _uploadVideoPost.OnPostError -= new EventHandler(this.OnUploadVideoPostError);
                _uploadVideoPost.OnPostReady -= new EventHandler(this.OnUploadVideoPostReady);
                _uploadVideoPost.OnPostStarted -= new EventHandler(this.OnUploadVideoPostStarted);
                _uploadVideoPost.OnPostStatusChanged -= new EventHandler(this.OnUploadingVideoStatusChanged);
                _uploadVideoPost = null;
            }
        }

        /// <summary>
        /// The label is only refreshed for an upload the user started. Resuming depends on
        /// remainingUploadDurationInMS alone.
        /// </summary>
        void LANOrWLANConnected(object sender, EventArgs e)
        {
            if (userTriggeredUploading)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.NetworkType.Text = Utils.Utils.GetCurrentNetworkTypeInString();
                });
            }

            if (remainingUploadDurationInMS > 0)
            {
                this.ContinueUploadingWhenBatteryIsGood();
            }
        }

        /// <summary>
        /// Holds the gate only while an upload is under way, and shows the waiting text on the UI
        /// thread.
        /// </summary>
        void LANOrWLANDisconnected(object sender, EventArgs e)
        {
            if (remainingUploadDurationInMS > 0)
            {
                App.UploadingLocker.Reset();

                this.Dispatcher.BeginInvoke(() =>
                {
                    this.UploadingStatus.Text = AppResources.NLYouTubeUploadWaitingText;
                });
            }
        }

        /// <summary>
        /// With an upload under way on cellular, it resumes if the remaining duration passes
        /// CheckCellularUploadLimit. Otherwise it logs the shortfall, and only if the network has
        /// just moved off WLAN does it stop the upload and return the page to its default view.
        /// </summary>
        void GPRSConnected(object sender, EventArgs e)
        {
            if (userTriggeredUploading)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.NetworkType.Text = Utils.Utils.GetCurrentNetworkTypeInString();
                });
            }

            if (remainingUploadDurationInMS > 0)
            {
                if (Utils.Utils.CheckCellularUploadLimit(remainingUploadDurationInMS.ToString()))
                {
                    this.ContinueUploadingWhenBatteryIsGood();
                }
                else
                {
                    // Show network switch notification.
                    if (previousNetworkType == Utils.Utils.NetworkTypeMapped.WLAN && previousNetworkType != Utils.Utils.GetCurrentNetworkTypeInMappedType())
                    {
                        // The gate is held and the message shown before the post is cancelled and
                        // the flags and view are reset.
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            App.UploadingLocker.Reset();
                            Utils.Utils.SelectAndInvokeMessageBox(Utils.Utils.MessageboxType.INFO_TO_UPLOAD_OVER_WLAN);
                            
                            if (_uploadVideoPost != null)
                            {
                                _uploadVideoPost.Cancel();
                                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                            }

                            userTriggeredUploading = false;
                            uploadingPausedFromCM = false;
                            this.UpdateUIAsDefaultView();
                            this.DisableAppBarUploadAttributesButtons();
                            // Updating the recorded type means later cellular events do not show
                            // the switch message again.
                            this.previousNetworkType = Utils.Utils.GetCurrentNetworkTypeInMappedType();
                        });
                    }
                    
                    // This logging runs whenever the cellular limit is not met, whether or not a
                    // network switch happened.
                    Utils.Utils.NACLogUserActivityData(App.Current.AsyncAnalytic, "TrimmedVideoPreview", "CellularUploadLimitNotMet", "RemainingUploadDuration", remainingUploadDurationInMS.ToString());
                }
            }
        }

        /// <summary>
        /// Registered along with the other handlers but does nothing.
        /// </summary>
        void GPRSDisconnected(object sender, EventArgs e)
        {}

        /// <summary>
        /// Registered along with the other handlers but does nothing.
        /// </summary>
        void RoamingStarted(object sender, EventArgs e)
        {}

        /// <summary>
        /// Registered along with the other handlers but does nothing.
        /// </summary>
        void RoamingStopped(object sender, EventArgs e)
        {}

        /// <summary>
        /// Creates a fresh post and subscribes the four handlers that UninitializeUploadVideoPost
        /// removes.
        /// </summary>
        void InitializeUploadVideoPost()
        {
            _uploadVideoPost = new NTube.UploadVideoPost();
            _uploadVideoPost.OnPostError += new EventHandler(this.OnUploadVideoPostError);
            _uploadVideoPost.OnPostReady += new EventHandler(this.OnUploadVideoPostReady);
            _uploadVideoPost.OnPostStarted += new EventHandler(this.OnUploadVideoPostStarted);
            _uploadVideoPost.OnPostStatusChanged += new EventHandler(this.OnUploadingVideoStatusChanged);
        }

        /// <summary>
        /// On the UI thread this turns idle detection back on, cancels the post, reports the
        /// failure, trims the back stack and then leaves through Utils.NavigateBack.
        /// </summary>
        void OnUploadVideoPostError(object sender, EventArgs e)
        {
            base.Dispatcher.BeginInvoke(() =>
                {
                    PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                    
                    if (_uploadVideoPost != null)
                    {
                        _uploadVideoPost.Cancel();
                    }
                    
                    Utils.Utils.SelectAndInvokeMessageBox(Utils.Utils.MessageboxType.INFO_UPLOAD_FAILED);
                    this.RemoveLoginPageFromHistory();
                    Utils.Utils.NavigateBack(base.NavigationService, 10);
                    return;
                });
        }

        /// <summary>
        /// A ready post with an empty result is treated as the first step of a two-step upload. The
        /// Location response header gives the target, and Put sends existedVideoUri there with the
        /// current access token. A non-empty result is ignored.
        /// </summary>
        void OnUploadVideoPostReady(object sender, EventArgs e)
        {
            NTube.YouTubeRequest request = ((NTube.UploadVideoPost)sender).Request;
            
            if (request.Results == String.Empty)
            {
                System.Net.WebHeaderCollection headerCollection = ((NTube.UploadVideoPost)sender).Request.Headers;
                String[] allKeys = headerCollection.AllKeys;

                foreach (String key in allKeys)
                {
                    // The key match uses Equals, so it is case-sensitive.
                    if (key.Equals("Location"))
                    {
                        string location = headerCollection[key];

                        if (location != string.Empty && this.existedVideoUri != string.Empty && _uploadVideoPost != null)
                        {
                            _uploadVideoPost.Put(location, this.existedVideoUri, OAuth2AccountHelper.OAuth2AccessToken);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While the context menu has the upload paused, the paused text is left in place instead
        /// of being overwritten.
        /// </summary>
        void OnUploadVideoPostStarted(object sender, EventArgs e)
        {
            if (this.videoFileSizeInBytes != string.Empty && !this.uploadingPausedFromCM)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.UploadingStatus.Text = string.Format(AppResources.NLYouTubeUploadUploadingText, Utils.Utils.GetFileSize(this.existedVideoUri, true));
                });
            }
        }

        /// <summary>
        /// Without an access token the page keeps its default view and the buttons stay enabled.
        /// </summary>
        private void UpdateUIWhenUploadingHasStarted()
        {
            if (OAuth2AccountHelper.HasOAuth2AccessToken())
            {
                this.UploadingStatusPanel.Visibility = Visibility.Visible;
                this.DisableAppBarUploadAttributesButtons();
            }
        }

        private void UpdateUIAsDefaultView()
        {
            if (this.UploadingStatusPanel.Visibility == Visibility.Visible)
            {
                this.UploadingStatusPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The limit includes 5: 5% counts as low and 6% does not.
        /// </summary>
        private bool BatteryLevelLow()
        {
            if (Battery.GetDefault().RemainingChargePercent <= 5)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// With a good battery the gate is opened unless the context menu paused the upload. With a
        /// low battery it is held and a message is shown. Choosing OK opens it again, and any other
        /// result keeps it held.
        /// </summary>
        private void ContinueUploadingWhenBatteryIsGood()
        {
            if (!this.BatteryLevelLow())
            {
                if (!this.uploadingPausedFromCM)
                {
                    App.UploadingLocker.Set();
                }
            }
            else
            {
                App.UploadingLocker.Reset();

                this.Dispatcher.BeginInvoke(() =>
                {
                    MessageBoxResult result = Utils.Utils.SelectAndInvokeMessageBox(Utils.Utils.MessageboxType.INFO_LOW_BATTERY);

                    if (result == MessageBoxResult.OK)
                    {
                        App.UploadingLocker.Set();
                    }
                });
            }
        }

        /// <summary>
        /// Tapping the status text while paused from the context menu explains the pause. In any
        /// other state the tap does nothing.
        /// </summary>
        private void UploadingStatus_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (this.uploadingPausedFromCM)
            {
                Utils.Utils.SelectAndInvokeMessageBox(Utils.Utils.MessageboxType.INFO_UPLOADING_PAUSED);
            }
        }

        /// <summary>
        /// Account-based authentication path. It posts for passedFilePath on the UI thread.
        /// </summary>
        public void OnAuthenticationReady(object sender, EventArgs e)
        {
            YouTubeAccount.AuthenticationReadyEventArgs authenticationReadyEventArgs = (YouTubeAccount.AuthenticationReadyEventArgs)e;

            base.Dispatcher.BeginInvoke(() =>
            {
                this.DoProceedAfterAuthentication(passedFilePath);
            });
        }

        /// <summary>
        /// Reports the sign-in failure on the UI thread.
        /// </summary>
        public void OnAuthenticationError(object sender, EventArgs e)
        {
            YouTubeAccount.AuthenticationErrorEventArgs authenticationErrorEventArgs = (YouTubeAccount.AuthenticationErrorEventArgs)e;

            base.Dispatcher.BeginInvoke(() =>
            {
                this.DoProceedAfterAuthenticationFailure();
            });
        }

        /// <summary>
        /// An empty path does nothing. Otherwise the duration is read again from the file. The
        /// upload starts if the network conditions are met or the user accepts the warning, and in
        /// that case the post is made with an empty token.
        /// </summary>
        private void DoProceedAfterAuthentication(string filePath = "")
        {
            if (!String.IsNullOrEmpty(filePath))
            {
                // Set the video duration.
                videoFileDuration = Utils.Utils.GetVideoDuration(filePath);
                
                Utils.Utils.UploadLimitCheckType uploadLimitCheckType = Utils.Utils.UploadLimitCheckType.UNKNOWN;

                // The || short-circuits, so HandleErrorCode only runs when the conditions fail. It
                // receives the check type that the first call wrote out.
                if (Utils.Utils.UploadNetworkConditionsAreMet(videoFileDuration, out uploadLimitCheckType) ||
                    Utils.Utils.HandleErrorCode(uploadLimitCheckType, videoFileDuration) == MessageBoxResult.OK)
                {
                    this.UpdateUIWhenUploadingHasStarted();
                    this.ContinueUploadingWhenBatteryIsGood();

                    if (_uploadVideoPost != null)
                    {
                        _uploadVideoPost.Post(this.existedVideoUri, App.Current.VideoTitle, App.Current.VideoPrivacy, "");
                    }
                }
                else
                {
                    this.UpdateUIAsDefaultView();
                }
            }

            return;
        }

        private void DoProceedAfterAuthenticationFailure()
        {
            Utils.Utils.SelectAndInvokeMessageBox(Utils.Utils.MessageboxType.INFO_LOGIN_FAILED);
            return;
        }

        /// <summary>
        /// Clears the token and the trigger flag, shows the login text, disables logout and
        /// re-enables the Upload and Attributes buttons so a new sign-in can start an upload.
        /// </summary>
        private void AppBarLogout_Click(object sender, EventArgs e)
        {
            userTriggeredUploading = false;
            OAuth2AccountHelper.ClearOAuth2AccessToken();

            if (ApplicationBar != null)
            {
                if (ApplicationBar.MenuItems.Count >= 2)
                {
                    ApplicationBarMenuItem loginMenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];
                    ApplicationBarMenuItem logoutMenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[1];

                    loginMenuItem.Text = AppResources.NLYouTubeUploadLoginButtonText;
                    logoutMenuItem.IsEnabled = false;
                }

                this.EnableAppBarUploadAttributesButtons();
            }
                
            this.UpdateUIAsDefaultView();
            this.RemoveLoginPageFromHistory();
        }

        /// <summary>
        /// Opens the About page. As a forward navigation, it makes OnNavigatingFrom hold an upload
        /// in progress.
        /// </summary>
        private void AppBarAbout_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Pages/About.xaml?", UriKind.Relative));
        }

        /// <summary>
        /// Upload starts only when the network conditions pass or the user confirms the
        /// HandleErrorCode message with OK. If the file has disappeared, both buttons are disabled
        /// instead.
        /// </summary>
        private void UploadButton_Click(object sender, EventArgs e)
        {
            Utils.Utils.UploadLimitCheckType uploadLimitCheckType = Utils.Utils.UploadLimitCheckType.UNKNOWN;

            // Notify users if there is something that blocks upload.
            if (Utils.Utils.UploadNetworkConditionsAreMet(this.videoFileDuration, out uploadLimitCheckType) || Utils.Utils.HandleErrorCode(uploadLimitCheckType, this.videoFileDuration) == MessageBoxResult.OK)
            {
                userTriggeredUploading = true;

                if (Utils.Utils.FileExisting(this.passedFilePath))
                {
                    // The starting network is recorded so that GPRSConnected can detect a later
                    // switch away from WLAN.
                    this.previousNetworkType = Utils.Utils.GetCurrentNetworkTypeInMappedType();
                    this.UpdateUIWhenUploadingHasStarted();
                    this.SelectAndTriggerAction();
                }
                else
                {
                    this.DisableAppBarUploadAttributesButtons();
                }
            }
            else
            {
                this.UpdateUIAsDefaultView();
            }
        }

        /// <summary>
        /// With a stored refresh token and user name, an access token is requested in the
        /// background. Otherwise the sign-in page opens with the path as a query value, escaped
        /// with Uri.EscapeDataString so characters such as &amp; or spaces survive.
        /// </summary>
        private void SelectAndTriggerAction()
        {
            if (OAuth2AccountHelper.HasOAuth2RefreshToken() && OAuth2AccountHelper.HasOAuth2UserName())
            {
                OAuth2AccountHelper.GetAccessTokenOAuth2("", "refreshtoken", passedFilePath);
            }
            else
            {
                NavigationService.Navigate(new Uri("/Pages/AuthenticationPage.xaml?filePath=" + Uri.EscapeDataString(passedFilePath), UriKind.Relative));
            }
        }

        /// <summary>
        /// Shows the pressed image while the play button is touched. The Equals checks leave any
        /// other Source alone.
        /// </summary>
        private void PlayButton_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            if (this.PlayPauseIcon.Source.Equals(PlayIcon))
            {
                this.PlayPauseIcon.Source = PlayIconPressed;
            }
        }

        /// <summary>
        /// Restores the normal play image when the touch ends, but only if the pressed image is
        /// showing.
        /// </summary>
        private void PlayButton_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (this.PlayPauseIcon.Source.Equals(PlayIconPressed))
            {
                this.PlayPauseIcon.Source = PlayIcon;
            }
        }

        /// <summary>
        /// When the bar changes state, the menu is updated. With both a token and a user name, the
        /// login item shows the user name and both items are enabled. Otherwise the login item
        /// shows the login text and both items are disabled.
        /// </summary>
        private void ApplicationBar_StateChanged(object sender, ApplicationBarStateChangedEventArgs e)
        {
            if (ApplicationBar != null && ApplicationBar.MenuItems.Count >= 2)
            {
                ApplicationBarMenuItem loginMenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];
                ApplicationBarMenuItem logoutMenuItem = (ApplicationBarMenuItem)ApplicationBar.MenuItems[1];

                if (OAuth2AccountHelper.HasOAuth2AccessToken() && OAuth2AccountHelper.HasOAuth2UserName())
                {
                    loginMenuItem.IsEnabled = true;
                    loginMenuItem.Text = OAuth2AccountHelper.OAuth2UserName;

                    logoutMenuItem.IsEnabled = true;
                }
                else
                {
                    loginMenuItem.Text = AppResources.NLYouTubeUploadLoginButtonText;
                    loginMenuItem.IsEnabled = false;

                    logoutMenuItem.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Acts on buttons 0 and 1 only, and does nothing on a bar with fewer than two buttons.
        /// </summary>
        private void DisableAppBarUploadAttributesButtons()
        {
            if (ApplicationBar != null && ApplicationBar.Buttons.Count >= 2)
            {
                ApplicationBarIconButton uploadButton = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                uploadButton.IsEnabled = false;

                ApplicationBarIconButton attributesButton = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
                attributesButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enables the same two buttons that DisableAppBarUploadAttributesButtons disables.
        /// </summary>
        private void EnableAppBarUploadAttributesButtons()
        {
            if (ApplicationBar != null && ApplicationBar.Buttons.Count >= 2)
            {
                ApplicationBarIconButton uploadButton = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
                uploadButton.IsEnabled = true;

                ApplicationBarIconButton attributesButton = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
                attributesButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// A share-picker launch clears every entry. Otherwise one entry is kept, or two if any
        /// entry is SelectAllVideos or AuthenticationPage. For example, three entries with
        /// AuthenticationPage among them have a limit of 2, so RemoveBackEntry drops the most
        /// recent entry once.
        /// </summary>
        private void RemoveLoginPageFromHistory()
        {
            if (comingFromSharePicker)
            {
                while (base.NavigationService.BackStack.Count() > 0)
                {
                    base.NavigationService.RemoveBackEntry();
                }
            }
            else
            {
                short maxAllowedPageCountInStack = 1;

                foreach (JournalEntry entry in base.NavigationService.BackStack)
                {
                    if (entry.Source.OriginalString.Contains("SelectAllVideos.xaml") || entry.Source.OriginalString.Contains("AuthenticationPage.xaml"))
                    {
                        maxAllowedPageCountInStack = 2;
                    }
                }

                while (base.NavigationService.BackStack.Count() > maxAllowedPageCountInStack)
                {
                    base.NavigationService.RemoveBackEntry();
                }
            }
        }

        /// <summary>
        /// The menu item's header text, compared with the localized strings, serves as the pause
        /// state. Resume opens the gate if OAuth2 is authenticated and otherwise starts
        /// authentication again. Either way the header goes back to Pause and the paused flag is
        /// cleared.
        /// </summary>
        private void CMPauseResume_Click(object sender, RoutedEventArgs e)
        {
            if (this.ContextMenuItemPause != null && this.ContextMenuItemPause.Header.ToString() == AppResources.NLYouTubeUploadPauseMenuItemText)
            {
                App.UploadingLocker.Reset();

                this.ContextMenuItemPause.Header = AppResources.NLYouTubeUploadResumeMenuItemText;
                this.UploadingStatus.Text = AppResources.NLYouTubeUploadPausedText;
            }
            else if (this.ContextMenuItemPause != null && this.ContextMenuItemPause.Header.ToString() == AppResources.NLYouTubeUploadResumeMenuItemText)
            {
                if (OAuth2AccountHelper.OAuth2State == OAuth2AccountHelper.AuthenticationState.AUTHENTICATED)
                {
                    App.UploadingLocker.Set();
                    this.UploadingStatus.Text = string.Format(AppResources.NLYouTubeUploadUploadingText, Utils.Utils.GetFileSize(this.existedVideoUri, true));
                }
                else
                {
                    SelectAndTriggerAction();
                }

                this.ContextMenuItemPause.Header = AppResources.NLYouTubeUploadPauseMenuItemText;
                this.uploadingPausedFromCM = false;
            }
        }

        /// <summary>
        /// Cancel turns idle detection back on, clears both flags, hides the panel and disables the
        /// buttons before cancelling the post.
        /// </summary>
        private void CMCancel_Click(object sender, RoutedEventArgs e)
        {
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            userTriggeredUploading = false;
            uploadingPausedFromCM = false;
            this.UpdateUIAsDefaultView();
            this.DisableAppBarUploadAttributesButtons();

            if (_uploadVideoPost != null)
            {
                _uploadVideoPost.Cancel();
            }

            // The cancelled post is let go with its handlers and no longer waits at the gate, so a
            // later upload starts on a new post that the cancelled one cannot fail.
            this.UninitializeNetworkHandlers();
            this.UninitializeUploadVideoPost();
            App.UploadingLocker.Set();

            // NOTE: We should not remove the preview page because automatically acquiring an( OAuth 2.0 )authentication token by navigating back.
            if (base.NavigationService.BackStack.Count() > 1)
            {
                // With one entry or none behind the page, cancel leaves the user on the preview.
                Utils.Utils.NavigateBack(base.NavigationService, 1);
            }
        }

        /// <summary>
        /// Opening the menu is itself a pause: the gate is held, the item switches to Resume and
        /// the flag is set. Opening it again while paused only trims the back stack.
        /// </summary>
        private void CM_Opened(object sender, RoutedEventArgs e)
        {
            this.RemoveLoginPageFromHistory();

            if (!this.uploadingPausedFromCM)
            {
                App.UploadingLocker.Reset();

                this.UploadingStatus.Text = AppResources.NLYouTubeUploadPausedText;
                this.ContextMenuItemPause.Header = AppResources.NLYouTubeUploadResumeMenuItemText;
                this.uploadingPausedFromCM = true;
                this.DisableAppBarUploadAttributesButtons();
            }
        }

        /// <summary>
        /// Opens the attributes page. As a forward navigation, it holds an upload in progress until
        /// it is resumed.
        /// </summary>
        private void AttributesButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Pages/UploadAttributes.xaml", UriKind.Relative));
        }

        /// <summary>
        /// For the listed resource languages, exact string matches, both context menu items get
        /// font size 24 and stretch across. Every other language keeps the XAML values.
        /// </summary>
        private void ApplyLanguageSpecificSettings()
        {
            if (AppResources.ResourceLanguage == "fr-FR" || AppResources.ResourceLanguage == "fr-CA" || AppResources.ResourceLanguage == "be-BY" ||
                AppResources.ResourceLanguage == "bg-BG" || AppResources.ResourceLanguage == "el-GR" || AppResources.ResourceLanguage == "hu-HU" ||
                AppResources.ResourceLanguage == "id-ID" || AppResources.ResourceLanguage == "it-IT" || AppResources.ResourceLanguage == "ja-JP" ||
                AppResources.ResourceLanguage == "kk-KZ" || AppResources.ResourceLanguage == "pt-BR" || AppResources.ResourceLanguage == "pt-PT" ||
                AppResources.ResourceLanguage == "uk-UA" || AppResources.ResourceLanguage == "uz-Latn-UZ")
            {
                this.ContextMenuItemPause.FontSize = 24;
                this.ContextMenuItemPause.HorizontalAlignment = HorizontalAlignment.Stretch;

                this.ContextMenuItemCancel.FontSize = 24;
                this.ContextMenuItemCancel.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
        }
        
        /// <summary>
        /// Does nothing for an empty token or when CheckMaxAllowedUploadLimit rejects the duration.
        /// If cancel or completion tore down the post, the post and network handlers are built
        /// again before posting.
        /// </summary>
        public void OnOAuth2AuthenticationReady(string authToken)
        {
            if (!string.IsNullOrEmpty(authToken) && Utils.Utils.CheckMaxAllowedUploadLimit(this.videoFileDuration))
            {
                this.ContinueUploadingWhenBatteryIsGood();

                if (_uploadVideoPost == null)
                {
                    this.InitializeNetworkHandlers();
                    this.InitializeUploadVideoPost();
                }

                // The whole video remains until the first progress report, so the network handlers
                // see the upload under way from its start.
                this.remainingUploadDurationInMS = long.Parse(this.videoFileDuration);
                // Posts with the token received by this callback rather than the stored one.
                _uploadVideoPost.Post(this.existedVideoUri, App.Current.VideoTitle, App.Current.VideoPrivacy, authToken);
            }
        }

    }
}
