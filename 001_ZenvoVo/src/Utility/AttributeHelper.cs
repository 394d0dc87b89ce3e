/*
 * Reports whether class U carries an attribute of exactly type T. Subclasses of T don't count, and
 * neither do attributes inherited from U's base classes.
 */
using System;

namespace ZenvoVo.Utility
{
    public class AttributeHelper
    {
        internal static bool ClassHasAttribute<T,U>()
            where T : Attribute
            where U : class
        {
            System.Type targetType = typeof(U);
            object[] attribs = targetType.GetCustomAttributes(false);
            foreach (object obj in attribs)
            {
                if (obj.GetType() == typeof(T))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
