// Stand-in for the Xamarin.Forms platform of the phone (what Forms.Init sets up on Android): the
// platform services, the system resources and one main thread that runs queued work in order.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone.Stub
{
    /// <summary>
    /// The main thread: work posted to it (Device.BeginInvokeOnMainThread, await continuations)
    /// runs in order on one thread.
    /// </summary>
    public sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public MainThread()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        /// <summary>
        /// Runs the function on the main thread and waits for it.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            var tcs = new TaskCompletionSource<T>();
            _queue.Add(() =>
            {
                try { tcs.SetResult(function()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                // An exception from posted work is printed to standard error and the loop goes on,
                // whereas on Android an unhandled exception on the main thread ends the app.
                try { action(); }
                catch (Exception e) { Console.Error.WriteLine($"(main thread) {e}"); }
            }
        }
    }

    public class PlatformServices : IPlatformServices
    {
        private readonly MainThread _mainThread;

        public PlatformServices(MainThread mainThread) => _mainThread = mainThread;

        public bool IsInvokeRequired => !_mainThread.IsCurrent;

        /// <summary>
        /// Always Light in this stub; on Android the theme follows the system's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _mainThread.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker(_mainThread);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 18, NamedSize.Title => 24, _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(AppContext.BaseDirectory, "phone-storage"));

        /// <summary>
        /// Only prints the address; on Android the link is handed to the system to open.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"(phone opens {uri})");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures as zero by zero in this stub; on Android the size comes from
        /// measuring the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    internal class PhoneTicker : Ticker
    {
        private readonly MainThread _mainThread;
        private Timer _timer;

        public PhoneTicker(MainThread mainThread) => _mainThread = mainThread;

        protected override void EnableTimer() => _timer = new Timer(_ => _mainThread.Post(__ => SendSignals(), null), null, 16, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary in this stub, unlike Android, which supplies the system styles such
        /// as the body and title text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Application storage in a folder.
    /// </summary>
    internal class FolderStorage : IIsolatedStorageFile
    {
        private readonly string _root;

        public FolderStorage(string root) => _root = root;

        private string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(_root);
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>
    /// Sets up Forms as the platform would.
    /// </summary>
    public static class FormsPlatform
    {
        public static MainThread Init()
        {
            var mainThread = new MainThread();
            Device.PlatformServices = new PlatformServices(mainThread);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            return mainThread;
        }
    }
}
