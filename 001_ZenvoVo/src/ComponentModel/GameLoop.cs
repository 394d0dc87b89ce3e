/*
 * Shares one per-frame update loop. Handlers added with Attach are called on every rendered frame
 * with the time elapsed since the previous frame. The Rendering subscription exists only while
 * _eventCounter, the count of attached handlers, is above zero.
 */
using System;
using System.Windows.Media;

namespace ZenvoVo.ComponentModel
{
    public class GameLoop
    {
        private event UpdateDelegate Update;
        private DateTime lastUpdateTime = System.DateTime.Now;
        private TimeSpan elapsedTime;

        #region Singleton

        static GameLoop _current;

        public static GameLoop Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new GameLoop();
                }
                return _current;
            }
        }
        #endregion
        private int _eventCounter;
        public void Attach(UpdateDelegate handler)
        {
            // Only the first attach hooks Rendering. It also resets the clock, so the first
            // frame's elapsed time is measured from this call rather than from a stale earlier
            // frame.
            if (_eventCounter++ == 0)
            {
                lastUpdateTime = System.DateTime.Now;
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            }
            Update += handler;
        }

        public void Detach(UpdateDelegate handler)
        {
            if (--_eventCounter == 0)
            {
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
            }
            Update -= handler;
        }

        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            elapsedTime = System.DateTime.Now - lastUpdateTime;
            lastUpdateTime = System.DateTime.Now;
            if (Update != null)
            {
                Update(elapsedTime);
            }
        }
    }
}
