/*
 * Holds the home screen's bound state. It reads two theme colours once from the course settings
 * and sets up a command that selects the menu entry whose target is "challenge". Selecting that
 * entry and broadcasting "message_menuselected" reuses the message MenuPage sends when it draws
 * the menu.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    public class HomeViewModel : BaseViewModel
    {
        string htmlString;
        public string HtmlString { get => htmlString; set => SetProperty(ref htmlString, value); }
        public Command StartToPlayCommand { get; }
        public Color StartToPlayButtonBackgroundColor { get; }
        public Color HeaderBackgroundColor { get; }

        public HomeViewModel()
        {
            Title = "Daldaro Training";

            HtmlString = "";

            // Both colours are read only here and are get-only, so Settings.SalesCourse must
            // already be set when the view model is built.
            StartToPlayButtonBackgroundColor = Settings.SalesCourse.ThemeConfiguration.GetPrimaryColor();
            HeaderBackgroundColor = Settings.SalesCourse.ThemeConfiguration.GetHomeHeaderBackgroundColor();

            StartToPlayCommand = new Command(() => StartToPlay());
        }

        private void StartToPlay()
        {
            // This searches the flat list MenuPage.drawMenu fills, including items nested under
            // containers. Find returns the first match or null.
            var m = (Application.Current as App).MenuEntries.Find((obj) => obj.Entry.Target.Equals("challenge"));
            if (m != null)
            {
                // The entry is flagged selected before the broadcast, so listeners already see it
                // as selected.
                m.IsSelected = true;
                MessagingCenter.Send(MessageBroadcaster.Instance, "message_menuselected", m);
            }
        }
    }
}
