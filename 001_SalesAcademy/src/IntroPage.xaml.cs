/*
 * Intro screen that shows HTML in a web view and reveals the enter button after a delay. The
 * constructor loads the HTML and its base URL from a platform service. Each appearance starts a
 * one-shot timer that sets EnterButtonVisible on the view model taken from the binding context.
 */
using System;
using System.Resources;
using SalesAcademy.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage : ContentPage
    {
        IntroViewModel _vm;

        private readonly int USER_LOGGED_MILLISECONDS_TO_WAIT_BEFORE_BUTTON_APPEARS = 5000;
        private readonly int MILLISECONDS_TO_WAIT_BEFORE_BUTTON_APPEARS = 11500;

        public IntroPage ()
        {
            InitializeComponent();

            _vm = BindingContext as IntroViewModel;

            var source = new HtmlWebViewSource();

            // The base URL lets relative references in the intro HTML resolve.
            source.BaseUrl = DependencyService.Get<Helpers.IBaseUrl>().Get();
            source.Html = DependencyService.Get<Helpers.IBaseUrl>().LoadIntroHtml();
            wv.Source = source;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A user with a stored profile waits 5 seconds, anyone else 11.5. The callback returns
            // false, so each timer fires once.
            var waitTimeout = Settings.UserProfile != null ? USER_LOGGED_MILLISECONDS_TO_WAIT_BEFORE_BUTTON_APPEARS : MILLISECONDS_TO_WAIT_BEFORE_BUTTON_APPEARS;
            Device.StartTimer(TimeSpan.FromMilliseconds(waitTimeout), () => { _vm.EnterButtonVisible = true; return false; });
        }
    }    
}
