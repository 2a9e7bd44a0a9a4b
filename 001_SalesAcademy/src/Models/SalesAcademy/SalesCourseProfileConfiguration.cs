/*
 * JSON flag telling whether the course allows a camera profile picture.
 */
using Newtonsoft.Json;

namespace SalesAcademy.Models.SalesAcademy
{
    public class SalesCourseProfileConfiguration
    {
        [JsonProperty("IsCameraProfilePictureEnabled")]
        public bool IsCameraProfilePictureEnabled { get; set; }
    }
}
