/*
 * Fetches the signed-in user's navigation data subscription packages from a REST endpoint and maps
 * the JSON array onto NavigraphDataPkg objects. Both retrieval methods need a token from
 * NavigraphAuth, whose access_token is sent as a bearer header. One filters the query by format
 * and status, and the other takes everything. Each blocks until the reply arrives and throws on a
 * non-success status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace P2ADataLinq.Navigraph
{
    /// <summary>
    /// JSON shape of one package; the property names match the reply's keys as written, which lets
    /// Newtonsoft bind them without attributes.
    /// </summary>
    public class NavigraphDataPkg
    {
        public string package_id { get; set; }
        public string cycle { get; set; }
        public string revision { get; set; }
        public string description { get; set; }
        public string format { get; set; }
        public string format_type { get; set; }
        public string search_strategies { get; set; }
        public List<NavigraphFileDescriptor> files { get; set; }
        public List<NavigraphAddonDescriptor> addons { get; set; }
        public string package_status { get; set; }
        public string error { get; set; }
    }

    public class NavigraphDataPkgMgr
    {
        private static string requestDataPkgUrl = "https://api.navigraph.com/v1/data/users/me/navdata_subscription";
        /// <summary>
        /// Asks only for packages in the nd-gzjson2 format whose status is new or current. It
        /// returns null without sending a request when there is no access token.
        /// </summary>
        public static List<NavigraphDataPkg> RetrieveCurrentDFDPkg(NavigraphUserAccessToken userToken)
        {
            // Return null if user token is null
            if (userToken == null
                || string.IsNullOrEmpty(userToken.access_token))
            {
                return null;
            }

            string dataPkgQuery = $"{requestDataPkgUrl}?Format=nd-gzjson2&Status=new,current";

            using (var httpClient = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, dataPkgQuery);
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userToken.access_token);
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context while this thread blocks on it.
                var response = httpClient.SendAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();

                // EnsureSuccessStatusCode throws HttpRequestException on any non-2xx reply, so an
                // error body is never deserialized into packages.
                using (HttpContent content = response.EnsureSuccessStatusCode().Content)
                {
                    var strContent = content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                    return JsonConvert.DeserializeObject<List<NavigraphDataPkg>>(strContent);
                }
            }
        }

        /// <summary>
        /// Makes the same call without query filters, so every package the endpoint lists is
        /// returned; unlike the other method, it blocks without ConfigureAwait(false).
        /// </summary>
        public static List<NavigraphDataPkg> RetrieveCurrentDataPkgs(NavigraphUserAccessToken userToken)
        {
            // Return null if user token is null
            if (userToken == null
                || string.IsNullOrEmpty(userToken.access_token))
            {
                return null;
            }

            using (var httpClient = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, requestDataPkgUrl);
                request.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");

                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userToken.access_token);
                var response = httpClient.SendAsync(request).GetAwaiter().GetResult();

                using (HttpContent content = response.EnsureSuccessStatusCode().Content)
                {
                    var strContent = content.ReadAsStringAsync().GetAwaiter().GetResult();

                    return JsonConvert.DeserializeObject<List<NavigraphDataPkg>>(strContent);
                }
            }
        }
    }
}
