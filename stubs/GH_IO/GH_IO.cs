// Stand-in for Grasshopper (GH_IO): archives as in-memory chunks (named, optionally indexed) of named items; files in a simple XML form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GH_IO.Types;

namespace GH_IO.Types
{
    public enum GH_Types { unset, gh_bool, gh_int32, gh_double, gh_string, gh_guid }

    public class GH_Item
    {
        private readonly object m_value;
        public GH_Item(string name, GH_Types type, object value) { Name = name; Type = type; m_value = value; }
        public string Name { get; }
        public GH_Types Type { get; }
        public object InternalData => m_value;
        public bool _bool => m_value is bool b && b;
        public int _int32 => m_value is int i ? i : 0;
        public double _double => m_value is double d ? d : 0.0;
        public string _string => m_value as string;

        internal string Text()
        {
            switch (m_value)
            {
                case null: return "";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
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
                case GH_Types.gh_double: return double.Parse(s, ci);
                case GH_Types.gh_guid: return Guid.Parse(s);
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
        bool ItemExists(string name);
        GH_IReader FindChunk(string name);
        GH_IReader FindChunk(string name, int index);
        bool GetBoolean(string name);
        int GetInt32(string name);
        double GetDouble(string name);
        string GetString(string name);
        bool TryGetBoolean(string name, ref bool value);
        bool TryGetInt32(string name, ref int value);
        bool TryGetString(string name, ref string value);
        bool TryGetGuid(string name, ref Guid value);
    }

    public interface GH_IWriter : GH_IChunk
    {
        GH_IWriter CreateChunk(string name);
        GH_IWriter CreateChunk(string name, int index);
        void SetBoolean(string name, bool value);
        void SetInt32(string name, int value);
        void SetDouble(string name, double value);
        void SetString(string name, string value);
        void SetGuid(string name, Guid value);
    }

    /// <summary>A named (optionally indexed) node holding named items and child chunks.</summary>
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

        private static bool Match(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        public bool ChunkExists(string name) => FindChunk(name) != null;
        public bool ItemExists(string name) => FindItem(name) != null;
        public GH_IReader FindChunk(string name) => FindChunk(name, -1);
        public GH_IReader FindChunk(string name, int index) => (GH_Chunk)m_chunks.FirstOrDefault(c => Match(c.Name, name) && c.Index == index);
        private GH_Item FindItem(string name) => m_items.FirstOrDefault(i => Match(i.Name, name));
        public bool RemoveChunk(string name) { var c = FindChunk(name); return c != null && m_chunks.Remove(c); }
        public bool RemoveChunk(GH_IChunk chunk) => m_chunks.Remove(chunk);

        private GH_Item Need(string name)
        {
            var item = FindItem(name);
            if (item == null) throw new KeyNotFoundException("Item " + name + " not found in chunk " + Name);
            return item;
        }
        public bool GetBoolean(string name) => Need(name)._bool;
        public int GetInt32(string name) => Need(name)._int32;
        public double GetDouble(string name) => Need(name)._double;
        public string GetString(string name) => Need(name)._string;

        private bool TryGet<V>(string name, ref V value)
        {
            var item = FindItem(name);
            if (item == null || !(item.InternalData is V v)) return false;
            value = v;
            return true;
        }
        public bool TryGetBoolean(string name, ref bool value) => TryGet(name, ref value);
        public bool TryGetInt32(string name, ref int value) => TryGet(name, ref value);
        public bool TryGetString(string name, ref string value) => TryGet(name, ref value);
        public bool TryGetGuid(string name, ref Guid value) => TryGet(name, ref value);

        public GH_IWriter CreateChunk(string name) => CreateChunk(name, -1);
        public GH_IWriter CreateChunk(string name, int index)
        {
            var c = new GH_Chunk(name, index);
            m_chunks.Add(c);
            return c;
        }
        private void Set(string name, GH_Types type, object value)
        {
            m_items.RemoveAll(i => Match(i.Name, name));
            m_items.Add(new GH_Item(name, type, value));
        }
        public void SetBoolean(string name, bool value) => Set(name, GH_Types.gh_bool, value);
        public void SetInt32(string name, int value) => Set(name, GH_Types.gh_int32, value);
        public void SetDouble(string name, double value) => Set(name, GH_Types.gh_double, value);
        public void SetString(string name, string value) => Set(name, GH_Types.gh_string, value);
        public void SetGuid(string name, Guid value) => Set(name, GH_Types.gh_guid, value);

        internal XElement ToXml()
        {
            var x = new XElement("chunk", new XAttribute("name", Name ?? ""), new XAttribute("index", Index));
            foreach (var i in m_items)
                x.Add(new XElement("item", new XAttribute("name", i.Name ?? ""), new XAttribute("type", i.Type), new XAttribute("null", i.InternalData == null), i.Text()));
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
                c.m_items.Add(new GH_Item((string)e.Attribute("name"), type, v));
            }
            return c;
        }
    }

    /// <summary>Root chunk "Archive", read from and written to a file.</summary>
    public class GH_Archive
    {
        private GH_Chunk m_root = new GH_Chunk("Archive");
        public GH_Chunk GetRootNode => m_root;
        /// <summary>
        /// Writes this stub's own layout, an Archive element that wraps nested chunk and item
        /// elements carrying name, index, type and null attributes; Grasshopper's XML archives use
        /// a different layout, so Deserialize_Xml returns false for them because it finds no chunk
        /// child under the root.
        /// </summary>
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
        /// <summary>
        /// Only this stub's XML text is understood here, while Grasshopper's GH_Archive also reads
        /// the binary .gh format.
        /// </summary>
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
