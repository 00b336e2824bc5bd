// Stands in for the thread of an Android looper (Looper.MainLooper, a HandlerThread's looper) that
// Forms' Android platform and handlers post to: one thread runs the posted work in order, with a
// SynchronizationContext so that awaits begun on it continue on it, as on the phone's UI thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class MainThreadDispatcher
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        public MainThreadDispatcher(string name)
        {
            thread = new Thread(Loop) { IsBackground = true, Name = name };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        public void Post(Action action)
        {
            queue.Add(action);
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // On the phone this would end the app; here the main thread reports it and
                    // goes on with the next posted work.
                    Console.Error.WriteLine($"Unhandled exception on the main thread: {ex}");
                }
            }
        }

        sealed class MainThreadSynchronizationContext : SynchronizationContext
        {
            readonly MainThreadDispatcher dispatcher;

            public MainThreadSynchronizationContext(MainThreadDispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                dispatcher.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (dispatcher.IsMainThread)
                {
                    d(state);
                    return;
                }

                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    dispatcher.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }

                if (error != null)
                {
                    throw error;
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
