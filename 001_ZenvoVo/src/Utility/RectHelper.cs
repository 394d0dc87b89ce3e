/*
 * Moves a rectangle so it lies within a screen taken to start at the origin; only the screen's
 * width and height are used. Each axis is handled on its own. A rect that fits is pushed back
 * inside, and one larger than the screen is moved to start at 0 or to end at the far edge. Rect is
 * a struct, so the caller's value is untouched and the adjusted copy is returned.
 */
using System;
using System.Windows;

namespace ZenvoVo.Utility
{
    public static class RectHelper
    {
        /// <summary>
        /// Align the target rect in desired screen.
        /// </summary>
        public static Rect AlignInScreen(this Rect target, Rect screen)
        {
            double delta = 0;
            delta = target.Width - screen.Width;

            // For example, with a screen width of 800, a rect at X=700 with width 200 moves to
            // X=600. A rect at X=-50 with width 1000 already covers x=800, so it stays where it
            // is.
            if (target.Left < 0)
            {
                if (delta <= 0)
                {
                    target.X = 0;
                }
                else if (target.Contains(new Point(screen.Width, target.Top)) == false)
                {
                    target.X = screen.Width - target.Width;
                }
            }
            else if (target.Left + target.Width > screen.Width)
            {
                if (delta <= 0)
                {
                    target.X = screen.Width - target.Width;
                }
                else if (target.Left > 0)
                {
                    target.X = 0;
                }
            }

            delta = target.Height - screen.Height;
            if (target.Top < 0)
            {
                if (delta <= 0)
                {
                    target.Y = 0;
                }
                else if (target.Contains(new Point(target.Left, screen.Height)) == false)
                {
                    target.Y = screen.Height - target.Height;
                }
            }
            else if (target.Top + target.Height > screen.Height)
            {
                if (delta <= 0)
                {
                    target.Y = screen.Height - target.Height;
                }
                else if (target.Top > 0)
                {
                    target.Y = 0;
                }
            }
            return target;
        }
    }
}
