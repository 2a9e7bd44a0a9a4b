/*
 * Shows the first session of the stored sales course as two timelines of session tries, one for
 * tries still to play and one for tries already played, and opens a web page for a tapped try.
 * Each appearance refreshes course data through the service and then rebuilds the timeline, and a
 * change of size reloads the background for the new orientation and rebuilds too. Every build
 * takes a new number from a counter, and drawn items are added on the main thread only while that
 * number is still the latest. A slower build that has been overtaken therefore never mixes its
 * items into a newer one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SalesAcademy.Localize.Resx;
using SalesAcademy.Models.SalesAcademy;
using SalesAcademy.Views.Timeline;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardTimelinePage : ContentPage
    {
        /// <summary>
        /// Taken from the BindingContext set by the XAML; it supplies the background color, the
        /// text colors and the visibility flags used below.
        /// </summary>
        private CardTimelineViewModel _vm;
        /// <summary>
        /// _refreshed makes the refresh run only once per appearance, and _onBack lets that same
        /// appearance rebuild after the refresh; OnDisappearing resets both for the next visit.
        /// </summary>
        private bool _refreshed = false;
        private bool _onBack = true;
        /// <summary>
        /// Last allocated size; OnSizeAllocated acts only when it differs, because layout can
        /// report the same size repeatedly.
        /// </summary>
        private double lastWidth;
        private double lastHeight;
        /// <summary>
        /// Build counter: each BuildTimeline increments it, and queued item additions compare their
        /// captured value with it to drop work from older builds.
        /// </summary>
        private int timelineBuild;

        /// <summary>
        /// Resolved from DependencyService as the global instance on every access.
        /// </summary>
        public ISalesAcademyService SalesAcademyService { get { return DependencyService.Get<ISalesAcademyService>(DependencyFetchTarget.GlobalInstance); } }

        public CardTimelinePage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");

            // Section headers are upper-cased in code after InitializeComponent has applied the
            // XAML text.
            toPlaySessionsTitle.Text = toPlaySessionsTitle.Text.ToUpper();
            noSessionsToPlay.Text = noSessionsToPlay.Text.ToUpper();

            playedSessionsTitle.Text = playedSessionsTitle.Text.ToUpper();

            _vm = BindingContext as CardTimelineViewModel;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            (App.Current as App).CurrentPage = AppPage.CardTimelinePage;

            if (!_refreshed)
            {
                // Awaited so the rebuild below starts only after the service update has completed.
                await RefreshCourseData();
                _refreshed = true;

                if (_onBack)
                {
                    _onBack = false;
                    BuildTimeline();
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _refreshed = false;
            _onBack = true;
        }

        async void HandleTap(object sender)
        {
            var currentSalesSessionTry = sender as SalesSessionTry;
            // The target URL is built from the frontend base and the try id, e.g. try 42 gives
            // {FrontendUrl}/challenge/gioca/42.
            var entry = new MenuEntry(currentSalesSessionTry.Description, "webview", $"{SalesAcademyService.FrontendUrl}/challenge/gioca/{currentSalesSessionTry.SessionTryID}");

            await Navigation.PushAsync(new WebPage(new MenuEntryViewModel(entry)));
        }

        private async Task RefreshCourseData()
        {
            await SalesAcademyService.UpdateSalesCourse();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != lastWidth || height != lastHeight)
            {
                lastWidth = width;
                lastHeight = height;

                // Not awaited, so the background loads while the timeline rebuilds; width > height
                // picks landscape, e.g. 800x400 loads the landscape image.
                LoadTimelineBackgroundImage(width > height);

                BuildTimeline();
            }
        }

        private async Task LoadTimelineBackgroundImage(bool landscape)
        {
            var timelineBackgroundImageData = await SalesAcademyService.LoadImage(landscape ? "timeline_background_image_landscape.png" : "timeline_background_image_portrait.png");

            if (timelineBackgroundImageData != null)
            {
                // Without image data the scroll view falls back to the view model's solid color
                // and the image is hidden.
                backgroundImg.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(timelineBackgroundImageData));
                backgroundImg.IsVisible = true;
                ctrlScroll.BackgroundColor = Color.Transparent;
            }
            else
            {
                ctrlScroll.BackgroundColor = _vm.TimelineBackgroundColor;
                backgroundImg.IsVisible = false;
            }
        }

        private async Task BuildTimeline()
        {
            // The captured number tags every item this build queues.
            var build = ++timelineBuild;
            _vm.LoadTimelineTextColors();

            ResetTimelineItems();

            // With no course or no sessions only the no-sessions text is shown; the played-area
            // flag keeps its previous value.
            if (Settings.SalesCourse != null && Settings.SalesCourse.Sessions != null && Settings.SalesCourse.Sessions.Count > 0)
            {
                // The strategy is created from the page's current Height and Width, so a resize
                // needs a new build.
                TimelineItemDrawingStrategy timelineItemDrawingStrategy = new TimelineItemDrawingStrategyFactory(SalesAcademyService, Height, Width).Create(Settings.SalesCourse.SalesCourseConfiguration.TimelineConfiguration);

                // Only the first session of the course is drawn.
                var currentSalesSession = Settings.SalesCourse.Sessions.First();

                var sessionTries = new Models.SalesAcademy.SplittedSalesSessionTries(currentSalesSession.SessionTries);

                await DrawSessionsTimeline(timelineItemDrawingStrategy, sessionTries.ToPlaySalesSessionTries, ctrlTimeline, build);

                await DrawSessionsTimeline(timelineItemDrawingStrategy, sessionTries.PlayedSalesSessionTries, ctrlTimelinePlayedSessions, build);

                _vm.NoSessionsToPlayTextVisible = sessionTries.ToPlaySalesSessionTries.Count.Equals(0);
                _vm.NoPlayedSessionsAreaVisible = sessionTries.PlayedSalesSessionTries.Count > 0;
            }
            else
            {
                _vm.NoSessionsToPlayTextVisible = true;
            }
        }

        private async Task DrawSessionsTimeline(TimelineItemDrawingStrategy timelineItemDrawingStrategy, List<SalesSessionTry> salesSessionTries, FlexLayout portraitSessionsContainer, int build)
        {
            for (int i = 0; i < salesSessionTries.Count; i++)
            {
                var salesSessionTry = salesSessionTries[i];

                // Items are drawn one at a time, each awaited before the next, keeping list order
                // in the container.
                View timelineItem = await timelineItemDrawingStrategy.Draw(salesSessionTry);

                Device.BeginInvokeOnMainThread(() =>
                {
                    // A newer build has started since this one began, so its item is discarded.
                    if (build != timelineBuild)
                        return;
                    portraitSessionsContainer.Children.Add(timelineItem);

                    // Locked tries are shown but get no tap handler.
                    if (!salesSessionTry.State.Equals(SalesSessionTryState.LOCKED))
                    {
                        timelineItem.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            NumberOfTapsRequired = 1,
                            Command = new Command(HandleTap),
                            CommandParameter = salesSessionTry
                        });
                    }
                });
            }
        }

        private void ResetTimelineItems()
        {
            ctrlTimeline.Children.Clear();
            ctrlTimelinePlayedSessions.Children.Clear();
            ctrlScroll.IsVisible = true;
        }
    }
}
