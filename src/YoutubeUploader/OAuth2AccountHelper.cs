using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using YouTubeUploader;

namespace YoutubeUploader
{
    /// <summary>
    /// Obtains and keeps the OAuth 2.0 tokens and the user name. They are stored in App.Settings'
    /// encrypted OAuth2 properties.
    /// </summary>
    public static class OAuth2AccountHelper
    {
        const string obtainAuthTokenBaseUri = "https://accounts.google.com/o/oauth2/token";
        const string userInfoUri = "https://www.googleapis.com/oauth2/v2/userinfo";

        public enum AuthenticationState
        {
            NOT_AUTHENTICATED,
            AUTHENTICATED,
            FAILED
        }

        /// <summary>
        /// Receives the next token; when null the token goes to App.Current.OnOAuth2AuthenticationReady.
        /// </summary>
        public static Action<string> AccessTokenReadyCallback { get; set; }

        /// <summary>
        /// AUTHENTICATED once a token has been obtained in this session, until logout or a failed
        /// request.
        /// </summary>
        public static AuthenticationState OAuth2State { get; private set; }

        public static string OAuth2AccessToken { get { return App.Settings.OAuth2Token; } }

        public static string OAuth2UserName { get { return App.Settings.OAuth2UserName; } }

        public static bool HasOAuth2AccessToken()
        {
            return !string.IsNullOrEmpty(App.Settings.OAuth2Token);
        }

        public static bool HasOAuth2RefreshToken()
        {
            return !string.IsNullOrEmpty(App.Settings.OAuth2RefreshToken);
        }

        public static bool HasOAuth2UserName()
        {
            return !string.IsNullOrEmpty(App.Settings.OAuth2UserName);
        }

        /// <summary>
        /// Logout: forgets the tokens and the user name.
        /// </summary>
        public static void ClearOAuth2AccessToken()
        {
            App.Settings.OAuth2Token = string.Empty;
            App.Settings.OAuth2RefreshToken = string.Empty;
            App.Settings.OAuth2UserName = string.Empty;
            OAuth2State = AuthenticationState.NOT_AUTHENTICATED;
        }

        /// <summary>
        /// "accesstoken" trades the authorization code in requestBody for tokens; "refreshtoken"
        /// builds its own body from the stored refresh token. The user name is read with the new
        /// token, then the token (empty on any failure) is handed over on the UI thread.
        /// </summary>
        public static async void GetAccessTokenOAuth2(string requestBody, string tokenType, string filePath)
        {
            string accessToken = string.Empty;

            try
            {
                if (tokenType == "refreshtoken")
                {
                    requestBody = "refresh_token=" + Uri.EscapeDataString(App.Settings.OAuth2RefreshToken) +
                                  "&client_id=" + AuthenticationPage.YoutubeUploaderClientId +
                                  "&client_secret=" + AuthenticationPage.YoutubeUploaderClientSecret +
                                  "&grant_type=refresh_token";
                }

                HttpWebRequest tokenRequest = (HttpWebRequest)WebRequest.Create(new Uri(obtainAuthTokenBaseUri));
                tokenRequest.Method = "POST";
                tokenRequest.ContentType = "application/x-www-form-urlencoded";
                JsonElement tokens = JsonDocument.Parse(await GetResponseAsync(tokenRequest, requestBody).ConfigureAwait(false)).RootElement;
                string newAccessToken = tokens.GetProperty("access_token").GetString();

                HttpWebRequest userRequest = (HttpWebRequest)WebRequest.Create(new Uri(userInfoUri));
                userRequest.Headers[HttpRequestHeader.Authorization] = "Bearer " + newAccessToken;
                JsonElement userInfo = JsonDocument.Parse(await GetResponseAsync(userRequest, null).ConfigureAwait(false)).RootElement;

                // The refresh grant answers without a refresh token, so the stored one stays.
                JsonElement refreshToken;
                if (tokens.TryGetProperty("refresh_token", out refreshToken))
                {
                    App.Settings.OAuth2RefreshToken = refreshToken.GetString();
                }
                App.Settings.OAuth2Token = newAccessToken;
                App.Settings.OAuth2UserName = userInfo.GetProperty("name").GetString();
                accessToken = newAccessToken;
                OAuth2State = AuthenticationState.AUTHENTICATED;
            }
            catch (Exception)
            {
                OAuth2State = AuthenticationState.FAILED;
            }

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (AccessTokenReadyCallback != null)
                {
                    AccessTokenReadyCallback(accessToken);
                }
                else if (App.Current.OnOAuth2AuthenticationReady != null)
                {
                    App.Current.OnOAuth2AuthenticationReady(accessToken);
                }
            });
        }

        /// <summary>
        /// Writes body (when not null) and returns the response text.
        /// </summary>
        private static async Task<string> GetResponseAsync(HttpWebRequest request, string body)
        {
            if (body != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream stream = await Task.Factory.FromAsync<Stream>(request.BeginGetRequestStream, request.EndGetRequestStream, null).ConfigureAwait(false))
                {
                    stream.Write(data, 0, data.Length);
                }
            }

            using (WebResponse response = await Task.Factory.FromAsync<WebResponse>(request.BeginGetResponse, request.EndGetResponse, null).ConfigureAwait(false))
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
