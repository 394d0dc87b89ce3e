/*
 * Event argument types: RoutedEventArgs carries a handled flag, a source object and a value, while
 * the cancellable family adds an IsCancel flag to a typed source and an optional typed value.
 */
using System;

namespace ZenvoVo.Common
{
    public class RoutedEventArgs<TValue>:EventArgs
    {
        public bool IsHandled { get; set; }
        public object Source { get; set; }
        public TValue Value { get; set; }
    }

    public abstract class CancellableEventArgsBase : EventArgs
    {
        public bool IsCancel { get; set; }
    }

    public class CancellableRoutedEventArgs<TSource>:CancellableEventArgsBase
    {
        public TSource Source { get; set; }
    }

    public class CancellableRoutedEventArgs:CancellableRoutedEventArgs<object>
    {
    }

    public class CancellableRoutedEventArgs<TSource,TValue>:CancellableRoutedEventArgs<TSource>
    {
        public TValue Value { get; set; }
    }
}
