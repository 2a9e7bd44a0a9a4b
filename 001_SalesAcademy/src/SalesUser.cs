/*
 * A Json.NET mapping of the user profile. SettingsViewModel.TryLoginAsync stores it in
 * Settings.UserProfile, and Logout clears it again.
 */
using Newtonsoft.Json;

namespace SalesAcademy
{
    public class SalesUser
    {
        [JsonProperty("GroupKey")]
        public string GroupKey { get; set; }

        [JsonProperty("UserID")]
        public string UserID { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Surname")]
        public string Surname { get; set; }

        [JsonProperty("Username")]
        public string Username { get; set; }

        [JsonProperty("Photo")]
        public string Photo { get; set; }

        [JsonProperty("Avatar")]
        public string Avatar { get; set; }

        [JsonProperty("Nickname")]
        public string Nickname { get; set; }

        [JsonProperty("CourseKey")]
        public string CourseKey { get; set; }
    }
}
