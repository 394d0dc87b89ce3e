/*
 * Routes browser mouse-wheel events to the Silverlight element under the mouse. One static Worker
 * listens to the plug-in's wheel events, normalises the delta and raises Moved. The static handler
 * then gives the event to the helper added most recently to mouseEnterWheelHelpers, which holds
 * the helpers whose target the mouse has entered or moved over. Helpers leave that list on
 * MouseLeave or Dispose. The chosen helper raises WheelScroll with args that carry its target's
 * latest MouseEventArgs, so GetPosition works. IsFocusMode suppresses delivery entirely.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Input;

namespace ZenvoVo.Interface
{
    public class MouseWheelHelper
    {
        class Worker
        {
            public event EventHandler<MouseWheelEventArgs> Moved; 

            public Worker()
            {
                // Without HTML access nothing is attached, so no wheel events arrive. Both event
                // names are registered so that either the wheelDelta form or the detail form
                // reaches the handler.
                if (HtmlPage.IsEnabled)
                {
                    HtmlPage.Plugin.AttachEvent("DOMMouseScroll", HandleMouseWheel);
                    HtmlPage.Plugin.AttachEvent("onmousewheel", HandleMouseWheel);
                }
            }

            private void HandleMouseWheel(object sender, HtmlEventArgs args)
            {
                double delta = 0;
                Point offsetInPlugin = new Point(0, 0);//计算出来的纠正值
                ScriptObject eventObj = args.EventObject;
    
                if (eventObj.GetProperty("wheelDelta") != null)
                {
                    // One wheelDelta notch of 120 gives a delta of 1. The sign is flipped when the
                    // window has an opera property.
                    delta = (double) eventObj.GetProperty("wheelDelta")/120;
                    if (HtmlPage.Window.GetProperty("opera") != null)
                    {
                        delta = -delta;
                    }
                    offsetInPlugin.X = args.OffsetX;
                    offsetInPlugin.Y = args.OffsetY;
                }
                else if (eventObj.GetProperty("detail") != null) //Moz
                {
                    // The detail value is negated to match the wheelDelta branch's sign: a detail
                    // of 3 gives -1, or -3 when the user agent contains Macintosh.
                    delta = -(double) eventObj.GetProperty("detail")/3;
                    if (HtmlPage.BrowserInformation.UserAgent.IndexOf("Macintosh") != -1)
                    {
                        delta *= 3;
                    }
                    offsetInPlugin.X = args.ScreenX;
                    offsetInPlugin.Y = args.ScreenY;
                }

                if (delta != 0 && Moved != null)
                {
                    MouseWheelEventArgs eventArgs = new MouseWheelEventArgs(delta, args, offsetInPlugin);
                    Moved(this, eventArgs);
                    // Setting Handled cancels the browser's default action for the wheel event.
                    if (eventArgs.Handled) args.PreventDefault();
                }
            }
        }

        static Worker worker = new Worker();

        public static bool IsFocusMode { get; set; }

        static MouseWheelHelper()
        {
            worker.Moved +=_Moved;
        }

        private static void _Moved(object sender, MouseWheelEventArgs args)
        {
            if (mouseEnterWheelHelpers.Count == 0)
                return;

            if (IsFocusMode)
                return;    
            
            // The most recently added entry receives the event. For nested targets the inner one
            // is normally added last, because the mouse reaches it after its parent.
            MouseWheelHelper helper = mouseEnterWheelHelpers[mouseEnterWheelHelpers.Count - 1];
            args.SetLastMouseEventArgs(helper._latestMouseEventArgs);
            helper.OnWheelScroll(args);
        }

        public event EventHandler<MouseWheelEventArgs> WheelScroll;

        public bool IsMouseOver
        {
            get
            {
                return this._isMouseOver;
            }
            set
            {
                this._isMouseOver = value;
            }
        }


        public FrameworkElement Target
        {
            get;
            set;
        }

        public MouseWheelHelper(FrameworkElement target)
        {
            Target = target;
            target.MouseEnter += HandleMouseEnter;
            target.MouseLeave += HandleMouseLeave;
            target.MouseMove += HandleMouseMove;
        }

        /// <summary>
        /// Unhooks the target and leaves the shared list, so a disposed helper never receives wheel
        /// events again.
        /// </summary>
        public void Dispose()
        {
            Target.MouseEnter -= HandleMouseEnter;
            Target.MouseLeave -= HandleMouseLeave;
            Target.MouseMove -= HandleMouseMove;
            mouseEnterWheelHelpers.Remove(this);
        }
        private void OnWheelScroll(MouseWheelEventArgs args)
        {
            if (WheelScroll != null)
            {
                WheelScroll(this, args);
            }
        }

        private static List<MouseWheelHelper> mouseEnterWheelHelpers = new List<MouseWheelHelper>();
        private bool _isMouseOver;
        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            // Each mouse handler stores its args, so GetPosition on a later wheel event reflects
            // the most recent pointer event on this target.
            _latestMouseEventArgs = e;
            if (mouseEnterWheelHelpers.Contains(this) == false)
            {
                mouseEnterWheelHelpers.Add(this);
            }
        }

        MouseEventArgs _latestMouseEventArgs;
        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            _latestMouseEventArgs = e;
            if (mouseEnterWheelHelpers.Contains(this))
            {
                mouseEnterWheelHelpers.Remove(this);
            }
        }
        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            // Adding the helper here as well covers a target the mouse was already over when the
            // helper was created, since that target never saw MouseEnter.
            _latestMouseEventArgs = e;
            if (mouseEnterWheelHelpers.Contains(this) == false)
            {
                mouseEnterWheelHelpers.Add(this);
            }
        }
    }
}
