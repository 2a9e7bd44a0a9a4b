/*
 * Registers the app's services, chooses which page is shown, turns menu and account messages into
 * navigation, and refreshes course data each time the app starts or resumes. The constructor shows
 * IntroPage. SetMainPage then swaps in the login or game-profile stack, and LoadMainPage installs
 * the RootPage shell, whose detail page is replaced on each menu selection. Message handlers exist
 * only between OnStart or OnResume and OnSleep. CurrentPage records which screen is showing: pages
 * set it, and navigation checks it so the page already on screen is not rebuilt.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using SalesAcademy.Localize.Resx;
using SalesAcademy.Services;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    public partial class App : Application
    {
        /// <summary>
        /// Always returns null; nothing stores a value behind it.
        /// </summary>
        public static IDictionary<string, string> LoginParameters
        {
            get
            {
                return null;
            }
        }

        public List<MenuEntryViewModel> MenuEntries { get; private set; }

		public string ClassificaPosition { get; set; }

        private AppPage _currentPage;
        /// <summary>
        /// The setter sends "message_navigated" only when the value actually changes, so a page
        /// that sets the same value again on each appearance sends nothing.
        /// </summary>
        public AppPage CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    MessagingCenter.Send<MessageBroadcaster>(MessageBroadcaster.Instance, "message_navigated");
                }
            }
        }
        /// <summary>
        /// Maps each native menu target to its page type. navigateToNativePage creates pages from
        /// it with Activator, so every listed type needs a public parameterless constructor, and a
        /// target that was never added throws KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<AppPage, Type> nativePageMap = new Dictionary<AppPage, Type>();

        /// <summary>
        /// A single hash object used by RefreshState; both hashes are computed one after the other
        /// inside the same task.
        /// </summary>
        private readonly SHA1 sha1 = SHA1.Create();
        /// <summary>
        /// Holds the progress dialog that RefreshState is showing, or null; DisposeProgress is the
        /// only place that clears it.
        /// </summary>
        private IProgressDialog progress;

        /// <summary>
        /// The services are registered before the push service is resolved and Init is called on
        /// it. SetInitialPage runs last, after nativePageMap has been filled.
        /// </summary>
        public App()
        {
            Barrel.ApplicationId = "Daldaro Training";
            MenuEntries = new List<MenuEntryViewModel>();
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

            // The culture comes from the platform ILocalize service only on Android and iOS; on
            // other platforms AppResources keeps its default culture.
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                AppResources.Culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }

            InitializeComponent();

            DependencyService.Register<OneSignalPushNotificationService>();
            DependencyService.Register<SalesAcademyService>();
            DependencyService.Register<FileCacheProvider>();
            DependencyService.Register<MenuService>();

            DependencyService.Get<IPushNotificationService>().Init();

            initializeNativePageMap();

            SetInitialPage();
        }

        /// <summary>
        /// Called once from the constructor; a second call would throw, because Dictionary.Add
        /// rejects duplicate keys.
        /// </summary>
        private void initializeNativePageMap()
        {
            nativePageMap.Add(AppPage.Home, typeof(HomePage));
            nativePageMap.Add(AppPage.Iniziaagiocare, typeof(IniziaAGiocarePage));
            nativePageMap.Add(AppPage.CardTimelinePage, typeof(CardTimelinePage));
            nativePageMap.Add(AppPage.Impostazioni, typeof(SettingsPage));
            nativePageMap.Add(AppPage.Profilo, typeof(ProfilePage));
        }

        /// <summary>
        /// Wraps IntroPage in a themed navigation bar and replaces whatever MainPage was set
        /// before.
        /// </summary>
        public static void SetInitialPage()
        {
            Current.MainPage = NewNavigationPage(new IntroPage());
        }

        /// <summary>
        /// Shows LoginPage when no AuthResult is stored. Otherwise it shows GameProfilePage with
        /// fixed bar colours from the app resources instead of the course theme. The "setmainpage"
        /// message also calls this.
        /// </summary>
        public static void SetMainPage()
        {
            if (!Settings.IsLoggedIn)
            {
                Current.MainPage = NewNavigationPage(new LoginPage());
            } else
            {
                Current.MainPage = NewNavigationPage(new GameProfilePage(), (Color)Current.Resources["GameProfilePageBarBackgroundColor"], (Color)Current.Resources["GameProfilePageBarTextColor"]);
            }
        }

        /// <summary>
        /// Puts the menu in the master and HomePage in the first detail. From here on MainPage is a
        /// MasterDetailPage, which the "message_menuselected" handler and navigateToNewPage both
        /// depend on.
        /// </summary>
        public static void LoadMainPage()
        {
            Current.MainPage = new RootPage
            {
                Master = new MenuPage
                {
                    IconImageSource = "ic_navbar_toggle",
                },
                Detail = NewNavigationPage(new HomePage()),
            };
        }

        /// <summary>
        /// Bar colours start from the PrimaryDark and HeaderTextColor resources. The stored course
        /// theme replaces them only when both the course and its ThemeConfiguration exist.
        /// </summary>
        private static NavigationPage NewNavigationPage(ContentPage contentPage)
        {
            Color BarBackground = (Color)Current.Resources["PrimaryDark"];
            Color BarText = (Color)Current.Resources["HeaderTextColor"];

            if (Settings.SalesCourse != null && Settings.SalesCourse.ThemeConfiguration != null)
            {
                BarBackground = Settings.SalesCourse.ThemeConfiguration.GetNavigationBarBackgroundColor();
                BarText = Settings.SalesCourse.ThemeConfiguration.GetNavigationBarTextColor();
            }

            return NewNavigationPage(contentPage, BarBackground, BarText);
        }

        private static NavigationPage NewNavigationPage(ContentPage contentPage, Color BarBackgroundColor, Color BarTextColor)
        {
            var navigationPage = new NavigationPage(contentPage)
            {
                BarBackgroundColor = BarBackgroundColor,
                BarTextColor = BarTextColor,
            };
            return navigationPage;
        }

        /// <summary>
        /// Subscribes before the refresh starts, so messages sent while the refresh runs reach
        /// their handlers.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            SubscribeEvents();
            RefreshState();
        }

        /// <summary>
        /// Removes all message handlers while the app sleeps; OnResume adds them again, so each
        /// resume starts with no subscriptions.
        /// </summary>
        protected override void OnSleep()
        {
            base.OnSleep();
            UnsubscribeEvents();
        }

        /// <summary>
        /// Sends "applicationresume" after resubscribing and before the refresh starts.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            SubscribeEvents();
            MessagingCenter.Send<MessageBroadcaster>(MessageBroadcaster.Instance, "applicationresume");
            RefreshState();
        }

        /// <summary>
        /// Resolved from DependencyService on every access rather than kept in a field.
        /// </summary>
        private ISalesAcademyService SalesAcademyService
        {
            get { return DependencyService.Get<ISalesAcademyService>(); }
        }

        /// <summary>
        /// Re-downloads images only when the course content has changed. Returns at once if there
        /// is no stored course, no auth result or no service. The course is serialised to JSON
        /// before and after UpdateUserAndCourseInformations, and each byte array is hashed with
        /// SHA-1 into a 40-character hex string. Equal strings mean the JSON is identical, and
        /// nothing further happens. Any exception closes the dialog and is swallowed, so failures
        /// never reach the caller.
        /// </summary>
        private async void RefreshState()
        {
            if (Settings.SalesCourse == null || Settings.AuthResult == null || SalesAcademyService == null)
            {
                return;
            }

            try
            {
                byte[] oldBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Settings.SalesCourse));

                await SalesAcademyService.UpdateUserAndCourseInformations();

                byte[] newBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Settings.SalesCourse));

                bool update = false;

                await Task.Run(() =>
                {
                    // BitConverter produces pairs such as "3F-A0-…"; removing the dashes leaves
                    // plain hex for the comparison.
                    string oldHash = BitConverter.ToString(sha1.ComputeHash(oldBytes, 0, oldBytes.Length)).Replace("-", "");
                    string newHash = BitConverter.ToString(sha1.ComputeHash(newBytes, 0, newBytes.Length)).Replace("-", "");
                    update = !(oldHash == newHash);
                });

                if (update)
                {
                    // Closes any dialog left from an earlier refresh, which leaves progress null
                    // so a new dialog is created below.
                    DisposeProgress();

                    var config = new ProgressDialogConfig()
                       .SetTitle(AppResources.TextDownloadingImages)
                       .SetIsDeterministic(false)
                       .SetMaskType(MaskType.Black);
                    if (progress == null)
                    {
                        progress = UserDialogs.Instance.Progress(config);
                    }

                    // Images are cached only when the updated course has sessions; the dialog is
                    // closed either way.
                    if (Settings.SalesCourse != null && Settings.SalesCourse.Sessions != null)
                    {
                        await SalesAcademyService.CacheImages(Settings.SalesCourse);
                    }

                    DisposeProgress();
                }
            }
            catch (Exception)
            {
                // something went wrong
                DisposeProgress();
            }
        }

        private void DisposeProgress()
        {
            if (progress == null)
            {
                return;
            }

            progress.Hide();
            progress.Dispose();
            progress = null;
        }

        private void SubscribeEvents()
        {
            // Acts only while MainPage is the RootPage shell. It marks the chosen entry as
            // selected, swaps the detail page according to the entry type, then closes the menu.
            MessagingCenter.Subscribe<MessageBroadcaster, MenuEntryViewModel>(this, "message_menuselected",
                (m, menu) =>
                {
                    if (MainPage is MasterDetailPage)
                    {
                        var masterDetailPage = (MasterDetailPage)MainPage;

                        // Selection flags change only for entries held in MenuEntries, and only
                        // the first entry already flagged is cleared. An entry that is not in the
                        // list still navigates.
                        if (MenuEntries.FirstOrDefault(i => i == menu) != null)
                        {
                            MenuEntryViewModel currentlySelectedMenu = MenuEntries.Where(i => i.IsSelected).FirstOrDefault();
                            if (currentlySelectedMenu != null && currentlySelectedMenu != menu)
                            {
                                currentlySelectedMenu.IsSelected = false;
                            }
                            menu.IsSelected = true;
                        }

                        // Type is compared in lower case, so "WebView" and "webview" both match.
                        // "container" and unknown types only close the menu.
                        switch (menu.Entry.Type.ToLower())
                        {
                            case "webview":
                                // If a web page is already showing, it receives the new entry
                                // instead of being replaced. The cast assumes the detail is a
                                // NavigationPage whose top page is that WebPage.
                                if (CurrentPage != AppPage.Web)
                                {
                                    navigateToNewPage(new WebPage(menu));
                                }
                                else
                                {
                                    ((WebPage)(((NavigationPage)masterDetailPage.Detail).CurrentPage)).SetMenuEntry(menu);
                                }
                                break;

                            case "nativepage":
                                // Path is matched case-sensitively; an unknown path leaves the
                                // detail as it is.
                                switch (menu.Entry.Path)
                                {
                                    case "home":
                                        navigateToNativePage(AppPage.Home);
                                        break;
                                    case "timeline":
                                        navigateToNativePage(AppPage.CardTimelinePage);
                                        break;
                                    case "settings":
                                        navigateToNativePage(AppPage.Impostazioni);
                                        break;
                                    case "profile":
                                        navigateToNativePage(AppPage.Profilo);
                                        break;
                                }
                                break;
                            case "container":
                                // container of sub-items
                                break;
                            default:
                                break;
                        }
                        masterDetailPage.IsPresented = false;
                    }
                });

            // Registration and password reset push a WebPage onto the main page's navigation stack
            // instead of replacing the detail.
            MessagingCenter.Subscribe<MessageBroadcaster, MenuEntryViewModel>(this, "message_registration_required", (m, registrationMenuEntryModel) =>
            {
                MainPage.Navigation.PushAsync(new WebPage(registrationMenuEntryModel));
            });

            MessagingCenter.Subscribe<MessageBroadcaster, MenuEntryViewModel>(this, "message_resetpassword_required", (m, menuEntryViewModel) =>
            {
                MainPage.Navigation.PushAsync(new WebPage(menuEntryViewModel));
            });

            MessagingCenter.Subscribe<MessageBroadcaster, string>(this, "error", (m, p) =>
            {
                // Shows the dialog on the main thread, whichever thread sent the error.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DialogHelper.ShowAsync(p, AppResources.MessageErrorTitle, AppResources.ButtonOKText, MainPage.Navigation);
                });
            });

            MessagingCenter.Subscribe<MessageBroadcaster>(this, "setmainpage", m =>
            {
                SetMainPage();
            });

            // Login and logout turn push notifications for the user on and off.
            MessagingCenter.Subscribe<MessageBroadcaster>(this, "userLoggedIn", (obj) =>
            {
                DependencyService.Get<IPushNotificationService>().EnableUser();
            });

            MessagingCenter.Subscribe<MessageBroadcaster>(this, "userLoggedOut", (obj) =>
            {
                DependencyService.Get<IPushNotificationService>().DisableUser();
            });
        }

        /// <summary>
        /// Removes the seven subscriptions made in SubscribeEvents. Each call uses the same type
        /// arguments as its Subscribe, because MessagingCenter matches on them.
        /// </summary>
        private void UnsubscribeEvents()
        {
            MessagingCenter.Unsubscribe<MessageBroadcaster, string>(this, "error");
            MessagingCenter.Unsubscribe<MessageBroadcaster>(this, "setmainpage");
            MessagingCenter.Unsubscribe<MessageBroadcaster, MenuEntryViewModel>(this, "message_menuselected");
            MessagingCenter.Unsubscribe<MessageBroadcaster, MenuEntryViewModel>(this, "message_registration_required");
            MessagingCenter.Unsubscribe<MessageBroadcaster, MenuEntryViewModel>(this, "message_resetpassword_required");
            MessagingCenter.Unsubscribe<MessageBroadcaster>(this, "userLoggedIn");
            MessagingCenter.Unsubscribe<MessageBroadcaster>(this, "userLoggedOut");
        }

        /// <summary>
        /// Does nothing when the target is already CurrentPage, so choosing the screen already
        /// shown does not rebuild it.
        /// </summary>
        private void navigateToNativePage(AppPage newPage)
        {
            if (CurrentPage != newPage)
            {
                navigateToNewPage((ContentPage)Activator.CreateInstance(nativePageMap[newPage]));
            }
        }

        /// <summary>
        /// Replaces the whole detail with a new themed navigation stack, which drops any pages
        /// pushed onto the old one. The cast throws unless MainPage is a MasterDetailPage.
        /// </summary>
        private void navigateToNewPage(ContentPage contentPage)
        {
            ((MasterDetailPage)MainPage).Detail = NewNavigationPage(contentPage);
        }
    }
}
