/*
 * A view model for the menu page that only sets its title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    public class MenuViewModel : BaseViewModel
    {
        public MenuViewModel()
        {
            Title = "Menu";
        }
    }
}
