/*
 * Android renderer registered for every Xamarin.Forms Entry; once the element is attached, it sets
 * the native text field's background to transparent.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(global::Xamarin.Forms.Entry), typeof(SalesAcademy.Droid.Renderers.CustomEntryRenderer_Droid))]

namespace SalesAcademy.Droid.Renderers
{
    public class CustomEntryRenderer_Droid : EntryRenderer
    {
        public CustomEntryRenderer_Droid(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            // The null-conditional call skips this step when no native control exists yet.
            Control?.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }
    }
}
