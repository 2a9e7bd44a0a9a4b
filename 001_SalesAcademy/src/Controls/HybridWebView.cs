/*
 * Cross-platform web view control. Its URI and back/forward flags are bindable properties, and its
 * On... methods let a platform renderer raise the public load and navigation events. GoBack,
 * GoForward and InjectJavaScript only raise request events, so nothing happens unless a handler
 * has subscribed. Page messages arrive as JSON in MessageReceived and are rebroadcast through
 * MessagingCenter. Page functions are called by building script text with JSON-serialized
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SalesAcademy.Models;
using Xamarin.Forms;
using XLabs.Serialization;

namespace SalesAcademy.Controls
{
    public class HybridWebView : View
    {
        /// <summary>
        /// Keyed by name. Registering the same name twice makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        readonly Dictionary<string, Action<string>> registeredActions;
        readonly Dictionary<string, Func<string, object[]>> registeredFunctions;
        readonly IJsonSerializer jsonSerializer;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView), default(string));
        public static readonly BindableProperty CanGoBackProperty = BindableProperty.Create(nameof(CanGoBack), typeof(bool), typeof(HybridWebView), false);
        public static readonly BindableProperty CanGoForwardProperty = BindableProperty.Create(nameof(CanGoForward), typeof(bool), typeof(HybridWebView), false);
        public event EventHandler<string> Navigating;
        public event EventHandler<string> Navigated;
        public event EventHandler GoBackRequested;
        public event EventHandler GoForwardRequested;
        public EventHandler LoadFinished;
        public EventHandler IsLoading;
        public EventHandler LoadError;
        public EventHandler<string> JavaScriptLoadRequested;
        readonly object injectLock = new object();

        
        /// <summary>
        /// Accepts a caller-supplied serializer. The parameterless constructor below uses the
        /// JsonNET serializer instead.
        /// </summary>
        public HybridWebView(IJsonSerializer serializer)
        { 
            jsonSerializer = serializer;
            registeredActions = new Dictionary<string, Action<string>>();
            registeredFunctions = new Dictionary<string, Func<string, object[]>>();
        }
        
        public HybridWebView()
        {
            jsonSerializer = new XLabs.Serialization.JsonNET.JsonSerializer();
            registeredActions = new Dictionary<string, Action<string>>();
            registeredFunctions = new Dictionary<string, Func<string, object[]>>();
        }

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public bool CanGoBack
        {
            get { return (bool)GetValue(CanGoBackProperty); }
            set { SetValue(CanGoBackProperty, value); }
        }

        public bool CanGoForward
        {
            get { return (bool)GetValue(CanGoForwardProperty); }
            set { SetValue(CanGoForwardProperty, value); }
        }

        public void OnLoadFinished(object sender, EventArgs e)
        {
            if (LoadFinished != null)
                LoadFinished(this, e);
        }

        public void OnLoading(object sender, EventArgs e)
        {
            if (IsLoading != null)
                IsLoading(this, e);
        }


        public void OnNavigating(string url)
        {
            if (Navigating != null)
                Navigating(this, url);
        }

        public void OnNavigated(string url)
        {
            if (Navigated != null)
                Navigated(this, url);
        }

        public void OnLoadError(object sender, EventArgs e)
        {
            if (LoadError != null)
                LoadError(this, e);
        }

        public void GoBack()
        {
            // Passes null event args. Navigation happens only if a subscriber acts on the request.
            if (GoBackRequested != null)
                GoBackRequested(this, null);
        }

        public void GoForward()
        {
            if (GoForwardRequested != null)
                GoForwardRequested(this, null);
        }

        public void InjectJavaScript(string script)
        {
            // The lock makes concurrent injections run their handlers one at a time. Copying the
            // delegate first keeps a subscriber that detaches mid-call from causing a null
            // invocation.
            lock (injectLock) {
                var handler = JavaScriptLoadRequested;
                if (handler != null)
                {
                    handler(this, script);
                }
            }
        }

        /// <summary>
        /// Registers a callback to be invoked when the specified key is invoked from JS
        /// </summary>
        /// <param name="name">Key</param>
        /// <param name="callback">Callback</param>
        public void RegisterCallback(string name, Action<string> callback)
        {
            // A duplicate name throws ArgumentException, and a null name throws
            // ArgumentNullException.
            registeredActions.Add(name, callback);
        }
        
        /// <summary>
        /// Registers a function which can be called by JS and will return data
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="func">Func.</param>
        public void RegisterNativeFunction(string name, Func<string, object[]> func)
        {
            registeredFunctions.Add(name, func);
        }

        internal bool TryGetAction(string name, out Action<string> action)
        {
            // Returns false with a null action when no callback is registered under the name.
            return registeredActions.TryGetValue(name, out action);
        }

        internal bool TryGetFunc(string name, out Func<string, object[]> func)
        {
            return registeredFunctions.TryGetValue(name, out func);
        }

        public void MessageReceived(string message)
        {
            // The deserialized Message is sent with MessageBroadcaster.Instance as sender under
            // "uploadfile". Subscribers must use that same sender type and message name to receive
            // it.
            var webMessage = jsonSerializer.Deserialize<Message>(message);
            MessagingCenter.Send(MessageBroadcaster.Instance, "uploadfile", webMessage);
        }

        public void CallJsFunction(string funcName, params object[] parameters)
        {
            var strBuilder = new StringBuilder();
            strBuilder.Append(funcName);
            strBuilder.Append("(");
            // Example: CallJsFunction("f", 1, "a") produces f(1, "a");. With no parameters it
            // produces f();.
            for(int i=0; i < parameters.Length; i++ ) {
                strBuilder.Append(jsonSerializer.Serialize(parameters[i]));
                if (i < parameters.Length - 1)
                    strBuilder.Append(", ");
            }
            strBuilder.Append(");");
            InjectJavaScript(strBuilder.ToString());
        }
        public void Cleanup()
        {
            // Only resets Uri to about:blank. Registered callbacks, functions and event handlers
            // stay in place.
            Uri = "about:blank";
        }
    }
}
