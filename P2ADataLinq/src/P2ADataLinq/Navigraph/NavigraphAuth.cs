/*
 * Runs an OAuth device-code sign-in with PKCE and keeps the session alive through refresh tokens.
 * GetUserAccessToken drives it. GetUserToken first makes sure a device authorization reply is
 * cached in NAV_TOKEN. It then either refreshes with the refresh token saved in AppSettings or
 * polls the token endpoint with the cached device code. HandleErrorsFirst runs before every
 * request so that one verifier/challenge pair exists for the process: the challenge goes out with
 * the device request and the matching verifier with the token request. Every network call blocks
 * the calling thread until its reply arrives.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace P2ADataLinq.Navigraph
{
    public class NavigraphAuth
    {
        private static string requestDeviceAccessUrl = "https://identity.api.navigraph.com/connect/deviceauthorization";
        private static string requestUserAccessUrl = "https://identity.api.navigraph.com/connect/token";

        /// <summary>
        /// Device authorization reply reused across polls so that each token request carries the
        /// same device code. It is cleared only when the server answers expired_token, which makes
        /// the next GetUserToken start a new device request.
        /// </summary>
        private static NavigraphDeviceAccessToken NAV_TOKEN = null;
        /// <summary>
        /// Holds the last user-facing failure text. Only GetUserAccessToken sets it and nothing
        /// here clears it, so the value may be left over from an earlier attempt.
        /// </summary>
        public static string errorMsg { get; private set; } = "";

        /// <summary>
        /// PKCE code verifier: 43 base64url characters made from 32 random bytes. HandleErrorsFirst
        /// creates it once, and it is sent only on the device-code token request.
        /// </summary>
        private static string challengeVerify = "";

        /// <summary>
        /// Base64url SHA-256 of challengeVerify's ASCII bytes, sent as code_challenge with method
        /// S256; it must stay paired with challengeVerify so the token request proves it came from
        /// the same client as the device request.
        /// </summary>
        private static string challengeVerifyEnc = "";

        /// <summary>
        /// Blocks until the user approves, rejects or lets the device code expire, returning the
        /// token on success and null otherwise with errorMsg set. The loop runs only while the
        /// reply carries an error: a reply with no error leaves it at once, and an unknown error
        /// breaks out to the access_token check. On success the refresh token is stored, so later
        /// calls go straight to the refresh path.
        /// </summary>
        public static NavigraphUserAccessToken GetUserAccessToken()
        {
            var userToken = GetUserToken();
            // interval is in seconds, so "5" gives 5000 ms; a missing interval, as on a refreshed
            // token with no device reply attached, converts to 0.
            var delay = Convert.ToInt32(userToken?.DeviceAccessToken?.interval) * 1000; // initial polling interval by Navigraph authorization server

            while (userToken != null
                && !string.IsNullOrEmpty(userToken.error))
            {
                if (userToken.error == "authorization_pending")
                {
                    // keep polling if user has not approved app yet
                    Task.Delay(delay).GetAwaiter().GetResult();
                    userToken = GetUserToken();
                }
                else if (userToken.error == "slow_down")
                {
                    // keep polling but with much slowed down if instructed by Navigraph authorization server
                    delay += 5000;
                    // Each slow_down adds 5 s and the increase applies to all later polls, so 5000
                    // ms becomes 10000 and then 15000; interval is rewritten in seconds to match,
                    // e.g. "10".
                    userToken.DeviceAccessToken.interval = (delay / 1000).ToString();
                    Task.Delay(delay).GetAwaiter().GetResult();
                    userToken = GetUserToken();
                }
                else if (userToken.error == "access_denied")
                {
                    // user rejected Navigraph P2A authorization request
                    errorMsg = "User rejected Navigraph P2A authorization!";
                    return null;
                }
                else if (userToken.error == "expired_token")
                {
                    // reset NAV_TOKEN initiating the next device auth request process
                    errorMsg = "Navigraph authorization time expired! Please try again.";
                    // Dropping the cached device reply makes the next GetUserToken call request a
                    // fresh device code instead of polling the expired one.
                    NAV_TOKEN = null;
                    return null;
                }
                else
                {
                    // Any other error ends polling, and the check below then decides the result
                    // from access_token.
                    break;
                }
            }

            // Reached on success, after an unknown error, or when a request returned nothing to
            // deserialize.
            if (userToken == null
                || string.IsNullOrEmpty(userToken.access_token))
            {
                errorMsg = "Failed to authenticate user with Navigraph login authority! Need more time for authorization in the Navigraph webpage?";
                return null;
            }

            // Once a refresh token is saved, every later GetUserToken call takes the refresh path
            // rather than device polling.
            AppSettings.NavigraphRefreshToken = userToken.refresh_token;
            return userToken;
        }

        /// <summary>
        /// Exchanges the refresh token in an existing token object for a new token, returning null
        /// when there is no token or no refresh token. The old object's device reply is carried
        /// over so GetUserAccessToken can still read its polling interval.
        /// </summary>
        public static NavigraphUserAccessToken RefreshUserToken(NavigraphUserAccessToken userToken)
        {
            if (userToken == null
                || userToken.refresh_token == null)
            {
                return null;
            }

            HandleErrorsFirst(); // make sure code verifier and code challenge exist

            var body = new List<KeyValuePair<string, string>>();
            body.Add(new KeyValuePair<string, string>("grant_type", "refresh_token"));
            body.Add(new KeyValuePair<string, string>("client_id", "YOUR_CLIENT_ID"));
            body.Add(new KeyValuePair<string, string>("client_secret", "YOUR_CLIENT_SECRET"));
            body.Add(new KeyValuePair<string, string>("refresh_token", userToken.refresh_token));

            // Create HTTP request to Navigraph for connect/token
            using (var httpClient = new HttpClient())
            {
                HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, requestUserAccessUrl);
                req.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                req.Content = new FormUrlEncodedContent(body.ToArray());
                req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

                // Blocks on the send. The body is read and deserialized whatever the status code,
                // so a JSON error reply comes back as an object with its error field set.
                var response = httpClient.SendAsync(req).Result;
                var strContent = response.Content.ReadAsStringAsync().Result;

                // deserialize
                var userAccessToken = JsonConvert.DeserializeObject<NavigraphUserAccessToken>(strContent);

                // Null when the body is empty or the JSON literal null, in which case nothing is
                // stored.
                if (userAccessToken != null)
                {
                    userAccessToken.DeviceAccessToken = userToken.DeviceAccessToken;
                    AppSettings.NavigraphRefreshToken = userAccessToken.refresh_token; // keep the latest refresh token
                }
                return userAccessToken;
            }
        }

        /// <summary>
        /// Sends the same refresh request as the other overload but from a bare refresh token
        /// string; nothing here attaches a device reply to the result.
        /// </summary>
        public static NavigraphUserAccessToken RefreshUserToken(string refreshToken)
        {
            if (string.IsNullOrEmpty(refreshToken))
            {
                return null;
            }

            HandleErrorsFirst();

            var body = new List<KeyValuePair<string, string>>();
            body.Add(new KeyValuePair<string, string>("grant_type", "refresh_token"));
            body.Add(new KeyValuePair<string, string>("client_id", "YOUR_CLIENT_ID"));
            body.Add(new KeyValuePair<string, string>("client_secret", "YOUR_CLIENT_SECRET"));
            body.Add(new KeyValuePair<string, string>("refresh_token", refreshToken));

            // Create HTTP request to Navigraph for connect/token
            using (var httpClient = new HttpClient())
            {
                HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, requestUserAccessUrl);
                req.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                req.Content = new FormUrlEncodedContent(body.ToArray());
                req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

                var response = httpClient.SendAsync(req).Result;
                var strContent = response.Content.ReadAsStringAsync().Result;

                // deserialize
                var userAccessToken = JsonConvert.DeserializeObject<NavigraphUserAccessToken>(strContent);

                if (userAccessToken != null)
                {
                    // Keeps AppSettings in step with the newest refresh token so the next
                    // GetUserToken uses it.
                    AppSettings.NavigraphRefreshToken = userAccessToken.refresh_token;
                }

                return userAccessToken;
            }
        }

        /// <summary>
        /// Performs one step of the sign-in: it makes sure NAV_TOKEN is set, prefers the refresh
        /// path whenever AppSettings holds a refresh token, and otherwise makes one device-code
        /// poll. It returns null when no device code is available. Otherwise it returns the parsed
        /// reply, which may carry an error such as authorization_pending for GetUserAccessToken to
        /// act on.
        /// </summary>
        public static NavigraphUserAccessToken GetUserToken()
        {
            if (NAV_TOKEN == null)
            {
                // This runs before the refresh check, so the first call makes a device request
                // even when a refresh token is already stored.
                NAV_TOKEN = RequestDeviceAccessToken();
            }

            if (!string.IsNullOrEmpty(AppSettings.NavigraphRefreshToken))
            {
                return RefreshUserToken(AppSettings.NavigraphRefreshToken);
            }

            var strContent = RequestUserAccessToken(NAV_TOKEN);
            if (strContent == null)
            {
                return null;
            }

            var navToken = JsonConvert.DeserializeObject<NavigraphUserAccessToken>(strContent);
            if (navToken != null)
            {
                // Attaching the cached device reply lets GetUserAccessToken read the server's
                // polling interval from the result.
                navToken.DeviceAccessToken = NAV_TOKEN;
            }
            return navToken;
        }
        /// <summary>
        /// Posts the device-code grant with the PKCE verifier and returns the raw response body, or
        /// null when there is no device code. The parameter shadows the static field of the same
        /// name, so only the passed object is used.
        /// </summary>
        private static string RequestUserAccessToken(NavigraphDeviceAccessToken NAV_TOKEN)
        {
            if (NAV_TOKEN == null
                || NAV_TOKEN.device_code == null)
            {
                return null;
            }

            HandleErrorsFirst();

            var body = new List<KeyValuePair<string, string>>();
            body.Add(new KeyValuePair<string, string>("grant_type", "urn:ietf:params:oauth:grant-type:device_code"));
            body.Add(new KeyValuePair<string, string>("device_code", NAV_TOKEN.device_code));
            body.Add(new KeyValuePair<string, string>("client_id", "YOUR_CLIENT_ID"));
            body.Add(new KeyValuePair<string, string>("client_secret", "YOUR_CLIENT_SECRET"));
            body.Add(new KeyValuePair<string, string>("scope", "openid api"));
            // Must be the verifier whose hash was sent as code_challenge in
            // RequestDeviceAccessToken; HandleErrorsFirst keeps that pair fixed.
            body.Add(new KeyValuePair<string, string>("code_verifier", challengeVerify));

            // Create HTTP request to Navigraph for connect/token
            using (var httpClient = new HttpClient())
            {
                HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, requestUserAccessUrl);
                req.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                req.Content = new FormUrlEncodedContent(body.ToArray());
                req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

                var response = httpClient.SendAsync(req).Result;

                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Sends POST request to Navigraph for connect/deviceauthorization,
        /// hence requesting device access token for P2A.
        /// Deserializes response to NavigraphDeviceAccessToken object
        /// </summary>
        internal static NavigraphDeviceAccessToken RequestDeviceAccessToken()
        {
            // Guarantees challengeVerifyEnc is set before it is sent as code_challenge below.
            HandleErrorsFirst();

            var body = new List<KeyValuePair<string, string>>();
            body.Add(new KeyValuePair<string, string>("client_id", "YOUR_CLIENT_ID"));
            body.Add(new KeyValuePair<string, string>("client_secret", "YOUR_CLIENT_SECRET"));
            body.Add(new KeyValuePair<string, string>("code_challenge", challengeVerifyEnc));
            body.Add(new KeyValuePair<string, string>("code_challenge_method", "S256"));

            using (var httpClient = new HttpClient())
            {
                HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, requestDeviceAccessUrl);
                req.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                req.Content = new FormUrlEncodedContent(body.ToArray());
                req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

                var response = httpClient.SendAsync(req).Result;

                // Deserializes whatever body comes back; callers check device_code to tell a
                // usable reply from an error.
                return JsonConvert.DeserializeObject<NavigraphDeviceAccessToken>(response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Creates the PKCE pair lazily. Once both strings are non-empty they are kept for the life
        /// of the process, so every device and token request shares one verifier and challenge.
        /// </summary>
        internal static void HandleErrorsFirst()
        {
            if (string.IsNullOrEmpty(challengeVerifyEnc) || string.IsNullOrEmpty(challengeVerify))
            {
                challengeVerify = GenerateVerifier();
                // The challenge is derived from the fresh verifier, so both are replaced together
                // and cannot get out of step.
                challengeVerifyEnc = GenerateChallenge(challengeVerify);
            }
        }

        /// <summary>
        /// 32 random bytes give 43 base64url characters: 44 base64 characters minus one '=' of
        /// padding.
        /// </summary>
        private static string GenerateVerifier()
        {
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                var bytes = new Byte[32];
                rng.GetBytes(bytes);
                return GetStringFromBytes(bytes);
            }
        }

        /// <summary>
        /// Computes the S256 challenge as the SHA-256 of the verifier's ASCII bytes; the hash is
        /// also 32 bytes and so also encodes to 43 characters.
        /// </summary>
        private static string GenerateChallenge(string challengeId)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                var encoder = Encoding.ASCII;
                byte[] bytes = encoder.GetBytes(challengeId);

                return GetStringFromBytes(sha256.ComputeHash(bytes));
            }
        }

        /// <summary>
        /// Base64url without padding: '+' becomes '-', '/' becomes '_' and '=' is dropped. For
        /// example, bytes FB FF encode to "+/8=" and come out as "-_8".
        /// </summary>
        private static string GetStringFromBytes(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).Replace("+", "-").Replace("/", "_").Replace("=", "");
        }
    }
}
