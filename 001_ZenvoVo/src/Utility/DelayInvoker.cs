/*
 * Runs an action once after a quiet period on the dispatcher thread. Each Invoke replaces the
 * pending action and restarts the timer, so calls closer together than Delay collapse into one run
 * of the last action.
 */
using System;
using System.Windows.Threading;

namespace ZenvoVo.Utility
{
    public class DelayInvoker
    {
        private TimeSpan _delay;
        private Action _action;
        private DispatcherTimer _timer;

        public TimeSpan Delay
        {
            get { return _delay; }
            set
            {
                _delay = value;
                _timer.Interval = _delay;
            }
        }

        public DelayInvoker(TimeSpan delayTime)
        {
            _timer = new DispatcherTimer();
            // The timer is created first because the Delay setter writes its Interval.
            Delay = delayTime;
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        public void Invoke(Action action)
        {
            _action = action;
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// Stops a pending run; the stored action is not cleared.
        /// </summary>
        public void Cancel()
        {
            _timer.Stop();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // Stopping before the call makes each Invoke fire at most once.
            _timer.Stop();
            _action.Invoke();
        }
    }
}
