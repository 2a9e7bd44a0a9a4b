/*
 * Course settings read from JSON: the assets URL, the avatar type, and the timeline and profile
 * settings.
 */
using Newtonsoft.Json;

namespace SalesAcademy.Models.SalesAcademy
{
    public class SalesCourseConfiguration
    {
        [JsonProperty("AssetsUrl")]
        public string AssetsUrl { get; set; }

        [JsonProperty("AvatarType")]
        public SalesCourseConfigurationAvatarType AvatarType { get; set; }

        /// <summary>
        /// Both nested settings start as new objects, so they are not null when the JSON omits them
        /// and their fields can be read directly.
        /// </summary>
        [JsonProperty("TimelineConfiguration")]
        public SalesCourseTimelineConfiguration TimelineConfiguration { get; set; } = new SalesCourseTimelineConfiguration();

        [JsonProperty("ProfileConfiguration")]
        public SalesCourseProfileConfiguration ProfileConfiguration { get; set; } = new SalesCourseProfileConfiguration();

        /// <summary>
        /// Avatars chosen among the course assets need the user to set up a game profile.
        /// </summary>
        public bool CourseNeedsOfGameProfile()
        {
            return AvatarType == SalesCourseConfigurationAvatarType.Assets;
        }
    }
}
