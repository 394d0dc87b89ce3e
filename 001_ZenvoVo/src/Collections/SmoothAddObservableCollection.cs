/*
 * Adds new items to the visible observable list a batch at a time instead of all at once. The
 * first add after an idle period goes straight in and starts a dispatcher timer. Later adds wait
 * in a hidden buffer. Each tick moves up to BufferCount of them to the end of the visible list,
 * until the buffer is empty. Count, the indexers, Remove and RemoveItem treat the buffer as
 * sitting after the visible items, so callers see one sequence: visible items, then buffered ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace ZenvoVo.Collections
{
    public class SmoothAddObservableCollection<T> : ObservableCollection<T>, ICollection<T>, IEnumerable<T>, IList, ICollection, IEnumerable
    {
        private DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Set by the first direct insert and cleared when a tick finds the buffer empty; while it
        /// is set, InsertItem buffers instead of inserting.
        /// </summary>
        private bool _isTimerWorking = false;
        private int _bufferCount = 6;

        /// <summary>
        /// Stopping the timer leaves _isTimerWorking set, so adds keep going to the buffer until
        /// Restart.
        /// </summary>
        public void Pause()
        {
            _timer.Stop();
        }

        public void Restart()
        {
            if (_tempCollection.Count > 0)
                _timer.Start();
        }

        public TimeSpan TimeDelay
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }

        public int BufferCount
        {
            get { return _bufferCount; }
            set { _bufferCount = value; }
        }

        /// <summary>
        /// Items accepted while a batch is in progress, in arrival order; later ticks move them
        /// into view.
        /// </summary>
        private List<T> _tempCollection = new List<T>();
        /// <summary>
        /// Counts direct inserts since the last idle reset; the first one starts the timer.
        /// </summary>
        private int _count = 0;
        object IList.this[int index]
        {
            get
            {
                // Indexes past the visible items map into the buffer. With 4 visible and 3
                // buffered items, index 5 reads buffer item 1. An index beyond both falls to the
                // base indexer, which rejects it.
                if (base.Count <= index)
                {
                    int tempIndex = index - base.Count;
                    if (_tempCollection.Count > tempIndex)
                        return _tempCollection[tempIndex];
                }
                return base[index];
            }
            set
            {

            }
        }
        public new T this[int index]
        {
            get
            {
                if (base.Count <= index)
                {
                    int tempIndex = index - base.Count;
                    if (_tempCollection.Count > tempIndex)
                        return _tempCollection[tempIndex];
                }
                return base[index];
            }
        }

        int ICollection<T>.Count
        {
            get
            {
                return _tempCollection.Count + base.Count;
            }
        }

        public new int Count
        {
            get
            {
                // Visible plus buffered items, matching the range the indexers accept.
                return _tempCollection.Count + base.Count;
            }
        }

        public SmoothAddObservableCollection()
            : base()
        {
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        /// <summary>
        /// Drops items not yet shown and marks the collection idle, so the next add is inserted
        /// directly.
        /// </summary>
        public void ClearBuffer()
        {
            _tempCollection.Clear();
            _timer.Stop();
            _isTimerWorking = false;
        }

        protected override void InsertItem(int index, T item)
        {
            // 만약 타이머가 스탑해 있는 상태면 바로 넣고 타이머 시작.
            if (!_isTimerWorking)
            {
                // An index at or past the end goes after the last visible item.
                if (index < base.Count)
                    base.InsertItem(index, item);
                else
                    base.InsertItem(base.Count, item);

                _count++;
                // After an idle reset this insert makes _count 1, so the first direct add starts
                // the timer and the adds after it are buffered.
                if (_count == 1 || _count >= BufferCount)
                {
                    _isTimerWorking = true;
                    _timer.Start();
                }
            }
            // 이미 타이머가 진행 중이면 여분 컨테이너에 넣는다.
            else
            {
                // The requested index is not used here; buffered items are appended at the end
                // when their tick comes.
                _tempCollection.Add(item);
            }
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // Stopped while items move so no second tick overlaps; it is restarted below if items
            // remain.
            _timer.Stop();
            // Example with BufferCount 6 and 13 buffered items: the first tick moves 6 and the
            // second moves 6. The third moves 1, finds the buffer empty and resets to idle.
            for (int i = 0; i < BufferCount; i++)
            {
                if (_tempCollection.Count == 0)
                {
                    _isTimerWorking = false;
                    _count = 0;
                    return;
                }

                // Each move goes through base.InsertItem, so it raises an ordinary collection
                // change for the visible list.
                base.InsertItem(base.Count, _tempCollection[0]);
                _tempCollection.RemoveAt(0);
            }
            _count = _count - BufferCount;

            if (_tempCollection.Count == 0)
            {
                _isTimerWorking = false;
                _count = 0;
                return;
            }
            else
                _timer.Start();
        }

        public new bool Remove(T item)
        {
            // A value held in both places is removed from the buffer first.
            if (_tempCollection.Contains(item))
            {
                _tempCollection.Remove(item);
                return true;
            }
            else
            {
                return base.Remove(item);
            }
        }

        bool ICollection<T>.Remove(T item)
        {
            if (_tempCollection.Contains(item))
            {
                _tempCollection.Remove(item);
                return true;
            }
            else
            {
                return base.Remove(item);
            }
        }

        void IList.Insert(int index, object ob)
        {
            // Routing through InsertItem means IList inserts are buffered the same way as other
            // adds.
            InsertItem(index, (T)ob);
        }

        protected override void RemoveItem(int index)
        {
            // An index past the visible items removes from the buffer instead of the visible list.
            if (base.Count <= index)
            {
                int tempIndex = index - base.Count;
                if (_tempCollection.Count > tempIndex)
                {
                    _tempCollection.RemoveAt(tempIndex);
                    return;
                }
            }
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // A running timer is left going; its next tick finds the buffer empty and returns the
            // collection to idle.
            _tempCollection.Clear();
            base.ClearItems();
        }
    }
}
