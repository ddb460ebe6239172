/*
 * Blocks the caller until an async function finishes, without handing the work to another thread.
 * RunSync installs a private PumpingContext, starts the function, and hooks a thread-pool
 * continuation that marks the context complete. The calling thread then drains the context's queue
 * in Run. Afterwards it restores the earlier context and returns the result or rethrows.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace YoutubeUploader.Utils
{
    /// <summary>
    /// Runs async work to completion on the calling thread. While it waits, the thread runs the
    /// continuations the work posts to it, so a call from the UI thread does not deadlock.
    /// </summary>
    public static class AsyncHelpers
    {
        public static void RunSync(Func<Task> func)
        {
            // Wraps the work in the generic overload; the bool result is only a placeholder and is
            // discarded.
            RunSync<bool>(async () => { await func(); return true; });
        }

        public static T RunSync<T>(Func<Task<T>> func)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            PumpingContext context = new PumpingContext();
            // Set before func() runs, so the awaits inside capture this context and post their
            // continuations to its queue.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Task<T> task = func();
                // Runs on the thread pool, not through the queue, so the completion still reaches
                // Run while the calling thread waits there.
                task.ContinueWith(t => context.Complete(), TaskScheduler.Default);
                context.Run();
                // The task has finished by now; GetResult rethrows its own exception rather than
                // wrapping it in an AggregateException.
                return task.GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Queues posted work for Run until Complete; work posted after that goes to the thread
        /// pool.
        /// </summary>
        private class PumpingContext : SynchronizationContext
        {
            private readonly Queue<KeyValuePair<SendOrPostCallback, object>> work = new Queue<KeyValuePair<SendOrPostCallback, object>>();
            private bool completed;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (work)
                {
                    if (completed)
                    {
                        // Run has stopped draining the queue, so a late post still runs, just on a
                        // pool thread.
                        ThreadPool.QueueUserWorkItem(s => d(s), state);
                        return;
                    }
                    work.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
                    Monitor.Pulse(work);
                }
            }

            public void Complete()
            {
                lock (work)
                {
                    completed = true;
                    Monitor.Pulse(work);
                }
            }

            public void Run()
            {
                while (true)
                {
                    KeyValuePair<SendOrPostCallback, object> next;
                    lock (work)
                    {
                        while (work.Count == 0 && !completed)
                        {
                            Monitor.Wait(work);
                        }
                        // Only reached with an empty queue after Complete, so anything queued
                        // before completion still runs.
                        if (work.Count == 0)
                        {
                            return;
                        }
                        next = work.Dequeue();
                    }
                    // The callback runs outside the lock, so Post from other threads is not held
                    // up while it runs.
                    next.Key(next.Value);
                }
            }
        }
    }
}
