// Stand-in for Grasshopper: data trees (GH_Path, GH_Structure<T>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    /// <summary>A branch address such as {0;2;1}; ordered element by element, shorter first on a tie.</summary>
    public class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
    {
        private int[] m_indices;
        public GH_Path() { m_indices = new[] { 0 }; }
        public GH_Path(params int[] args) { m_indices = args == null || args.Length == 0 ? new[] { 0 } : (int[])args.Clone(); }
        public GH_Path(GH_Path other) { m_indices = (int[])other.m_indices.Clone(); }
        public int Length => m_indices.Length;
        public GH_Path AppendElement(int element) => new GH_Path(m_indices.Concat(new[] { element }).ToArray());
        public bool FromString(string path)
        {
            if (path == null) return false;
            var parts = path.Trim().Trim('{', '}').Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var idx = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out idx[i])) return false;
            m_indices = idx.Length == 0 ? new[] { 0 } : idx;
            return true;
        }
        public override string ToString() => "{" + string.Join(";", m_indices) + "}";
        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
                if (m_indices[i] != other.m_indices[i]) return m_indices[i].CompareTo(other.m_indices[i]);
            return Length.CompareTo(other.Length);
        }
        public bool Equals(GH_Path other) => !(other is null) && CompareTo(other) == 0;
        public override bool Equals(object obj) => Equals(obj as GH_Path);
        public override int GetHashCode() { int h = 17; foreach (var i in m_indices) h = h * 31 + i; return h; }
    }

    /// <summary>Untyped view of a data tree.</summary>
    public interface IGH_Structure
    {
        int PathCount { get; }
        int DataCount { get; }
        IList<GH_Path> Paths { get; }
        IList get_Branch(int index);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    /// <summary>Branches of T kept sorted by path.</summary>
    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        private readonly SortedList<GH_Path, List<T>> m_data = new SortedList<GH_Path, List<T>>();
        public int PathCount => m_data.Count;
        public int DataCount => m_data.Values.Sum(b => b.Count);
        public IList<GH_Path> Paths => m_data.Keys;
        public List<T> EnsurePath(GH_Path path)
        {
            List<T> b;
            if (!m_data.TryGetValue(path, out b)) { b = new List<T>(); m_data.Add(new GH_Path(path), b); }
            return b;
        }
        public void Append(T data) => EnsurePath(new GH_Path(0)).Add(data);
        public void AppendRange(IEnumerable<T> data) => AppendRange(data, new GH_Path(0));
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public void Clear() => m_data.Clear();
        public List<T> get_Branch(int index) => m_data.Values[index];
        IList IGH_Structure.get_Branch(int index) => get_Branch(index);
        public T get_FirstItem(bool filter_nulls)
        {
            foreach (var b in m_data.Values)
                foreach (var x in b)
                    if (!filter_nulls || x != null) return x;
            return default(T);
        }
        public List<T> FlattenData() => m_data.Values.SelectMany(b => b).ToList();
        public IEnumerable<IGH_Goo> AllData(bool skipNulls) => FlattenData().Where(x => !skipNulls || x != null).Cast<IGH_Goo>();
        public void Flatten()
        {
            var all = FlattenData();
            m_data.Clear();
            if (all.Count > 0) m_data.Add(new GH_Path(0), all);
        }
        public void Graft(bool ignoreEmptyBranches)
        {
            var old = m_data.ToList();
            m_data.Clear();
            foreach (var kv in old)
            {
                if (kv.Value.Count == 0 && !ignoreEmptyBranches) m_data.Add(kv.Key, new List<T>());
                for (int i = 0; i < kv.Value.Count; i++) m_data.Add(kv.Key.AppendElement(i), new List<T> { kv.Value[i] });
            }
        }
        public IEnumerator<T> GetEnumerator() => FlattenData().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => "Tree {" + PathCount + " branches, " + DataCount + " items}";
    }
}
