/*
 * Hands out one shared MotionFactory through a static property, creating it on the first read and
 * returning that same instance afterwards.
 */
using System.Windows.Controls;

namespace ZenvoVo.ComponentModel
{
    public class Animation
    {
        private static MotionFactory _motionFactory = null;
        public static MotionFactory MotionFactory
        {
            get
            {
                if (_motionFactory == null)
                {
                    _motionFactory = new MotionFactory();
                }
                return _motionFactory;
            }
        }
    }
}
