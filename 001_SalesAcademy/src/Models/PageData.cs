/*
 * Page content from JSON; HasContent is false when the content is null, empty or whitespace.
 */
using Newtonsoft.Json;

namespace SalesAcademy.Models
{
    public class PageData
    {
        [JsonProperty("content")]
        public string Content { get; set; }

        public bool HasContent()
        {
            return !string.IsNullOrWhiteSpace(Content);
        }
    }
}
