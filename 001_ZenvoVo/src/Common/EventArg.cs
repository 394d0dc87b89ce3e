using System.Windows;

namespace ZenvoVo.Common
{
    /// <summary>
    /// 不可取消的事件处理委托
    /// </summary>
    public delegate void RoutedEventHandler<TValue>(object sender, RoutedEventArgs<TValue> e);

    /// <summary>
    /// 可以取消的事件处理
    /// </summary>
    public delegate void CancellableRoutedEventHandler(object sender, CancellableRoutedEventArgs e);

    /// <summary>
    /// 可以取消的事件处理
    /// </summary>
    public delegate void CancellableRoutedEventHandler<TSource>(object sender, CancellableRoutedEventArgs<TSource> e);

    /// <summary>
    /// 可以取消且携带自定义参数的事件处理
    /// </summary>
    public delegate void CancellableRoutedEventHandler<TSource, TValue>(object sender, CancellableRoutedEventArgs<TSource, TValue> e);
}
