// The headless platform's services for Xamarin.Forms: main-thread dispatch, timers, sizes of
// text and controls estimated from their content, and a device screen of fixed size.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient Client = new HttpClient();

        public bool IsInvokeRequired => !MainLoop.IsMainThread;

        /// <summary>
        /// Always Light here, whereas the library's Android services follow the device's night-mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Client.GetAsync(uri, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

        /// <summary>
        /// Only records the request through DeviceEffects, where the library's Android services
        /// start an activity to view the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) => DeviceEffects.Report($"open {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.StartTimer(interval, callback);

        public void QuitApplication() => DeviceEffects.Report("quit");

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14, padding = 0, minHeight = 0;
            switch (view)
            {
                case Label label:
                    text = label.Text ?? string.Concat(label.FormattedText?.Spans.Select(s => s.Text) ?? Enumerable.Empty<string>());
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    padding = 16;
                    minHeight = 48;
                    break;
                case Entry entry:
                    return new SizeRequest(new Size(Bound(widthConstraint, 200), Math.Max(48, entry.FontSize * 2)));
                case Editor editor:
                    return new SizeRequest(new Size(Bound(widthConstraint, 200), 96));
                case Switch _:
                    return new SizeRequest(new Size(52, 32));
                default:
                    return new SizeRequest(new Size(40, 40));
            }
            text = text ?? "";
            double charWidth = fontSize * 0.6, lineHeight = fontSize * 1.3;
            double natural = text.Length * charWidth + padding * 2;
            double width = Math.Min(natural, Bound(widthConstraint, natural));
            int lines = width <= padding * 2 ? 1 : Math.Max(1, (int)Math.Ceiling((natural - padding * 2) / (width - padding * 2)));
            return new SizeRequest(new Size(width, Math.Max(minHeight, lines * lineHeight + padding)));
        }

        static double Bound(double constraint, double fallback) => double.IsInfinity(constraint) ? fallback : constraint;
    }

    /// <summary>The app's isolated storage (Xamarin.Forms keeps downloaded images there), in the app's files.</summary>
    class IsolatedStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".isolated-storage", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>Animations run in real time, ticking on the main thread about 60 times a second.</summary>
    class HeadlessTicker : Ticker
    {
        Timer timer;

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }

        protected override void EnableTimer()
        {
            // Ticks come from a 16 ms thread-pool timer posted to the main loop rather than from
            // the display's frame callbacks.
            timer = new Timer(_ => MainLoop.Post(() => SendSignals()), null, 16, 16);
        }
    }

    class HeadlessDeviceInfo : Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Screen.Width * Screen.Density, Screen.Height * Screen.Density);

        public override Size ScaledScreenSize => new Size(Screen.Width, Screen.Height);

        public override double ScalingFactor => Screen.Density;
    }

    class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
