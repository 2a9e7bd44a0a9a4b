/*
 * A Json.NET mapping of one attempt within a session. It picks an asset code from either its
 * public code or a sequential code that is not serialized.
 */
using Newtonsoft.Json;
using SalesAcademy.Models.SalesAcademy;

namespace SalesAcademy
{
    public class SalesSessionTry
    {
        [JsonProperty("UserTry")]
        public bool UserTry { get; set; }

        [JsonProperty("Active")]
        public bool Active { get; set; }

        [JsonProperty("SessionID")]
        public string SessionID { get; set; }

        [JsonProperty("Slug")]
        public string Slug { get; set; }

        [JsonProperty("State")]
        public SalesSessionTryState State { get; set; }

        [JsonProperty("SessionTryID")]
        public string SessionTryID { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("SubTitle")]
        public string SubTitle { get; set; }

        [JsonProperty("PublicCode")]
        public string PublicCode { get; set; }

        /// <summary>
        /// Never read from or written to JSON. It stays null until
        /// SalesCourse.UpdateSessionsSequentialAssetsCodes assigns it.
        /// </summary>
        [JsonIgnore]
        public string SequentialAssetCode { get; set; }

        /// <summary>
        /// A non-empty PublicCode wins. Otherwise the sequential code is used, which may still be
        /// null. With PublicCode empty at index 1, the result is "gara2".
        /// </summary>
        public string TimelineAssetCode()
        {
            if (string.IsNullOrEmpty(this.PublicCode))
            {
                return this.SequentialAssetCode;
            }

            return this.PublicCode;
        }

        public void UpdateSequentialAssetCode(int index)
        {
            // The zero-based index becomes a one-based suffix: index 0 gives "gara1".
            this.SequentialAssetCode = $"gara{index + 1}";
        }
    }
}
