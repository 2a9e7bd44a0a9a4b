/*
 * Android renderer for every NavigationPage that restyles the toolbar title. When a Toolbar is
 * added as a child, it watches the toolbar's own children. The first AppCompatTextView to appear
 * gets the typeface named by the Font-Toolbar resource and the FontSizeMedium size, and then the
 * watcher is removed.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SalesAcademy.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using AndroidX.AppCompat.Widget;

[assembly: ExportRenderer(typeof(global::Xamarin.Forms.NavigationPage), typeof(SalesAcademy.Droid.Renderers.NavigationPageToolbarRenderer))]

namespace SalesAcademy.Droid.Renderers
{
    public class NavigationPageToolbarRenderer : NavigationPageRenderer
    {
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private Context context;

        public NavigationPageToolbarRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        public override void OnViewAdded(Android.Views.View child)
        {
            base.OnViewAdded(child);

            // Exact type match, so subclasses of Toolbar are not picked up.
            if (child.GetType() == typeof(AndroidX.AppCompat.Widget.Toolbar))
            {
                toolbar = (AndroidX.AppCompat.Widget.Toolbar)child;
                toolbar.ChildViewAdded += Toolbar_ChildViewAdded;
            }
        }

        private void Toolbar_ChildViewAdded(object sender, Android.Views.ViewGroup.ChildViewAddedEventArgs e)
        {
            if (e.Child.GetType() == typeof(AndroidX.AppCompat.Widget.AppCompatTextView))
            {
                var titleTextView = (TextView)e.Child;
                var fontType = Typeface.CreateFromAsset(context.Assets, (string)(OnPlatform<string>)Application.Current.Resources["Font-Toolbar"]);

                double fontSize = (double)Application.Current.Resources["FontSizeMedium"];                
                // Rounds the size up to two decimals: for example, 15.123 becomes 1512.3, then
                // 1513, then 15.13.
                int fontSizeInt = (int)Math.Ceiling(fontSize * 100);
                float fontSizeFloat = (float)(fontSizeInt / 100.0);
                titleTextView.TextSize = fontSizeFloat;
                titleTextView.Typeface = fontType;

                // Unsubscribing means only the first title view is styled; later text views added
                // to the same toolbar keep their defaults.
                toolbar.ChildViewAdded -= Toolbar_ChildViewAdded;
            }
        }
    }
}
