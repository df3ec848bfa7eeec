// Stand-in for the phone and Xamarin.Forms' Android platform: one UI thread, the platform services, the
// pages' lifecycle, alerts and action sheets, and the device's answers to the app's plugins.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Views;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.Fingerprint.Dialog;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using TorleLin.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;

namespace Host
{
    /// <summary>A question the phone puts to the user (alert, action sheet, fingerprint dialog), answered by number.</summary>
    public sealed record Prompt(string Title, string Message, string[] Choices, Action<int> Answer);

    public static class Platform
    {
        public const string PackageName = "com.torlelin.myaccount";
        static readonly object Subscriber = new object();
        static List<Page> _shown = new List<Page>();
        static Page _main;
        static int _http;
        static long _busy, _sampled;
        static TimeSpan _cpu;

        public static MainLoop Loop { get; private set; }
        public static List<Prompt> Prompts { get; } = new List<Prompt>();
        public static bool Closed { get; set; }

        /// <summary>Sets up the platform once: the UI thread, Xamarin.Forms' services, the Android context and the device's answers.</summary>
        public static void Init()
        {
            if (Loop != null) return;
            Loop = new MainLoop { AfterWork = Sync };
            Device.PlatformServices = new Services(Loop);
            var display = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
            Device.Info = new Info(new Size(display.Width, display.Height), display.Density);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            FormsAppCompatActivity.Loaded = app =>
            {
                Application.Current = app;
                app.SendStart();
            };

            var context = new Android.Content.Context(PackageName, Setting("TORLELIN_DEVICE_DIR") ?? Path.Combine(Path.GetTempPath(), "torlelin-device"));
            // As on Android, the app's local data folder (LocalApplicationData) is inside its files folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(context.FilesDir.Path, ".local", "share")).FullName);
            Android.App.Application.Context = context;

            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, a) =>
                Prompts.Add(new Prompt("alert: " + a.Title, a.Message, new[] { a.Accept, a.Cancel }.Where(c => c != null).ToArray(),
                    i => a.SetResult(a.Accept != null && i == 0))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, a) =>
            {
                var choices = (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(c => c != null).ToArray();
                Prompts.Add(new Prompt("action sheet: " + a.Title, null, choices, i => a.SetResult(choices[i])));
            });

            CrossFingerprint.Prompt = Fingerprint;
            var permissions = (Setting("TORLELIN_PERMISSIONS") ?? "").Split(',', ';').Select(p => p.Split('=')).Where(p => p.Length == 2)
                .ToDictionary(p => Enum.Parse<Permission>(p[0].Trim(), true), p => Enum.Parse<PermissionStatus>(p[1].Trim(), true));
            // A permission not listed in TORLELIN_PERMISSIONS reports Granted without asking,
            // unlike Android, which shows the user a permission request when the app requests a
            // permission.
            CrossPermissions.Status = p => permissions.TryGetValue(p, out var s) ? s : PermissionStatus.Granted;
            var next = 0;
            string Next()
            {
                var pictures = Setting("TORLELIN_CAMERA_DIR") is string dir && Directory.Exists(dir)
                    ? Directory.GetFiles(dir).Where(f => new[] { ".jpg", ".jpeg", ".png" }.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f).ToArray()
                    : new string[0];
                return pictures.Length == 0 ? null : pictures[next++ % pictures.Length];
            }
            // No camera opens: each call copies the next picture from TORLELIN_CAMERA_DIR, in name
            // order, wrapping around after the last. With no pictures it returns null, the same
            // result the plugin gives when the user cancels.
            CrossMedia.TakePhoto = options => Task.FromResult(Next() is string f ? Photo(f, options) : null);
            CrossMedia.PickPhoto = () => Task.FromResult(Next() is string f ? new MediaFile(f, () => File.OpenRead(f)) : null);
            var location = Setting("TORLELIN_LOCATION")?.Split(',').Select(double.Parse).ToArray();
            // The position is fixed by TORLELIN_LOCATION, read once as latitude,longitude. It is
            // null when the setting is unset, unlike a phone, which reads its location provider.
            Xamarin.Essentials.Geolocation.Current = () => location == null ? null : new Xamarin.Essentials.Location(location[0], location[1]);
            var table = Setting("TORLELIN_GEOCODER") ?? Path.Combine(AppContext.BaseDirectory, "geocoder.txt");
            foreach (var row in File.ReadAllLines(table).Where(l => !l.StartsWith("#")).Select(l => l.Split(';')).Where(r => r.Length == 3))
                Geocoder.Table[row[0]] = new Position(double.Parse(row[1]), double.Parse(row[2]));

            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(l =>
            {
                if (l.Name == "HttpHandlerDiagnosticListener")
                    l.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key.EndsWith("HttpRequestOut.Start")) Interlocked.Increment(ref _http);
                        else if (e.Key.EndsWith("HttpRequestOut.Stop")) Interlocked.Decrement(ref _http);
                    }));
            }));
        }

        static string Setting(string name) => Environment.GetEnvironmentVariable(name) is string v && v.Length > 0 ? v : null;

        /// <summary>The camera: the next picture of the camera folder, saved where the camera app saves it.</summary>
        static MediaFile Photo(string picture, StoreCameraMediaOptions options)
        {
            var folder = Path.Combine(Android.App.Application.Context.GetExternalFilesDir("Pictures").Path, options.Directory ?? "");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, options.Name ?? $"IMG_{DateTime.Now:yyyyMMdd_HHmmssfff}{Path.GetExtension(picture)}");
            File.Copy(picture, path, true);
            return new MediaFile(path, () => File.OpenRead(path));
        }

        /// <summary>Shows the brand's fingerprint dialog fragment and waits for the user at the sensor.</summary>
        static Task<bool> Fingerprint(string reason)
        {
            var fragment = (FingerprintDialogFragment)Activator.CreateInstance(CrossFingerprint.DialogFragmentType);
            var view = (ViewGroup)fragment.Show(new AuthenticationRequestConfiguration(reason));
            var shown = view.Children.OfType<Android.Widget.TextView>().Where(t => t.Visibility == ViewStates.Visible).ToList();
            var choices = new[] { "touch the sensor", "touch it with another finger" }
                .Concat(shown.OfType<Android.Widget.Button>().Select(b => b.Text)).ToArray();
            var done = new TaskCompletionSource<bool>();
            Prompts.Add(new Prompt("fingerprint dialog: " + fragment.GetType().Name, string.Join(" ", shown.Where(t => !(t is Android.Widget.Button)).Select(t => t.Text)),
                choices, i => done.SetResult(i == 0)));
            return done.Task;
        }

        /// <summary>Launches the app's main activity on the UI thread, as Android does: it loads the app, which then starts.</summary>
        public static Application Start()
        {
            Init();
            return Loop.Invoke(() =>
            {
                PopupNavigation.Instance.PopAllAsync(false);
                Prompts.Clear();
                var activity = new MainActivity();
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
                activity.PerformCreate(null);
                return Application.Current;
            });
        }

        /// <summary>True once the UI thread and the process have been quiet for a while (little processor time
        /// used, so no background work runs) and no request to a server is open.</summary>
        public static bool IsIdle
        {
            get
            {
                lock (Subscriber)
                {
                    var now = Environment.TickCount64;
                    var cpu = Environment.CpuUsage.TotalTime;
                    if ((cpu - _cpu).TotalMilliseconds > (now - _sampled) / 4.0 || ThreadPool.PendingWorkItemCount > 0) _busy = now;
                    (_cpu, _sampled) = (cpu, now);
                    return Loop.IsIdle(300) && _http == 0 && now - _busy >= 300;
                }
            }
        }

        public static void WaitIdle(int timeoutMs = 60000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            while (!IsIdle && Environment.TickCount64 < end) Thread.Sleep(50);
        }

        /// <summary>Runs one typed command (see Screen.Run) and waits until the app has settled; returns what went wrong, if anything.</summary>
        public static string Do(string command)
        {
            var parts = command.Trim().Split(' ', 2);
            string error = null;
            if (parts[0] == "wait") Thread.Sleep((int)(1000 * (double.TryParse(parts.ElementAtOrDefault(1), out var s) ? s : 1)));
            else
                try { error = Loop.Invoke(() => Screen.Run(command)); }
                catch (Exception e) { error = "unhandled: " + e; }
            WaitIdle();
            return error;
        }

        /// <summary>The current screen, built on the UI thread.</summary>
        public static Screen Show() => Loop.Invoke(() => new Screen());

        static IEnumerable<Page> Chain(Page page) =>
            page == null ? Enumerable.Empty<Page>()
            : new[] { page }.Concat(page is IPageContainer<Page> c ? Chain(c.CurrentPage) : Enumerable.Empty<Page>());

        static IEnumerable<Page> All(Page page) =>
            new[] { page }.Concat(page is NavigationPage n ? n.Navigation.NavigationStack.SelectMany(All)
                : page is TabbedPage t ? t.Children.SelectMany(All) : Enumerable.Empty<Page>());

        /// <summary>The page chain in front (top modal page, else the main page), container first.</summary>
        public static List<Page> Front(Application app) => Chain(app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage).ToList();

        /// <summary>After each run of UI work, as the platform does: a new main page drops the old modal pages,
        /// pages get their renderers (IsPlatformEnabled), and the pages that came into or left view hear of it.</summary>
        static void Sync()
        {
            var app = Application.Current;
            if (app?.MainPage == null) return;
            if (app.MainPage != _main)
            {
                _main = app.MainPage;
                foreach (var modal in _main.Navigation.ModalStack.ToList()) _main.Navigation.PopModalAsync(false);
            }
            var front = Front(app);
            foreach (var page in All(_main).Concat(_main.Navigation.ModalStack.SelectMany(All)).Concat(PopupNavigation.Instance.PopupStack))
                page.IsPlatformEnabled = true;
            foreach (var page in _shown.Except(front).Reverse()) page.SendDisappearing();
            foreach (var page in front.Except(_shown)) page.SendAppearing();
            _shown = front;
            // The web views load what the app gives them, as the phone's browser engine does.
            foreach (var web in front.Concat(PopupNavigation.Instance.PopupStack).SelectMany(p => p.Descendants()).OfType<WebView>())
            {
                var loaded = Web.GetOrCreateValue(web);
                if (web.Source == loaded.Source) continue;
                loaded.Source = web.Source;
                if (web.Source is UrlWebViewSource u) Load(web, u.Url);
                else if (web.Source is HtmlWebViewSource h)
                {
                    loaded.Url = h.BaseUrl;
                    loaded.Html = h.Html;
                    ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, h, h.BaseUrl, WebNavigationResult.Success));
                }
            }
        }

        /// <summary>What each web view shows.</summary>
        public sealed class WebPage { public WebViewSource Source; public string Url, Html; }
        public static readonly ConditionalWeakTable<WebView, WebPage> Web = new ConditionalWeakTable<WebView, WebPage>();
        static readonly HttpClient Browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true });

        /// <summary>Goes to an address in a web view (a load, a tapped link or a sent form): the app hears of it
        /// first and may cancel it; redirects are followed as new navigations.</summary>
        public static void Load(WebView web, string url, HttpContent form = null)
        {
            var page = Web.GetOrCreateValue(web);
            var source = new UrlWebViewSource { Url = url };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel) return;
            var result = WebNavigationResult.Success;
            try
            {
                var response = (form == null ? Browser.GetAsync(url) : Browser.PostAsync(url, form)).GetAwaiter().GetResult();
                if (response.Headers.Location is Uri to)
                {
                    ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
                    Load(web, new Uri(new Uri(url), to).ToString());
                    return;
                }
                // Only the response text is kept, and no script in it runs, unlike the phone's
                // browser engine, which renders the page and runs its scripts.
                page.Html = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) result = WebNavigationResult.Failure;
            }
            catch (Exception e) when (e is HttpRequestException || e is ArgumentException || e is InvalidOperationException || e is NotSupportedException)
            {
                page.Html = e.Message;
                result = WebNavigationResult.Failure;
            }
            page.Url = url;
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> _next;
            public Observer(Action<T> next) { _next = next; }
            public void OnNext(T value) => _next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }

    /// <summary>The UI thread: runs posted work in order; await continuations come back to it.</summary>
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        long _lastWork;
        volatile bool _running;

        public MainLoop()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public Thread Thread { get; }
        public Action AfterWork { get; set; }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
        public override SynchronizationContext CreateCopy() => this;

        public T Invoke<T>(Func<T> work)
        {
            if (Thread.CurrentThread == Thread) return work();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _queue.Add(() => { try { done.SetResult(work()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action work) => Invoke(() => { work(); return 0; });

        public bool IsIdle(int quietMs) => _queue.Count == 0 && !_running && Environment.TickCount64 - Interlocked.Read(ref _lastWork) >= quietMs;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                _running = true;
                try
                {
                    work();
                    if (_queue.Count == 0) AfterWork?.Invoke();
                }
                catch (Exception e) { Console.WriteLine("unhandled: " + e); }
                Interlocked.Exchange(ref _lastWork, Environment.TickCount64);
                _running = false;
            }
        }
    }

    sealed class Services : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        readonly MainLoop _loop;

        public Services(MainLoop loop) { _loop = loop; }

        public bool IsInvokeRequired => Thread.CurrentThread != _loop.Thread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is always Light, whatever the device is set to, unlike Android, which reports
        /// the system's dark or light mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new LoopTicker(_loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new Store(Android.App.Application.Context.FilesDir.Path);
        /// <summary>
        /// The address is only printed. Android would start another app to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri);
        public void QuitApplication() => Platform.Closed = true;

        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            _loop.Post(async _ => { do await Task.Delay(interval); while (callback()); }, null);

        // Android's text sizes (sp) for the named sizes.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Title => 24, NamedSize.Subtitle => 16, _ => 14
        };

        // Text lines measured at a fixed advance per character; other views have no size of their own.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text ?? "";
            // Text is measured at 8 units per character and 20 units high, with the width capped
            // by the constraint. For example, "Save" gives 32 by 20, and empty text gives 0 by 0.
            // Android's renderers measure with the real font.
            return new SizeRequest(new Size(Math.Min(widthConstraint, 8 * text.Length), text.Length > 0 ? 20 : 0));
        }
    }

    sealed class LoopTicker : Ticker
    {
        readonly MainLoop _loop;
        bool _on;

        public LoopTicker(MainLoop loop) { _loop = loop; }

        protected override void EnableTimer()
        {
            _on = true;
            // Ticks come every 16 ms from Task.Delay on the loop. They are not tied to the
            // display's frames as Android's animation ticks are.
            _loop.Post(async _ => { while (_on) { await Task.Delay(16); SendSignals(16); } }, null);
        }

        protected override void DisableTimer() => _on = false;
    }

    sealed class Info : DeviceInfo
    {
        public Info(Size pixels, double density) { PixelScreenSize = pixels; ScalingFactor = density; }

        public override Size PixelScreenSize { get; }
        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);
        public override double ScalingFactor { get; }
    }

    /// <summary>Android's text styles for Device.Styles.</summary>
    public sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, 24.0), (Device.Styles.SubtitleStyleKey, 16.0), (Device.Styles.BodyStyleKey, 14.0),
                (Device.Styles.CaptionStyleKey, 12.0), (Device.Styles.ListItemTextStyleKey, 16.0), (Device.Styles.ListItemDetailTextStyleKey, 14.0) })
                resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return resources;
        }
    }

    /// <summary>The app's private storage, in its files folder.</summary>
    sealed class Store : IIsolatedStorageFile
    {
        readonly string _root;

        public Store(string root) { _root = root; }

        string Full(string path) => Path.Combine(_root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
