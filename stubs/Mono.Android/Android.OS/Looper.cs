// Stand-in for Mono.Android's Android.OS.Looper and Handler (no Android here): the app's main (UI) thread, a single
// thread that runs a queue of work, in order and at the time asked, and carries a SynchronizationContext that posts
// to the same queue (so an await on the UI thread resumes there, as on Android). The host stand-in starts it.
// Work that throws is given to AndroidEnvironment.UnhandledExceptionRaiser; unhandled there, it ends the process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Looper
    {
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        readonly List<(long Due, Action Work)> _queue = new List<(long, Action)>();

        Looper(Thread thread)
        {
            Thread = thread;
        }

        public static Looper MainLooper { get; private set; }

        [ThreadStatic]
        static Looper _threadLooper;

        internal Thread Thread { get; }

        public static Looper MyLooper() => _threadLooper;

        /// <summary>
        /// A second call here just replaces MainLooper, while Android throws an
        /// IllegalStateException once the main looper is prepared.
        /// </summary>
        public static void PrepareMainLooper()
        {
            _threadLooper = new Looper(Thread.CurrentThread);
            MainLooper = _threadLooper;
        }

        /// <summary>
        /// On a thread with no prepared looper this stub fails with a NullReferenceException, where
        /// Android throws a RuntimeException; it has no Quit, so it never returns.
        /// </summary>
        public static void Loop()
        {
            var looper = _threadLooper;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(looper));
            while (true)
            {
                Action work;
                lock (looper._queue)
                {
                    while (true)
                    {
                        var now = Clock.ElapsedMilliseconds;
                        if (looper._queue.Count > 0 && looper._queue[0].Due <= now)
                            break;
                        var wait = looper._queue.Count > 0 ? looper._queue[0].Due - now : Timeout.Infinite;
                        Monitor.Wait(looper._queue, (int)Math.Min(wait, int.MaxValue));
                    }
                    work = looper._queue[0].Work;
                    looper._queue.RemoveAt(0);
                }
                try
                {
                    work();
                }
                catch (Exception exception)
                {
                    if (!AndroidEnvironment.RaiseUnhandled(exception))
                        throw;
                }
            }
        }

        internal void Enqueue(Action work, long delayMillis)
        {
            lock (_queue)
            {
                var item = (Due: Clock.ElapsedMilliseconds + delayMillis, Work: work);
                int index = _queue.Count;
                while (index > 0 && _queue[index - 1].Due > item.Due)
                    index--;
                _queue.Insert(index, item);
                Monitor.PulseAll(_queue);
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state), 0);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _looper.Thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    _looper.Enqueue(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, 0);
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler
    {
        readonly Looper _looper;

        /// <summary>
        /// A null looper is stored here and fails only at the first post, while Android's
        /// constructor fails at once.
        /// </summary>
        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action)
        {
            _looper.Enqueue(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Enqueue(action, Math.Max(0, delayMillis));
            return true;
        }
    }
}
