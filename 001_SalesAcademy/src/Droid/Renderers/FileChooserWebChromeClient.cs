/*
 * Answers a WebView's file-input request by opening the system chooser for any openable file type.
 */
using Android.Content;
using Android.Webkit;
using Plugin.CurrentActivity;

namespace SalesAcademy.Droid.Renderers
{
    public class FileChooserWebChromeClient : WebChromeClient
    {
        MainActivity activity;
        /// <summary>
        /// Request code sent with the chooser, so the chooser's result comes back tagged with this
        /// value.
        /// </summary>
        private static int FILECHOOSER_RESULTCODE = 1;

        public FileChooserWebChromeClient(MainActivity activity)
        {
            this.activity = activity;
        }

        public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
        {
            // Keeps the page's callback in the activity's shared field before the chooser starts.
            activity.mUploadMessage = filePathCallback;

            Intent i = new Intent(Intent.ActionGetContent);
            i.AddCategory(Intent.CategoryOpenable);
            i.SetType("*/*");
            activity.StartActivityForResult(Intent.CreateChooser(i, "File Chooser"), FILECHOOSER_RESULTCODE);

            // Returning true tells the WebView that this client now owns the callback and will
            // invoke it.
            return true;
        }
    }
}
