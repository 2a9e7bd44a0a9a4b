/*
 * Backs the settings screen. It shows the version and last-update time as formatted text,
 * refreshes the user and course images on Update, and clears the stored login on Logout. A single
 * progress field holds the dialog currently shown. DisposeProgress and the finally block in Update
 * close it and reset it to null, so a new one can be created. The assembly attribute above turns
 * on XAML compilation for the whole assembly.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Settings;
using SalesAcademy.Localize.Resx;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace SalesAcademy
{
    public class SettingsViewModel : BaseViewModel
    {
        IProgressDialog progress;
        ISalesAcademyService SalesAcademyService => DependencyService.Get<ISalesAcademyService>();
        public SettingsViewModel()
        {
            Title = "Settings";
            UpdateCommand = new Command(async () => await Update());
            LogoutCommand = new Command(async () => await Logout());
        }

        /// <summary>
        /// Rebuilt on each read: a bold label followed by "v{Version} b{Build}". For example,
        /// version 1.2 and build 34 give "v1.2 b34".
        /// </summary>
        public FormattedString Version
        {
            get
            {
                var version = DependencyService.Get<IVersion>();
                var formatted = new FormattedString();
                formatted.Spans.Add(new Span
                {
                    FontSize = 15,
                    FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["Font-Bold"],
                    Text = AppResources.TextVersion
                });
                formatted.Spans.Add(new Span
                {
                    FontSize = 15,
                    FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["Font-Regular"],
                    Text = $"v{version.Version} b{version.Build}"
                });
                return formatted;
            }
        }

        public FormattedString LastUpdated
        {
            get
            {
                var formatted = new FormattedString();
                formatted.Spans.Add(new Span
                {
                    FontSize = 15,
                    FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["Font-Bold"],
                    Text = AppResources.TextLastUpdate
                });
                // Settings.LastUpdated holds ticks, shown in the culture's short date and time
                // format. After Logout it is DateTime.MinValue.
                formatted.Spans.Add(new Span
                {
                    FontSize = 15,
                    FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["Font-Regular"],
                    Text = new System.DateTime(Settings.LastUpdated).ToString("g")
                });
                return formatted;
            }
        }

        public Command UpdateCommand { get; }
        public Command LogoutCommand { get; }

        /// <summary>
        /// A null user leaves the stored profile untouched and returns false.
        /// </summary>
        public async Task<bool> TryLoginAsync()
        {
            SalesUser user = await SalesAcademyService.GetUserInformation();
            if (user == null)
                return false;
            Settings.UserProfile = user;
            return true;
        }

        async Task Update()
        {
            try
            {
                var progressDialogConfig = new ProgressDialogConfig().SetTitle(AppResources.TextWait).SetIsDeterministic(false)
                    .SetMaskType(MaskType.None);
                // A dialog is only created when none is held.
                if (progress == null)
                    progress = UserDialogs.Instance.Progress(progressDialogConfig);

                IsBusy = true;
                var success = await TryLoginAsync();
                if (success)
                {
                    // The waiting dialog is closed first, which nulls the field so the download
                    // dialog below can be created.
                    DisposeProgress();

                    progressDialogConfig = new ProgressDialogConfig().SetTitle(AppResources.TextDownloadingImages).SetIsDeterministic(false)
                            .SetMaskType(MaskType.Gradient);
                    if (progress == null)
                        progress = UserDialogs.Instance.Progress(progressDialogConfig);

                    // Images are only cached when a course with sessions is stored.
                    if (Settings.SalesCourse != null && Settings.SalesCourse.Sessions != null)
                        await SalesAcademyService.CacheImages(Settings.SalesCourse);

                    DisposeProgress();

                    // The binding is told to re-read the getter so the new time shows. When login
                    // fails, nothing here is raised.
                    OnPropertyChanged(nameof(LastUpdated));
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Errors are broadcast on the "error" channel instead of propagating out of the
                // command.
                MessagingCenter.Send(MessageBroadcaster.Instance, "error", ex.Message);
            }
            finally
            {
                IsBusy = false;
                // This closes whichever dialog is still open, including the waiting one when login
                // failed.
                if (progress != null)
                {
                    progress.Hide();
                    progress.Dispose();
                    progress = null;
                }
            }

        }

        void DisposeProgress()
        {
            if (progress == null)
                return;

            progress.Hide();
            progress.Dispose();
            progress = null;
        }

        /// <summary>
        /// The stored login, profile and last-update time are cleared before "setmainpage" is sent,
        /// so whatever handles it sees the logged-out state.
        /// </summary>
        async Task Logout()
        {
            Settings.AuthResult = null;
            Settings.UserProfile = null;
            Settings.LastUpdated = DateTime.MinValue.Ticks;
            MessagingCenter.Send(MessageBroadcaster.Instance, "setmainpage");
        }
    }
}
