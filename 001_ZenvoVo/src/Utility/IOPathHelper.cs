/*
 * Splits path strings. GetPathOnly cuts at the last forward slash, or at the last backslash if
 * there is no forward slash, and returns the input when neither occurs. GetFileName takes the file
 * name and drops any query after its last question mark, e.g. bin/App.xap?v=2 gives App.xap.
 */
using System;
using System.IO;
namespace ZenvoVo.Utility
{
    public class IOPathHelper
    {
        public static string GetPathOnly(string source)
        {
            int index = source.LastIndexOf("/");
            if (index < 0)
            {
                index = source.LastIndexOf("\\");
            }

            if (index < 0)
            {
                return source;
            }
            return source.Substring(0, index);
        }

        public static string GetFileName(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                throw new NullReferenceException("GetFileName cannot have null or empty string.");
            }
            var path = System.IO.Path.GetFileName(source);
            var index = path.LastIndexOf("?");
            if (index < 0)
            {
                return path;
            }
            else
            {
                return path.Substring(0, index);
            }
        }
    }
}
