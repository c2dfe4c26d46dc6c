/*
 * Holds a device authorization reply, whose snake_case names match its JSON keys, and can fill
 * itself through Init.
 */
using System.Net.Http;

namespace P2ADataLinq.Navigraph
{
    public class NavigraphDeviceAccessToken
    {
        public string device_code { get; set; }
        public string verification_uri { get; set; }
        public string verification_uri_complete { get; set; }
        public string user_code { get; set; }
        public string expires_in { get; set; }
        /// <summary>
        /// Seconds between polls; GetUserAccessToken multiplies this by 1000 and may overwrite it
        /// after a slow_down reply.
        /// </summary>
        public string interval { get; set; } // polling interval after auth

        /// <summary>
        /// Requests a new device code and copies the reply into this object. It returns false and
        /// leaves the object unchanged when no device_code comes back. The reply is not stored in
        /// NavigraphAuth's cached NAV_TOKEN.
        /// </summary>
        public bool Init()
        {
            var initToken = NavigraphAuth.RequestDeviceAccessToken();
            if (initToken == null
                || initToken.device_code == null)
            {
                return false;
            }

            device_code = initToken.device_code;
            verification_uri = initToken.verification_uri;
            verification_uri_complete = initToken.verification_uri_complete;
            user_code = initToken.user_code;
            expires_in = initToken.expires_in;
            interval = initToken.interval;

            return true;
        }
    }
}
