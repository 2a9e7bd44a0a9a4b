/*
 * JSON setting that holds the course's timeline type as a SalesTimelineType value.
 */
using Newtonsoft.Json;
using SalesAcademy.Models.SalesAcademy.Timeline;

namespace SalesAcademy.Models.SalesAcademy
{
    public class SalesCourseTimelineConfiguration
    {
        [JsonProperty("TimelineType")]
        public SalesTimelineType TimelineType { get; set; }
    }
}
