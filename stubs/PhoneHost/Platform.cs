// The phone's platform part, as little of it as Xamarin.Forms needs to run the app without a
// renderer: one main thread with its queue (MainLoop), the platform services (timers, a ticker for
// animations, font sizes, assemblies) and the system resources that Application asks for.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>
    /// The app's single thread: a queue of work that the phone runs when it pumps. Await
    /// continuations, BeginInvokeOnMainThread, timers and the ticker all post here, from any thread.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue =
            new BlockingCollection<(SendOrPostCallback, object)>();

        /// <summary>The thread that pumps (the last one that called Enter).</summary>
        public int ThreadId { get; private set; }

        public bool OnMainThread => Thread.CurrentThread.ManagedThreadId == ThreadId;

        /// <summary>Makes the calling thread the main thread and this loop its SynchronizationContext.</summary>
        public void Enter()
        {
            ThreadId = Thread.CurrentThread.ManagedThreadId;
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public void Post(Action action) => Post(_ => action(), null);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (OnMainThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs queued work until the queue is empty. Returns whether it ran anything.</summary>
        public bool RunPending()
        {
            bool ran = false;
            while (_queue.TryTake(out var work))
            {
                work.Callback(work.State);
                ran = true;
            }
            return ran;
        }

        /// <summary>Runs queued work as it comes for the given time (for timers and delays).</summary>
        public void RunFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            for (var left = end - DateTime.UtcNow; left > TimeSpan.Zero; left = end - DateTime.UtcNow)
                if (_queue.TryTake(out var work, left))
                    work.Callback(work.State);
        }
    }

    /// <summary>Xamarin.Forms' platform services, as a phone without a screen has them.</summary>
    class PlatformServices : IPlatformServices
    {
        readonly MainLoop _loop;

        public PlatformServices(MainLoop loop) { _loop = loop; }

        public bool IsInvokeRequired => !_loop.OnMainThread;
        public string RuntimePlatform => "PhoneHost";
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(action);

        public Ticker CreateTicker() => new TimerTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Title: return 22;
                case NamedSize.Header: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Task.FromException<Stream>(new NotSupportedException("The phone stand-in has no network: " + uri));

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("The phone stand-in has no isolated storage.");

        public void OpenUriAction(Uri uri) => Console.WriteLine("(open " + uri + ")");

        /// <summary>Calls back on the main loop every interval until the callback returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() { }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 20));
    }

    /// <summary>Drives animations: while any run, a real timer signals the ticker on the main loop.</summary>
    class TimerTicker : Ticker
    {
        readonly MainLoop _loop;
        Timer _timer;
        int _signalQueued;

        public TimerTicker(MainLoop loop) { _loop = loop; }

        protected override void EnableTimer()
        {
            _timer = new Timer(_ =>
            {
                // At most one signal waits in the queue, however long nobody pumps.
                if (Interlocked.Exchange(ref _signalQueued, 1) == 0)
                    _loop.Post(() => { _signalQueued = 0; SendSignals(-1); });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>Application's constructor asks DependencyService for this.</summary>
    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
