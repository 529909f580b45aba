// Stand-in for the phone's UI thread: one thread that runs posted work in order, with its own
// SynchronizationContext so that awaits in the app come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace ZalriLia.Linux
{
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _Queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _Thread;

        public MainLoop()
        {
            _Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _Thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _Thread;

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _Queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[main thread] {ex}");
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => _Queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state) => InvokeAsync(() => { d(state); return Task.FromResult(0); }).Wait();

        /// <summary>
        /// Runs work on the main thread and hands back its result (or its exception).
        /// </summary>
        public Task<T> InvokeAsync<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async _ =>
            {
                try
                {
                    done.SetResult(await work());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            return done.Task;
        }

        public Task InvokeAsync(Action work) => InvokeAsync(() => { work(); return Task.FromResult(true); });
    }
}
