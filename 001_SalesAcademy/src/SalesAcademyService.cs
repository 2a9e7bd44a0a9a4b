/*
 * Talks to the course backend over HTTP for the signed-in user, keeps the results in Settings, and
 * caches the course's image assets in local storage. Authorized calls read the bearer token from
 * Settings.AuthResult, so Login's result has to be stored there first.
 * UpdateUserAndCourseInformations stores Settings.UserProfile, whose CourseKey feeds _courseKey in
 * every course URL, and then has UpdateSalesCourse build and store Settings.SalesCourse. The image
 * methods read Settings.SalesCourse for their asset root. Every API call shares one HttpClient,
 * whose default headers each method clears and rebuilds. Failures mostly become an "error" message
 * plus a null or false result, though a few methods let exceptions reach the caller.
 */
using System;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SalesAcademy.Models;
using SalesAcademy.Localize.Resx;
using System.Net.Http;
using System.IO;
using Xamarin.Forms;
using System.Collections.Generic;
using SalesAcademy.Models.SalesAcademy;
using SalesAcademy.Models.SalesAcademy.ThemeConfiguration;
using SalesAcademy.Models.SalesAcademy.Timeline;

namespace SalesAcademy
{
    public class SalesAcademyService : ISalesAcademyService
    {
        /// <summary>
        /// Read from Settings on every access, but the constructor uses it only once to set
        /// BaseAddress, so a later change to ServerUrl moves ImagesUrl and not the relative API
        /// calls.
        /// </summary>
        private static string _apiServer => Settings.ServerUrl;

        public string FrontendUrl
        {
            get
            {
                return Settings.FrontendUrl;
            }
        }
        /// <summary>
        /// Read from Settings.UserProfile on every access, so UserProfile must be set before any
        /// course URL is built. It is also the subfolder that theme and image lookups try before
        /// the shared asset root.
        /// </summary>
        public static string _courseKey
        {
            get
            {
                return Settings.UserProfile.CourseKey.ToString() ?? "";
            }
        }
        /// <summary>
        /// Fallback asset root that CourseAssetsUrl uses when the course configuration has no
        /// AssetsUrl; with FrontendUrl F it yields F + "/custom/course_configuration".
        /// </summary>
        public string FrontendImagesUrl
        { 
            get 
            { 
                return FrontendUrl + "/custom/course_configuration"; 
            } 
        }
        /// <summary>
        /// Server root, then "/shared/", then the current course key, rebuilt on each read so it
        /// follows changes to either setting.
        /// </summary>
        public string ImagesUrl { 
            get 
            { 
                return _apiServer + "/shared/" + _courseKey; 
            } 
        }

        /// <summary>
        /// Prefix of the local cache names that CacheAvatarImage writes; code that reads avatars
        /// from the cache must use the same prefix, as in "user_avatar_7.png" for avatar id 7.
        /// </summary>
        public string UserAvatarAssetPrefix {
            get
            {
                return "user_avatar_";
            }
        }


        /// <summary>
        /// Has a BaseAddress, so the "/api/..." and "/auth/..." paths resolve against the server;
        /// the theme fetch passes full URLs, which override it.
        /// </summary>
        private HttpClient _apiClient;
        /// <summary>
        /// Has no BaseAddress and no default headers; CacheRemoteImage always hands it absolute
        /// asset URLs.
        /// </summary>
        private HttpClient _imagesClient;

        /// <summary>
        /// The serializer is kept and reused by most JSON reads. The cache provider is the global
        /// DependencyService instance, shared with the rest of the app.
        /// </summary>
        public SalesAcademyService()
        {
            _serializer = new JsonSerializer();
            cacher = Xamarin.Forms.DependencyService.Get<ICacheProvider>(DependencyFetchTarget.GlobalInstance);

            // UriKind.Absolute makes construction throw if Settings.ServerUrl is not an absolute
            // URL, so the server setting must be valid before this service is created.
            Uri hostUri = new Uri(_apiServer, UriKind.Absolute);
            _apiClient = new HttpClient { BaseAddress = hostUri };
            _imagesClient = new HttpClient();
        }

        private JsonSerializer _serializer;
        private ICacheProvider cacher;

        ///////
        /// Fetch current user and course informations and update/store all data
        ///////
        public async Task<Boolean> UpdateUserAndCourseInformations()
        {
            // The user is fetched and stored first because the course requests read _courseKey
            // from Settings.UserProfile. A null user is turned into an exception so it ends in the
            // same catch. The method still returns true when the course refresh fails, since
            // UpdateSalesCourse has already sent its own error message.
            try
            {
                SalesUser salesUser = await GetUserInformation();
                if (salesUser == null)
                {
                    throw new Exception("Error fetching user data");
                }
                Settings.UserProfile = salesUser;
                bool updated = await UpdateSalesCourse();
                if (updated)
                {
                    // Local time in ticks, written only when the course refresh succeeded, so it
                    // marks the last complete course download.
                    Settings.LastUpdated = DateTime.Now.Ticks;
                }
                return true;
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
                return false;
            }
        }

        public async Task<SalesUser> GetUserInformation()
        {
            try
            {
                // The client is shared, so headers from the previous call are cleared first.
                // Without this, Add would append a second Authorization value, and a token from an
                // earlier call could ride along.
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                // POST with no body. A non-success status throws HttpRequestException at
                // EnsureSuccessStatusCode, and the catch rethrows it, so callers of this method
                // must handle failures themselves.
                var response = await _apiClient.PostAsync("/api/frontendusers/information", null);

                response.EnsureSuccessStatusCode();

                using (var stream = await response.Content.ReadAsStreamAsync())
                using (StreamReader readStream = new StreamReader(stream))
                using (JsonTextReader reader = new JsonTextReader(readStream))
                {
                    return _serializer.Deserialize<SalesUser>(reader);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Course configuration comes from the stored Settings.SalesCourse, which must already be
        /// set, while the user is fetched fresh from the server. The result is true only when both
        /// exist, the course needs a game profile, and the avatar or the nickname is null or empty.
        /// Request failures propagate from GetUserInformation.
        /// </summary>
        public async Task<Boolean> UserShouldSetupGameProfile()
        {
            SalesCourseConfiguration salesCourseConfiguration = Settings.SalesCourse.SalesCourseConfiguration;
            SalesUser salesUser = await GetUserInformation();
            return salesUser != null &&
                salesCourseConfiguration != null &&
                salesCourseConfiguration.CourseNeedsOfGameProfile() &&
                (string.IsNullOrEmpty(salesUser.Avatar) || string.IsNullOrEmpty(salesUser.Nickname));
        }

        /// <summary>
        /// On any failure it sends an error message and returns null. UpdateSalesCourse then stores
        /// that null on the course, and CourseAssetsUrl later reads AssetsUrl from it, so that
        /// refresh ends in UpdateSalesCourse's catch.
        /// </summary>
        public async Task<SalesCourseConfiguration> GetSalesCourseConfiguration()
        {
            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                var response = await _apiClient.PostAsync("/api/courses/configuration/" + _courseKey, null);

                response.EnsureSuccessStatusCode();

                using (var stream = await response.Content.ReadAsStreamAsync())
                using (StreamReader readStream = new StreamReader(stream))
                using (JsonTextReader reader = new JsonTextReader(readStream))
                {
                    return _serializer.Deserialize<SalesCourseConfiguration>(reader);
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
                return null;
            }
        }



        ///////
        /// Fetch sales course data by rest api calls
        ///////
        public async Task<Boolean> UpdateSalesCourse()
        {
            // Order matters: info first, then configuration, then asset codes, then the theme,
            // whose URL comes from the configuration's AssetsUrl. Settings.SalesCourse is assigned
            // only after every step succeeds, so a failure leaves the previously stored course in
            // place and returns false with an error message.
            try
            {
                SalesCourse salesCourse = await FetchSalesCourseInformation();
                salesCourse.SalesCourseConfiguration = await GetSalesCourseConfiguration();
                salesCourse.UpdateSessionsSequentialAssetsCodes();
                SalesCourseThemeConfiguration salesCourseThemeConfiguration = await FetchSalesCourseThemeConfiguration(CourseAssetsUrl(salesCourse));
                // A missing theme becomes an empty configuration, so consumers of
                // ThemeConfiguration never see null from this path.
                salesCourse.ThemeConfiguration = salesCourseThemeConfiguration ?? new SalesCourseThemeConfiguration();
                Settings.SalesCourse = salesCourse;
                return true;
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Has no catch; HTTP and JSON errors surface in UpdateSalesCourse, which reports them.
        /// </summary>
        private async Task<SalesCourse> FetchSalesCourseInformation()
        {
            _apiClient.DefaultRequestHeaders.Clear();
            _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);
            var response = await _apiClient.PostAsync("/api/courses/information/" + _courseKey, null);

            response.EnsureSuccessStatusCode();

            using (var stream = await response.Content.ReadAsStreamAsync())
            using (StreamReader readStream = new StreamReader(stream))
            using (JsonTextReader reader = new JsonTextReader(readStream))
            {
                return _serializer.Deserialize<SalesCourse>(reader);
            }
        }


        /// <summary>
        /// Reads Settings.SalesCourse, so a course must already be stored, and fetches the user to
        /// get UserID and CourseKey. Failures of the user fetch or the upsert request are thrown to
        /// the caller. On success it returns the literal "done".
        /// </summary>
        public async Task<String> SaveTokenDevice(string FCM)
        {
            SalesCourseConfiguration salesCourseConfiguration = Settings.SalesCourse.SalesCourseConfiguration;
            SalesUser salesUser = await this.GetUserInformation();

            Guid id = Guid.Empty;
            string userIdText = salesUser.UserID.ToString();
            // When UserID's text is not a GUID, the parse error is only written to the console and
            // id stays Guid.Empty, which is still sent in the body.
            try
            {
                id = Guid.Parse(userIdText);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception:" + e);
            }
            string courseKey = salesUser.CourseKey.ToString();

            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));                

                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                // Newtonsoft keeps the anonymous type's property names as written, so the JSON
                // body has the keys userId, courseKey and FCM.
                var dataPost = new { userId = id, courseKey = courseKey, FCM = FCM };

                var json = JsonConvert.SerializeObject(dataPost);

                var response = await _apiClient.PostAsync("/api/frontendusers/upsertDeviceToken", new StringContent(json, Encoding.UTF8, "application/json"));

                response.EnsureSuccessStatusCode();

                return "done";
                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same flow and payload as SaveTokenDevice but posted to the delete endpoint, so the
        /// server gets the same user, course and token triple it stored.
        /// </summary>
        public async Task<String> DeleteTokenDevice(string FCM)
        {
            SalesCourseConfiguration salesCourseConfiguration = Settings.SalesCourse.SalesCourseConfiguration;
            SalesUser salesUser = await this.GetUserInformation();

            Guid id = Guid.Empty;
            string userIdText = salesUser.UserID.ToString();
            try
            {
                id = Guid.Parse(userIdText);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception:" + e);
            }
            string courseKey = salesUser.CourseKey.ToString();

            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                var dataPost = new { userId = id, courseKey = courseKey, FCM = FCM };

                var json = JsonConvert.SerializeObject(dataPost);

                var response = await _apiClient.PostAsync("/api/frontendusers/deleteDeviceToken", new StringContent(json, Encoding.UTF8, "application/json"));

                response.EnsureSuccessStatusCode();

                return "done";

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        ///////
        /// Fetch theme configuration from course assets folder or from global assets folder
        ///////
        private string CourseAssetsUrl(SalesCourse salesCourse)
        {
            // An empty or null AssetsUrl falls back to FrontendImagesUrl. Settings or the passed
            // course must have a non-null SalesCourseConfiguration, since it is read directly.
            return 
                !string.IsNullOrEmpty(salesCourse.SalesCourseConfiguration.AssetsUrl)
                ? salesCourse.SalesCourseConfiguration.AssetsUrl
                : FrontendImagesUrl;
        }
        private async Task<SalesCourseThemeConfiguration> FetchSalesCourseThemeConfiguration(string courseAssetsUrl)
        {
            // The root theme file is fetched first, then the course-key subfolder. When the course
            // file is missing, its null skips Merge and the root result is returned. When both are
            // missing, null is returned and UpdateSalesCourse substitutes an empty configuration.
            SalesCourseThemeConfiguration defaultSalesCourseThemeConfiguration = await FetchThemeConfiguration(courseAssetsUrl, null);

            SalesCourseThemeConfiguration salesCourseThemeConfiguration = await FetchThemeConfiguration(courseAssetsUrl, _courseKey);

            return salesCourseThemeConfiguration?.Merge(defaultSalesCourseThemeConfiguration) ?? defaultSalesCourseThemeConfiguration;
        }

        /// <summary>
        /// Example: with asset root A and subfolder K the request goes to
        /// A/K/app/courseThemeConfiguration.json; with a null subfolder it goes to
        /// A/app/courseThemeConfiguration.json. The Authorization header is cleared and not added
        /// back, so this GET carries only Accept. Any failure, such as a missing file or bad JSON,
        /// returns null without an error message, which lets either theme file be absent.
        /// </summary>
        private async Task<SalesCourseThemeConfiguration> FetchThemeConfiguration(string courseAssetsUrl, string pathSubFolder)
        {
            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                string separator = !string.IsNullOrEmpty(pathSubFolder) ? "/" : "";
                string url = (courseAssetsUrl + separator + pathSubFolder ?? "");
                var response = await _apiClient.GetAsync(url + "/app/courseThemeConfiguration.json");
                response.EnsureSuccessStatusCode();

                using (var stream = await response.Content.ReadAsStreamAsync())
                using (StreamReader readStream = new StreamReader(stream))
                using (JsonTextReader reader = new JsonTextReader(readStream))
                {
                    return _serializer.Deserialize<SalesCourseThemeConfiguration>(reader);
                }
            }
            catch (Exception originalException)
            {
                return null;
            }
        }

        /// <summary>
        /// Headers are cleared and no Authorization is added, because there is no token yet. The
        /// body nests app.type = "app" and sends an empty device_name. The result is not stored
        /// here; on failure the method sends an error message and returns null.
        /// </summary>
        public async Task<AuthResult> Login(string UserName, string Password)
        {
            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var data = new
                {
                    username = UserName,
                    password = Password,
                    device_name = "",
                    app = new
                    {
                       type = "app"
                    }
                };
                var json = JsonConvert.SerializeObject(data);

                var response = await _apiClient.PostAsync("/auth/login", new StringContent(json, Encoding.UTF8, "application/json"));

                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<AuthResult>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Downloads a remote image file, caches it in local storage and returns true if succeed
        /// </summary>
        /// <param name="filename">Remote file name</param>
        /// <param name="localfilename">Local file name</param>
        /// <returns>True if successfully downloaded.</returns>
        public async Task<bool> CacheImage(string filename, string localfilename, bool imageIsOptional = false)
        {
            bool result = false;
            try
            {
                // try first with course images folder
                bool resultCourseImage = await CacheRemoteImage(_courseKey, filename, localfilename);
                if (resultCourseImage)
                {
                    return true;
                }

                // second try for only with default root path images folder
                result = await CacheRemoteImage(null, filename, localfilename);
            }
            catch (Exception ex)
            {
            }
            // When both locations fail, one localized error naming the remote file is sent, unless
            // the caller marked the image optional, in which case false is returned silently.
            if (!result && !imageIsOptional)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", string.Format(AppResources.ErrorFileDownload, filename));
            }
            return result;
        }
        
        private async Task<bool> CacheRemoteImage(string pathSubFolder, string filename, string localfilename)
        {
            try
            {
                // The asset root comes from Settings.SalesCourse, so a course must be stored
                // before any image is cached; if it is not, the exception makes this method return
                // false.
                string courseAssetsUrl = CourseAssetsUrl(Settings.SalesCourse);
                string separator = (!string.IsNullOrEmpty(pathSubFolder)) ? "/" : "";
                string themeUrl = courseAssetsUrl + separator + pathSubFolder ?? "";

                var file = themeUrl + "/app/" + filename;
                // ConfigureAwait(false) lets the rest of the method continue off the captured
                // context, so nothing after this await should touch UI objects.
                HttpResponseMessage response = await _imagesClient.GetAsync(file)
                    .ConfigureAwait(continueOnCapturedContext: false);

                response.EnsureSuccessStatusCode();

                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    // Written to the "ImageCache" folder, the same folder LoadImage and
                    // ExistsCachedImage read, under the caller's local name rather than the remote
                    // one.
                    await cacher.SaveAsync(stream, localfilename, "ImageCache");
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Reads the cached file from "ImageCache" into a buffer sized by stream.Length, cast to
        /// int. Any failure, such as a file that was never cached, returns null.
        /// </summary>
        public async Task<byte[]> LoadImage(string filename)
        {
            try
            {
                using (var stream = await cacher.LoadAsync(filename, "ImageCache"))
                {
                    byte[] image = new byte[stream.Length];
                    await stream.ReadAsync(image, 0, (int)stream.Length);

                    return image;
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }


        /// <summary>
        /// Images are cached one at a time, and the first required failure returns false, leaving
        /// later images uncached. The drawer and home header images are required, the two timeline
        /// backgrounds are optional, and then the timeline type picks either the fixed card
        /// backgrounds or per-item path icons.
        /// </summary>
        public async Task<bool> CacheImages(SalesCourse salesCourse)
        {
            // Caching drawer image
            bool drawerImageResult = await CacheImage("images/drawer_image@3x.png", "drawer_image.png");
            if (!drawerImageResult)
            {
                return false;
            }

            // Caching menu image
            bool homeHeaderImageResult = await CacheImage("images/home_header_image@3x.png", "home_header_image.png");
            if (!homeHeaderImageResult)
            {
                return false;
            }

            // Caching timeline background images
            await CacheImage("timeline/timeline_background_image_landscape@3x.png", "timeline_background_image_landscape.png", imageIsOptional: true);
            await CacheImage("timeline/timeline_background_image_portrait@3x.png", "timeline_background_image_portrait.png", imageIsOptional: true);

            //if CARD type then cache the card background images
            if (salesCourse.SalesCourseConfiguration.TimelineConfiguration.TimelineType.Equals(SalesTimelineType.CARD))
            {
                bool timelineItemBackgroundImages = await CacheTimelineItemBackgroundImages();
                if (!timelineItemBackgroundImages)
                {
                    return false;
                }
            }
            // if PATH type then cache each item
            else if (salesCourse!=null && salesCourse.Sessions != null && ((salesCourse.Sessions.Count) > 0))
            {
                // Only the first session's tries decide which path icons are fetched.
                IList<SalesSessionTry> sessionTries = salesCourse.Sessions[0].SessionTries;
                int count = sessionTries.Count;
                // A first session with no tries has no icons to cache, which counts as success.
                if (count.Equals(0))
                {
                    return true;
                }

                for (int i = 0; i < sessionTries.Count; i++)
                {
                    string sessionTryAssetCode = sessionTries[i].TimelineAssetCode();
                    // Caching landscape path icons
                    bool resultLandscapeActive = await CacheImage("timeline/land_" + sessionTryAssetCode + "_active@3x.png", "land_" + sessionTryAssetCode + "_active.png");
                    if (!resultLandscapeActive)
                    {
                        return false;
                    }
                    bool resultLandscapePlayed = await CacheImage("timeline/land_" + sessionTryAssetCode + "_played@3x.png", "land_" + sessionTryAssetCode + "_played.png");
                    if (!resultLandscapePlayed)
                    {
                        return false;
                    }
                    bool resultLandscapeLocked = await CacheImage("timeline/land_" + sessionTryAssetCode + "_locked@3x.png", "land_" + sessionTryAssetCode + "_locked.png");
                    if (!resultLandscapeLocked)
                    {
                        return false;
                    }

                    // Caching portrait path icons
                    bool resultPortraitActive = await CacheImage("timeline/port_" + sessionTryAssetCode + "_active@3x.png", "port_" + sessionTryAssetCode + "_active.png");
                    if (!resultPortraitActive)
                    {
                        return false;
                    }
                    bool resultPortraitPlayed = await CacheImage("timeline/port_" + sessionTryAssetCode + "_played@3x.png", "port_" + sessionTryAssetCode + "_played.png");
                    if (!resultPortraitPlayed)
                    {
                        return false;
                    }
                    bool resultPortraitLocked = await CacheImage("timeline/port_" + sessionTryAssetCode + "_locked@3x.png", "port_" + sessionTryAssetCode + "_locked.png");
                    if (!resultPortraitLocked)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private async Task<bool> CacheTimelineItemBackgroundImages()
        {
            string folderPath = "timeline/itembackground";
            string remoteAssetFixedDefaultName = "background";
            string localAssetFixedDefaultName = "background";

            // Caching landscape background icons
            bool resultLandscapeActive = await CacheImage(folderPath + "/land_" + remoteAssetFixedDefaultName + "_active@3x.png", "land_" + localAssetFixedDefaultName + "_active.png");
            if (!resultLandscapeActive)
            {
                return false;
            }
            bool resultLandscapePlayed = await CacheImage(folderPath + "/land_" + remoteAssetFixedDefaultName + "_played@3x.png", "land_" + localAssetFixedDefaultName + "_played.png");
            if (!resultLandscapePlayed)
            {
                return false;
            }
            bool resultLandscapeLocked = await CacheImage(folderPath + "/land_" + remoteAssetFixedDefaultName + "_locked@3x.png", "land_" + localAssetFixedDefaultName + "_locked.png");
            if (!resultLandscapeLocked)
            {
                return false;
            }

            // Caching portrait background icons
            bool resultPortraitActive = await CacheImage(folderPath + "/port_" + remoteAssetFixedDefaultName + "_active@3x.png", "port_" + localAssetFixedDefaultName + "_active.png");
            if (!resultPortraitActive)
            {
                return false;
            }
            bool resultPortraitPlayed = await CacheImage(folderPath + "/port_" + remoteAssetFixedDefaultName + "_played@3x.png", "port_" + localAssetFixedDefaultName + "_played.png");
            if (!resultPortraitPlayed)
            {
                return false;
            }
            bool resultPortraitLocked = await CacheImage(folderPath + "/port_" + remoteAssetFixedDefaultName + "_locked@3x.png", "port_" + localAssetFixedDefaultName + "_locked.png");
            if (!resultPortraitLocked)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Avatars are cached in list order and stop at the first failure. An empty list returns
        /// true.
        /// </summary>
        public async Task<bool> CacheAvatarImages(List<UserAvatar> userAvatars)
        {
            foreach (UserAvatar userAvatar in userAvatars)
            {
                bool userAvatarInternalResult = await CacheAvatarImage(userAvatar);
                if (!userAvatarInternalResult)
                {
                    return false;
                }
            }
            return true;
        }

        public async Task<bool> CacheAvatarImage(UserAvatar userAvatar)
        {
            // Example: AvatarId 7 fetches user_avatar/ic_avatar_foto_7.png and caches it as
            // "user_avatar_7.png". Unlike the timeline images, there is no @3x suffix to strip.
            return await CacheImage("user_avatar/ic_avatar_foto_" + userAvatar.AvatarId + ".png", UserAvatarAssetPrefix + userAvatar.AvatarId + ".png");
        }

        /// <summary>
        /// Sends the bytes as base64 inside JSON, always labelled ".png" whatever they contain. Any
        /// failure returns false without an error message, so the caller has to report it.
        /// </summary>
        public async Task<Boolean> UploadPictureProfile(byte[] imageData)
        {
            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                string dataStringBase64 = Convert.ToBase64String(imageData);

                var dataPost = new { pictureBase64 = dataStringBase64, pictureExtension = ".png" };

                var json = JsonConvert.SerializeObject(dataPost);

                var response = await _apiClient.PostAsync("/api/frontendusers/picture", new StringContent(json, Encoding.UTF8, "application/json"));

                response.EnsureSuccessStatusCode();

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Multipart upload with the part name "uploadAttachment" and file name "audio.wav". Only
        /// Authorization is set, no Accept header. The response body becomes a SalesAudioFile, or
        /// null with an error message on failure.
        /// </summary>
        public async Task<SalesAudioFile> UploadAudioAnswer(byte[] fileData)
        {
            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                var multiPartForm = new MultipartFormDataContent();

                multiPartForm.Add(new ByteArrayContent(fileData, 0, fileData.Length), "uploadAttachment", "audio.wav");

               var response = await _apiClient.PostAsync("/api/sessiontries/uploadfile/" + _courseKey, multiPartForm);

                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<SalesAudioFile>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Same endpoint and part name as the audio upload, but named "video.mp4" and deserialized
        /// as a SalesVideoFile. This variant also sends an Accept header.
        /// </summary>
        public async Task<SalesVideoFile> UploadVideoAnswer(byte[] fileData)
        {
            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                var multiPartForm = new MultipartFormDataContent();

                multiPartForm.Add(new ByteArrayContent(fileData, 0, fileData.Length), "uploadAttachment", "video.mp4");

                var response = await _apiClient.PostAsync("/api/sessiontries/uploadfile/" + _courseKey, multiPartForm);

                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<SalesVideoFile>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the avatar list from the server, or null with an error message on failure. A
        /// null result must not be passed to CacheAvatarImages, whose foreach would throw.
        /// </summary>
        public async Task<List<UserAvatar>> UserAvatars()
        {
            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                var response = await _apiClient.PostAsync("/api/frontendusers/avatars", null);

                response.EnsureSuccessStatusCode();

                using (var stream = await response.Content.ReadAsStreamAsync())
                using (StreamReader readStream = new StreamReader(stream))
                using (JsonTextReader reader = new JsonTextReader(readStream))
                {
                    return _serializer.Deserialize<List<UserAvatar>>(reader);
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// True only when the HTTP status succeeds and the JSON body reports no errors. A
        /// server-side validation message becomes the text of the error broadcast.
        /// </summary>
        public async Task<Boolean> UpdateNickname(string nickname)
        {
            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                var dataPost = new { nickname = nickname };

                var json = JsonConvert.SerializeObject(dataPost);

                var response = await _apiClient.PostAsync("/api/frontendusers/nickname", new StringContent(json, Encoding.UTF8, "application/json"));

                await ValidateResponseErrorMessages(response);
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same success rule as UpdateNickname: status first, then the body's own error list.
        /// </summary>
        public async Task<Boolean> UpdateAvatar(string avatarId)
        {
            try
            {
                _apiClient.DefaultRequestHeaders.Clear();
                _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

                var dataPost = new { avatarId = avatarId };

                var json = JsonConvert.SerializeObject(dataPost);

                var response = await _apiClient.PostAsync("/api/frontendusers/avatar", new StringContent(json, Encoding.UTF8, "application/json"));

                await ValidateResponseErrorMessages(response);
            }
            catch (Exception ex)
            {

                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A 2xx response can still fail: the body is read as a ResponseResult, and if it contains
        /// errors, its message is thrown so the caller's catch broadcasts it.
        /// </summary>
        private async Task ValidateResponseErrorMessages(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();

            var resultResponse = JsonConvert.DeserializeObject<ResponseResult>(await response.Content.ReadAsStringAsync());
            if (resultResponse.ContainsErrors())
            {
                throw new Exception(resultResponse.ErrorMessage());
            }
        }

        /// <summary>
        /// Takes the local cache name, such as "drawer_image.png", not the remote path, and checks
        /// the same "ImageCache" folder the cache writes to.
        /// </summary>
        public Task<bool> ExistsCachedImage(string filename)
        {
            return cacher.Exists(filename, "ImageCache");
        }

        /// <summary>
        /// Has no catch, so HTTP and JSON failures reach the caller. Requires Settings.AuthResult
        /// and Settings.UserProfile, since it needs both the token and the course key.
        /// </summary>
        public async Task<List<MenuEntry>> FetchNavigationMenuEntries()
        {
            _apiClient.DefaultRequestHeaders.Clear();
            _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            _apiClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthResult.AccessToken);

            var response = await _apiClient.PostAsync("/api/courses/navigation/" + _courseKey, null);

            response.EnsureSuccessStatusCode();

            using (var stream = await response.Content.ReadAsStreamAsync())
            using (StreamReader readStream = new StreamReader(stream))
            using (JsonTextReader reader = new JsonTextReader(readStream))
            {
                // Uses a new default JsonSerializer instead of the shared _serializer; both are
                // created with default settings.
                return new JsonSerializer().Deserialize<List<MenuEntry>>(reader);
            }
        }
    }
}
