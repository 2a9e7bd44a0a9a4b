/*
 * JSON model holding the identifier of the user's chosen avatar.
 */
using Newtonsoft.Json;

namespace SalesAcademy.Models.SalesAcademy
{
    public class UserAvatar
    {
        [JsonProperty("AvatarId")]
        public string AvatarId { get; set; }
    }
}
