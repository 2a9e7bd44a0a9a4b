using System.Globalization;
using Xamarin.Forms;

[assembly: Dependency(typeof(SalesAcademy.AppLocalize))]
namespace SalesAcademy
{
    /// <summary>
    /// The culture of the device: the current UI culture of the process.
    /// </summary>
    public class AppLocalize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetLocale()
        {
            var ci = GetCurrentCultureInfo();
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
            CultureInfo.CurrentCulture = ci;
            CultureInfo.CurrentUICulture = ci;
        }
    }
}
