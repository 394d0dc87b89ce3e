/*
 * Wraps a private Dictionary and raises a cancelable CollectionChanging event before each Add,
 * Replace, Remove or Reset, then CollectionChanged once the inner dictionary has changed. Every
 * mutating path, including the explicit IDictionary, IDictionary<TKey,TValue> and ICollection
 * members, funnels into Add, the indexer setter, Remove or Clear, and those four are the only
 * places either event is raised. Reads and enumeration go straight to the inner dictionary without
 * events. Change indices come from IndexOf, which gives a position in the inner dictionary's key
 * enumeration order by a linear scan.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace ZenvoVo.Collections
{
    /// <summary>
    /// 字典改变时的通知接口
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : INotifyCollectionChanged, IDictionary<TKey, TValue>, IDictionary
    {
        #region override IEnumerable

        /// <summary>
        /// Created by every constructor and never replaced, so its comparer decides key equality
        /// both for lookups and for IndexOf.
        /// </summary>
        private Dictionary<TKey, TValue> _dic;

        /// <summary>
        /// Enumerators come straight from the inner dictionary, so changing this collection while
        /// enumerating throws InvalidOperationException as Dictionary does.
        /// </summary>
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return _dic.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dic.GetEnumerator();
        }

        #endregion

        #region override INotifyCollectionChanged

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raised before a change; a handler can veto it, and FireCollectionChanging reads the veto
        /// from IsCanceled once every handler has run.
        /// </summary>
        public event NotifyCollectionChangingEventHandler CollectionChanging;

        /// <summary>
        /// Runs synchronously and only after _dic has been changed, so handlers already see the new
        /// state.
        /// </summary>
        private void FireCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        /// <summary>
        /// With no subscribers the args stay uncanceled and this returns true; callers leave _dic
        /// untouched when it returns false.
        /// </summary>
        private bool FireCollectionChanging(NotifyCollectionChangingEventArgs e)
        {
            if (CollectionChanging != null)
            {
                CollectionChanging(this, e);
            }
            return !e.IsCanceled;
        }

        #endregion

        #region constructor

        /// <summary>
        /// 创建一个新的空的 Dictionary
        /// </summary>
        public ObservableDictionary()
        {
            _dic = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// 创建一个新的 Dictionary 带有一个初始值
        /// </summary>
        /// <param name="dictionary"></param>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // Copies the entries into a new inner dictionary with the default comparer; no events
            // are raised for them.
            _dic = new Dictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// 创建一个新的 Dictionary 带有一个指定的比较器
        /// </summary>
        /// <param name="comparer">比较 Dictionary 键是否相等的比较器</param>
        public ObservableDictionary(IEqualityComparer<TKey> comparer)
        {
            _dic = new Dictionary<TKey, TValue>(comparer);
        }

        /// <param name="capacity">初始列表的大小</param>
        public ObservableDictionary(int capacity)
        {
            _dic = new Dictionary<TKey, TValue>(capacity);
        }

        /// <summary>
        /// 创建一个新的字典带有一个初始值和一个特殊的比较方式
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="comparer">比较 Dictionary 键是否相等的比较器</param>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
        {
            _dic = new Dictionary<TKey, TValue>(dictionary, comparer);
        }

        /// <summary>
        /// 创建一个新的空字典带有一个初始值和一个特殊的比较方式
        /// </summary>
        /// <param name="comparer">比较 Dictionary 键是否相等的比较器</param>
        /// <param name="capacity">初始列表的大小</param>
        public ObservableDictionary(int capacity, IEqualityComparer<TKey> comparer)
        {
            _dic = new Dictionary<TKey, TValue>(capacity, comparer);
        }

        #endregion

        #region property

        /// <summary>
        /// 获取用于确定 Dictionary 中的键是否相等的 IEqualityComparer
        /// </summary>
        public IEqualityComparer<TKey> Comparer
        {
            get { return _dic.Comparer; }
        }

        /// <summary>
        /// 获取包含在 Dictionary 中的键值对的个数
        /// </summary>
        public int Count
        {
            get { return _dic.Count; }
        }

        /// <summary>
        /// 获取包含 Dictionary 中的键的集合
        /// </summary>
        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            // A live, read-only view: it reflects later changes, and its own Add or Remove throw
            // NotSupportedException.
            get { return _dic.Keys; }
        }

        /// <summary>
        /// 获取包含在 Dictionary 中的值的集合
        /// </summary>
        public Dictionary<TKey, TValue>.ValueCollection Values
        {
            get { return _dic.Values; }
        }

        /// <summary>
        ///  对应 Key 对应的 Value，在 Set 时触发集合改变事件
        /// </summary>
        /// <param name="key">要得到或设置的值的键</param>
        /// <returns></returns>
        public TValue this[TKey key]
        {
            // Reading a missing key throws KeyNotFoundException from the inner dictionary.
            get { return _dic[key]; }
            set
            {
                // A null key throws ArgumentNullException at TryGetValue, before any event.
                TValue old;
                // An absent key is added, and announced as an Add.
                if (!_dic.TryGetValue(key, out old)) { Add(key, value); return; }
                // The Replace args carry the new pair first and the old pair second, for both
                // events.
                KeyValuePair<TKey, TValue> newitem = new KeyValuePair<TKey, TValue>(key, value);
                KeyValuePair<TKey, TValue> olditem = new KeyValuePair<TKey, TValue>(key, old);
                // A handler that cancels stops the write, and no CollectionChanged follows.
                if (!FireCollectionChanging(new NotifyCollectionChangingEventArgs(NotifyCollectionChangedAction.Replace, newitem, olditem)))
                {
                    return;
                }
                _dic[key] = value;
                // Overwriting a value keeps the key's place in enumeration, so IndexOf after the
                // write gives the same position the key had before.
                FireCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newitem, olditem, IndexOf(key)));
            }
        }

        #endregion

        #region method

        /// <summary>
        /// 向字典添加元素
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(TKey key, TValue value)
        {
            KeyValuePair<TKey, TValue> item = new KeyValuePair<TKey, TValue>(key, value);
            if (!FireCollectionChanging(new NotifyCollectionChangingEventArgs(NotifyCollectionChangedAction.Add, item, null)))
            {
                return;
            }
            // A duplicate key makes this throw ArgumentException after CollectionChanging has
            // already been raised, and CollectionChanged is then not raised.
            _dic.Add(key, value);
            // IndexOf runs after insertion so the new key is found; with keys A and B added and
            // nothing removed, adding C reports index 2.
            FireCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, IndexOf(key)));
        }

        /// <summary>
        /// 清除字典里的元素
        /// </summary>
        public void Clear()
        {
            // Reset args carry no items, and a Reset is raised even when the dictionary is already
            // empty.
            if (!FireCollectionChanging(new NotifyCollectionChangingEventArgs(NotifyCollectionChangedAction.Reset, null, null)))
            {
                return;
            }
            _dic.Clear();
            FireCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// 是否包含指定的键
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(TKey key)
        {
            return _dic.ContainsKey(key);
        }

        /// <summary>
        /// 是否包含指定的值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool ContainsValue(TValue value)
        {
            return _dic.ContainsValue(value);
        }

        /// <summary>
        /// 返回循环访问 Dictionary 的枚举数
        /// </summary>
        /// <returns></returns>
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            return _dic.GetEnumerator();
        }

        /// <summary>
        /// 从字典里移除指定的键
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(TKey key)
        {
            TValue value;
            // An absent key returns false without raising any event.
            if (_dic.TryGetValue(key, out value))
            {
                KeyValuePair<TKey, TValue> item = new KeyValuePair<TKey, TValue>(key, value);
                // Remove args carry no new item and the removed pair as the old item.
                if (!FireCollectionChanging(new NotifyCollectionChangingEventArgs(NotifyCollectionChangedAction.Remove, null, item)))
                {
                    return false;
                }
                // The index is read before removal, because afterwards the key no longer appears
                // in enumeration and IndexOf would return Count.
                int index = IndexOf(key);
                if (_dic.Remove(key))
                {
                    FireCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The key's position in enumeration order, as a bound view counts it.
        /// </summary>
        private int IndexOf(TKey key)
        {
            // Counts the keys before the first one the comparer calls equal: for keys A, B, C and
            // key C, TakeWhile yields A and B, giving 2. An absent key lets TakeWhile pass every
            // key, so the result is Count. Each call walks the keys, so every notification costs
            // time proportional to Count.
            return _dic.Keys.TakeWhile(k => !_dic.Comparer.Equals(k, key)).Count();
        }

        /// <summary>
        /// 获取与指定的键相关联的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dic.TryGetValue(key, out value);
        }

        #endregion

        #region Explicit interface implementation for IDictionary<TKey, TValue>, ICollection<KeyValuePair<TKey, TValue>>, IDictionary and ICollection

        /// <summary>
        /// The explicit generic members forward to the public ones, so the same events fire
        /// whichever interface the caller uses.
        /// </summary>
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
        {
            Add(key, value);
        }

        bool IDictionary<TKey, TValue>.ContainsKey(TKey key)
        {
            return ContainsKey(key);
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys
        {
            get { return this.Keys; }
        }

        bool IDictionary<TKey, TValue>.Remove(TKey key)
        {
            return Remove(key);
        }

        bool IDictionary<TKey, TValue>.TryGetValue(TKey key, out TValue value)
        {
            return TryGetValue(key, out value);
        }

        ICollection<TValue> IDictionary<TKey, TValue>.Values
        {
            get { return this.Values; }
        }

        /// <summary>
        /// Both accessors go through the public indexer, so setting a missing key becomes an Add
        /// with its events.
        /// </summary>
        TValue IDictionary<TKey, TValue>.this[TKey key]
        {
            get { return this[key]; }
            set
            {
                this[key] = value;
            }
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Clear()
        {
            Clear();
        }

        /// <summary>
        /// True only when the key exists and its stored value equals the item's value under the
        /// default value comparer; no events are raised.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dic).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_dic).CopyTo(array, arrayIndex);
        }

        int ICollection<KeyValuePair<TKey, TValue>>.Count
        {
            get { return Count; }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes only when the key holds the item's value.
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dic).Contains(item) && Remove(item.Key);
        }

        #endregion
        #region IDictionary
        
        /// <summary>
        /// Both casts run before any event, so a key or value of another type throws
        /// InvalidCastException with nothing changed.
        /// </summary>
        void IDictionary.Add(object key, object value)
        {
            Add((TKey)key, (TValue)value);
        }

        void IDictionary.Clear()
        {
            Clear();
        }

        /// <summary>
        /// The inner dictionary's non-generic Contains returns false for keys that are not of type
        /// TKey.
        /// </summary>
        bool IDictionary.Contains(object key)
        {
            return ((IDictionary)_dic).Contains(key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return ((IDictionary)_dic).GetEnumerator();
        }

        bool IDictionary.IsFixedSize
        {
            get { return false; }
        }

        bool IDictionary.IsReadOnly
        {
            get { return false; }
        }

        ICollection IDictionary.Keys
        {
            get { return this.Keys; }
        }

        /// <summary>
        /// Keys that are not TKey, null among them, are ignored without throwing.
        /// </summary>
        void IDictionary.Remove(object key)
        {
            if (key is TKey)
            {
                Remove((TKey)key);
            }
        }

        ICollection IDictionary.Values
        {
            get { return this.Values; }
        }

        object IDictionary.this[object key]
        {
            get
            {
                // The non-generic getter returns null for a missing or wrongly typed key instead
                // of throwing, while the setter casts and goes through the event-raising indexer.
                return ((IDictionary)_dic)[key];
            }
            set
            {
                this[(TKey)key] = (TValue)value;
            }
        }

        #endregion
        #region ICollection

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_dic).CopyTo(array, index);
        }

        int ICollection.Count
        {
            get { return Count; }
        }

        /// <summary>
        /// Reports false: the dictionary operations are not synchronized.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Shares the inner dictionary's SyncRoot, so locking either one takes the same lock.
        /// </summary>
        object ICollection.SyncRoot
        {
            get { return ((ICollection)_dic).SyncRoot; }
        }

        #endregion
    }
}
