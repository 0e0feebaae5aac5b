// Stand-in for the phone's main (UI) thread and its message queue (Android's main Looper): one dedicated
// thread runs posted work in order; awaits on it come back to it. Not an Android API.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Android.StandIn
{
    public static class UiThread
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static readonly Thread thread = new Thread(Loop) { IsBackground = true, Name = "main" };

        static UiThread()
        {
            thread.Start();
        }

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Post(Action action) => queue.Add(action);

        public static Task InvokeAsync(Func<Task> work)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    await work();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        public static T Invoke<T>(Func<T> work)
        {
            if (IsCurrent)
                return work();
            T result = default;
            InvokeAsync(() =>
            {
                result = work();
                return Task.CompletedTask;
            }).GetAwaiter().GetResult();
            return result;
        }

        public static void Invoke(Action work) => Invoke(() =>
        {
            work();
            return true;
        });

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new Context());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception from posted work is printed and the loop goes on, unlike
                    // Android, where an uncaught exception on the main thread ends the app
                    // process.
                    Console.Error.WriteLine($"[crash] {e}");
                }
            }
        }

        private class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
