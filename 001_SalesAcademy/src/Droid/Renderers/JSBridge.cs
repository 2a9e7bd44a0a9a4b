/*
 * Gives page JavaScript a method named call and forwards each string it receives to the renderer's
 * Forms element.
 */
using Java.Interop;
using System;
using SalesAcademy.Controls;
using Android.Webkit;

namespace SalesAcademy.Droid.Renderers
{
    public class JSBridge : Java.Lang.Object
    {
        /// <summary>
        /// Weak reference: if the renderer has been collected, calls from the page are ignored.
        /// </summary>
        readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

        public JSBridge(HybridWebViewRenderer hybridRenderer)
        {
            hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);
        }

        [JavascriptInterface]
        [Export("call")]
        public void Call(string data)
        {
            HybridWebViewRenderer hybridRenderer;

            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                hybridRenderer.Element.MessageReceived(data);
            }
        }
    }
}
