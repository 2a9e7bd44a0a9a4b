/*
 * Passes WebView page events on to a hybrid web view renderer. A page start calls OnLoading and
 * then OnNavigating, and a page finish calls OnPageFinished and then OnNavigated. A load error
 * sends its code and description to OnError.
 */
using Android.Graphics;
using Android.OS;
using Android.Webkit;

namespace SalesAcademy.Droid.Renderers
{
    using System;

    public class HybridWebViewClient : WebViewClient
    {
        /// <summary>
        /// Weak reference, so this client does not keep the renderer alive; once the renderer is
        /// collected, TryGetTarget fails and events are silently dropped.
        /// </summary>
        protected readonly WeakReference<HybridWebViewRenderer> WebHybrid;

        public HybridWebViewClient(HybridWebViewRenderer webHybrid)
        {
            WebHybrid = new WeakReference<HybridWebViewRenderer>(webHybrid);
        }

        public override void OnPageFinished(WebView view, string url)
        {
            // Base handling runs first, so the renderer is told only after the default WebView
            // processing.
            base.OnPageFinished(view, url);

            HybridWebViewRenderer hybridRenderer;

            if (WebHybrid != null && WebHybrid.TryGetTarget(out hybridRenderer))
            {
                hybridRenderer.OnPageFinished();
                hybridRenderer.OnNavigated(url);                
            }
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);

            HybridWebViewRenderer hybridRenderer;

            if (WebHybrid != null && WebHybrid.TryGetTarget(out hybridRenderer))
            {
                hybridRenderer.OnLoading();
                hybridRenderer.OnNavigating(url);                
            }
        }

        public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            base.OnReceivedError(view, request, error);

            HybridWebViewRenderer hybridRenderer;

            if (WebHybrid != null && WebHybrid.TryGetTarget(out hybridRenderer))
            {
                // Only the error's code and description reach the renderer; the failing request is
                // not passed on.
                hybridRenderer.OnError(error.ErrorCode, error.Description);
            }
        }
    }
}
