/*
 * Defines the JSON shapes of user responses. AppUser and DataCheckSum share a code, message and
 * data envelope mapped by JsonProperty; in AppUser the data is a profile, in DataCheckSum a long
 * checksum. UserData has no attributes, so Json.NET matches its properties by name, ignoring case
 * when reading. Its object-typed members accept whatever JSON value arrives, including null, and a
 * missing RegistrationDate stays DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;

namespace SalesAcademy
{
    public class UserData
    {
        public string GroupKey { get; set; }
        public object CourseKey { get; set; }
        public object UserPassword { get; set; }
        public string GroupID { get; set; }
        public object CourseUrl { get; set; }
        public object SocialType { get; set; }
        public object SocialID { get; set; }
        public string UserID { get; set; }
        public string CourseID { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Username { get; set; }
        public string Photo { get; set; }
        public string Role { get; set; }
        public string Company { get; set; }
        public string VAT { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string Civic { get; set; }
        public string Province { get; set; }
        public string ZipCode { get; set; }
        public string Preference { get; set; }
        public DateTime RegistrationDate { get; set; }
        public int SocialAttemp { get; set; }
        public string TempUser { get; set; }
    }

    public class AppUser
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("data")]
        public UserData Profile { get; set; }
    }

    public class DataCheckSum
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("data")]
        public long Data { get; set; }
    }
}
