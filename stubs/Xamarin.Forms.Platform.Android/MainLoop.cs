// The headless platform's main thread: one thread that runs posted work and timers in order, with
// its own SynchronizationContext so that awaits in UI code come back to it, as on Android.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class MainLoop : SynchronizationContext
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly HashSet<Timer> Timers = new HashSet<Timer>();
        static readonly MainLoop Context = new MainLoop();
        static readonly Thread thread = new Thread(Run) { IsBackground = true, Name = "main" };

        static MainLoop()
        {
            thread.Start();
        }

        /// <summary>Exceptions that reached the loop (an unhandled one would end the app on a device).</summary>
        public static event Action<Exception> Unhandled;

        /// <summary>Raised on the main thread each time the queue runs empty.</summary>
        public static event Action Idle;

        public static bool IsMainThread => Thread.CurrentThread == thread;

        static void Run()
        {
            SetSynchronizationContext(Context);
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    if (Queue.Count == 0) Idle?.Invoke();
                }
                catch (Exception e)
                {
                    Unhandled?.Invoke(e);
                }
            }
        }

        public static void Post(Action action) => Queue.Add(action);

        public override void Post(SendOrPostCallback d, object state) => Queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return true; });

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsMainThread) return function();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(function()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>Checks the condition on the main thread until it holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                if (Invoke(condition)) return true;
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(20);
            }
        }

        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                bool again = false;
                try
                {
                    again = callback();
                }
                finally
                {
                    if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else lock (Timers) { Timers.Remove(timer); timer.Dispose(); }
                }
            }));
            lock (Timers) Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }
}
