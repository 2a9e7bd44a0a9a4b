/*
 * Platform hook to read the current culture and set the locale.
 */
using System.Globalization;

namespace SalesAcademy
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale();
    }
}
