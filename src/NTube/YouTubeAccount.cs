/*
 * Signs in to YouTube through ClientLogin and can then fetch the signed-in user's id, keeping
 * credentials, token, state and id in static properties shared by all instances. Authenticate
 * posts the stored username and password. When that request is ready, its handler sets State,
 * takes the token after "Auth=" and raises OnAuthenticationReady. If AuthenticateAndGetUserId
 * started the sign-in, the handler then requests the default user feed with that token and parses
 * the id from its Atom id element. Each instance owns two YouTubeRequest objects wired to its own
 * handlers, so events are raised per instance.
 */
using System;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Xml.Linq;

namespace NTube
{
    public class YouTubeAccount
    {

		// Put your developer key here
		public const string DeveloperKey_original = "YOUR_ORIGINAL_DEVELOPER_KEY";
        /// <summary>
        /// DeveloperKey is passed with both the sign-in POST and the user-feed GET.
        /// </summary>
        public const string DeveloperKey = "YOUR_DEVELOPER_KEY";  
		/// <summary>
		/// Source is sent, URL-encoded, as the source field of the sign-in form.
		/// </summary>
		public const string Source = "NTube";

        #region This section is the proper way to write this pattern. -----------------------
        /// <summary>
        /// Only this class can change State: ClearAccount, SetNotAuthenticated and the token
        /// request handlers.
        /// </summary>
        public static AuthenticationState State
        {
            get;
            private set;
        }

        public static string UserId
        {
            get;
            set;
        }

        public static string Username
        {
            get;
            set;
        }

        public static string Password
        {
            get;
            set;
        }

        /// <summary>
        /// AuthToken is set from the sign-in response; GetUserId refuses to run while it is empty.
        /// </summary>
        public static string AuthToken
        {
            get;
            private set;
        }

        private YouTubeRequest AuthenticationRequest
        {
            get;
            set;
        }

        private YouTubeRequest DefaultUserRequest
        {
            get;
            set;
        }

        /// <summary>
        /// A per-instance flag that the token-ready handler reads to decide whether to chain
        /// straight into GetUserId.
        /// </summary>
        private bool UpdateUserId
        {
            get;
            set;
        }


        /// <summary>
        /// Each request's started, ready and failure callbacks are routed to matching handlers,
        /// which update the static state and raise this instance's events.
        /// </summary>
        public YouTubeAccount()
        {

            AuthenticationRequest = new YouTubeRequest();
            AuthenticationRequest.OnRequestFailure += new YouTubeRequest.YouTubeRequestErrorHandler(OnGetAuthenticationTokenFailure);
            AuthenticationRequest.OnRequestReady += new YouTubeRequest.YouTubeRequestReadyHandler(OnGetAuthenticationTokenReady);
            AuthenticationRequest.OnRequestStarted += new YouTubeRequest.YouTubeRequestStartedHandler(OnGetAuthenticationTokenStarted);

            DefaultUserRequest = new YouTubeRequest();
            DefaultUserRequest.OnRequestFailure += new YouTubeRequest.YouTubeRequestErrorHandler(OnGetUserIdError);
            DefaultUserRequest.OnRequestReady += new YouTubeRequest.YouTubeRequestReadyHandler(OnGetUserIdReady);
            DefaultUserRequest.OnRequestStarted += new YouTubeRequest.YouTubeRequestStartedHandler(OnGetUserIdStarted);

        }

        /// <summary>
        /// Sets everything to empty strings rather than null, so HasCredentials returns false
        /// afterwards.
        /// </summary>
        public static void ClearAccount()
        {
            UserId = string.Empty;
            Username = string.Empty;
            Password = string.Empty;
            AuthToken = string.Empty;
            State = AuthenticationState.NotAuthenticated;
        }

        /// <summary>
        /// Both the username and the password must be non-empty.
        /// </summary>
        public static bool HasCredentials()
        {
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the username and password, so Authenticate can be called again without asking for
        /// them.
        /// </summary>
        public static void SetNotAuthenticated()
        {
            AuthToken = string.Empty;
            State = AuthenticationState.NotAuthenticated;
        }

        /// <summary>
        /// Aborts both requests, since either one may be running during a chained sign-in.
        /// </summary>
        public void Cancel()
        {
            AuthenticationRequest.AbortRequest();
            DefaultUserRequest.AbortRequest();
        }

        public void Authenticate()
        {
            UpdateUserId = false;

            // Without credentials, an InvalidOperationException is thrown before any request
            // starts.
            if (HasCredentials())
            {
                // The credentials go in the form body of a POST, not in the address.
                string auth = String.Format("Email={0}&Passwd={1}&service=youtube&source={2}",
                    HttpUtility.UrlEncode(Username),
                    HttpUtility.UrlEncode(Password),
                    HttpUtility.UrlEncode(Source));

                // The body is sent form-encoded, with null in the token slot because no token
                // exists yet.
                AuthenticationRequest.StartPostRequest("https://www.google.com/accounts/ClientLogin", auth, DeveloperKey, null,
                    PostType.None, "", "application/x-www-form-urlencoded");
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        public void AuthenticateAndGetUserId()
        {
            Authenticate();
            // Authenticate clears this flag at its start, so it is set only after Authenticate
            // returns; the ready handler reads it when the request completes.
            UpdateUserId = true;
        }

        public void GetUserId()
        {
            // Needs a token from an earlier successful sign-in; otherwise it throws
            // InvalidOperationException.
            if (!string.IsNullOrEmpty(AuthToken))
            {
                string request = "https://gdata.youtube.com/feeds/api/users/default";
                DefaultUserRequest.StartGetRequest(request, YouTubeAccount.DeveloperKey, AuthToken);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        #endregion
        #region These sections are performed because this is just an example project --

        /// <summary>
        /// The events are declared as System.EventHandler, so receivers must cast the EventArgs to
        /// these classes to read the token, user id or exception.
        /// </summary>
        public class AuthenticationErrorEventArgs : EventArgs
        {
            public AuthenticationErrorEventArgs(Exception e)
            {
                Exception = e;
            }
            public Exception Exception { get; private set; }
        }

        public class AuthenticationReadyEventArgs : EventArgs
        {
            public AuthenticationReadyEventArgs(string token)
            {
                Token = token;
            }

            public string Token { get; private set;}
        }

        public class GetUserReadyEventArgs : EventArgs
        {
            public GetUserReadyEventArgs(string userId)
            {
                UserId = userId;
            }

            public string UserId { get; private set;}
        }

        // Event definitions
        public event System.EventHandler OnAuthenticationStarted;
        public event System.EventHandler OnAuthenticationReady;
        public event System.EventHandler OnAuthenticationError;
        public event System.EventHandler OnGetUserStarted;
        public event System.EventHandler OnGetUserReady;
        public event System.EventHandler OnGetUserError;

        // this section is normally performed in a data model class
        public enum AuthenticationState
        {
            /// <summary>
            /// Values start at 1, so State holds 0, which matches none of these names, until
            /// something first sets it.
            /// </summary>
            NotAuthenticated = 1,
            Authenticated,
            Failed
        }

        public void OnGetAuthenticationTokenStarted()
        {
            // A new sign-in drops any earlier Authenticated state while the request runs, but the
            // old AuthToken is left in place.
            State = AuthenticationState.NotAuthenticated;

            if (OnAuthenticationStarted != null)
            {
                OnAuthenticationStarted(this, new System.EventArgs());
            }
        }

        public void OnGetAuthenticationTokenFailure(Exception e)
        {
            // On failure, AuthToken keeps whatever value it had before.
            State = AuthenticationState.Failed;

            if (OnAuthenticationError != null)
            {
                OnAuthenticationError(this, new AuthenticationErrorEventArgs(e));
            }
        }

        public void OnGetAuthenticationTokenReady()
        {
            State = AuthenticationState.Authenticated;

            // The token is stored before OnAuthenticationReady is raised, so listeners can read
            // AuthToken from the static property as well as from the event args.
            AuthToken = ParseAuthToken(AuthenticationRequest.Results);

            if (OnAuthenticationReady != null)
            {
                OnAuthenticationReady(this, new AuthenticationReadyEventArgs(AuthToken));
            }

            // Chains the user-id request only when AuthenticateAndGetUserId started this sign-in.
            if (UpdateUserId)
            {
                GetUserId();
            }
        }

        public void OnGetUserIdStarted()
        {
            if (OnGetUserStarted != null)
            {
                OnGetUserStarted(this, new System.EventArgs());
            }
        }

        public void OnGetUserIdError(Exception e)
        {
            if (OnGetUserError != null)
            {
                // Reuses the authentication error args type to carry the exception.
                OnGetUserError(this, new AuthenticationErrorEventArgs(e));
            }
        }
        public void OnGetUserIdReady()
        {
            // If the response does not parse as XML, ParseUserId throws InvalidOperationException,
            // and it is not caught here.
            UserId = ParseUserId(DefaultUserRequest.Results);

            if (OnGetUserReady != null)
            {
                OnGetUserReady(this, new GetUserReadyEventArgs(UserId));
            }

        }
        #endregion

        /// <summary>
        /// Returns everything after "Auth=" to the end, e.g. "SID=x\nAuth=abc" gives "abc",
        /// including any trailing newline. If "Auth=" is missing, IndexOf returns -1, so the result
        /// starts at index 4.
        /// </summary>
        private string ParseAuthToken(string authenticationResponse)
        {
            string tokenString = "Auth=";
            int authPos = authenticationResponse.IndexOf(tokenString) + tokenString.Length;
            return authenticationResponse.Substring(authPos, authenticationResponse.Length - authPos);
        }

        private string ParseUserId(string userResponse)
        {
            string value = string.Empty;

            try
            {
                XElement root = XElement.Parse(userResponse);
                // The id element is looked up in the Atom namespace; a name without that namespace
                // would not match.
                XElement element = root.Element(NameSpaces.atomNS.GetName("id"));

                if (element != null)
                {
                    string id = element.Value;
                    // Keeps the text after the last colon, e.g. "x:user:abc123" gives "abc123".
                    // With no id element, the empty string is returned.
                    value = id.Substring(id.LastIndexOf(':') + 1);
                }
            }
            catch
            {
                throw new InvalidOperationException();
            }

            return value;
        }

    }
}
