/*
 * Shows the tries of the first session of the cached sales course as a timeline of images. When
 * the page is wider than tall, the images sit in a grid of equal star columns; otherwise they go
 * into a stack inside the scroll view. On each appearance the page refreshes course data through
 * the service and then builds the timeline, and any size change rebuilds it for the new
 * orientation. Every rebuild takes a sequence number, so images finishing after a newer rebuild
 * has started are dropped. Tapping a try that is not locked opens a web page at the frontend's
 * challenge URL for that try.
 */
using SalesAcademy.Models.SalesAcademy;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IniziaAGiocarePage : ContentPage
    {
        private Orientation orientation;
        /// <summary>
        /// Set once course data has been refreshed during the current visit and cleared on
        /// disappearing, so OnAppearing refreshes at most once per visit.
        /// </summary>
        private bool _refreshed = false;
        /// <summary>
        /// Starts true and is set back to true on disappearing; OnAppearing clears it when it
        /// rebuilds, so each refresh is followed by a rebuild.
        /// </summary>
        private bool _onBack = true;
        /// <summary>
        /// Last allocated size; OnSizeAllocated compares against it so that repeated calls with an
        /// unchanged size do not rebuild the timeline.
        /// </summary>
        private double lastWidth;
        private double lastHeight;
        /// <summary>
        /// Incremented by each BuildTimeline call. Queued UI updates compare their captured value
        /// against it and discard themselves when a newer build has started.
        /// </summary>
        private int timelineBuild;

        TapGestureRecognizer tapGestureRecognizer;

        /// <summary>
        /// Resolved from DependencyService on every access rather than stored in a field.
        /// </summary>
        public ISalesAcademyService SalesAcademyService => DependencyService.Get<ISalesAcademyService>();

        public IniziaAGiocarePage()
        {
            InitializeComponent();
            // Sets an empty back-button title for pages pushed on top of this one.
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            (Application.Current as App).CurrentPage = AppPage.Iniziaagiocare;
            // The timeline is built only after the awaited update returns, so it reads
            // Settings.SalesCourse as that call left it.
            if (!_refreshed)
            {
                await RefreshCourseData();
                _refreshed = true;
                if (_onBack)
                {
                    // Ricarica per le sessioni di evaluation
                    this._onBack = false;
                    BuildTimeline();
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Resetting both flags makes the next appearance refresh and rebuild again, for
            // example when returning from the web page opened by a tap.
            this._refreshed = false;
            this._onBack = true;
        }

        private async void HandleTap(object sender)
        {
            // The command passes its CommandParameter here, which is the SalesSessionTry bound to
            // the tapped image.
            var sessionTry = sender as SalesSessionTry;
            // The path is FrontendUrl + "/challenge/gioca/" + the try ID; for example, ID 42 gives
            // FrontendUrl/challenge/gioca/42.
            var entry = new MenuEntryViewModel(
                    new MenuEntry(text: sessionTry.Description, 
                        type: "webview", 
                        path: this.SalesAcademyService.FrontendUrl + "/challenge/gioca/" + sessionTry.SessionTryID)
                );
            await Navigation.PushAsync(new WebPage(entry));
        }

        private async Task RefreshCourseData()
        {
            await this.SalesAcademyService.UpdateSalesCourse();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != lastWidth || height != lastHeight)
            {
                lastWidth = width;
                lastHeight = height;
                // A width equal to the height counts as portrait.
                if (width > height)
                {
                    ctrlTimeline.Orientation = StackOrientation.Horizontal;
                    ctrlScroll.Orientation = ScrollOrientation.Horizontal;
                    backgroundImg.Source = "bg_landscape";
                }
                else
                {
                    ctrlTimeline.Orientation = StackOrientation.Vertical;
                    ctrlScroll.Orientation = ScrollOrientation.Vertical;
                    backgroundImg.Source = "bg";
                }
                // OnAppearing also calls BuildTimeline; when both run close together, the build
                // counter discards images from the older call.
                BuildTimeline();
            }
        }

        private async void BuildTimeline()
        {
            // The build number is captured before any await, because each await in the loop can
            // interleave with another BuildTimeline call.
            var build = ++timelineBuild;
            this.grdLandscape.Children.Clear();
            this.grdLandscape.ColumnDefinitions.Clear();

            this.ctrlTimeline.Children.Clear();

            this.grdLandscape.IsVisible = false;
            this.ctrlScroll.IsVisible = true;

            if(Width > Height)
            {
                this.grdLandscape.IsVisible = true;
            }
            else
            {
                this.ctrlScroll.IsVisible = true;
            }

            if (Settings.SalesCourse != null &&
                Settings.SalesCourse.Sessions != null)
            {
                // Only the first session is shown; First throws if Sessions is empty.
                var session = Settings.SalesCourse.Sessions.First();

                 for (int k = 0; k < session.SessionTries.Count; k++)
                 {
                     var orientationCode = Width > Height ? "land" : "port";
                     var sessionTry = session.SessionTries[k];
                     var stateCode = "";
                     // EVALUATION reuses the played artwork, and any state other than ACTIVE,
                     // PLAYED or EVALUATION gets the locked artwork.
                     switch(sessionTry.State)
                     {
                         case SalesSessionTryState.ACTIVE:
                             stateCode = "active";
                             break;
                         case SalesSessionTryState.PLAYED:
                             stateCode = "played";
                             break;
                         case SalesSessionTryState.EVALUATION:
                             stateCode = "played";
                             break;
                         default:
                             stateCode = "locked";
                             break;
                     }
                     // The asset name joins the orientation, TimelineAssetCode() and the state
                     // with underscores; portrait and played with code X gives port_X_played.png.
                     // Images load one after another because each load is awaited inside the loop.
                     var data = await this.SalesAcademyService.LoadImage(string.Join("_",
                        new string[] {
                         orientationCode,
                         sessionTry.TimelineAssetCode(),
                         stateCode
                     }) + ".png");
                    // k is copied because the queued lambda runs later, and by then the shared
                    // loop variable may have moved on.
                    var column = k;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Drops this image if another BuildTimeline call has started since, so
                        // images from two builds never mix in the containers.
                        if (build != timelineBuild)
                            return;
                        // A null load still produces an Image, with no source, keeping its place.
                        // The factory creates a fresh MemoryStream each time the source is read.
                        var img = new Image { Source = data == null ? null : ImageSource.FromStream(() => { return new System.IO.MemoryStream(data); }) };

                        img.BindingContext = sessionTry;

                        if (Width > Height)
                        {
                            img.Aspect = Aspect.AspectFit;
                            // Each image gets an equal share of the page width, matching its star
                            // column; for example, 1000 wide with 4 tries gives 250 per image.
                            img.WidthRequest = this.Width / session.SessionTries.Count;
                            img.VerticalOptions = LayoutOptions.Center;

                            // One column is added per image in loop order, and Grid.SetColumn uses
                            // the copied index, so each column lines up with its try.
                            this.grdLandscape.ColumnDefinitions.Add(new ColumnDefinition
                            {
                                Width = new GridLength(1.0 / session.SessionTries.Count, GridUnitType.Star)
                            });
                            Xamarin.Forms.Grid.SetColumn(img, column);
                            this.grdLandscape.Children.Add(img);
                        }
                        else
                        {
                            this.ctrlTimeline.Children.Add(img);
                        }

                        // Only an exact LOCKED state skips the tap recognizer; every other state,
                        // including those drawn as locked, gets one.
                        if (!sessionTry.State.Equals(SalesSessionTryState.LOCKED))
                        {
                            img.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                NumberOfTapsRequired = 1,
                                Command = new Command(HandleTap),
                                CommandParameter = sessionTry
                            });
                        }
                    });

                 }
            }
        }
    }
}
