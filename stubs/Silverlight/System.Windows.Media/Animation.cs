// Stand-in for Silverlight's storyboards: a storyboard's clock runs on the UI loop and completes
// after its BeginTime and its children's durations. No property is animated.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Media.Animation
{
    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; private set; }
        public static KeyTime FromTimeSpan(TimeSpan timeSpan) { return new KeyTime { TimeSpan = timeSpan }; }
        public override string ToString() { return TimeSpan.ToString(); }
    }

    public class KeySpline : DependencyObject
    {
        public Point ControlPoint1 { get; set; }
        public Point ControlPoint2 { get; set; } = new Point(1, 1);
        public override string ToString() { return ControlPoint1 + " " + ControlPoint2; }

        /// <summary>Four numbers: "x1,y1 x2,y2".</summary>
        internal static KeySpline Parse(string text)
        {
            double[] n = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new KeySpline { ControlPoint1 = new Point(n[0], n[1]), ControlPoint2 = new Point(n[2], n[3]) };
        }
    }

    public abstract class Timeline : DependencyObject
    {
        public TimeSpan? BeginTime { get; set; } = TimeSpan.Zero;
        /// <summary>
        /// Timeline has no Duration, AutoReverse or RepeatBehavior here, so a span is only its last
        /// key time, where Silverlight honours an explicit Duration and repeats.
        /// </summary>
        internal virtual TimeSpan Length { get { return TimeSpan.Zero; } }
        public event EventHandler Completed;
        internal void RaiseCompleted() { if (Completed != null) Completed(this, EventArgs.Empty); }
    }

    public abstract class DoubleKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }
        public double Value { get; set; }
    }

    public class SplineDoubleKeyFrame : DoubleKeyFrame
    {
        public KeySpline KeySpline { get; set; } = new KeySpline();
    }

    [ContentProperty("KeyFrames")]
    public class DoubleAnimationUsingKeyFrames : Timeline
    {
        public Collection<DoubleKeyFrame> KeyFrames { get; } = new Collection<DoubleKeyFrame>();
        internal override TimeSpan Length { get { return KeyFrames.Select(k => k.KeyTime.TimeSpan).DefaultIfEmpty().Max(); } }
    }

    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(string), typeof(Storyboard), null);

        private object _entry;
        private TimeSpan _remaining;
        private TimeSpan _started;

        public Collection<Timeline> Children { get; } = new Collection<Timeline>();

        internal override TimeSpan Length { get { return Children.Select(c => c.BeginTime.GetValueOrDefault() + c.Length).DefaultIfEmpty().Max(); } }

        public void Begin()
        {
            Stop();
            Start(BeginTime.GetValueOrDefault() + Length);
        }

        public void Stop()
        {
            Deployment.Current.Dispatcher.Cancel(_entry);
            _entry = null;
            _remaining = TimeSpan.Zero;
        }

        public void Pause()
        {
            if (_entry == null) return;
            Deployment.Current.Dispatcher.Cancel(_entry);
            _entry = null;
            _remaining -= Deployment.Current.Dispatcher.Now - _started;
        }

        public void Resume()
        {
            if (_entry == null && _remaining > TimeSpan.Zero) Start(_remaining);
        }

        private void Start(TimeSpan time)
        {
            _remaining = time;
            _started = Deployment.Current.Dispatcher.Now;
            _entry = Deployment.Current.Dispatcher.Schedule(time, () =>
            {
                _entry = null;
                _remaining = TimeSpan.Zero;
                foreach (Timeline child in Children) child.RaiseCompleted();
                RaiseCompleted();
            });
        }
    }
}
