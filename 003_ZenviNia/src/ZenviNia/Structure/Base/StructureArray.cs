using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ZenviNia.Structure
{
    internal interface IStructureArray
    {
        void Reset(StructureAnalysisModel model, bool resetAll);
    }

    /// <summary>
    /// Store of model items addressed by their number: slot i holds the item numbered i, or null.
    /// Items that are StructObj are placed by their own number and get the model as context.
    /// </summary>
    public class StructureArray<T> : IStructureArray, IEnumerable<T> where T : class
    {
        protected List<T> mItems = new List<T>();
        internal StructureAnalysisModel mModel;
        int mLast;

        internal StructureArray(StructureAnalysisModel model) : this(model, 0) { }
        internal StructureArray(StructureAnalysisModel model, int size)
        {
            mModel = model;
            resize(size);
        }
        /// <summary>Highest number that holds an item; 0 when empty.</summary>
        public int Last => mLast;
        /// <summary>Number of slots, including empty ones and slot 0.</summary>
        public int Count => mItems.Count;
        public T this[int index]
        {
            get => index >= 0 && index < mItems.Count ? mItems[index] : null;
            set => Set(index, value);
        }
        void Set(int index, T value)
        {
            if (index < 0)
                return;
            if (index >= mItems.Count)
                resize(index + 1);
            mItems[index] = value;
            if (value != null && index > mLast)
                mLast = index;
            else if (value == null && index == mLast)
                while (mLast > 0 && mItems[mLast] == null)
                    --mLast;
        }
        internal void resize(int size)
        {
            while (mItems.Count < size)
                mItems.Add(null);
        }
        /// <summary>
        /// Puts a model item at its own number (an item already there is replaced); other items go
        /// after the last. False for null or a negative number.
        /// </summary>
        internal bool Add(T item)
        {
            if (item == null)
                return false;
            int index = mLast + 1;
            if (item is StructObj o)
            {
                index = o.mID;
                if (mModel != null)
                    o.ModelContext = mModel;
            }
            if (index < 0)
                return false;
            Set(index, item);
            return true;
        }
        /// <summary>Empties slot index and gives back what it held.</summary>
        internal T Remove(int index, bool createNew)
        {
            T old = this[index];
            if (old != null)
                Set(index, null);
            return old;
        }
        /// <summary>First free number at or after start.</summary>
        internal int NextIndex(int start)
        {
            int i = Math.Max(start, 1);
            while (this[i] != null)
                ++i;
            return i;
        }
        internal int Available(int start) => NextIndex(start);
        internal int NextFreeIndex(int start) => NextIndex(start);
        /// <summary>Removes the item at 0-based position index, i.e. number index + 1.</summary>
        internal void RemoveAt(int index) => Remove(index + 1, false);
        internal T getByID(int id) => this[id];
        internal T getByName(string name)
        {
            foreach (T t in this)
                if (t is StructObj o && string.Compare(o.mName, name, true) == 0)
                    return t;
            return null;
        }
        /// <summary>Finds the item by name, else adds a new one with that name at the first free number.</summary>
        internal T establishByName(string name)
        {
            T t = getByName(name);
            if (t != null || !typeof(StructObj).IsAssignableFrom(typeof(T)))
                return t;
            int id = NextIndex(1);
            BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo ci = typeof(T).GetConstructor(bf, null, new[] { typeof(int), typeof(string) }, null);
            if (ci != null)
                t = (T)ci.Invoke(new object[] { id, name });
            else
            {
                t = (T)Activator.CreateInstance(typeof(T), true);
                StructObj o = (StructObj)(object)t;
                o.mID = id;
                o.mName = name;
            }
            Add(t);
            return t;
        }
        /// <summary>Takes the items of another store by reference.</summary>
        internal void ByRef(StructureArray<T> other)
        {
            if (other == null)
                return;
            for (int i = 0; i < other.mItems.Count; ++i)
                if (other.mItems[i] != null)
                    Set(i, other.mItems[i]);
        }
        public virtual void Reset(StructureAnalysisModel model, bool resetAll)
        {
            mModel = model;
            mItems.Clear();
            mLast = 0;
        }
        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < mItems.Count; ++i)
                if (mItems[i] != null)
                    yield return mItems[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StructureArrayAdvanced<T> : StructureArray<T> where T : class
    {
        internal StructureArrayAdvanced(StructureAnalysisModel model, int size) : base(model, size) { }
    }

    /// <summary>Section store that also keeps the section names as a bindable list for the forms.</summary>
    public class BindListStructProp<T> : StructureArray<T> where T : StructObj
    {
        internal System.ComponentModel.BindingList<string> Names = new System.ComponentModel.BindingList<string>();
        internal BindListStructProp(StructureAnalysisModel model) : base(model, 0) { }
        internal new bool Add(T item)
        {
            if (!base.Add(item))
                return false;
            if (!Names.Contains(item.Name))
                Names.Add(item.Name);
            return true;
        }
        public override void Reset(StructureAnalysisModel model, bool resetAll)
        {
            base.Reset(model, resetAll);
            Names.Clear();
        }
    }
}

namespace ZenviNia
{
    /// <summary>Three values of one kind, for x, y and z.</summary>
    public class Triple<T>
    {
        public T X, Y, Z;
        public Triple(T x, T y, T z)
        {
            X = x; Y = y; Z = z;
        }
    }
}
