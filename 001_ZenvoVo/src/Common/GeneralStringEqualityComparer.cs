using System;
using System.Collections.Generic;

namespace ZenvoVo.Common
{
    /// <summary>
    /// Case-insensitive string keys. Null arguments throw.
    /// </summary>
    public class GeneralStringEqualityComparer: IEqualityComparer<string>
    {
        #region IEqualityComparer<string> 成员

        public bool Equals(string x, string y)
        {
            return x.Equals(y, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(string obj)
        {
            // The ordinal ignore-case hash keeps the hash codes of "ABC" and "abc" equal, matching
            // Equals under any culture.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
        }

        #endregion
    }
}
