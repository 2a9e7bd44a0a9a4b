/*
 * Code-behind for the home screen. It upper-cases the button caption and loads platform-supplied
 * HTML into the web view. It reloads the header image whenever the page is sized, and records Home
 * as the app's current page each time the page appears.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SalesAcademy
{
    public partial class HomePage : ContentPage
    {
        public ISalesAcademyService SalesAcademyService => DependencyService.Get<ISalesAcademyService>();
        public HomePage()
        {
            InitializeComponent();

            // The caption set in XAML is upper-cased once, using the current culture.
            startToPlayButton.Text = startToPlayButton.Text.ToUpper();

            // BaseUrl comes from the same platform service as the HTML, so relative references
            // inside the page resolve against that location.
            wv.Source = new HtmlWebViewSource
            {
                BaseUrl = DependencyService.Get<Helpers.IBaseUrl>().Get(),
                Html = DependencyService.Get<Helpers.IBaseUrl>().LoadHomeHtml()
            };
        }

        /// <summary>
        /// This runs on every size change, so the header image is loaded again each time. The base
        /// call only runs after the load has been awaited.
        /// </summary>
        protected async override void OnSizeAllocated(double width, double height)
        {
            byte[] homeHeaderImageAsset = await SalesAcademyService.LoadImage("home_header_image.png");
            // A null result leaves the previous image source in place.
            if (homeHeaderImageAsset != null)       
            {
                // The factory makes a fresh stream over the same bytes on every call, so the image
                // source can reopen it.
                homeHeaderImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(homeHeaderImageAsset));
            }

            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((App)Application.Current).CurrentPage = AppPage.Home;
        }
    }
}
