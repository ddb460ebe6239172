// Stands in for Silverlight's System.Windows.Threading (Dispatcher, DispatcherTimer): one UI queue that any thread
// can post to, run by the host's pump (RunUntilIdle / RunUntil); the thread that pumps is the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Reflection;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class DispatcherOperation { }

    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Main = new Dispatcher();
        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        readonly SynchronizationContext context;

        Dispatcher() { context = new DispatcherSynchronizationContext(this); }


        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (gate)
            {
                queue.Enqueue(a);
                Monitor.PulseAll(gate);
            }
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args) => BeginInvoke(() =>
        {
            try { d.DynamicInvoke(args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        });

        // Host pump: runs queued work and due timers until nothing is queued.
        public void RunUntilIdle() => Pump(null, TimeSpan.Zero);

        // Host pump: runs queued work and timers, waiting for work other threads queue, until the condition holds or the timeout passes.
        public bool RunUntil(Func<bool> condition, TimeSpan timeout) => Pump(condition ?? throw new ArgumentNullException(nameof(condition)), timeout);

        bool Pump(Func<bool> condition, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            return OnUIThread(() =>
            {
                while (true)
                {
                    if (condition != null && condition()) return true;
                    Action next = null;
                    lock (gate)
                    {
                        if (queue.Count > 0) next = queue.Dequeue();
                    }
                    next ??= DueTimer();
                    if (next != null)
                    {
                        Run(next);
                        continue;
                    }
                    if (condition == null) return false;
                    TimeSpan wait = end - DateTime.UtcNow;
                    if (wait <= TimeSpan.Zero) return condition();
                    lock (Timers)
                    {
                        foreach (DispatcherTimer t in Timers) if (t.Due - DateTime.UtcNow < wait) wait = t.Due - DateTime.UtcNow;
                    }
                    lock (gate)
                    {
                        if (queue.Count == 0 && wait > TimeSpan.Zero) Monitor.Wait(gate, wait);
                    }
                }
            });
        }

        Action DueTimer()
        {
            lock (Timers)
            {
                DispatcherTimer t = Timers.Where(x => x.Due <= DateTime.UtcNow).OrderBy(x => x.Due).FirstOrDefault();
                if (t == null) return null;
                t.Due = DateTime.UtcNow + t.Interval;
                return t.OnTick;
            }
        }

        // Work that throws goes to Application.UnhandledException; unless handled it leaves the pump.
        static void Run(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                var args = new ApplicationUnhandledExceptionEventArgs(e, false);
                Application.Current?.OnUnhandledException(args);
                if (!args.Handled) throw;
            }
        }

        // Runs the action as the UI thread, with awaits inside it continuing on this dispatcher.
        internal T OnUIThread<T>(Func<T> f)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try { return f(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        internal void Reset()
        {
            lock (gate) queue.Clear();
            lock (Timers) Timers.Clear();
        }

        sealed class DispatcherSynchronizationContext : SynchronizationContext
        {
            readonly Dispatcher dispatcher;
            public DispatcherSynchronizationContext(Dispatcher d) { dispatcher = d; }
            public override void Post(SendOrPostCallback d, object state) => dispatcher.BeginInvoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class DispatcherTimer
    {
        internal DateTime Due;
        /// <summary>
        /// Any TimeSpan is taken here, negative ones included, and Start uses it as it stands; the
        /// platform's Interval setter throws ArgumentOutOfRangeException for a negative value.
        /// </summary>
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            Due = DateTime.UtcNow + Interval;
            lock (Dispatcher.Main.Timers) if (!Dispatcher.Main.Timers.Contains(this)) Dispatcher.Main.Timers.Add(this);
        }

        public void Stop()
        {
            lock (Dispatcher.Main.Timers) Dispatcher.Main.Timers.Remove(this);
        }

        internal void OnTick() => Tick?.Invoke(this, EventArgs.Empty);
    }
}
