/*
 * Contract for the app's backend operations: login, push token registration for the device, user
 * and course data, menu entries, media uploads, avatar and nickname updates, and a local image
 * cache.
 */
using SalesAcademy.Models.SalesAcademy;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SalesAcademy
{
    public interface ISalesAcademyService
    {
        Task<AuthResult> Login(string UserName, string Password);
        /// <summary>
        /// Save and delete both take an FCM token string and return a string result.
        /// </summary>
        Task<string> SaveTokenDevice(string FCM);
        Task<string> DeleteTokenDevice(string FCM);
        Task<SalesUser> GetUserInformation();
        Task<bool> UpdateUserAndCourseInformations();
        Task<bool> UserShouldSetupGameProfile();
        Task<List<MenuEntry>> FetchNavigationMenuEntries();
        Task<bool> UpdateSalesCourse();
        Task<bool> UploadPictureProfile(byte[] imageData);

        string ImagesUrl { get; }
        string FrontendUrl { get; }
        string UserAvatarAssetPrefix { get; }

        /// <summary>
        /// The cache members look images up by filename; the Cache methods take course or avatar
        /// models and report success as a bool.
        /// </summary>
        Task<bool> ExistsCachedImage(string filename);
        Task<byte[]> LoadImage(string filename);
        Task<bool> CacheImages(SalesCourse salesCourse);
        Task<bool> CacheAvatarImage(UserAvatar userAvatar);
        Task<bool> CacheAvatarImages(List<UserAvatar> userAvatars);
        Task<SalesAudioFile> UploadAudioAnswer(byte[] imageData);
        Task<SalesVideoFile> UploadVideoAnswer(byte[] videoData);
        Task<List<UserAvatar>> UserAvatars();
        Task<bool> UpdateNickname(string nickname);
        Task<bool> UpdateAvatar(string avatarId);


    }
}
