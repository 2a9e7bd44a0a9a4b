/*
 * Android renderer for HybridWebView: it builds one native WebView with JavaScript, a page client,
 * a file chooser client and the jsBridge object, loads the element's Uri, runs the scripts and
 * back or forward moves the element requests, and relays page events back to the element.
 */
using System;
using Android.Content;
using Android.Webkit;
using SalesAcademy.Controls;
using SalesAcademy.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]

namespace SalesAcademy.Droid.Renderers
{
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, Android.Webkit.WebView>
    {
        // The name under which the pages call the bridge: jsBridge.call(json).
        const string JSBridgeName = "jsBridge";

        public HybridWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            // The native view is built only once; later element changes reuse it and only move the
            // event subscriptions.
            if (Control == null && e.NewElement != null)
            {
                var webView = new Android.Webkit.WebView(Context);
                webView.Settings.JavaScriptEnabled = true;
                webView.SetWebViewClient(new HybridWebViewClient(this));
                // The cast requires the renderer's context to be MainActivity, which answers the
                // chooser in OnActivityResult; any other context throws InvalidCastException.
                webView.SetWebChromeClient(new FileChooserWebChromeClient((MainActivity)Context));
                webView.AddJavascriptInterface(new JSBridge(this), JSBridgeName);
                SetNativeControl(webView);
            }

            // Unsubscribing the old element stops it from driving a view it no longer owns.
            if (e.OldElement != null)
            {
                e.OldElement.GoBackRequested -= OnGoBackRequested;
                e.OldElement.GoForwardRequested -= OnGoForwardRequested;
                e.OldElement.JavaScriptLoadRequested -= OnJavaScriptLoadRequested;
            }

            if (e.NewElement != null)
            {
                e.NewElement.GoBackRequested += OnGoBackRequested;
                e.NewElement.GoForwardRequested += OnGoForwardRequested;
                e.NewElement.JavaScriptLoadRequested += OnJavaScriptLoadRequested;
                // Loads the new element's Uri at once; later Uri changes arrive through
                // OnElementPropertyChanged.
                LoadUri();
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == HybridWebView.UriProperty.PropertyName)
                LoadUri();
        }

        void LoadUri()
        {
            // A null Uri loads nothing and leaves the current page in place.
            if (Element.Uri != null)
                Control.LoadUrl(Element.Uri);
        }

        void OnGoBackRequested(object sender, EventArgs e)
        {
            // Back and forward are ignored when the history has no such entry.
            if (Control.CanGoBack())
                Control.GoBack();
        }

        void OnGoForwardRequested(object sender, EventArgs e)
        {
            if (Control.CanGoForward())
                Control.GoForward();
        }

        void OnJavaScriptLoadRequested(object sender, string script)
        {
            // The WebView runs script only on the main thread; the request may come from another.
            Device.BeginInvokeOnMainThread(() => Control?.EvaluateJavascript(script, null));
        }

        // Called by HybridWebViewClient.
        public void OnLoading()
        {
            // These relays do nothing while no element is attached.
            Element?.OnLoading(this, EventArgs.Empty);
        }

        public void OnNavigating(string url)
        {
            Element?.OnNavigating(url);
        }

        public void OnPageFinished()
        {
            Element?.OnLoadFinished(this, EventArgs.Empty);
        }

        public void OnNavigated(string url)
        {
            Element?.OnNavigated(url);
        }

        /// <summary>
        /// The element gets only a load error event with empty arguments.
        /// </summary>
        public void OnError(ClientError errorCode, string description)
        {
            Element?.OnLoadError(this, EventArgs.Empty);
        }
    }
}
