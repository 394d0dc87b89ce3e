/*
 * Keeps a pool of ready-made T objects that callers borrow and hand back, so objects are reused
 * instead of created on each request. Each type argument gets its own pool, built by the static
 * constructor and reached through Current. The pool starts with ten objects and grows by one when
 * a borrow finds it empty. ReturnMapTile puts any object back into the pool.
 */
using System.Collections.Generic;
using System.Windows;

namespace ZenvoVo.Collections
{
    public class Factory<T> where T : new()
    {
        private List<T> _mapTiles = new List<T>();
        private int _count = 10;
        public int Count
        {
            get { return _count; }
            set
            {
                // Count only grows: setting it from 10 to 15 creates five more objects, and a
                // lower value is ignored.
                if (value > _count)
                {
                    for (int i = 0; i < value - _count; i++)
                        MakeNewMapTile();
                    _count = value;
                }
            }
        }

        public static Factory<T> Current { get; private set; }

        static Factory()
        {
            Current = new Factory<T>();
        }
        private Factory()
        {
            for (int i = 0; i < _count; i++)
                MakeNewMapTile();
        }

        public T BorrowMapTile()
        {
            if (_mapTiles.Count == 0)
            {
                MakeNewMapTile();
                _count++;
            }

            T tmp = _mapTiles[0];
            _mapTiles.RemoveAt(0);

            return tmp;
        }

        private void MakeNewMapTile()
        {
            _mapTiles.Add(new T());
        }

        public void ReturnMapTile(T tile)
        {
            _mapTiles.Add(tile);
        }
    }
}
