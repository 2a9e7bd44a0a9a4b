/*
 * Backs the profile screen with read-only views of Settings.UserProfile and Settings.SalesCourse,
 * a logout flow and the profile picture. Refresh raises change notices, then reloads the image:
 * the cached avatar asset is loaded, after being cached if missing, and a profile photo replaces
 * it when the course enables camera pictures. UploadProfilePicture reads the bytes of NewImage,
 * which callers set beforehand, and uploads them. On success it reloads the user profile and shows
 * NewImage. Errors on both image paths are sent as "error" messages through MessagingCenter rather
 * than thrown.
 */
using SalesAcademy.Models.SalesAcademy;

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;



namespace SalesAcademy
{
    public class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// The image the page shows. _newImage holds a picked picture until a successful upload
        /// copies it here.
        /// </summary>
        ImageSource _image;
        ImageSource _newImage;
        ISalesAcademyService _salesAcademyService => DependencyService.Get<ISalesAcademyService>();

        public Command LogoutCommand { get; }
        public Command UpdateFotoCommand { get; }

        /// <summary>
        /// Fixed at construction: false unless a course is cached, in which case it comes from the
        /// course's profile configuration.
        /// </summary>
        public bool IsCameraProfilePictureEnabled { get; }

        public Color UsernameColor { get; }
        public Color LogoutButtonColor { get; }

        public ProfileViewModel()
        {
            Title = "Profilo";

            IsCameraProfilePictureEnabled = false;
            if(Settings.SalesCourse != null)
            {
                IsCameraProfilePictureEnabled = Settings.SalesCourse.SalesCourseConfiguration.ProfileConfiguration.IsCameraProfilePictureEnabled;
            }

            LogoutCommand = new Command(async () => await Logout());
            // Both colors fall back to Color.Default when no course is cached.
            UsernameColor = Settings.SalesCourse?.ThemeConfiguration.GetPrimaryColor() ?? Color.Default;
            LogoutButtonColor = Settings.SalesCourse?.ThemeConfiguration.GetPrimaryColor() ?? Color.Default;
        }

        private async Task Logout()
        {
            // Uses the two-button dialog on the main page's navigation; only a confirmed choice
            // logs out.
            var result = await DialogHelper.ShowAsync("Vuoi uscire?", "Conferma", "Sì", "No", Xamarin.Forms.Application.Current.MainPage.Navigation);

            if (result)
            {
                // The device token stored under "FCM" in the application properties is passed to
                // DeleteTokenDevice before any local data is cleared.
                var token = Xamarin.Forms.Application.Current.Properties["FCM"];
                await _salesAcademyService.DeleteTokenDevice(token.ToString());
                Settings.AuthResult = null;
                Settings.UserProfile = null;
                // DateTime.MinValue.Ticks is 0.
                Settings.LastUpdated = DateTime.MinValue.Ticks;
                Settings.SalesCourse = null;

                // Both messages go out only after the settings are cleared, so subscribers see the
                // logged-out state.
                MessagingCenter.Send(MessageBroadcaster.Instance, "userLoggedOut");
                MessagingCenter.Send(MessageBroadcaster.Instance, "setmainpage");
            }
        }

        public bool NicknameExists
        {
            get
            {
                return !string.IsNullOrEmpty(Settings.UserProfile?.Nickname);
            }
        }

        public string FullName
        {
            get
            {
                // With no profile, both parts are null and the result is a single space.
                return Settings.UserProfile?.Name + " " + Settings.UserProfile?.Surname;
            }
        }

        public string Nickname
        {
            get
            {
                return Settings.UserProfile?.Nickname ?? "";
            }
        }

        public string ImgCasco
        {
            get
            {
                // For example, Avatar "3" gives "ic_avatar_foto_3".
                return "ic_avatar_foto_" + Settings.UserProfile?.Avatar ?? "";
            }
        }

        public ImageSource Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        public async Task UpdateProfileImage()
        {
            // The key is UserAvatarAssetPrefix + avatar id + ".png". The avatar is cached on first
            // use, then always loaded through the cache.
            if (!string.IsNullOrEmpty(Settings.UserProfile?.Avatar))
            {
                var cachedAvatarUrl = this._salesAcademyService.UserAvatarAssetPrefix + Settings.UserProfile?.Avatar + ".png";
                var exists = await this._salesAcademyService.ExistsCachedImage(cachedAvatarUrl);
                if (!exists)
                {
                    await this._salesAcademyService.CacheAvatarImage(new UserAvatar { AvatarId = Settings.UserProfile.Avatar });
                }
                var data = await this._salesAcademyService.LoadImage(cachedAvatarUrl);
                // A null load leaves the previous Image in place.
                if (data != null)
                {
                    Image = ImageSource.FromStream(() => { return new MemoryStream(data); });
                }
            }

            // Runs after the avatar step, so an enabled, non-empty photo overrides the avatar. The
            // string becomes an ImageSource through its implicit conversion.
            if (this.IsCameraProfilePictureEnabled && 
                Settings.UserProfile != null &&
                !string.IsNullOrEmpty(Settings.UserProfile.Photo))
            {
                Image = Settings.UserProfile.Photo;
            }
        }

        public ImageSource NewImage
        {
            get => _newImage;
            set => SetProperty(ref _newImage, value);
        }

        /// <summary>
        /// async void lets the page's OnAppearing call it without awaiting, so exceptions are
        /// caught here, where nothing else would observe them.
        /// </summary>
        public async void Refresh()
        {
            OnPropertyChanged("Image");
            OnPropertyChanged("FullName");

            try
            {
                await UpdateProfileImage();
            }
            catch (Exception e)
            {
                MessagingCenter.Send(MessageBroadcaster.Instance, "error", e.Message);
            }
        }

        public async Task UploadProfilePicture()
        {
            try
            {
                IsBusy = true;

                // Only file and stream image sources are handled; any other NewImage type uploads
                // nothing.
                if (NewImage is FileImageSource)
                {
                    var fileName = (NewImage as FileImageSource).File;
                    using (FileStream stream = File.OpenRead(fileName))
                    {
                        // The buffer is sized from Length. ReadExactlyAsync throws if the stream
                        // ends early, and that error lands in the catch below.
                        byte[] content = new byte[stream.Length];
                        await stream.ReadExactlyAsync(content, 0, (int)stream.Length);

                        // The profile is re-fetched and Image replaced only when the upload
                        // reports success; a false result leaves both unchanged.
                        if (await _salesAcademyService.UploadPictureProfile(content))
                        {
                            Settings.UserProfile = await _salesAcademyService.GetUserInformation();

                            Image = NewImage;
                        }
                    }
                }
                else if (NewImage is StreamImageSource)
                {
                    CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                    using (Stream stream = await (NewImage as StreamImageSource).Stream(cancellationTokenSource.Token))
                    {
                        byte[] content = new byte[stream.Length];
                        await stream.ReadExactlyAsync(content, 0, (int)stream.Length);

                        if (await _salesAcademyService.UploadPictureProfile(content))
                        {
                            Settings.UserProfile = await _salesAcademyService.GetUserInformation();

                            Image = NewImage;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessagingCenter.Send(MessageBroadcaster.Instance, "error", e.Message);
            }
            finally
            {
                // IsBusy is cleared on every path, including errors and unhandled source types.
                IsBusy = false;
            }
        }
    }
}
