using System;

namespace ZenvoVo.CommandPattern
{
    /// <summary>
    /// Raised with the parameter that the command ran with; it may be null.
    /// </summary>
    public class ExecutedEventArgs : EventArgs
    {
        public object Parameter { get; set; }
    }
}
