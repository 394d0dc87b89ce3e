/*
 * An Exception subclass that passes only a message string to its base.
 */
using System;

namespace ZenvoVo.XmlSerializer
{
    public class XmlSerializeException : Exception
    {
        public XmlSerializeException(string message) : base(message)
        { }
    }
}
