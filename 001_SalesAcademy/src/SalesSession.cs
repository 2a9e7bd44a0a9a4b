/*
 * A Json.NET mapping of one course session: its IDs, description, start and end dates, and its
 * tries. The order of SessionTries sets the sequential codes SalesCourse assigns.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SalesAcademy
{
    public class SalesSession
    {
        [JsonProperty("SessionTries")]
        public IList<SalesSessionTry> SessionTries { get; set; }

        [JsonProperty("SessionID")]
        public string SessionID { get; set; }

        [JsonProperty("CourseID")]
        public string CourseID { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("StartDate")]
        public DateTime StartDate { get; set; }

        [JsonProperty("EndDate")]
        public DateTime EndDate { get; set; }
    }
}
