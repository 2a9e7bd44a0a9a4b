/*
 * Loads the navigation menu entries from the sales academy service and removes every top-level
 * entry marked Hidden; entries nested in Items are left unfiltered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SalesAcademy
{
    public class MenuService : IMenuService
    {
        ISalesAcademyService salesAcademyService = DependencyService.Get<SalesAcademyService>();

        public async Task<List<MenuEntry>> FetchEntries()
        {
            List<MenuEntry> menuEntries = null;
            try
            {
                menuEntries = await salesAcademyService.FetchNavigationMenuEntries();
                menuEntries = menuEntries.Where(obj => !obj.Hidden).ToList();
            }
            catch (System.Exception ex)
            {
                // A failure is broadcast as an "error" message with the exception text, and the
                // method then returns null, so callers get null instead of an exception.
                MessagingCenter.Send(MessageBroadcaster.Instance, "error", ex.Message);
            }
            return menuEntries;
        }
    }
}
