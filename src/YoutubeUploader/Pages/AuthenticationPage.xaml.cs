/*
 * Runs OAuth 2.0 sign-in before a chosen video is previewed. On arrival it reads the filePath
 * query value. If OAuth2AccountHelper already holds a refresh token and user name, it asks for a
 * fresh access token. Otherwise it shows an embedded browser on the consent page, cuts the
 * authorization code out of the approval page's title, and exchanges it for tokens. The tag field,
 * set on arrival, decides what happens when the helper's callback fires: navigate to
 * TrimmedVideoPreview, or pass the token to App.OnOAuth2AuthenticationReady.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using System.Text;
using YoutubeUploader;

namespace YouTubeUploader
{
    public partial class AuthenticationPage : PhoneApplicationPage
    {

        /// <summary>
        /// Sent with the first consent request so the browser neither caches nor stores the sign-in
        /// page.
        /// </summary>
        string extraHeaders = "Cache-Control: no-store" + System.Environment.NewLine +
                                    "Pragma: no-cache" + Environment.NewLine;
        const string obtainAuthTokenBaseUri = "https://accounts.google.com/o/oauth2/token";
        const string authenticationServerBaseUri = "https://accounts.google.com/o/oauth2/auth";
        /// <summary>
        /// The out-of-band redirect has the server show the code on an approval page instead of
        /// redirecting. access_type=offline asks for a refresh token, prompt=select_account shows
        /// the account chooser, and the two scopes are joined by an encoded space.
        /// </summary>
        const string obtainAuthTokenUri = authenticationServerBaseUri +
                                            "?client_id=" + YoutubeUploaderClientId +
                                            "&redirect_uri=" + "urn:ietf:wg:oauth:2.0:oob" +
                                            "&response_type=code&access_type=offline" +
                                            "&prompt=select_account" +
                                            "&scope=https://gdata.youtube.com" + "%20" +
                                                    "https://www.googleapis.com/auth/userinfo.profile";
        internal const string YoutubeUploaderClientSecret = "YOUR_CLIENT_SECRET";
        internal const string YoutubeUploaderClientId = "YOUR_CLIENT_ID";
        private string passedFilePath;
        /// <summary>
        /// Records which path OnNavigatedTo took; AllDoneAndProceedUploading compares it and passes
        /// it on to the preview page.
        /// </summary>
        string tag;


        public AuthenticationPage()
        {
            InitializeComponent();
        }

        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (NavigationContext.QueryString.ContainsKey("filePath"))
            {
                passedFilePath = NavigationContext.QueryString["filePath"];
            }


            //Check if refresh token exist, then no need for Authentication step
            if (OAuth2AccountHelper.HasOAuth2RefreshToken()
               && OAuth2AccountHelper.HasOAuth2UserName())
            {
                // The callback is registered before the token request, so it is already in place
                // when the response arrives.
                OAuth2AccountHelper.AccessTokenReadyCallback = AllDoneAndProceedUploading;

                tag = "oauth2refreshtoken";

                //Get new access token using refresh token.
                OAuth2AccountHelper.GetAccessTokenOAuth2(string.Empty, "refreshtoken", passedFilePath);

            }

            //refresh tokens does not exist
            else
            {
                //Prepare for OAuth2 phase
                tag = "oauth2accesstoken";

                LayoutRoot.Visibility = Visibility.Visible;

                // Clearing cookies and cache first stops an earlier signed-in session from being
                // reused.
                await AuthBrowser.ClearCookiesAsync();
                await AuthBrowser.ClearInternetCacheAsync();
                // Passing a one-space body makes the browser send this as a POST, together with
                // the no-cache headers.
                AuthBrowser.Navigate(new Uri(obtainAuthTokenUri, UriKind.Absolute),
                                    Encoding.UTF8.GetBytes(" "),
                                    extraHeaders);
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Clearing the callback on leaving stops a late token response from navigating or
            // notifying from a page no longer shown.
            OAuth2AccountHelper.AccessTokenReadyCallback = null;
            base.OnNavigatingFrom(e);
        }

        void AuthBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if (AuthBrowser.Source != null)
            {
                if (sender != null)
                {
                    // Only the approval page carries the result in its title; other pages of the
                    // consent flow are ignored.
                    if (((WebBrowser)sender).Source.ToString().Contains("approval?"))
                    {
                        //Extract the code between 'title' tag
                        string pageData = ((WebBrowser)sender).SaveToString();
                        int startIndex = pageData.IndexOf("<title>");
                        int endIndex = pageData.IndexOf("</title>");

                        if (startIndex >= 0 && endIndex >= 0 && endIndex > startIndex && endIndex < pageData.Length)
                        {
                            // The substring runs from the start of "<title>" up to "</title>", not
                            // including it. Splitting on "=" puts the value in the second part.
                            // Example: a title "Success code=XYZ" splits into "<title>Success
                            // code" and "XYZ".
                            string whole = pageData.Substring(startIndex, (endIndex - startIndex));
                            string[] code = whole.Split('=');

                            // A refused consent shows access_denied after the "=", and then no
                            // token request is made.
                            if (code.Length >= 2 && code[1] != "access_denied")
                            {
                                //Prepare for access_token request with this authorization code
                                string requestBody = "code=" + code[1] +
                                                    "&client_id=" + YoutubeUploaderClientId +
                                                    "&client_secret=" + YoutubeUploaderClientSecret +
                                                    "&redirect_uri=" + "urn:ietf:wg:oauth:2.0:oob" +
                                                    "&grant_type=authorization_code";
                                
                                OAuth2AccountHelper.AccessTokenReadyCallback = AllDoneAndProceedUploading;
                                OAuth2AccountHelper.GetAccessTokenOAuth2(requestBody, "accesstoken", passedFilePath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// May be called off the UI thread, so BeginInvoke moves the navigation or notification
        /// onto the dispatcher.
        /// </summary>
        private void AllDoneAndProceedUploading(string accessToken)
        {
            //Proceed to upload preview.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (tag == "oauth2accesstoken")
                {
                    // Escaping keeps characters such as "&" or spaces in the path from breaking
                    // the query string.
                    NavigationService.Navigate(
                         new Uri("/Pages/TrimmedVideoPreview.xaml?filePath=" + Uri.EscapeDataString(passedFilePath) + "&tag=" + tag,
                             UriKind.Relative));
                }                    
                else
                {
                    NotifyOAuth2Ready();
                }

            });
            
        }


        #region Invoked by Broker application
        /// <summary>
        /// Hands the helper's current access token to the handler App has registered; does nothing
        /// when none is set.
        /// </summary>
        private void NotifyOAuth2Ready()
        {
            if (App.Current.OnOAuth2AuthenticationReady != null)
            {
                App.Current.OnOAuth2AuthenticationReady(OAuth2AccountHelper.OAuth2AccessToken);
            }
        }
        #endregion
    }
}
