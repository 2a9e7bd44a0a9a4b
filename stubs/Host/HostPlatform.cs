// Stands for the Android head (MainActivity with Forms.Init and LoadApplication, and the renderers
// that put pages and views on the screen): it starts the shared app off-device, shows its pages
// (appearing, size, platform enabled), answers alerts, and turns commands into the user's taps,
// typing, back button and the app's sleep and resume. Reused by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Input;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SalesAcademy.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SalesAcademy.Host
{
    public class HostPlatform
    {
        /// <summary>
        /// Pages are laid out at this fixed 360 by 640 size, and only while a page has no width
        /// yet, unlike Android, where renderers lay pages out at the device's real screen size and
        /// lay them out again when it changes.
        /// </summary>
        static readonly Rectangle Screen = new Rectangle(0, 0, 360, 640);
        readonly List<string> events = new List<string>();
        List<Page> shown = new List<Page>();
        HybridWebViewHost webViews;
        Application app;

        public MainThread Main { get; private set; }
        /// <summary>After a command the screen is printed once it stayed the same this long.</summary>
        public int SettleMilliseconds { get; set; } = 1000;
        public int MaxSettleMilliseconds { get; set; } = 10000;

        class Item
        {
            public string Kind, Text, Line;
            public object Target;
            public int Index;
        }

        /// <summary>Forms.Init and LoadApplication(new App()), then the activity's start.</summary>
        public static HostPlatform Start(string dataDir, string serverUrl)
        {
            var host = new HostPlatform();
            host.Init(dataDir, serverUrl);
            return host;
        }

        void Init(string dataDir, string serverUrl)
        {
            System.IO.Directory.CreateDirectory(dataDir);
            Plugin.Settings.CrossSettings.DataFolder = dataDir;
            webViews = new HybridWebViewHost(Log);
            Main = new MainThread { OnError = e => Log("error: " + e.GetBaseException().Message), AfterEachAction = Sync };
            Main.Invoke(() =>
            {
                Device.PlatformServices = new HostPlatformServices(Main, dataDir, Log);
                Device.Info = new HostDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
                Registrar.RegisterAll(new Type[0]);
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
                {
                    Log($"alert: {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                    // Every alert is answered at once as if its accept button were tapped, even
                    // one that shows only a cancel button, whereas Android shows a dialog and
                    // waits for the user's choice.
                    alert.SetResult(true);
                });
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
                {
                    // Action sheets are answered at once with the first button, else the
                    // destructive one, else cancel, with no dialog shown as there would be on
                    // Android.
                    var choice = sheet.Buttons?.FirstOrDefault() ?? sheet.Destruction ?? sheet.Cancel;
                    Log($"action sheet: {sheet.Title}: {string.Join(" | ", sheet.Buttons ?? new string[0])} -> {choice}");
                    sheet.SetResult(choice);
                });
                if (serverUrl != null)
                    SalesAcademy.Settings.ServerUrl = SalesAcademy.Settings.FrontendUrl = serverUrl;
                app = new App();
                Application.Current = app;
                // MyFirebaseMessagingService.OnNewToken's part: the device's push token, kept under "FCM",
                // made once per data folder as one device keeps one token across starts.
                var tokenFile = System.IO.Path.Combine(dataDir, "fcm-token");
                // The push token is a random string made here and kept in the data folder, not one
                // issued by Firebase Cloud Messaging.
                if (!System.IO.File.Exists(tokenFile))
                    System.IO.File.WriteAllText(tokenFile, "host-" + Guid.NewGuid().ToString("N"));
                app.Properties["FCM"] = System.IO.File.ReadAllText(tokenFile);
                app.SendStart();
            });
        }

        void Log(string line)
        {
            lock (events) events.Add(line);
        }

        /// <summary>Runs one command and returns what happened and the screen after it.</summary>
        public string Run(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "show": break;
                    case "tap": Main.Invoke(() => Tap(arg)); break;
                    case "type": Main.Invoke(() => Type(arg)); break;
                    case "js": Main.Invoke(() => Js(arg)); break;
                    case "back": Main.Invoke(Back); break;
                    case "resume": Main.Invoke(() => app.SendResume()); break;
                    case "sleep": Main.Invoke(() => app.SendSleep()); break;
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture))); break;
                    case "quit": return "";
                    default: Log("unknown command: " + parts[0]); break;
                }
            }
            catch (Exception e)
            {
                Log("error: " + e.GetBaseException().Message);
            }
            return Settle();
        }

        string Settle()
        {
            string screen = null;
            var start = DateTime.UtcNow;
            var stableSince = start;
            while (true)
            {
                Thread.Sleep(100);
                string now = null;
                Main.Invoke(() => now = Render());
                if (now != screen)
                {
                    screen = now;
                    stableSince = DateTime.UtcNow;
                }
                else if ((DateTime.UtcNow - stableSince).TotalMilliseconds >= SettleMilliseconds
                    || (DateTime.UtcNow - start).TotalMilliseconds >= MaxSettleMilliseconds)
                    break;
            }
            lock (events)
            {
                var happened = string.Concat(events.Select(e => "> " + e + "\n"));
                events.Clear();
                return happened + screen;
            }
        }

        // ---- The pages on the screen, as the platform keeps them ----

        /// <summary>From the root to the page in front: navigation's current page, the drawer's detail.</summary>
        List<Page> Path()
        {
            var path = new List<Page>();
            var root = app?.MainPage == null ? null : app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            for (var page = root; page != null;)
            {
                path.Add(page);
                page = page is NavigationPage navigation ? navigation.CurrentPage
                    : page is MasterDetailPage masterDetail ? masterDetail.Detail
                    : page is TabbedPage tabbed ? tabbed.CurrentPage : null;
            }
            return path;
        }

        static List<Page> Popups => PopupNavigation.Instance.PopupStack.Cast<Page>().ToList();

        /// <summary>Renderers come and go with the pages: appearing, disappearing, size, web views.</summary>
        void Sync()
        {
            var path = Path();
            var now = path.Concat(path.OfType<MasterDetailPage>().Select(m => m.Master)).Concat(Popups).ToList();
            foreach (var gone in shown.Where(p => !now.Contains(p)).Reverse().ToList())
                gone.SendDisappearing();
            shown = now;
            foreach (var page in now)
            {
                Enable(page);
                if (page.Width <= 0)
                    page.Layout(Screen);
                page.SendAppearing();
            }
        }

        void Enable(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            if (element is HybridWebView webView)
                webViews.Attach(webView);
            foreach (var child in ((IElementController)element).LogicalChildren)
                if (!(child is Page))
                    Enable(child);
        }

        // ---- What the user sees ----

        /// <summary>The screen in sections: the open popup, the page with its toolbar, the drawer.</summary>
        List<(string Title, List<Item> Items)> Sections()
        {
            int streams = 0;
            var sections = new List<(string, List<Item>)>();
            var popup = Popups.LastOrDefault();
            if (popup != null)
                sections.Add(($"[popup] {popup.GetType().Name}", Items(popup, ref streams)));
            var path = Path();
            if (path.Count == 0)
                return sections;
            var page = path.Last();
            var toolbar = path.SelectMany(p => p.ToolbarItems)
                .Select(t => new Item { Kind = "toolbar", Text = t.Text, Line = "  toolbar: " + t.Text, Target = t });
            sections.Add(($"[page] {page.GetType().Name}: {page.Title}", Items(page, ref streams).Concat(toolbar).ToList()));
            var drawer = path.OfType<MasterDetailPage>().LastOrDefault();
            if (drawer != null)
                sections.Add(("[menu]" + (drawer.IsPresented ? " (open)" : ""), Items(drawer.Master, ref streams)));
            return sections;
        }

        string Render()
        {
            Sync();
            var screen = new StringBuilder();
            foreach (var section in Sections())
            {
                screen.AppendLine(section.Title);
                section.Items.ForEach(i => screen.AppendLine(i.Line));
            }
            return screen.ToString();
        }

        static List<Item> Items(Element root, ref int streams)
        {
            var items = new List<Item>();
            if (root != null)
                Walk(root, items, ref streams);
            return items;
        }

        static void Walk(Element element, List<Item> items, ref int streams)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            void Add(string kind, string text, string line = null) =>
                items.Add(new Item { Kind = kind, Text = text, Line = $"  {kind}: {line ?? text}", Target = element });
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrEmpty(text))
                        Add("label", text);
                    break;
                case Button button:
                    Add("button", button.Text, button.Text + (button.IsEnabled ? "" : " [disabled]"));
                    break;
                case ImageButton imageButton:
                    Add("button", Source(imageButton.Source, ref streams));
                    break;
                case InputView input:
                    Add("entry", input.StyleId ?? input.Placeholder, $"{input.StyleId} \"{input.Text}\" ({input.Placeholder})");
                    break;
                case Image image:
                    Add("image", Source(image.Source, ref streams));
                    break;
                case HybridWebView hybrid:
                    Add("web", hybrid.Uri);
                    if (HybridWebViewHost.Links.TryGetValue(hybrid, out var links))
                        items.AddRange(links.Select(l => new Item { Kind = "link", Text = l.Text, Line = $"  link: {l.Text} -> {l.Url}", Target = l.Url }));
                    break;
                case WebView web:
                    Add("web", web.Source is UrlWebViewSource url ? url.Url
                        : web.Source is HtmlWebViewSource html ? $"{html.BaseUrl} html \"{PlainText(html.Html)}\"" : "(none)");
                    break;
                case Syncfusion.SfPdfViewer.XForms.SfPdfViewer pdf:
                    Add("pdf", pdf.DocumentStream == null ? "(none)" : pdf.DocumentStream.CanSeek ? pdf.DocumentStream.Length + " bytes" : "loaded");
                    break;
                case ListView list:
                    int index = 0;
                    foreach (Cell cell in list.TemplatedItems)
                    {
                        var cellText = cell is TextCell textCell ? textCell.Text
                            : cell is ViewCell viewCell ? string.Join(" ", Items(viewCell.View, ref streams).Select(i => i.Text))
                            : cell.BindingContext?.ToString();
                        items.Add(new Item { Kind = "item", Text = cellText, Line = "  item: " + cellText, Target = list, Index = index++ });
                    }
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, items, ref streams);
        }

        static string Source(ImageSource source, ref int streams) =>
            source is FileImageSource file ? file.File
            : source is UriImageSource uri ? uri.Uri?.ToString()
            : source is StreamImageSource ? "stream#" + ++streams : "(none)";

        static string PlainText(string html) =>
            Regex.Replace(Regex.Replace(html ?? "", "<head>.*?</head>|<[^>]+>", " ", RegexOptions.Singleline), @"\s+", " ").Trim();

        /// <summary>What the user can touch: the open popup, else the page, its toolbar and the drawer.</summary>
        List<Item> Touchable()
        {
            var sections = Sections();
            return Popups.Count > 0 ? sections[0].Items : sections.SelectMany(s => s.Items).ToList();
        }

        // ---- The user's touches ----

        void Tap(string text)
        {
            // Taps go straight to a control found by its text or StyleId, through SendClicked, a
            // row tap, a command or a tap gesture, with no hit-testing of screen positions as a
            // real touch would have.
            var items = Touchable().Where(i => i.Kind != "entry" && i.Text != null).ToList();
            var item = items.FirstOrDefault(i => string.Equals(i.Text.Trim(), text, StringComparison.OrdinalIgnoreCase))
                ?? items.FirstOrDefault(i => string.Equals((i.Target as Element)?.StyleId, text, StringComparison.OrdinalIgnoreCase))
                ?? items.FirstOrDefault(i => i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            if (item == null)
                Log("nothing to tap: " + text);
            else if (item.Kind == "link")
                webViews.Navigate(Sections().SelectMany(s => s.Items).Select(i => i.Target).OfType<HybridWebView>().First(), (string)item.Target);
            else if (item.Kind == "item")
                ((ListView)item.Target).NotifyRowTapped(item.Index, null);
            else if (item.Target is ToolbarItem toolbarItem)
                ((IMenuItemController)toolbarItem).Activate();
            else if (item.Target is IButtonController button)
            {
                if (((VisualElement)button).IsEnabled)
                    button.SendClicked();
                else
                    Log("disabled: " + text);
            }
            else
                TapView((Element)item.Target, text);
        }

        /// <summary>A tap goes to the nearest view that handles it: a tap gesture or a command.</summary>
        void TapView(Element element, string text)
        {
            for (; element != null && !(element is Page); element = element.Parent)
            {
                var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps != null && taps.Count > 0)
                {
                    taps.ForEach(t => t.SendTapped((View)element));
                    return;
                }
                if (element.GetType().GetProperty("Command")?.GetValue(element) is ICommand command)
                {
                    if (command.CanExecute(null))
                        command.Execute(null);
                    return;
                }
            }
            Log("nothing happens on tap: " + text);
        }

        void Type(string arg)
        {
            var parts = arg.Split(new[] { ' ' }, 2);
            var input = Touchable().Where(i => i.Kind == "entry").Select(i => (InputView)i.Target)
                .FirstOrDefault(i => string.Equals(i.StyleId, parts[0], StringComparison.OrdinalIgnoreCase)
                    || string.Equals(i.Placeholder, parts[0], StringComparison.OrdinalIgnoreCase));
            if (input == null)
                Log("no entry: " + parts[0]);
            else
                input.Text = parts.Length > 1 ? parts[1] : "";
        }

        /// <summary>The page's script calls the bridge of the web view in the page (under any popup).</summary>
        void Js(string json)
        {
            var view = Sections().SelectMany(s => s.Items).Select(i => i.Target).OfType<HybridWebView>().FirstOrDefault();
            if (view == null)
                Log("no web view");
            else
                HybridWebViewHost.Call(view, json);
        }

        /// <summary>
        /// When neither a popup nor the page handles the back button, only a line is logged: the
        /// app stays on its page and gets no sleep, unlike Android, where the press falls to the
        /// activity's default back handling.
        /// </summary>
        async void Back()
        {
            var popup = Popups.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    await app.MainPage.Navigation.PopPopupAsync();
            }
            else if (!app.MainPage.SendBackButtonPressed())
                Log("back: the app goes to the background");
        }
    }
}
