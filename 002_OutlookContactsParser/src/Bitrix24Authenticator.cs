using System;
using System.Diagnostics;
using System.Net;

using Newtonsoft.Json.Linq;

namespace OutlookContactsParser
{
    /// <summary>
    /// The normal flow is requestCode to open the browser, then requestAccessToken with the code
    /// the user receives, then getAccessToken for each call. load restores saved tokens and
    /// refreshes them at start-up.
    /// </summary>
    public sealed class Bitrix24Authenticator
    {
        // should be global var for all addin
        private static string BitrixClientId = "YOUR_CLIENT_ID";
        private static string BitrixClientSecret = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// This scope string is sent with both the code exchange request and the refresh request.
        /// </summary>
        private static string BitrixScope = "user,crm,task";

        #region States
        /// <summary>
        /// Each state decides what authenticate, getAccessToken and updateAccessToken do. State
        /// changes happen only through setState, either from a public method or after a successful
        /// code exchange.
        /// </summary>
        private abstract class AuthenticatorState
        {
            public abstract void authenticate(Bitrix24Authenticator authenticator);
            public abstract string getAccessToken(Bitrix24Authenticator authenticator);
            public abstract void updateAccessToken(Bitrix24Authenticator authenticator);
        }

        /// <summary>
        /// The starting state. authenticate opens the portal's authorization page in the browser,
        /// and getAccessToken returns an empty string because no token exists yet.
        /// </summary>
        private class RequestTokenState : AuthenticatorState
        {
            #region authenticate
            public override void authenticate(Bitrix24Authenticator authenticator)
            {
                string url = string.Format("https://{0}/oauth/authorize/?response_type=code&client_id={1}",
                                           authenticator.m_bitrixPortal,
                                           Bitrix24Authenticator.BitrixClientId);

                Process.Start(url);
            }
            #endregion

            #region getAccessToken
            public override string getAccessToken(Bitrix24Authenticator authenticator)
            {
                return "";
            }
            #endregion

            public override void updateAccessToken(Bitrix24Authenticator authenticator) { }
        }

        private class GetAccessTokenState : AuthenticatorState
        {
            #region authenticate
            public override void authenticate(Bitrix24Authenticator authenticator)
            {
                // Exchanges m_requestCode for tokens. The portal and code must already be stored
                // on the authenticator before this runs.
                string url = string.Format("https://{0}/oauth/token/?grant_type=authorization_code&client_id={1}&client_secret={2}&code={3}&scope={4}",
                                            authenticator.m_bitrixPortal,
                                            Bitrix24Authenticator.BitrixClientId,
                                            Bitrix24Authenticator.BitrixClientSecret,
                                            authenticator.m_requestCode,
                                            Bitrix24Authenticator.BitrixScope);

                using (WebClient client = new WebClient())
                {
                    string response = client.DownloadString(url);
                    authenticator.parseServerResponse(response);
                    // The state moves to ValidTokenState only after the download and parse
                    // succeed. If either throws, the state stays here and safeCall reports the
                    // failure.
                    authenticator.setState(new ValidTokenState());
                }
            }
            #endregion

            #region getAccessToken
            public override string getAccessToken(Bitrix24Authenticator authenticator)
            {
                return "";
            }
            #endregion

            public override void updateAccessToken(Bitrix24Authenticator authenticator) { }
        }

        public class RefreshTokenExpiredException : Exception
        {
            public RefreshTokenExpiredException() { }
            public RefreshTokenExpiredException(string message) : base(message) { }
            public RefreshTokenExpiredException(string message, Exception inner) : base(message, inner) { }
        }

        private class ValidTokenState : AuthenticatorState
        {
            #region authenticate
            public override void authenticate(Bitrix24Authenticator authenticator)
            { }
            #endregion

            #region getAccessToken
            public override string getAccessToken(Bitrix24Authenticator authenticator)
            {
                DateTime baseTime = DateTime.UtcNow;
                // Example: the token expires at 12:00 UTC. At 11:59 the cached token is returned.
                // At 12:01 it is refreshed if the refresh token is still live, otherwise
                // RefreshTokenExpiredException is thrown. This path is not wrapped in safeCall, so
                // that exception and any WebException from the refresh reach the caller, and the
                // refreshed token is not saved here.
                if (baseTime.CompareTo(authenticator.m_accessTokenExpiresTime) < 0)
                {
                    return authenticator.m_accessToken;
                }
                else
                {
                    if (baseTime.CompareTo(authenticator.m_refreshTokenExpiresTime) < 0)
                    {
                        sendUpdateRequest(authenticator);
                        return authenticator.m_accessToken;
                    }
                    else throw new RefreshTokenExpiredException("Refresh token has expired.");
                }
            }
            #endregion

            public override void updateAccessToken(Bitrix24Authenticator authenticator)
            {
                sendUpdateRequest(authenticator);
            }

            /// <summary>
            /// Replaces both tokens and both expiry times through parseServerResponse, and saving
            /// is left to the public updateAccessToken.
            /// </summary>
            private void sendUpdateRequest(Bitrix24Authenticator authenticator)
            {
                string url = string.Format("https://{0}/oauth/token/?grant_type=refresh_token&client_id={1}&client_secret={2}&refresh_token={3}&scope={4}",
                                           authenticator.m_bitrixPortal,
                                           Bitrix24Authenticator.BitrixClientId,
                                           Bitrix24Authenticator.BitrixClientSecret,
                                           authenticator.m_refreshToken,
                                           Bitrix24Authenticator.BitrixScope);

                using (WebClient client = new WebClient())
                {
                    string response = client.DownloadString(url);
                    authenticator.parseServerResponse(response);
                }
            }
        }
        #endregion

        #region public api
        public Bitrix24Authenticator()
        {
            // Starting in RequestTokenState means getAccessToken returns an empty string until
            // load or requestAccessToken succeeds.
            m_state = new RequestTokenState();
        }

        public string getAccessToken()
        {
            return m_state.getAccessToken(this);
        }

        public void requestCode(string portalName)
        {
            m_bitrixPortal = Utils.refinedPortalName(portalName);
            setState(new RequestTokenState());
            // A Valid result here only means the browser was launched, because the user still has
            // to bring back the code.
            m_result = safeCall(authenticate);
        }

        public void requestAccessToken(string portalName, string code)
        {
            // The code must be stored before the state changes, because GetAccessTokenState reads
            // m_requestCode.
            m_requestCode = code;
            m_bitrixPortal = Utils.refinedPortalName(portalName);
            setState(new GetAccessTokenState());
            m_result = safeCall(authenticate);

            if (m_result.State == AuthenticationResult.ResultState.Valid)
            {
                save();
            }
        }

        public void updateAccessToken(string portalName)
        {
            m_bitrixPortal = Utils.refinedPortalName(portalName);
            // Forces a refresh whatever the expiry times are, so m_refreshToken must already hold
            // a token, for example from load.
            setState(new ValidTokenState());
            m_result = safeCall(update);
            if (m_result.State == AuthenticationResult.ResultState.Valid)
            {
                save();
            }
        }

        public AuthenticationResult getAuthResult()
        {
            return m_result;
        }

        public string getBitrixPortal()
        {
            return m_bitrixPortal;
        }

        /// <summary>
        /// Save token data to Settings.Default and persist it.
        /// </summary>
        public void save()
        {
            Properties.Settings settings = Properties.Settings.Default;
            // Writes only when an access token is present, so a failed exchange never replaces
            // stored tokens with empty values. The portal name is not written here.
            if (hasToken(m_accessToken))
            {
                settings.AccessToken = m_accessToken;
                settings.AccessTokenExpiresTime = m_accessTokenExpiresTime;
                settings.RefreshToken = m_refreshToken;
                settings.RefreshTokenExpiresTime = m_refreshTokenExpiresTime;
                settings.Save();
            }
        }

        public void load()
        {
            Properties.Settings settings = Properties.Settings.Default;
            if (hasToken(settings.AccessToken))
            {
                m_accessToken = settings.AccessToken;
                m_accessTokenExpiresTime = settings.AccessTokenExpiresTime;
                m_refreshToken = settings.RefreshToken;
                m_refreshTokenExpiresTime = settings.RefreshTokenExpiresTime;
                m_bitrixPortal = settings.BitrixPortal;
                // The state is set before updateAccessToken, which sets it again and refreshes
                // straight away. On success the new tokens are saved, and on failure m_result is
                // InValid while the loaded values stay in use.
                setState(new ValidTokenState());
                updateAccessToken(m_bitrixPortal);
            }
        }

        public sealed class AuthenticationResult
        {
            public enum ResultState
            {
                Valid,
                InValid,
                NoData,
                NoPortalName,
                Undefined
            };

            /// <summary>
            /// Error is filled only for InValid, so it stays null for every other state.
            /// </summary>
            public AuthenticationResult(ResultState state, HttpStatusCode statusCode)
            {
                State = state;
                if (State == ResultState.InValid)
                {
                    setErrorFromStatusCode(statusCode);
                }
            }

            public AuthenticationResult(ResultState state)
            {
                State = state;
            }

            public ResultState State { get; private set; }

            public string Error { get; private set; }

            private void setErrorFromStatusCode(HttpStatusCode statusCode)
            {
                // 400 and 403 get their own messages and every other status gets a general
                // connection message. Because of safeCall's mapping, network failures fall into
                // the general case and non-web exceptions take the 400 message.
                switch (statusCode)
                {
                    case HttpStatusCode.BadRequest:
                        Error = "Возможно неправильно задан код авторизации";
                        break;
                    case HttpStatusCode.Forbidden:
                        Error = "Возможно неправильно задан портал Bitrix24";
                        break;
                    default:
                        Error = "Ошибка HTTP подключения к Bitrix24";
                        break;
                }
            }
        }
        #endregion

        #region privates
        private void parseServerResponse(string content)
        {
            JObject data = JObject.Parse(content);
            m_accessToken = (string)data["access_token"];
            m_refreshToken = (string)data["refresh_token"];
            DateTime baseTime = DateTime.UtcNow;
            // expires_in is read as seconds. For example, "3600" makes the access token expire one
            // hour after now.
            double accessTokenAliveTime = Convert.ToDouble((string)data["expires_in"]);
            m_accessTokenExpiresTime = baseTime.AddSeconds(accessTokenAliveTime);
            // The refresh token's lifetime is not read from the response, and it is fixed at one
            // month from the same base time.
            m_refreshTokenExpiresTime = baseTime.AddMonths(1);
        }

        private void authenticate()
        {
            m_state.authenticate(this);
        }

        private void update()
        {
            m_state.updateAccessToken(this);
        }

        private void setState(AuthenticatorState state)
        {
            m_state = state;
        }

        private bool hasToken(string accessToken)
        {
            // Null and empty strings both count as having no token.
            return (accessToken != null) && (accessToken.Length != 0);
        }

        /// <summary>
        /// Turns the outcome of call into an AuthenticationResult instead of letting it throw.
        /// Success gives Valid, and every failure gives InValid with a status code that selects the
        /// error message.
        /// </summary>
        private AuthenticationResult safeCall(VoidCallback call)
        {
            try
            {
                call();
                return new AuthenticationResult(AuthenticationResult.ResultState.Valid);
            }
            catch (WebException ex)
            {
                // ProtocolError means the server answered with an HTTP error status, so that
                // response's status code picks the message. Other failures such as name resolution
                // or timeouts are reported as NotFound.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    return new AuthenticationResult(AuthenticationResult.ResultState.InValid,
                                                        ((HttpWebResponse)ex.Response).StatusCode);
                }
                else
                {
                    return new AuthenticationResult(AuthenticationResult.ResultState.InValid,
                                                        HttpStatusCode.NotFound);
                }
            }
            catch (Exception)
            {
                // Non-web failures, such as a malformed JSON response, are reported as BadRequest.
                return new AuthenticationResult(
                    AuthenticationResult.ResultState.InValid, HttpStatusCode.BadRequest);
            }
        }
        #endregion

        #region members
        /// <summary>
        /// Holds the portal name as returned by Utils.refinedPortalName, which is how the token
        /// URLs use it.
        /// </summary>
        private string m_bitrixPortal;
        private string m_requestCode;
        private string m_accessToken;
        private string m_refreshToken;
        private DateTime m_accessTokenExpiresTime;
        private DateTime m_refreshTokenExpiresTime;
        private AuthenticatorState m_state;
        /// <summary>
        /// Stays null until the first call to requestCode, requestAccessToken or updateAccessToken,
        /// so getAuthResult can return null before then.
        /// </summary>
        private AuthenticationResult m_result;
        #endregion
    }
}
