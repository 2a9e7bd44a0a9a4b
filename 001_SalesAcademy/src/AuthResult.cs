/*
 * Holds an authentication response, mapping its snake-case and lowercase JSON keys onto properties
 * through Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;

namespace SalesAcademy
{
    public class AuthResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        [JsonProperty("username")]
        public string Username { get; set; }
        [JsonProperty("coursekey")]
        public string Coursekey { get; set; }
        [JsonProperty("courseid")]
        public string Courseid { get; set; }
    }
}
