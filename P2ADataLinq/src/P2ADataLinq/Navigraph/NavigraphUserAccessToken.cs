/*
 * Holds token response values as strings, plus a reference to a device token object. Every
 * property only reads and writes its own private field.
 */
using System.Net.Http;
using System.Web.Script.Serialization;

namespace P2ADataLinq.Navigraph
{
    public class NavigraphUserAccessToken
    {
        private string _access_token;
        private string _expires_in;
        private string _token_type;
        private string _refresh_token;
        private string _error;
        private NavigraphDeviceAccessToken _DeviceAccessToken;

        public string access_token { get => _access_token; set => _access_token = value; }
        /// <summary>
        /// This is stored as text, so any arithmetic on the expiry needs a parse first.
        /// </summary>
        public string expires_in { get => _expires_in; set => _expires_in = value; }
        public string token_type { get => _token_type; set => _token_type = value; }
        public string refresh_token { get => _refresh_token; set => _refresh_token = value; }
        public string error { get => _error; set => _error = value; }
        public NavigraphDeviceAccessToken DeviceAccessToken { get => _DeviceAccessToken; set => _DeviceAccessToken = value; }

        /// <summary>
        /// Returns false immediately without waiting or doing any other work.
        /// </summary>
        private bool WaitForAccessToken()
        {
            return false;
        }


    }
}
