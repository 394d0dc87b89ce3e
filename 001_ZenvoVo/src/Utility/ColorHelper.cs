using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;
using ZenvoVo.Utility;

namespace ZenvoVo.Utility
{
    /// <summary>
    /// Color 구조체에 대한 확장 메서드가 포함된 클래스 입니다.
    /// String 클래스를 다음과 같은 방식으로 변환합니다.
    /// RGB[A] : 예) #FF00FF
    /// Name(Colors) : 예) Red, Pink, Black etc...
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// String 클래스를 변환에 맞게 Color클래스로, Color클래스로 변환된 결과를 
        /// SolidColorBrush Class로 변환된 결과를 반환합니다.
        /// Foreground 등 Brush 객체에서는 본 확장 메서드를 사용하세요.
        /// </summary>
        /// <param name="s">변환할 String 문자열을 의미합니다.</param>
        /// <returns></returns>
        public static SolidColorBrush ToSolidColorBrush(this string s)
        {
            return new SolidColorBrush(ToColor(s));
        }
        /// <summary>
        /// String 클래스를 변환에 맞게 Color 구조체로 변환한 결과를 반환합니다.
        /// </summary>
        /// <param name="s">변환할 String 문자열을 의미합니다.</param>
        /// <returns></returns>
        public static Color ToColor(this string s)
        {
            // A null string throws NullReferenceException here. The leading '#' is optional.
            s = s.Trim();
            if (s.Length > 0 && s[0] == '#') s = s.Substring(1);

            // This accepts exactly 6 or 8 hex digits. For example "FF8000" becomes alpha 255 with
            // R 255, G 128, B 0, while an 8-digit value is read as AARRGGBB.
            var r = new Regex("^([0-9A-Fa-f]{2}){3,4}$");
            if (r.Match(s).Success)
            {
                if (s.Length == 6)
                {
                    return Color.FromArgb(byte.MaxValue,
                        Convert.ToByte(s.Substring(0, 2), 16),
                        Convert.ToByte(s.Substring(2, 2), 16),
                        Convert.ToByte(s.Substring(4, 2), 16));
                }
                if (s.Length == 8)
                {
                    return Color.FromArgb(Convert.ToByte(s.Substring(0, 2), 16),
                        Convert.ToByte(s.Substring(2, 2), 16),
                        Convert.ToByte(s.Substring(4, 2), 16),
                        Convert.ToByte(s.Substring(6, 2), 16));
                }
            }
            else
            {
                var colors = typeof(Colors);
                foreach (var pi in colors.GetProperties())
                {
                    // Color names are compared case-sensitively against the public static
                    // properties of Colors, so "red" does not match "Red".
                    if (s == pi.Name)
                    {
                        return (Color)pi.GetGetMethod().Invoke(null, null);
                    }
                }
            }

            // Any other text, including an empty string, throws ArgumentException.
            throw new ArgumentException();
        }
    }
}
