/*
 * Checks once whether the current app domain's friendly name is blend.exe, ignoring case, and
 * caches the answer in a static field.
 */
using System.Threading;

namespace ZenvoVo.ComponentModel
{
    public class Runtime
    {
        /// <summary>
        /// Null until IsBlend is first read.
        /// </summary>
        private static bool? _isBlend = null;

        public static bool IsBlend
        {
            get {
                if (_isBlend ==null)
                {
                    if (Thread.GetDomain().FriendlyName.Equals("blend.exe", System.StringComparison.OrdinalIgnoreCase))
                    {
                        _isBlend = true;
                    }
                    else
                    {
                        _isBlend = false;
                    }
                }
                return (bool)_isBlend;
            }
        }
    }
}
