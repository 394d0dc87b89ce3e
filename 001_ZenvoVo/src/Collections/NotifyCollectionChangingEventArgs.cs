/*
 * Event data for a collection change that is about to happen. It carries the action with the new
 * and old values, and a handler can set IsCanceled, which starts out false.
 */
using System;
using System.Collections.Specialized;

namespace ZenvoVo.Collections
{
    public sealed class NotifyCollectionChangingEventArgs : EventArgs
    {
        public NotifyCollectionChangingEventArgs(NotifyCollectionChangedAction action, object newValue, object oldValue)
        {
            Action = action;
            OldValue = oldValue;
            NewValue = newValue;
            IsCanceled = false;
        }
        public NotifyCollectionChangedAction Action { get; private set; }
        public Object OldValue { get; private set; }
        public Object NewValue { get; private set; }
        public bool IsCanceled { get; set; }
    }
}
