using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.SMX.Core.Schema;

namespace Autodesk.SMX.Core
{
    /// <summary>An SMX model; its XML form is the serialized SMXModel.</summary>
    public class Model
    {
        public SMXModel Data { get; private set; }

        public Model() { Data = new SMXModel(); }

        static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SMXModel));

        /// <summary>Reads a model from its XML form; throws on text that is no SMX model.</summary>
        public static Model ImportFromXmlString(string xml)
        {
            using (var reader = new StringReader(xml))
                return new Model { Data = (SMXModel)Serializer.Deserialize(reader) };
        }

        public string ExportToXmlString()
        {
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                Serializer.Serialize(writer, Data);
                return writer.ToString();
            }
        }

        /// <summary>Writes the XML form in the encoding it declares (UTF-16, as a StringWriter gives it).</summary>
        public void SaveAs(string path) { File.WriteAllText(path, ExportToXmlString(), System.Text.Encoding.Unicode); }

        /// <summary>Marks as selected exactly the elements having one of the given ids in the named attribute.</summary>
        public void SetSelection(string attrName, IEnumerable<string> ids)
        {
            var set = new HashSet<string>(ids);
            foreach (var table in Data.Tables())
                foreach (var e in table.Value)
                    e.Selected = ExternalParameters.GetSmxAttributeList(e, attrName).Any(set.Contains);
        }

        /// <summary>Every id held in the named attribute by any element.</summary>
        public IEnumerable<string> GetFullSelection(string attrName)
        {
            return Data.Tables().SelectMany(t => t.Value).SelectMany(e => ExternalParameters.GetSmxAttributeList(e, attrName)).Distinct().ToList();
        }

        /// <summary>
        /// Brings back what the native side does not hold: each element gets the attributes it lacks from the element of
        /// the other model with the same foreign id, and the model-level attributes it lacks. With copyForeignElements, the
        /// other model's elements with no foreign id (never transferred) are copied in (same ids) into the tables the native
        /// side left empty.
        /// </summary>
        public void MergeForeignAttribsAndElemsFrom(Model other, string foreignIdName, bool copyForeignElements)
        {
            MergeModelAttribs(other);
            var thisTables = Data.Tables().ToDictionary(t => t.Key, t => t.Value);
            foreach (var table in other.Data.Tables())
            {
                bool nativeSideEmpty = !thisTables[table.Key].Any();
                var byForeignId = new Dictionary<string, Element>();
                foreach (var e in thisTables[table.Key])
                {
                    var id = ExternalParameters.GetSmxAttribute(e, foreignIdName);
                    if (id != null) byForeignId[id] = e;
                }
                foreach (var o in table.Value.ToList())
                {
                    var id = ExternalParameters.GetSmxAttribute(o, foreignIdName);
                    Element mine;
                    if (id != null && byForeignId.TryGetValue(id, out mine))
                        mine.CopyExternalDataFrom(o, false);
                    else if (id == null && copyForeignElements && nativeSideEmpty && table.Key != ETable.Node)
                        AddCopy(table.Key, o);
                }
            }
        }

        /// <summary>After a planned transfer: each incoming element takes the attributes it lacks from the base elements it was matched with.</summary>
        public void MergeForeignAttribsAndElemsFrom(Model other, TransferPlan plan, IEnumerable<ETable> tables, bool copyForeignElements)
        {
            MergeModelAttribs(other);
            foreach (var action in plan.Actions.Where(a => tables == null || tables.Contains(a.AffectedTable)))
            {
                if (action.BaseSmxIds.Count == 0 || action.IncomingSmxIds.Count == 0) continue;
                foreach (var mine in plan.getIncomingEntities<Element>(action))
                    foreach (var o in plan.getBaseEntities(action))
                        mine.CopyExternalDataFrom(o, false);
            }
        }

        void MergeModelAttribs(Model other)
        {
            foreach (var a in other.Data.AnyAttr)
                if (!Data.AnyAttr.Any(m => m.Name == a.Name))
                    Data.AnyAttr = Data.AnyAttr.Concat(new[] { ExternalParameters.NewAttribute(a.Name, a.Value) }).ToArray();
        }

        void AddCopy(ETable table, Element source) { Data.Table(table).Add(source.Clone()); }
    }

    /// <summary>Reads and writes the external attributes of elements (stored as XML attributes; lists as space-separated values).</summary>
    public static class ExternalParameters
    {
        static readonly XmlDocument Doc = new XmlDocument();

        /// <summary>The attributes that are foreign data (not the serializer's own xsi/xmlns ones).</summary>
        internal static XmlAttribute[] Foreign(XmlAttribute[] attributes)
        {
            return (attributes ?? new XmlAttribute[0]).Where(a => a.NamespaceURI != "http://www.w3.org/2001/XMLSchema-instance" && a.Prefix != "xmlns" && a.Name != "xmlns").ToArray();
        }

        internal static XmlAttribute NewAttribute(string name, string value)
        {
            var a = Doc.CreateAttribute(name);
            a.Value = value;
            return a;
        }

        public static string GetSmxAttribute(Element element, string name)
        {
            var a = element.AnyAttr.FirstOrDefault(x => x.Name == name);
            return a == null ? null : a.Value;
        }

        internal static IEnumerable<string> GetSmxAttributeList(Element element, string name)
        {
            var value = GetSmxAttribute(element, name);
            return value == null ? Enumerable.Empty<string>() : value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The attribute as a list of numbers; null when absent or not all numbers.</summary>
        public static List<int> GetSmxAttributeListInt(Element element, string name)
        {
            if (GetSmxAttribute(element, name) == null) return null;
            var result = new List<int>();
            foreach (var s in GetSmxAttributeList(element, name))
            {
                int v;
                if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return null;
                result.Add(v);
            }
            return result;
        }

        public static void SetSmxAttribute(Element element, string name, string value)
        {
            var rest = element.AnyAttr.Where(x => x.Name != name);
            element.AnyAttr = (value == null ? rest : rest.Concat(new[] { NewAttribute(name, value) })).ToArray();
        }

        public static void SetSmxAttribute(Element element, string name, int value)
        {
            SetSmxAttribute(element, name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetSmxAttribute(Element element, string name, IEnumerable<int> values)
        {
            SetSmxAttribute(element, name, string.Join(" ", values.Select(v => v.ToString(CultureInfo.InvariantCulture))));
        }
    }

    /// <summary>A closed outline given by points.</summary>
    public class Contour3D
    {
        internal List<double[]> Points { get; private set; }
        public Contour3D(List<Point3D> points) { Points = new List<double[]>(); foreach (var p in points) Points.Add(new[] { p.X, p.Y, p.Z }); }
    }
}
