/*
 * Maps the JSON fields "access_token" and "expires_in" (a lifetime in seconds) onto properties for
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace TorleLin.Data.MyAccount
{
    public class TokenResult
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "expires_in")]
        public int ExpiresInSeconds { get; set; }

    }
}
