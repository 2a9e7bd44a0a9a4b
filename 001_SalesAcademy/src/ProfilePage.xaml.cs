/*
 * Hosts the profile view. Each time it appears, it marks itself as the current app page and asks
 * its ProfileViewModel to refresh. The button handler opens an image-source popup bound to that
 * same view model, which must be the BindingContext.
 */
using Rg.Plugins.Popup.Extensions;
using SalesAcademy.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (Xamarin.Forms.Application.Current as App).CurrentPage = AppPage.Profilo;
            (BindingContext as ProfileViewModel).Refresh();
        }

        async void Handle_Clicked(object sender, EventArgs e)
        {
            var popup = new SelectImageSourcePopup(BindingContext as ProfileViewModel);
            await Navigation.PushPopupAsync(popup).ConfigureAwait(true);
        }
    }
}
