// Stands for the Android head (Xamarin.Forms' Android platform, set up by Forms.Init in
// MainActivity): the main-thread looper, timers, named sizes, device info, system resources and
// the opening of URIs that the shared app asks Xamarin.Forms for.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SalesAcademy.Host
{
    /// <summary>The UI thread: one thread running the queued actions in order.</summary>
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        public Action AfterEachAction;
        public Action<Exception> OnError;

        public MainThread() => (thread = new Thread(Loop) { IsBackground = true, Name = "main" }).Start();

        public bool IsCurrent => Thread.CurrentThread == thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); AfterEachAction?.Invoke(); }
                catch (Exception e) { OnError?.Invoke(e); }
            }
        }

        public void BeginInvoke(Action action) => queue.Add(action);

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            var done = new TaskCompletionSource<Exception>();
            queue.Add(() =>
            {
                try { action(); done.SetResult(null); }
                catch (Exception e) { done.SetResult(e); }
            });
            var error = done.Task.Result;
            if (error != null)
                throw new TargetInvocationException(error);
        }
    }

    public class HostPlatformServices : IPlatformServices
    {
        readonly MainThread main;
        readonly string dataDir;
        readonly Action<string> log;
        static readonly HttpClient http = new HttpClient();

        public HostPlatformServices(MainThread main, string dataDir, Action<string> log) =>
            (this.main, this.dataDir, this.log) = (main, dataDir, log);

        public bool IsInvokeRequired => !main.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is always Light in this stub, whereas Xamarin.Forms on Android reads the
        /// system's night mode and can report Dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => main.BeginInvoke(action);

        public Ticker CreateTicker() => new HostTicker(main);

        public Assembly[] GetAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().Union(new[] { typeof(App).Assembly }).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        // The sizes of Android's text appearances, in scaled pixels.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            new[] { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 }[(int)size];

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored here, whereas Xamarin.Forms' Android services pass it
        /// to the HTTP request.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new HostStorage(Path.Combine(dataDir, "isolated"));

        /// <summary>
        /// This stub only logs the URI, whereas the Android platform starts an activity to view it,
        /// such as the browser, dialler or mail app.
        /// </summary>
        public void OpenUriAction(Uri uri) => log("open uri: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => main.BeginInvoke(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => log("quit application");

        // There are no native controls: a view without children asks for a line of text.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));
    }

    /// <summary>The animation clock (Android's Choreographer): a frame every 16 ms on the UI thread.</summary>
    class HostTicker : Ticker
    {
        readonly MainThread main;
        Timer timer;

        public HostTicker(MainThread main) { this.main = main; }

        protected override void EnableTimer() =>
            timer = new Timer(_ => main.BeginInvoke(() => SendSignals(-1)), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class HostStorage : IIsolatedStorageFile
    {
        readonly string root;
        public HostStorage(string root) { this.root = root; Directory.CreateDirectory(root); }
        string Full(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>A phone screen of 360x640 dp at density 3.</summary>
    public class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These values are fixed, so the screen never changes size or orientation, whereas
        /// Android's device info comes from the display metrics and changes on rotation.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The platform's device styles (Device.Styles keys).</summary>
    public class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, NamedSize size) =>
                resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } } };
            Add(Device.Styles.TitleStyleKey, NamedSize.Title);
            Add(Device.Styles.SubtitleStyleKey, NamedSize.Subtitle);
            Add(Device.Styles.BodyStyleKey, NamedSize.Body);
            Add(Device.Styles.CaptionStyleKey, NamedSize.Caption);
            Add(Device.Styles.ListItemTextStyleKey, NamedSize.Default);
            Add(Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small);
            return resources;
        }
    }
}
