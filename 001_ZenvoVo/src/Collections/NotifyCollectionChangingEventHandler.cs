/*
 * Declares the handler signature that takes a sender and a NotifyCollectionChangingEventArgs.
 */
namespace ZenvoVo.Collections
{
    public delegate void NotifyCollectionChangingEventHandler(object sender, NotifyCollectionChangingEventArgs e);
}
