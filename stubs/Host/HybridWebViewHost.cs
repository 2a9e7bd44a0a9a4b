// Stands for the Android head's HybridWebViewRenderer with its HybridWebViewClient and JSBridge
// (src/Droid/Renderers): it loads the control's Uri and raises the page events in the client's
// order, shows the script the app runs in the page, and hands page messages to MessageReceived.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SalesAcademy.Controls;
using Xamarin.Forms;

namespace SalesAcademy.Host
{
    public class HybridWebViewHost
    {
        static readonly HttpClient http = new HttpClient();
        readonly ConditionalWeakTable<HybridWebView, HybridWebViewHost> attached = new ConditionalWeakTable<HybridWebView, HybridWebViewHost>();
        readonly Action<string> log;

        public HybridWebViewHost(Action<string> log) { this.log = log; }

        /// <summary>The renderer is created when the view first shows: it loads the current Uri.</summary>
        public void Attach(HybridWebView view)
        {
            if (attached.TryGetValue(view, out _))
                return;
            attached.Add(view, this);
            view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == HybridWebView.UriProperty.PropertyName)
                    Load(view);
            };
            view.JavaScriptLoadRequested += (s, script) => log("page script: " + script);
            Load(view);
        }

        void Load(HybridWebView view) => Navigate(view, view.Uri);

        /// <summary>The links of the page that each web view shows (text, absolute URL).</summary>
        public static readonly ConditionalWeakTable<HybridWebView, List<(string Text, string Url)>> Links = new ConditionalWeakTable<HybridWebView, List<(string Text, string Url)>>();

        /// <summary>The web view loads url, as on a new Uri or when the user follows a link in the page.</summary>
        public void Navigate(HybridWebView view, string url)
        {
            if (url == null)
                return;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // OnPageStarted
                view.OnLoading(this, EventArgs.Empty);
                view.OnNavigating(url);
                if (!await Fetch(url, view))
                {
                    // OnReceivedError
                    log("page error: " + url);
                    view.OnLoadError(this, EventArgs.Empty);
                    return;
                }
                // OnPageFinished
                view.OnLoadFinished(this, EventArgs.Empty);
                view.OnNavigated(url);
            });
        }

        static async Task<bool> Fetch(string url, HybridWebView view)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return false;
            if (uri.Scheme == "about")
                return true;
            if (uri.IsFile)
                return File.Exists(uri.LocalPath);
            try
            {
                using (var response = await http.GetAsync(uri))
                {
                    if (response.IsSuccessStatusCode && response.Content.Headers.ContentType?.MediaType == "text/html")
                        Links.AddOrUpdate(view, Regex.Matches(await response.Content.ReadAsStringAsync(), "<a [^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.Singleline)
                            .Select(m => (Regex.Replace(m.Groups[2].Value, "<[^>]+>", "").Trim(), new Uri(uri, WebUtility.HtmlDecode(m.Groups[1].Value)).ToString())).ToList());
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The page's script called the bridge: jsBridge.call(json).</summary>
        public static void Call(HybridWebView view, string data) => view.MessageReceived(data);
    }
}
