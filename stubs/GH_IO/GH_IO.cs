// Stand-in for Grasshopper (GH_IO): archives as in-memory chunks of named, indexed items; files in a simple XML form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GH_IO.Types;

namespace GH_IO.Types
{
    public enum GH_Types { unset, gh_bool, gh_int32, gh_int64, gh_double, gh_string, gh_guid, gh_date }

    public class GH_Item
    {
        private readonly object m_value;
        public GH_Item(string name, int index, GH_Types type, object value) { Name = name; Index = index; Type = type; m_value = value; }
        public string Name { get; }
        public int Index { get; }
        public bool HasIndex => Index >= 0;
        public GH_Types Type { get; }
        public object InternalData => m_value;
        public bool _bool => m_value is bool b && b;
        public int _int32 => m_value is int i ? i : 0;
        public long _int64 => m_value is long l ? l : (m_value is int i ? i : 0);
        public double _double => m_value is double d ? d : 0.0;
        public string _string => m_value as string;
        public Guid _guid => m_value is Guid g ? g : Guid.Empty;
        public DateTime _date => m_value is DateTime d ? d : DateTime.MinValue;

        internal string Text()
        {
            switch (m_value)
            {
                case null: return "";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case DateTime t: return t.ToString("o", CultureInfo.InvariantCulture);
                default: return Convert.ToString(m_value, CultureInfo.InvariantCulture);
            }
        }
        internal static object Parse(GH_Types type, string s)
        {
            var ci = CultureInfo.InvariantCulture;
            switch (type)
            {
                case GH_Types.gh_bool: return bool.Parse(s);
                case GH_Types.gh_int32: return int.Parse(s, ci);
                case GH_Types.gh_int64: return long.Parse(s, ci);
                case GH_Types.gh_double: return double.Parse(s, ci);
                case GH_Types.gh_guid: return Guid.Parse(s);
                case GH_Types.gh_date: return DateTime.Parse(s, ci, DateTimeStyles.RoundtripKind);
                default: return s;
            }
        }
    }
}

namespace GH_IO.Serialization
{
    public interface GH_ISerializable
    {
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public interface GH_IChunk
    {
        string Name { get; }
        int Index { get; }
    }

    public interface GH_IReader : GH_IChunk
    {
        int ChunkCount { get; }
        int ItemCount { get; }
        List<GH_IChunk> Chunks { get; }
        List<GH_Item> Items { get; }
        bool ChunkExists(string name);
        bool ChunkExists(string name, int index);
        bool ItemExists(string name);
        bool ItemExists(string name, int index);
        GH_IReader FindChunk(string name);
        GH_IReader FindChunk(string name, int index);
        GH_Item FindItem(string name);
        GH_Item FindItem(string name, int index);
        bool GetBoolean(string name);
        int GetInt32(string name);
        int GetInt32(string name, int index);
        long GetInt64(string name);
        double GetDouble(string name);
        double GetDouble(string name, int index);
        string GetString(string name);
        string GetString(string name, int index);
        Guid GetGuid(string name);
        bool TryGetBoolean(string name, ref bool value);
        bool TryGetInt32(string name, ref int value);
        bool TryGetDouble(string name, ref double value);
        bool TryGetString(string name, ref string value);
        bool TryGetGuid(string name, ref Guid value);
    }

    public interface GH_IWriter : GH_IChunk
    {
        GH_IWriter CreateChunk(string name);
        GH_IWriter CreateChunk(string name, int index);
        void SetBoolean(string name, bool value);
        void SetInt32(string name, int value);
        void SetInt32(string name, int index, int value);
        void SetInt64(string name, long value);
        void SetDouble(string name, double value);
        void SetDouble(string name, int index, double value);
        void SetString(string name, string value);
        void SetString(string name, int index, string value);
        void SetGuid(string name, Guid value);
        void SetDate(string name, DateTime value);
    }

    /// <summary>A named (optionally indexed) node holding items and child chunks.</summary>
    public class GH_Chunk : GH_IReader, GH_IWriter
    {
        private readonly List<GH_IChunk> m_chunks = new List<GH_IChunk>();
        private readonly List<GH_Item> m_items = new List<GH_Item>();
        public GH_Chunk(string name) : this(name, -1) { }
        public GH_Chunk(string name, int index) { Name = name; Index = index; }
        public string Name { get; }
        public int Index { get; }
        public int ChunkCount => m_chunks.Count;
        public int ItemCount => m_items.Count;
        public List<GH_IChunk> Chunks => m_chunks;
        public List<GH_Item> Items => m_items;

        private static bool Match(string a, int ia, string b, int ib) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase) && ia == ib;
        public bool ChunkExists(string name) => FindChunk(name) != null;
        public bool ChunkExists(string name, int index) => FindChunk(name, index) != null;
        public bool ItemExists(string name) => FindItem(name) != null;
        public bool ItemExists(string name, int index) => FindItem(name, index) != null;
        public GH_IReader FindChunk(string name) => FindChunk(name, -1);
        public GH_IReader FindChunk(string name, int index) => (GH_Chunk)m_chunks.FirstOrDefault(c => Match(c.Name, c.Index, name, index));
        public GH_Item FindItem(string name) => FindItem(name, -1);
        public GH_Item FindItem(string name, int index) => m_items.FirstOrDefault(i => Match(i.Name, i.Index, name, index));
        public bool RemoveChunk(string name) { var c = FindChunk(name); return c != null && m_chunks.Remove(c); }
        public bool RemoveChunk(string name, int index) { var c = FindChunk(name, index); return c != null && m_chunks.Remove(c); }
        public bool RemoveChunk(GH_IChunk chunk) => m_chunks.Remove(chunk);
        public bool RemoveItem(string name) { var i = FindItem(name); return i != null && m_items.Remove(i); }

        private GH_Item Need(string name, int index)
        {
            var item = FindItem(name, index);
            if (item == null) throw new KeyNotFoundException("Item " + name + (index >= 0 ? "(" + index + ")" : "") + " not found in chunk " + Name);
            return item;
        }
        public bool GetBoolean(string name) => Need(name, -1)._bool;
        public int GetInt32(string name) => Need(name, -1)._int32;
        public int GetInt32(string name, int index) => Need(name, index)._int32;
        public long GetInt64(string name) => Need(name, -1)._int64;
        public double GetDouble(string name) => Need(name, -1)._double;
        public double GetDouble(string name, int index) => Need(name, index)._double;
        public string GetString(string name) => Need(name, -1)._string;
        public string GetString(string name, int index) => Need(name, index)._string;
        public Guid GetGuid(string name) => Need(name, -1)._guid;

        private bool TryGet<V>(string name, ref V value)
        {
            var item = FindItem(name);
            if (item == null || !(item.InternalData is V v)) return false;
            value = v;
            return true;
        }
        public bool TryGetBoolean(string name, ref bool value) => TryGet(name, ref value);
        public bool TryGetInt32(string name, ref int value) => TryGet(name, ref value);
        public bool TryGetDouble(string name, ref double value) => TryGet(name, ref value);
        public bool TryGetString(string name, ref string value) => TryGet(name, ref value);
        public bool TryGetGuid(string name, ref Guid value) => TryGet(name, ref value);

        public GH_IWriter CreateChunk(string name) => CreateChunk(name, -1);
        public GH_IWriter CreateChunk(string name, int index)
        {
            var c = new GH_Chunk(name, index);
            m_chunks.Add(c);
            return c;
        }
        private void Set(string name, int index, GH_Types type, object value)
        {
            m_items.RemoveAll(i => Match(i.Name, i.Index, name, index));
            m_items.Add(new GH_Item(name, index, type, value));
        }
        public void SetBoolean(string name, bool value) => Set(name, -1, GH_Types.gh_bool, value);
        public void SetInt32(string name, int value) => Set(name, -1, GH_Types.gh_int32, value);
        public void SetInt32(string name, int index, int value) => Set(name, index, GH_Types.gh_int32, value);
        public void SetInt64(string name, long value) => Set(name, -1, GH_Types.gh_int64, value);
        public void SetDouble(string name, double value) => Set(name, -1, GH_Types.gh_double, value);
        public void SetDouble(string name, int index, double value) => Set(name, index, GH_Types.gh_double, value);
        public void SetString(string name, string value) => Set(name, -1, GH_Types.gh_string, value);
        public void SetString(string name, int index, string value) => Set(name, index, GH_Types.gh_string, value);
        public void SetGuid(string name, Guid value) => Set(name, -1, GH_Types.gh_guid, value);
        public void SetDate(string name, DateTime value) => Set(name, -1, GH_Types.gh_date, value);

        internal XElement ToXml()
        {
            var x = new XElement("chunk", new XAttribute("name", Name ?? ""), new XAttribute("index", Index));
            foreach (var i in m_items)
                x.Add(new XElement("item", new XAttribute("name", i.Name ?? ""), new XAttribute("index", i.Index), new XAttribute("type", i.Type), new XAttribute("null", i.InternalData == null), i.Text()));
            foreach (GH_Chunk c in m_chunks)
                x.Add(c.ToXml());
            return x;
        }
        internal static GH_Chunk FromXml(XElement x)
        {
            var c = new GH_Chunk((string)x.Attribute("name"), (int)x.Attribute("index"));
            foreach (var e in x.Elements())
            {
                if (e.Name == "chunk") { c.m_chunks.Add(FromXml(e)); continue; }
                var type = (GH_Types)Enum.Parse(typeof(GH_Types), (string)e.Attribute("type"));
                object v = (bool)e.Attribute("null") ? null : GH_Item.Parse(type, e.Value);
                c.m_items.Add(new GH_Item((string)e.Attribute("name"), (int)e.Attribute("index"), type, v));
            }
            return c;
        }
    }

    /// <summary>Root chunk "Archive"; objects are written into named child chunks.</summary>
    public class GH_Archive
    {
        private GH_Chunk m_root = new GH_Chunk("Archive");
        public GH_Chunk GetRootNode => m_root;
        public void CreateNewRoot(bool flushData) { if (flushData) m_root = new GH_Chunk("Archive"); }
        public bool AppendObject(GH_ISerializable obj, string id)
        {
            m_root.RemoveChunk(id);
            return obj.Write(m_root.CreateChunk(id));
        }
        public bool ExtractObject(GH_ISerializable obj, string id)
        {
            var c = m_root.FindChunk(id);
            return c != null && obj.Read(c);
        }
        public string Serialize_Xml() => new XDocument(new XElement("Archive", m_root.ToXml())).ToString();
        public bool Deserialize_Xml(string xml)
        {
            try
            {
                var chunk = XDocument.Parse(xml).Root?.Element("chunk");
                if (chunk == null) return false;
                m_root = GH_Chunk.FromXml(chunk);
                return true;
            }
            catch (Exception) { return false; }
        }
        public bool ReadFromFile(string path) => File.Exists(path) && Deserialize_Xml(File.ReadAllText(path));
        public bool WriteToFile(string path, bool overwrite, bool createBackup)
        {
            if (File.Exists(path))
            {
                if (!overwrite) return false;
                if (createBackup) File.Copy(path, path + "_bak", true);
            }
            File.WriteAllText(path, Serialize_Xml());
            return true;
        }
    }
}
