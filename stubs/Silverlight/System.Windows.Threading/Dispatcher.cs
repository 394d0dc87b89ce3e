// Stand-in for Silverlight's Dispatcher and DispatcherTimer: one UI loop on the thread that runs
// it. Queued work, timers and frames run there, and the Dispatcher is that thread's
// SynchronizationContext, so WebClient's completions come back on it. An exception thrown by the
// loop's work goes to Application.UnhandledException.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>
    /// Runs one UI loop on whatever thread calls RunUntil, which also becomes that thread's
    /// SynchronizationContext so posted completions join the same queue. Each pass takes one item,
    /// trying queued work first, then the earliest due timer, then a frame every 16 ms while Frame
    /// has handlers, and sleeps on the queue's monitor until the next deadline when none is ready.
    /// DispatcherTimer schedules itself on Deployment.Current.Dispatcher and reschedules before
    /// raising Tick. Exceptions from work are unwrapped from TargetInvocationException and reported
    /// to Application instead of escaping the loop.
    /// </summary>
    public class Dispatcher
    {
        private readonly Queue<Action> _work = new Queue<Action>();
        private readonly List<KeyValuePair<TimeSpan, Action>> _timed = new List<KeyValuePair<TimeSpan, Action>>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Context _context;
        private TimeSpan _nextFrame;
        internal static readonly TimeSpan FrameTime = TimeSpan.FromMilliseconds(16);

        internal Dispatcher() { _context = new Context(this); }

        internal TimeSpan Now { get { return _clock.Elapsed; } }

        /// <summary>Runs each frame while it has handlers (CompositionTarget.Rendering).</summary>
        internal event EventHandler Frame;

        public void BeginInvoke(Action a)
        {
            lock (_work)
            {
                _work.Enqueue(a);
                Monitor.PulseAll(_work);
            }
        }

        /// <summary>Runs a at the loop's time due, unless cancel is set by then.</summary>
        internal object Schedule(TimeSpan due, Action a)
        {
            var entry = new KeyValuePair<TimeSpan, Action>(Now + due, a);
            lock (_work) { _timed.Add(entry); Monitor.PulseAll(_work); }
            return entry;
        }

        internal void Cancel(object entry)
        {
            lock (_work) { if (entry != null) _timed.Remove((KeyValuePair<TimeSpan, Action>)entry); }
        }

        /// <summary>Runs the loop until done holds or timeout passes; tells whether done held.</summary>
        internal bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            TimeSpan end = Now + timeout;
            while (true)
            {
                RunDue();
                if (done()) return true;
                if (Now >= end) return false;
                lock (_work)
                {
                    if (_work.Count > 0) continue;
                    TimeSpan wait = end - Now;
                    if (_timed.Count > 0) wait = Min(wait, _timed.Min(t => t.Key) - Now);
                    if (Frame != null) wait = Min(wait, _nextFrame - Now);
                    if (wait > TimeSpan.Zero) Monitor.Wait(_work, wait);
                }
            }
        }

        /// <summary>Runs the loop for a time.</summary>
        internal void Run(TimeSpan time) { RunUntil(() => false, time); }

        /// <summary>Runs what is queued now, and what that queues, until the queue is empty.</summary>
        internal void RunIdle() { RunUntil(() => { lock (_work) return _work.Count == 0; }, TimeSpan.FromSeconds(10)); }

        private static TimeSpan Min(TimeSpan a, TimeSpan b) { return a < b ? a : b; }

        private void RunDue()
        {
            while (true)
            {
                Action next = null;
                lock (_work)
                {
                    if (_work.Count > 0) next = _work.Dequeue();
                    else
                    {
                        var due = _timed.Where(t => t.Key <= Now).OrderBy(t => t.Key).ToList();
                        if (due.Count > 0) { _timed.Remove(due[0]); next = due[0].Value; }
                    }
                }
                if (next == null && Frame != null && Now >= _nextFrame)
                {
                    _nextFrame = Now + FrameTime;
                    next = () => Frame?.Invoke(null, EventArgs.Empty);
                }
                if (next == null) return;
                Invoke(next);
            }
        }

        internal static void Invoke(Action a)
        {
            try { a(); }
            catch (Exception ex)
            {
                if (ex is Reflection.TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                Application.ReportUnhandled(ex);
            }
        }

        private class Context : SynchronizationContext
        {
            private readonly Dispatcher _dispatcher;
            public Context(Dispatcher dispatcher) { _dispatcher = dispatcher; }
            public override void Post(SendOrPostCallback d, object state) { _dispatcher.BeginInvoke(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state) { d(state); }
            public override SynchronizationContext CreateCopy() { return this; }
        }
    }

    public class DispatcherTimer
    {
        private object _entry;

        public TimeSpan Interval { get; set; }
        private bool _enabled;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            _enabled = true;
            Schedule();
        }

        public void Stop()
        {
            _enabled = false;
            Deployment.Current.Dispatcher.Cancel(_entry);
            _entry = null;
        }

        private void Schedule()
        {
            _entry = Deployment.Current.Dispatcher.Schedule(Interval, () =>
            {
                _entry = null;
                if (!_enabled) return;
                Schedule();
                if (Tick != null) Tick(this, EventArgs.Empty);
            });
        }
    }
}
