/*
 * Holds the game profile form state (nickname, chosen avatar, highlighted frame and a busy flag)
 * and saves it through the shared service. Changing the nickname or avatar re-evaluates the save
 * command. SetUserGameProfile checks both values, updates the nickname, then the avatar, then
 * stores the reloaded user profile in Settings and broadcasts "setmainpage". Failures are reported
 * on the "error" message and clear the busy flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SalesAcademy.Localize.Resx;
using SalesAcademy.Models.SalesAcademy;
using Xamarin.Forms;

namespace SalesAcademy
{
    public class GameProfileViewModel : BaseViewModel
    {
        private string _nickname;
        private Frame _selectedFrame;
        private UserAvatar _avatar;
        private bool _isProcessingData;
        public Command SetUserGameProfileCommand { get; }

        public string Nickname
        {
            get => _nickname;
            set => SetProperty(ref _nickname, value, onChanged: () =>
            {
                SetUserGameProfileCommand.ChangeCanExecute();
            });
        }

        /// <summary>
        /// Frame whose border marks the current selection; the page swaps border colors through it.
        /// </summary>
        public Frame SelectedFrame
        {
            get => _selectedFrame;
            set => SetProperty(ref _selectedFrame, value);
        }

        public UserAvatar Avatar
        {
            get => _avatar;
            set => SetProperty(ref _avatar, value, onChanged: () =>
            {
                SetUserGameProfileCommand.ChangeCanExecute();
            });
        }

        private ISalesAcademyService _salesAcademyService = DependencyService.Get<ISalesAcademyService>(DependencyFetchTarget.GlobalInstance);

        public GameProfileViewModel()
        {
            // Starts busy until the page has loaded the avatars.
            IsProcessingData = true;
            SetUserGameProfileCommand = new Command(async () => await SetUserGameProfile());
        }

        public void SetDefaultUserAvatar(List<UserAvatar> availablesUserAvatars)
        {
            // An empty list leaves Avatar unchanged.
            if (availablesUserAvatars.Count > 0)
                Avatar = availablesUserAvatars[0];
        }

        public bool IsProcessingData
        {
            get => _isProcessingData;
            set => SetProperty(ref _isProcessingData, value);
        }

        public async Task SetUserGameProfile()
        {
            IsProcessingData = true;

            if (string.IsNullOrEmpty(_nickname))
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", AppResources.ErrorNicknameRequested);
                IsProcessingData = false;
                return;
            }

            if (_avatar == null)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", AppResources.ErrorAvatarRequested);
                IsProcessingData = false;
                return;
            }

            try
            {
                // The avatar is sent only after the nickname update succeeds; if either returns
                // false, execution falls through to clear the busy flag with no message.
                if (await _salesAcademyService.UpdateNickname(_nickname))
                {
                    if (await _salesAcademyService.UpdateAvatar(_avatar.AvatarId))
                    {
                        Settings.UserProfile = await _salesAcademyService.GetUserInformation();

                        // Returning here keeps the busy flag on while the main page is set.
                        MessagingCenter.Send<MessageBroadcaster>(MessageBroadcaster.Instance, "setmainpage");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Send<MessageBroadcaster, string>(MessageBroadcaster.Instance, "error", ex.Message);
            }

            IsProcessingData = false;
        }
    }
}
