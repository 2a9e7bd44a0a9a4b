using Newtonsoft.Json;

namespace SalesAcademy.Models
{
    /// <summary>
    /// A message of the web pages' JS bridge: the action asked for, its data and the JS function that gets the answer.
    /// </summary>
    public class Message
    {
        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }

        [JsonProperty("callback")]
        public string Callback { get; set; }
    }
}
