/*
 * Login screen logic: it checks the inputs, signs in through ISalesAcademyService, loads user and
 * course data, caches course images, and announces success or errors through MessagingCenter; the
 * register and reset links send a web page entry instead.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SalesAcademy.Localize.Resx;
using Xamarin.Forms;

namespace SalesAcademy
{
    public class LoginViewModel : BaseViewModel
    {
        string _email;
        string _password;

        public string Email { get => _email; set => SetProperty(ref _email, value); }
        public string Password { get => _password; set => SetProperty(ref _password, value); }

        public Command LoginCommand { get; }
        public Command RegistrationCommand { get; }
        public Command ResetPasswordCommand { get; }

        /// <summary>
        /// Looked up from DependencyService on each access.
        /// </summary>
        ISalesAcademyService SalesAcademyService => DependencyService.Get<ISalesAcademyService>();

        public LoginViewModel()
        {
            // Login can run only while not busy, which blocks a second tap during a login.
            LoginCommand = new Command(async () => await Login(), () => !IsBusy);
            RegistrationCommand = new Command(() => SendFrontendPage(MessageKeys.RegistrationRequired, AppResources.RegisterPageTitle, "/register"));
            ResetPasswordCommand = new Command(() => SendFrontendPage(MessageKeys.ResetPasswordRequired, AppResources.ResetPasswordPageTitle, "/reset-password"));
        }

        void SendFrontendPage(string messageKey, string title, string path)
        {
            // The path is appended to FrontendUrl as is, so a FrontendUrl ending in a slash yields
            // a double slash.
            var entry = new MenuEntryViewModel(new MenuEntry(title, "webview", SalesAcademyService.FrontendUrl + path));
            MessagingCenter.Send(MessageBroadcaster.Instance, messageKey, entry);
        }

        async Task Login()
        {
            // Email is checked before password, so with both empty only the email error is sent.
            if (string.IsNullOrEmpty(Email))
            {
                MessagingCenter.Send(MessageBroadcaster.Instance, MessageKeys.Error, AppResources.ErrorEmailRequested);
                return;
            }
            if (string.IsNullOrEmpty(Password))
            {
                MessagingCenter.Send(MessageBroadcaster.Instance, MessageKeys.Error, AppResources.ErrorPasswordRequested);
                return;
            }

            IsBusy = true;
            // Re-queries the command so bound buttons pick up the new IsBusy.
            LoginCommand.ChangeCanExecute();
            var progress = UserDialogs.Instance.Progress(new ProgressDialogConfig().SetTitle(AppResources.TextWait).SetIsDeterministic(false).SetMaskType(MaskType.Black));
            try
            {
                // Login sends its own error message when the server refuses or does not answer.
                var authResult = await SalesAcademyService.Login(Email, Password);
                if (authResult == null || string.IsNullOrEmpty(authResult.AccessToken))
                    return;

                // Stored before the update call and cleared if that call fails, so a failed update
                // leaves no stored login.
                Settings.AuthResult = authResult;
                if (!await SalesAcademyService.UpdateUserAndCourseInformations())
                {
                    Settings.AuthResult = null;
                    return;
                }

                await SalesAcademyService.CacheImages(Settings.SalesCourse);

                // The user login is announced before the main page is set.
                MessagingCenter.Send(MessageBroadcaster.Instance, MessageKeys.UserLoggedIn);
                MessagingCenter.Send(MessageBroadcaster.Instance, MessageKeys.SetMainPage);
            }
            catch (Exception)
            {
                // Any exception from the calls above becomes one generic login error.
                MessagingCenter.Send(MessageBroadcaster.Instance, MessageKeys.Error, AppResources.ErrorLoginGeneric);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the dialog closes and
                // the command is enabled again.
                progress.Hide();
                progress.Dispose();
                IsBusy = false;
                LoginCommand.ChangeCanExecute();
            }
        }
    }
}
