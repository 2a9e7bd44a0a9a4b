/*
 * Stores the course, user profile, auth result and menu entries as JSON strings in the platform
 * settings store, plus plain values for the last update time and server addresses. Each object
 * property keeps its deserialised value in a static field, so after the first read it returns the
 * same instance without touching storage. Changes to that instance are saved only when it is
 * assigned back. An empty or missing stored value is not cached and is read again on the next
 * access.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using MonkeyCache.FileStore;

namespace SalesAcademy
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Storage keys: if a key changes, values saved under the old key can no longer be read
        /// back.
        /// </summary>
        private const string SalesCourseIdKey = "salescourse";
        private const string UserProfileIdKey = "profile";
        private const string AuthResultKey = "authresult";
        private const string NavigationDrawerEntriesKey = "navigationDrawerEntries";
        private static readonly long ChecksumDefault = default(long);

        private const string LastUpdatedKey = "lastupdatedkey";
        private const string ServerUrlKey = "serverurl";
        private const string FrontendUrlKey = "frontendurl";

        private static SalesCourse _salesCourse;
        private static SalesUser _userProfile;
        private static AuthResult _authResult;
        private static List<MenuEntry> _navigationDrawerEntries;

        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static SalesCourse SalesCourse
        {
            get
            {
                if (_salesCourse != null) return _salesCourse;

                var value = AppSettings.GetValueOrDefault(SalesCourseIdKey, null);
                if (!string.IsNullOrEmpty(value))
                {
                    _salesCourse = JsonConvert.DeserializeObject<SalesCourse>(value);
                    // Runs only for a course loaded from storage, not for one assigned through the
                    // setter.
                    _salesCourse.UpdateSessionsSequentialAssetsCodes();
                }

                return _salesCourse;
            }
            set
            {
                _salesCourse = value;
                // Assigning null clears the cached course and stores null instead of the JSON text
                // "null".
                var serialized = value == null ? null : JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(SalesCourseIdKey, serialized);
            }
        }

        public static SalesUser UserProfile
        {
            get
            {
                if (_userProfile != null) return _userProfile;

                var value = AppSettings.GetValueOrDefault(UserProfileIdKey, string.Empty);
                if (!string.IsNullOrEmpty(value))
                {
                    _userProfile = JsonConvert.DeserializeObject<SalesUser>(value);
                }
                return _userProfile;
            }
            set
            {
                _userProfile = value;
                // Assigning null stores the JSON text "null", which the getter deserialises back
                // to null.
                AppSettings.AddOrUpdateValue(UserProfileIdKey, JsonConvert.SerializeObject(value));
            }
        }

        public static AuthResult AuthResult
        {
            get
            {
                if (_authResult != null) return _authResult;

                var value = AppSettings.GetValueOrDefault(AuthResultKey, string.Empty);
                if (!string.IsNullOrEmpty(value))
                {
                    _authResult = JsonConvert.DeserializeObject<AuthResult>(value);
                }

                return _authResult;
            }
            set
            {
                _authResult = value;
                // As with UserProfile, assigning null stores "null", which reads back as null, so
                // IsLoggedIn becomes false.
                AppSettings.AddOrUpdateValue(AuthResultKey, JsonConvert.SerializeObject(value));
            }
        }

        /// <summary>
        /// Not stored itself; it is true whenever AuthResult is non-null, including an auth result
        /// restored from storage.
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return AuthResult != null; }
        }

        public static long LastUpdated
        {
            get
            {
                // Stored as ticks; when nothing has been saved it is DateTime.MinValue.Ticks,
                // which is 0.
                return AppSettings.GetValueOrDefault(LastUpdatedKey, DateTime.MinValue.Ticks);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LastUpdatedKey, value);
            }
        }

        public static string ServerUrl
        {
            // The fallback address applies only while nothing has been stored under the key; the
            // same holds for FrontendUrl.
            get { return AppSettings.GetValueOrDefault(ServerUrlKey, "https://backoffice.example"); }
            set { AppSettings.AddOrUpdateValue(ServerUrlKey, value); }
        }

        public static string FrontendUrl
        {
            get { return AppSettings.GetValueOrDefault(FrontendUrlKey, "https://frontend.example"); }
            set { AppSettings.AddOrUpdateValue(FrontendUrlKey, value); }
        }

        public static List<MenuEntry> MenuEntries
        {
            get
            {
                if (_navigationDrawerEntries != null) return _navigationDrawerEntries;

                var value = AppSettings.GetValueOrDefault(NavigationDrawerEntriesKey, string.Empty);
                if (!string.IsNullOrEmpty(value))
                {
                    _navigationDrawerEntries = JsonConvert.DeserializeObject<List<MenuEntry>>(value);
                }

                return _navigationDrawerEntries;
            }
            set
            {
                _navigationDrawerEntries = value;
                AppSettings.AddOrUpdateValue(NavigationDrawerEntriesKey, JsonConvert.SerializeObject(value));
                // Listeners receive "menuupdated" only after the new list has been cached and
                // persisted.
                MessagingCenter.Send(MessageBroadcaster.Instance, "menuupdated");
            }
        }
    }
}
