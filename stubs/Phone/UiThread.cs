// Stand-in for the phone's main (UI) thread: one thread that runs posted work in order. It is the
// SynchronizationContext of that thread, so the app's async void handlers continue on it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Phone
{
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int running, operations, requests;

        public UiThread()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
            // Outgoing HTTP requests count as work in progress, so a step waits for the backend's answer.
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<System.Collections.Generic.KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref requests);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref requests);
                    }));
            }));
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref running);
                // Errors are printed and the loop goes on, whereas an unhandled exception on the
                // phone's UI thread ends the app.
                try { callback(state); }
                catch (Exception e) { PhoneHost.Print("! " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
                finally { Interlocked.Decrement(ref running); }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public T Invoke<T>(Func<T> f)
        {
            T result = default;
            Send(_ => result = f(), null);
            return result;
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Waits until no posted work, async handler or HTTP request is left (a question on screen ends the wait).</summary>
        public void WaitIdle(Func<bool> waitingForAnswer, int timeoutMs = 20000)
        {
            var clock = Stopwatch.StartNew();
            int quiet = 0;
            while (clock.ElapsedMilliseconds < timeoutMs && quiet < 4)
            {
                Thread.Sleep(25);
                bool idle = queue.Count == 0 && running == 0 && requests <= 0 && (operations <= 0 || waitingForAnswer());
                quiet = idle ? quiet + 1 : 0;
            }
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void OnNext(T value) => next(value);
        }
    }
}
