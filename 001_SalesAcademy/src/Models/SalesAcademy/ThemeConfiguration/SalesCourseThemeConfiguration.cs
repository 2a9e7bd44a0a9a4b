/*
 * Each getter pairs one hex property with an App resource key; the usual order is Merge with the
 * default theme first, then the getters, which parse the hex value or fall back to the resource.
 */
using Xamarin.Forms;

namespace SalesAcademy.Models.SalesAcademy.ThemeConfiguration
{
    /// <summary>
    /// Course theme colours (hex strings) read from courseThemeConfiguration.json. A colour that is
    /// missing falls back to the default theme, then to the App resource colour.
    /// </summary>
    public class SalesCourseThemeConfiguration
    {
        /// <summary>
        /// Null and empty both count as unset, for Merge and for the getters alike.
        /// </summary>
        public string NavigationBarBackgroundColor { get; set; }
        public string NavigationBarTextColor { get; set; }
        public string PrimaryColor { get; set; }
        public string HomeHeaderBackgroundColor { get; set; }
        public string MenuItemTextColor { get; set; }
        public string MenuItemSelectedTextColor { get; set; }
        public string MenuItemBackgroundColor { get; set; }
        public string MenuItemSelectedBackgroundColor { get; set; }
        public string TimelineBackgroundColor { get; set; }
        public string TimelineTitleColor { get; set; }
        public string TimelineSubtitleColor { get; set; }
        public string TimelineItemSubtitleColor { get; set; }
        public string TimelineActiveSessionColor { get; set; }
        public string TimelinePlayedSessionColor { get; set; }
        public string TimelineEvaluationSessionColor { get; set; }
        public string TimelineLockedSessionColor { get; set; }

        /// <summary>
        /// Fallback keys are shared: an unset PrimaryColor and an unset TimelineActiveSessionColor
        /// both resolve to the Primary resource.
        /// </summary>
        public Color GetNavigationBarBackgroundColor() => ColorOrResource(NavigationBarBackgroundColor, "PrimaryDark");
        public Color GetNavigationBarTextColor() => ColorOrResource(NavigationBarTextColor, "HeaderTextColor");
        public Color GetPrimaryColor() => ColorOrResource(PrimaryColor, "Primary");
        public Color GetHomeHeaderBackgroundColor() => ColorOrResource(HomeHeaderBackgroundColor, "PrimaryDark");
        public Color GetMenuItemTextColor() => ColorOrResource(MenuItemTextColor, "HeaderTextColor");
        public Color GetMenuItemSelectedTextColor() => ColorOrResource(MenuItemSelectedTextColor, "HeaderTextColor");
        public Color GetMenuItemBackgroundColor() => ColorOrResource(MenuItemBackgroundColor, "PrimaryDark");
        public Color GetMenuItemSelectedBackgroundColor() => ColorOrResource(MenuItemSelectedBackgroundColor, "Primary");
        public Color GetTimelineBackgroundColor() => ColorOrResource(TimelineBackgroundColor, "HeaderTextColor");
        public Color GetTimelineTitleColor() => ColorOrResource(TimelineTitleColor, "PrimaryDark");
        public Color GetTimelineSubtitleColor() => ColorOrResource(TimelineSubtitleColor, "Primary");
        public Color GetTimelineItemSubtitleColor() => ColorOrResource(TimelineItemSubtitleColor, "Primary");
        public Color GetTimelineActiveSessionColor() => ColorOrResource(TimelineActiveSessionColor, "Primary");
        public Color GetTimelinePlayedSessionColor() => ColorOrResource(TimelinePlayedSessionColor, "PrimaryDark");
        public Color GetTimelineEvaluationSessionColor() => ColorOrResource(TimelineEvaluationSessionColor, "PrimaryDark");
        public Color GetTimelineLockedSessionColor() => ColorOrResource(TimelineLockedSessionColor, "MenuItemLineSeparatorColor");

        /// <summary>
        /// Fills the colours this theme does not set from the default theme.
        /// </summary>
        public SalesCourseThemeConfiguration Merge(SalesCourseThemeConfiguration defaultThemeConfiguration)
        {
            // Without a default theme the object is returned unchanged.
            if (defaultThemeConfiguration == null)
                return this;

            // Reflection covers every public property, so each must hold a string; a non-string
            // value would make the cast below throw InvalidCastException.
            foreach (var property in GetType().GetProperties())
            {
                // Only unset properties are copied: with PrimaryColor empty and the default
                // holding #FF0000, PrimaryColor becomes #FF0000; if the default is unset too, it
                // stays unset and the getter falls back to the resource.
                if (string.IsNullOrEmpty((string)property.GetValue(this)))
                    property.SetValue(this, property.GetValue(defaultThemeConfiguration));
            }
            // The theme is changed in place and returned, so the call can be chained.
            return this;
        }

        private static Color ColorOrResource(string hexColor, string resourceKey)
        {
            // The resource must exist and hold a Color, since its value is cast directly.
            return string.IsNullOrEmpty(hexColor) ? (Color)Application.Current.Resources[resourceKey] : Color.FromHex(hexColor);
        }
    }
}
