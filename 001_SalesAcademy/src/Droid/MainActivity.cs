/*
 * Android entry activity: it initializes the platform libraries, starts the shared App, forwards
 * permission results to Xamarin.Essentials and hands file chooser results to the pending web
 * callback.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SalesAcademy.Droid
{
    /// <summary>
    /// Declaring screen size and orientation changes keeps the activity from being recreated on
    /// rotation.
    /// </summary>
    [Activity(Label = "SalesAcademy", Theme = "@style/MainTheme", MainLauncher = true, Exported = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        // The request code that FileChooserWebChromeClient starts its file chooser with.
        const int FILECHOOSER_RESULTCODE = 1;

        // Set by FileChooserWebChromeClient; answered in OnActivityResult.
        public IValueCallback mUploadMessage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Essentials and the current-activity plugin are initialized before Forms and
            // LoadApplication, so they are ready when App starts.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Essentials completes its pending permission requests from this call.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == FILECHOOSER_RESULTCODE && mUploadMessage != null)
            {
                // The chosen file's Uri, or null when the chooser was cancelled.
                mUploadMessage.OnReceiveValue(WebChromeClient.FileChooserParams.ParseResult((int)resultCode, data));
                // Cleared after answering, so a later result with the same request code does not
                // reuse a consumed callback.
                mUploadMessage = null;
            }
        }
    }
}
