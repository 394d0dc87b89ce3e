/*
 * Raises a repeating Tick from an empty Storyboard whose BeginTime holds the interval, so each run
 * only waits out the interval and then completes. The storyboard lives in the resources of a
 * target element under a per-instance key, and Start and Pause throw until it is attached. The
 * Completed handler calls OnTick, raises Tick and, while the running flag is still set, begins the
 * storyboard again, so ticks repeat until Stop or DetachTimer clears that flag.
 */
using System;
using System.Windows.Media.Animation;
using System.Windows;

namespace ZenvoVo.ComponentModel
{
    public class StoryboardTimer
    {
        /// <summary>
        /// Holds no animations; Interval sets its BeginTime, which is the wait before it completes.
        /// </summary>
        private Storyboard _timer = new Storyboard();
        private FrameworkElement _targetElement;
        /// <summary>
        /// A new GUID string for each instance, used as the resource key so several timers can
        /// share one target element.
        /// </summary>
        private string _key = Guid.NewGuid().ToString();
        /// <summary>
        /// _isRunning means ticks should repeat; _isPaused makes the next Start resume instead of
        /// beginning again. Stop clears both.
        /// </summary>
        private bool _isRunning;
        private bool _isPaused;

        public StoryboardTimer()
        {
            _timer.Completed += _timer_Completed;
        }
        
        public StoryboardTimer(FrameworkElement targetElement) 
            : this()
        {
            AttachTimer(targetElement);
        }

        public event EventHandler Tick;

        public bool IsAttached
        {
            get { return _targetElement != null; }
        }

        /// <summary>
        /// BeginTime exclusively. Timer will restart to apply this property!
        /// </summary>
        public TimeSpan Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                if (IsAttached)
                {
                    // Stopping ends a pause too, so a running timer begins again below.
                    _timer.Stop();
                    _isPaused = false;
                }
                _timer.BeginTime = value;
                if (_isRunning)
                {
                    Start();
                }
            }
        }

        /// <summary>
        /// Stores the storyboard in the element's resources; throws InvalidOperationException when
        /// already attached and NullReferenceException for a null element.
        /// </summary>
        public void AttachTimer(FrameworkElement targetElement)
        {
            if (IsAttached)
            {
                throw new InvalidOperationException("Storyboard is already attached.");
            }
            if (targetElement == null)
            {
                throw new NullReferenceException();
            }
            _targetElement = targetElement;
            _targetElement.Resources.Add(_key, _timer);
        }

        public void DetachTimer()
        {
            if (_targetElement != null)
            {
                _targetElement.Resources.Remove(_key);
                _targetElement = null;
                Stop();
            }
        }

        public void Start()
        {
            if (!IsAttached)
            {
                throw new InvalidOperationException("Storyboard should be attached to target element before call Start.");
            }
            // A paused timer is resumed, not begun again; _isRunning is still set from the earlier
            // Start.
            if (_isPaused)
            {
                _timer.Resume();
                _isPaused = false;
                return;
            }
            // Begin starts the storyboard from the beginning, so calling Start on a running timer
            // restarts the current interval.
            _timer.Begin();
            _isRunning = true;
        }

        public void Pause()
        {
            if (!IsAttached)
            {
                throw new InvalidOperationException("Storyboard should be attached to target element before call Start.");
            }
            _timer.Pause();
            _isPaused = true;
        }

        /// <summary>
        /// Works whether attached or not; the Completed handler then sees _isRunning false and does
        /// not begin again.
        /// </summary>
        public void Stop()
        {
            _timer.Stop();
            _isPaused = false;
            _isRunning = false;
        }

        private TimeSpan _interval;

   
        protected virtual void OnTick()
        { }

        private void FireTick()
        {
            if (Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }

        private void _timer_Completed(object sender, System.EventArgs e)
        {
            OnTick();
            FireTick();
            // Checked after the handlers run, so a Tick handler that calls Stop ends the
            // repetition.
            if (_isRunning)
            {
                Start();
            }
        }
    }
}
