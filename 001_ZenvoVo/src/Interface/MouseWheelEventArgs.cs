using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Input;

namespace ZenvoVo.Interface
{
    /// <summary>
    /// Wheel event data: the normalized Delta, the browser event fields read at construction, and
    /// the pointer position from the last Silverlight mouse event seen on the target.
    /// </summary>
    public class MouseWheelEventArgs : EventArgs
    {
        bool handled;
        MouseEventArgs _lastMouseEventArgs;
        public double Delta { get; private set; }
        /// <summary>
        /// MouseWheelHelper sets this just before handlers run. GetPosition depends on it.
        /// </summary>
        internal void SetLastMouseEventArgs(MouseEventArgs value)
        {
            this._lastMouseEventArgs = value;
        }

        /// <summary>
        /// Uses the last mouse event recorded on the target, not the wheel event, so the position
        /// may come from the last move before the wheel turned. Throws if no mouse event was set.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return _lastMouseEventArgs.GetPosition(relativeTo);
        }

        /// <summary>
        /// For wheelDelta events this holds the browser offset coordinates. For detail events it
        /// holds the screen coordinates.
        /// </summary>
        public Point OffsetFromPlugin { get; set; }

        #region Reference from HtmlEventArgs

        /// <summary>
        /// Gets a value indicating whether the Alt key is pressed during an event.
        /// </summary>
        /// <returns>
        /// true if the Alt key is pressed during the event; otherwise, false.
        /// </returns>
        public bool AltKey
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the character that is pressed.
        /// </summary>
        /// <returns>
        /// A value indicating the character that is pressed.
        /// </returns>
        public int CharacterCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the x-coordinate position of the browser window of an event.
        /// </summary>
        /// <returns>
        /// A value indicating the x-coordinate position of the browser window of the click event.
        /// </returns>
        public int ClientX
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the y-coordinate position of the browser window of an event.
        /// </summary>
        /// <returns>
        /// A value indicating the y-coordinate position of the browser window of the click event.
        /// </returns>
        public int ClientY
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the Ctrl key is pressed during an event.
        /// </summary>
        /// <returns>
        /// true if the Ctrl key is pressed during the event; otherwise, false.
        /// </returns>
        public bool CtrlKey
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an object for the event.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Windows.Browser.ScriptObject"/> that represents the event of the system.
        /// </returns>
        public ScriptObject EventObject
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the event type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> representing the event type.
        /// </returns>
        public string EventType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the raw key code associated with a key event of the browser.
        /// </summary>
        /// <returns>
        /// The key code associated with a key event.
        /// </returns>
        public int KeyCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets which mouse button is pressed.
        /// </summary>
        /// <returns>
        /// One of the enumeration values that specifies which mouse the button is pressed
        /// during the event. <see cref="T:System.Windows.Browser.MouseButtons"/>.
        /// </returns>
        public MouseButtons MouseButton
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the x-coordinate position in the object where the event occurred.
        /// </summary>
        /// <returns>
        /// A value indicating the x-coordinate of the object in which the event occurred.
        /// </returns>
        public int OffsetX
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the y-coordinate position in the object where the event occurred.
        /// </summary>
        /// <returns>
        /// A value indicating the y-coordinate position in the object where the event occurred.
        /// </returns>
        public int OffsetY
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the x-coordinate position of the event relative to the computer display.
        /// </summary>
        /// <returns>
        /// A value indicating the x-coordinate position of the event.
        /// </returns>
        public int ScreenX
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the y-coordinate position of the event relative to the computer display.
        /// </summary>
        /// <returns>
        /// A value indicating the y-coordinate position of the event.
        /// </returns>
        public int ScreenY
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the Shift key is pressed during an event.
        /// </summary>
        /// <returns>
        /// true if the Shift key is pressed during the event; otherwise, false.
        /// </returns>
        public bool ShiftKey
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the source object that raised the event.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Windows.Browser.HtmlObject"/> that represents the object that raised the event.
        /// </returns>
        public HtmlObject Source
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// Every browser field is read once here. Handlers see the values as they were when the
        /// wheel event arrived.
        /// </summary>
        public MouseWheelEventArgs(double delta, HtmlEventArgs htmlArgs, Point offsetFromPlugin)
        {
            Delta = delta;

            AltKey = htmlArgs.AltKey;
            CharacterCode = htmlArgs.CharacterCode;
            ClientX = htmlArgs.ClientX;
            ClientY = htmlArgs.ClientY;
            CtrlKey = htmlArgs.CtrlKey;
            EventObject = htmlArgs.EventObject;
            EventType = htmlArgs.EventType;
            KeyCode = htmlArgs.KeyCode;
            MouseButton = htmlArgs.MouseButton;
            OffsetX = htmlArgs.OffsetX;
            OffsetY = htmlArgs.OffsetY;
            ScreenX = htmlArgs.ScreenX;
            ScreenY = htmlArgs.ScreenY;
            ShiftKey = htmlArgs.ShiftKey;
            Source = htmlArgs.Source;
            OffsetFromPlugin = offsetFromPlugin;
        }

        //
        // Summary:
        //     Gets or sets a value that indicates whether an event handler considers an
        //     event to be processed, and thus no longer needs handling by another control.
        //
        // Returns:
        //     true if the event was handled; otherwise, false.

        public bool Handled
        {
            // Setting true makes the helper call PreventDefault on the browser event, so the page
            // does not scroll as well.
            get
            {
                return this.handled;
            }
            set
            {
                this.handled = value;
            }
        }
    }
}
