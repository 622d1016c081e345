/*
 * IndexedTable keeps its elements in a list and feeds every Add and Remove to each registered key
 * index, so lookups by key stay in step with the list. Indexes can be registered after elements
 * exist, because registration back-fills them from the list. A unique index holds one element per
 * key, and a later element with the same key replaces the earlier one there. A non-unique index
 * keeps a list per key. Null keys are never indexed. The IdMap classes store pairs of an SMX id
 * and a native number, and they differ only in which direction allows several elements per key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.SMX.Core
{
    /// <summary>
    /// A list of elements with any number of key indexes kept up to date on Add/Remove. Derived tables that
    /// also implement IEnumerable&lt;T&gt; serialize through XmlSerializer (public Add rebuilds the indexes).
    /// </summary>
    [Serializable]
    public class IndexedTable<T>
    {
        protected List<T> _elements = new List<T>();
        readonly List<IIndex> _indexes = new List<IIndex>();

        internal interface IIndex { void Add(T item); void Remove(T item); }

        public void Add(T item)
        {
            _elements.Add(item);
            // The item reaches every index registered so far, and indexes registered later pick it
            // up in AddIndex.
            foreach (var index in _indexes) index.Add(item);
        }

        protected void Remove(T item)
        {
            // The indexes change only when the item was actually in the list, so removing an
            // absent item changes nothing.
            if (_elements.Remove(item))
                foreach (var index in _indexes) index.Remove(item);
        }

        protected IndexedTableUniqueAccess<T> AddUniqueIndex<K>(Func<T, K> key)
        {
            // Wrapping the key boxes K to object, so every index can share one dictionary type;
            // boxed ints compare by value, so looking up 5 finds an entry added under 5.
            var index = new IndexedTableUniqueAccess<T>(t => key(t));
            AddIndex(index);
            return index;
        }

        protected IndexedTableNonuniqueAccess<T> AddNonuniqueIndex<K>(Func<T, K> key)
        {
            var index = new IndexedTableNonuniqueAccess<T>(t => key(t));
            AddIndex(index);
            return index;
        }

        void AddIndex(IIndex index)
        {
            _indexes.Add(index);
            // This back-fill lets a subclass register indexes in its constructor or at any later
            // time, and the index still covers every existing element.
            foreach (var item in _elements) index.Add(item);
        }
    }

    /// <summary>Index with one element per key; a missing key reads as default (null).</summary>
    public class IndexedTableUniqueAccess<T> : IndexedTable<T>.IIndex
    {
        readonly Func<T, object> _key;
        readonly Dictionary<object, T> _map = new Dictionary<object, T>();
        internal IndexedTableUniqueAccess(Func<T, object> key) { _key = key; }

        public bool ContainsKey(object key) { return key != null && _map.ContainsKey(key); }
        public T this[object key] { get { T v; return key != null && _map.TryGetValue(key, out v) ? v : default(T); } }

        /// <summary>
        /// With a duplicate key the last added item wins here, although both items stay in the
        /// table's list.
        /// </summary>
        void IndexedTable<T>.IIndex.Add(T item) { var k = _key(item); if (k != null) _map[k] = item; }
        void IndexedTable<T>.IIndex.Remove(T item)
        {
            var k = _key(item); T v;
            // The entry is dropped only if it maps to this very item, so removing an item that a
            // later duplicate replaced leaves the newer mapping in place.
            if (k != null && _map.TryGetValue(k, out v) && Equals(v, item)) _map.Remove(k);
        }
    }

    /// <summary>Index with any number of elements per key; a missing key reads as an empty sequence.</summary>
    public class IndexedTableNonuniqueAccess<T> : IndexedTable<T>.IIndex
    {
        readonly Func<T, object> _key;
        readonly Dictionary<object, List<T>> _map = new Dictionary<object, List<T>>();
        internal IndexedTableNonuniqueAccess(Func<T, object> key) { _key = key; }

        public bool ContainsKey(object key) { return key != null && _map.ContainsKey(key); }
        public IEnumerable<T> this[object key] { get { List<T> v; return key != null && _map.TryGetValue(key, out v) ? v : Enumerable.Empty<T>(); } }

        void IndexedTable<T>.IIndex.Add(T item)
        {
            var k = _key(item); List<T> v;
            if (k == null) return;
            // The first item with a given key creates that key's list.
            if (!_map.TryGetValue(k, out v)) _map[k] = v = new List<T>();
            v.Add(item);
        }
        void IndexedTable<T>.IIndex.Remove(T item)
        {
            var k = _key(item); List<T> v;
            // The key is dropped when its last item goes, so ContainsKey then turns false and the
            // indexer yields an empty sequence.
            if (k != null && _map.TryGetValue(k, out v) && v.Remove(item) && v.Count == 0) _map.Remove(k);
        }
    }

    /// <summary>One pair of an SMX id and a native (Robot) number.</summary>
    [Serializable]
    public class IdMapElem
    {
        public int SmxId;
        public int NativeId;
    }

    [Serializable]
    public abstract class IdMap : IndexedTable<IdMapElem>, IEnumerable<IdMapElem>
    {
        public void AddMap(int smxId, int nativeId) { Add(new IdMapElem { SmxId = smxId, NativeId = nativeId }); }
        public IEnumerator<IdMapElem> GetEnumerator() { return _elements.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _elements.GetEnumerator(); }
    }

    /// <summary>Each SMX element matches one native element and back.</summary>
    [Serializable]
    public class IdMap1To1 : IdMap
    {
        public IndexedTableUniqueAccess<IdMapElem> BySmxId { get; private set; }
        public IndexedTableUniqueAccess<IdMapElem> ByNativeId { get; private set; }
        public IdMap1To1()
        {
            // Both directions are unique, so adding a second pair with an SmxId already present
            // leaves BySmxId pointing at the newer pair.
            BySmxId = AddUniqueIndex(e => e.SmxId);
            ByNativeId = AddUniqueIndex(e => e.NativeId);
        }
        public void RemovElementOfNativeId(int nativeId)
        {
            // An unmapped native id reads as null, and nothing is removed.
            var elem = ByNativeId[nativeId];
            if (elem != null) Remove(elem);
        }
    }

    /// <summary>One SMX element may be split into several native elements (a bar into parts).</summary>
    [Serializable]
    public class IdMap1ToN : IdMap
    {
        public IndexedTableNonuniqueAccess<IdMapElem> BySmxId { get; private set; }
        public IndexedTableUniqueAccess<IdMapElem> ByNativeId { get; private set; }
        public IdMap1ToN()
        {
            // One SmxId can list several pairs, but each native number maps back to a single pair.
            BySmxId = AddNonuniqueIndex(e => e.SmxId);
            ByNativeId = AddUniqueIndex(e => e.NativeId);
        }
    }

    /// <summary>Many SMX elements to many native elements.</summary>
    [Serializable]
    public class IdMapNToN : IdMap
    {
        public IndexedTableNonuniqueAccess<IdMapElem> BySmxId { get; private set; }
        public IndexedTableNonuniqueAccess<IdMapElem> ByNativeId { get; private set; }
        public IdMapNToN()
        {
            BySmxId = AddNonuniqueIndex(e => e.SmxId);
            ByNativeId = AddNonuniqueIndex(e => e.NativeId);
        }
    }
}
