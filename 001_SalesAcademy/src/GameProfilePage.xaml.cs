/*
 * Lets a user choose a game profile avatar before entering the app. On appearing it asks the
 * service whether setup is still needed and, if it is not, loads the main page; otherwise it
 * fetches the avatars, caches their images and builds one tappable bordered frame per avatar. The
 * view model keeps the chosen avatar and the highlighted frame, and a tap moves the highlight
 * border to the tapped frame. Errors are sent on the "error" message instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using SalesAcademy.Models.SalesAcademy;
using SalesAcademy.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    /// <summary>
    /// Passed as the tap command parameter so the handler can restyle the frame and update the view
    /// model's avatar together.
    /// </summary>
    public class AvatarClickDTO
    {
        public Frame Frame { get; }
        public UserAvatar Avatar { get; }

        public AvatarClickDTO(Frame frame, UserAvatar avatar)
        {
            Frame = frame;
            Avatar = avatar;
        }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameProfilePage : ContentPage
    {
        private GameProfileViewModel _vm;
        private readonly Color _selectedAvatarBorderColor;
        private readonly Color _unselectedAvatarBorderColor = Color.Transparent;
        /// <summary>
        /// Resolved from DependencyService as the global instance on every access.
        /// </summary>
        public ISalesAcademyService _salesAcademyService { get { return DependencyService.Get<ISalesAcademyService>(DependencyFetchTarget.GlobalInstance); } }

        public GameProfilePage()
        {
            InitializeComponent();
            // Not awaited: the token upload runs while construction continues, and its errors are
            // broadcast inside the method.
            RefreshDeviceToken();
            // The ResourceDictionary indexer throws if the application resources lack this key.
            _selectedAvatarBorderColor = (Color)App.Current.Resources["SelectedAvatarBorderColor"];
            _vm = BindingContext as GameProfileViewModel;

        }

        protected async override void OnAppearing()
        {
            try
            {
                var load = await _salesAcademyService.UserShouldSetupGameProfile();
                if (!load)
                {
                    App.LoadMainPage();
                    return;
                }

                var userAvatars = await _salesAcademyService.UserAvatars();

                await _salesAcademyService.CacheAvatarImages(userAvatars);

                await LoadAvatars(userAvatars);

            }
            catch (Exception ex)
            {
                // Clears the busy flag so a failed load does not leave the page marked as
                // processing.
                _vm.IsProcessingData = false;
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
            }
        }

        private async Task RefreshDeviceToken()
        {
            try
            {
                // The indexer throws when no "FCM" property is stored; the catch below broadcasts
                // that as an error.
                var deviceToken = Application.Current.Properties["FCM"];

                await _salesAcademyService.SaveTokenDevice(deviceToken.ToString());
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
            }
        }

        public async Task LoadAvatars(List<UserAvatar> userAvatars)
        {
            _vm.IsProcessingData = true;

            avatarAssetContainer.Children.Clear();

            // The first avatar becomes the default before any frame is built, so its frame starts
            // highlighted.
            _vm.SetDefaultUserAvatar(userAvatars);

            foreach (var userAvatar in userAvatars)
            {
                // The asset name is the prefix plus the id plus ".png", e.g. id 7 gives
                // {prefix}7.png.
                var defaultAvatarAssetUrl = _salesAcademyService.UserAvatarAssetPrefix + userAvatar.AvatarId + ".png";
                var defaultAvatarImageData = await _salesAcademyService.LoadImage(defaultAvatarAssetUrl);

                // Frame creation is queued to the main thread while the loop continues, so frames
                // can still arrive after IsProcessingData is set false below.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var image = new Image()
                    {
                        Source = defaultAvatarImageData != null ? ImageSource.FromStream(() => new MemoryStream(defaultAvatarImageData)) : null,
                        BindingContext = userAvatar
                    };

                    var avatarTapGestureRecognizer = new TapGestureRecognizer
                    {
                        NumberOfTapsRequired = 1,
                        Command = new Command(OnAvatarClick),
                    };

                    var isSelectedAvatar = _vm.Avatar != null && _vm.Avatar.AvatarId.Equals(userAvatar.AvatarId);

                    var frame = new Frame
                    {
                        BorderColor = isSelectedAvatar ? _selectedAvatarBorderColor : _unselectedAvatarBorderColor,
                        BackgroundColor = Color.Transparent,
                        Content = image,
                        HasShadow = false,
                        HeightRequest = 75,
                        WidthRequest = 75,
                    };

                    avatarTapGestureRecognizer.CommandParameter = new AvatarClickDTO(frame, userAvatar);

                    // Records the pre-selected frame so the first tap can clear its border.
                    if (isSelectedAvatar)
                        _vm.SelectedFrame = frame;

                    avatarAssetContainer.Children.Add(frame);
                    frame.GestureRecognizers.Add(avatarTapGestureRecognizer);
                });
            }

            _vm.IsProcessingData = false;
        }

        private void OnAvatarClick(object sender)
        {
            // Removes the highlight from the previously selected frame before the new one takes
            // it.
            if (_vm.SelectedFrame != null)
            {
                _vm.SelectedFrame.BorderColor = _unselectedAvatarBorderColor;
            }

            AvatarClickDTO avatarClick = sender as AvatarClickDTO;

            _vm.Avatar = avatarClick.Avatar;
            _vm.SelectedFrame = avatarClick.Frame;

            avatarClick.Frame.BorderColor = _selectedAvatarBorderColor;
        }
    }
}
