using System.Threading;
using System.Windows;
using System.Windows.Navigation;
using CustomMapping;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Nokia.Analytics;
using NTube;
using YouTubeUploader.InterfaceImplementation;

namespace YoutubeUploader
{
    public partial class App : Application
    {
        /// <summary>
        /// Receives the OAuth 2.0 access token when no page callback is waiting for it; an empty
        /// token means the request failed.
        /// </summary>
        public delegate void OnOAuth2AuthenticationReadyDelegate(string authToken);
        public OnOAuth2AuthenticationReadyDelegate OnOAuth2AuthenticationReady;

        /// <summary>
        /// Analytics application id. Put your own id here.
        /// </summary>
        private const string AnalyticsApplicationId = "YOUR_ANALYTICS_APPLICATION_ID";

        /// <summary>
        /// Provides easy access to the running App instance.
        /// </summary>
        public static new App Current { get { return (App)Application.Current; } }

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        public static PhoneApplicationFrame RootFrame { get; private set; }

        public static YouTubeSettings Settings = new YouTubeSettings();

        /// <summary>
        /// Gates the file upload: YouTubeRequest waits on it after every block, the preview page
        /// sets it to let the upload run and resets it to hold it.
        /// </summary>
        public static ManualResetEvent UploadingLocker = new ManualResetEvent(false);

        public string VideoTitle { get; set; } = string.Empty;
        public string VideoPrivacy { get; set; } = "private";
        public AnalyticsHandleAsyncProxy AsyncAnalytic { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Standard XAML initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Network changes reach the upload page through the uploader's network events.
            DeviceNetworkInformation.NetworkAvailabilityChanged += YoutubeUploaderImpl.Instance.NetworkConnectionStatusEventHandler;
        }

        // Code to execute when the application is launching (eg, from Start)
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            AsyncAnalytic = new AnalyticsHandleAsyncProxy(AnalyticsApplicationId, Utils.Utils.version);
            AsyncAnalytic.StartSession();
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.UriMapper = new CustomUriMapper();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
