/*
 * Settings screen that records itself as App.CurrentPage each time it appears; App's menu handling
 * compares against this to avoid rebuilding a page that is already shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (Application.Current as App).CurrentPage = AppPage.Impostazioni;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
