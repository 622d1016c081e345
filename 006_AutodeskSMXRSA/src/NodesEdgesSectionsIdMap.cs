/*
 * Serializable tables that record which SMX element corresponds to which Robot element: SMX nodes
 * lying on edges of Robot objects, section labels, panel thickness labels and material labels.
 * SessionData groups these tables with the id maps and converts the whole set to and from XML.
 * Each table derives from IndexedTable, registers its lookup indexes in its constructor and adds
 * rows through Add. Row types override Equals and GetHashCode so that rows with the same field
 * values compare equal, and lookups by Robot label return the first matching row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using System.Xml.Serialization;

namespace Autodesk.SMX.RSA
{
    /// <summary>
    /// Identifies one edge of a Robot object by the object number and the 1-based position of the
    /// edge in the object's polygon; both fields start at -1.
    /// </summary>
    [Serializable]
    public class EdgeInfo
    {
        public int ObjectRsaId = -1;
        public int EdgeIndexFrom1 = -1; // edge in robot is referenced by int nodeBegin and int nodeEnd, we rather store edge's index in Polygon as in SMX (not like robot)

        public EdgeInfo()
        {
        }

        /// <summary>
        /// Copies both fields so that NodeEdgeInfo can hold its own instance; a null argument
        /// throws NullReferenceException.
        /// </summary>
        public EdgeInfo(EdgeInfo other)
        {
            this.ObjectRsaId = other.ObjectRsaId;
            this.EdgeIndexFrom1 = other.EdgeIndexFrom1;
        }

        /// <summary>
        /// Packs both fields into one number, e.g. object 12, edge 3 gives 12003; edge 1003 of
        /// object 11 gives the same value, but Equals still compares the fields.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectRsaId * 1000 + EdgeIndexFrom1;
        }

        /// <summary>
        /// Equal only when both the object number and the edge index match; null or another type
        /// gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is EdgeInfo))
                return false;
            var other = (EdgeInfo)obj;
            return (this.ObjectRsaId == other.ObjectRsaId && this.EdgeIndexFrom1 == other.EdgeIndexFrom1);
        }
    }


    /// <summary>
    /// Records that the SMX node SmxNodeId lies on the Robot edge described by RsaEdgeInfo.
    /// </summary>
    [Serializable]
    public class NodeEdgeInfo
    {
        public int SmxNodeId = -1;
        public EdgeInfo RsaEdgeInfo;
        public NodeEdgeInfo()
        {
        }

        /// <summary>
        /// Stores a copy of the edge so that later changes to the caller's EdgeInfo cannot alter
        /// this row or its hash code.
        /// </summary>
        public NodeEdgeInfo(int smxNodeId, EdgeInfo rsaEdgeInfo)
        {
            this.SmxNodeId = smxNodeId;
            this.RsaEdgeInfo = new EdgeInfo(rsaEdgeInfo);
        }

        /// <summary>
        /// Scales the edge hash by 1000 and adds the node id, e.g. node 5 on edge hash 12003 gives
        /// 12003005; larger values wrap in unchecked arithmetic. RsaEdgeInfo must be set first.
        /// </summary>
        public override int GetHashCode()
        {
            return SmxNodeId + 1000 * RsaEdgeInfo.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is NodeEdgeInfo))
                return false;
            var other = (NodeEdgeInfo)obj;
            // This row's RsaEdgeInfo must be non-null once the node ids match; a null one on the
            // other row just gives false.
            return (this.SmxNodeId == other.SmxNodeId && this.RsaEdgeInfo.Equals(other.RsaEdgeInfo));
        }
    }

    /// <summary>
    /// Table of node-on-edge rows looked up by SMX node id; the index is non-unique because one
    /// node can be recorded on several edges.
    /// </summary>
    [Serializable]
    public class SmxNodes2RsaEdges : IndexedTable<NodeEdgeInfo>, IEnumerable<NodeEdgeInfo>
    {
        public IndexedTableNonuniqueAccess<NodeEdgeInfo> BySmxId { get; private set; }

        public SmxNodes2RsaEdges()
        {
            this.BySmxId = AddNonuniqueIndex(nodeEdgeInfo => nodeEdgeInfo.SmxNodeId);
        }

        /// <summary>
        /// Builds the row with a copied edge and returns without adding it when an equal row
        /// already exists, so repeated calls with the same node and edge keep one row.
        /// </summary>
        public void AddMap(int smxNodeId, EdgeInfo rsaEdgeInfo)
        {
            NodeEdgeInfo item = new NodeEdgeInfo(smxNodeId, rsaEdgeInfo);
            if (_elements.Contains(item))
                return;
            Add(item);
        }

        public IEnumerator<NodeEdgeInfo> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _elements.GetEnumerator();
        }
    }

    /// <summary>
    /// Links an SMX section id and bar structural type to a Robot section label name; one section
    /// id can map to different labels for different structural types.
    /// </summary>
    [Serializable]
    public class SectionsMapElem
    {
        public int SmxSectionId = -1;
        public BarStructuralType SmxBarStructuralType = BarStructuralType.HasNoStructuralType;
        public string RsaSectionLabelName = "";
        public SectionsMapElem()
        {
        }

        public override bool Equals(object obj)
        {
            if (!(obj is SectionsMapElem))
                return false;
            var other = (SectionsMapElem)obj;
            return (this.SmxSectionId == other.SmxSectionId && this.SmxBarStructuralType == other.SmxBarStructuralType && this.RsaSectionLabelName == other.RsaSectionLabelName);
        }

        public override int GetHashCode()
        {
            // Scales the type and label hashes so that all three fields take part;
            // RsaSectionLabelName must not be null, and its empty-string default keeps it non-null
            // until assigned.
            return SmxSectionId + 100 * SmxBarStructuralType.GetHashCode() + 10000 * RsaSectionLabelName.GetHashCode();
        }

    }

    /// <summary>
    /// Section lookup in both directions: by SMX section id, where several rows can share an id,
    /// and by Robot label.
    /// </summary>
    [Serializable]
    public class SectionsMap : IndexedTable<SectionsMapElem>, IEnumerable<SectionsMapElem>
    {
        public IndexedTableNonuniqueAccess<SectionsMapElem> BySmxSectionId { get; private set; }
        public IndexedTableNonuniqueAccess<SectionsMapElem> ByRsaLabel { get; private set; }

        public SectionsMap()
        {
            this.BySmxSectionId = AddNonuniqueIndex(sectionsMapElem => sectionsMapElem.SmxSectionId);
            this.ByRsaLabel = AddNonuniqueIndex(sectionsMapElem => sectionsMapElem.RsaSectionLabelName);
        }

        /// <summary>
        /// Adds without checking for an existing equal row, unlike SmxNodes2RsaEdges.AddMap; any
        /// handling of duplicates is left to Add.
        /// </summary>
        internal void AddMap(int smxSectionId, BarStructuralType smxBarStructuralType, string rsaSectionLabelName)
        {
            SectionsMapElem newItem = new SectionsMapElem();
            newItem.SmxSectionId = smxSectionId;
            newItem.SmxBarStructuralType = smxBarStructuralType;
            newItem.RsaSectionLabelName = rsaSectionLabelName;
            Add(newItem);
        }

        /// <summary>
        /// Takes the rows for the section id, then the first whose type matches: rows (7, A, "S1")
        /// and (7, B, "S2") give "S2" for (7, B), and false with a null label for (7, C).
        /// </summary>
        internal bool TryGetBySmx(int smxSectionId, BarStructuralType smxBarStructuralType, out string rsaSectionLabelName)
        {
            rsaSectionLabelName = null;
            var matching = BySmxSectionId[smxSectionId];
            if (matching == null || matching.Count() == 0)
                return false;
            var matchingByType = matching.FirstOrDefault(m => m.SmxBarStructuralType == smxBarStructuralType);
            if (matchingByType == null)
                return false;
            rsaSectionLabelName = matchingByType.RsaSectionLabelName;
            return true;
        }

        /// <summary>
        /// Takes the first row for the label and ignores any other SMX sections that share it; on
        /// failure the outputs are -1 and HasNoStructuralType.
        /// </summary>
        internal bool TryGetByRsa(string rsaSectionLabelName, out int smxSectionId, out BarStructuralType smxBarStructuralType)
        {
            smxSectionId = -1;
            smxBarStructuralType = BarStructuralType.HasNoStructuralType;
            var matching = ByRsaLabel[rsaSectionLabelName];
            if (matching == null || matching.Count() == 0)
                return false;
            var first = matching.FirstOrDefault();
            if (first == null)
                return false;
            smxSectionId = first.SmxSectionId;
            smxBarStructuralType = first.SmxBarStructuralType;
            return true;
        }

        public IEnumerator<SectionsMapElem> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _elements.GetEnumerator();
        }
    }

    /// <summary>
    /// Links an SMX panel section id to a Robot thickness label name.
    /// </summary>
    [Serializable]
    public class ThicknessMapElem
    {
        public int SmxPanelSectionId = -1;
        public string RsaThicknessLabelName = "";
        public ThicknessMapElem()
        {
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ThicknessMapElem))
                return false;
            var other = (ThicknessMapElem)obj;
            return (this.SmxPanelSectionId == other.SmxPanelSectionId && this.RsaThicknessLabelName == other.RsaThicknessLabelName);
        }

        public override int GetHashCode()
        {
            // Requires a non-null label name, which the empty-string default keeps true until the
            // name is assigned.
            return SmxPanelSectionId + 10000 * RsaThicknessLabelName.GetHashCode();
        }
    }

    /// <summary>
    /// Unlike SectionsMap, the SMX side is a unique index, so each panel section maps to one
    /// thickness label, while one label can serve several panel sections.
    /// </summary>
    [Serializable]
    public class ThicknessMap : IndexedTable<ThicknessMapElem>, IEnumerable<ThicknessMapElem>
    {
        public IndexedTableUniqueAccess<ThicknessMapElem> BySmxPanelSectionId { get; private set; }
        public IndexedTableNonuniqueAccess<ThicknessMapElem> ByRsaLabel { get; private set; }

        public ThicknessMap()
        {
            this.BySmxPanelSectionId = AddUniqueIndex(thicknessMapElem => thicknessMapElem.SmxPanelSectionId);
            this.ByRsaLabel = AddNonuniqueIndex(thicknessMapElem => thicknessMapElem.RsaThicknessLabelName);
        }

        internal void AddMap(int smxPanelSectionId, string rsaThicknessLabelName)
        {
            ThicknessMapElem newItem = new ThicknessMapElem();
            newItem.SmxPanelSectionId = smxPanelSectionId;
            newItem.RsaThicknessLabelName = rsaThicknessLabelName;
            Add(newItem);
        }

        /// <summary>
        /// Tests the key before indexing; on a miss the out label is the empty string, not null as
        /// in the other maps.
        /// </summary>
        internal bool TryGetBySmxPanelSectionId(int panelSectionId, out string thicknessLabelName)
        {
            if (BySmxPanelSectionId.ContainsKey(panelSectionId))
            {
                thicknessLabelName = BySmxPanelSectionId[panelSectionId].RsaThicknessLabelName;
                return true;
            }
            thicknessLabelName = "";
            return false;
        }

        /// <summary>
        /// Success is judged by panelSectionId &gt;= 0, so a row stored with a negative SMX id
        /// reads as not found even when its label exists.
        /// </summary>
        internal bool TryGetByRsaLabel(string thicknessLabelName, out int panelSectionId)
        {
            panelSectionId = -1;
            if (ByRsaLabel.ContainsKey(thicknessLabelName))
            {
                var matchingItems = ByRsaLabel[thicknessLabelName];
                if (matchingItems.Count() > 0)
                {
                    panelSectionId = matchingItems.FirstOrDefault().SmxPanelSectionId;
                }
            }
            return (panelSectionId >= 0);
        }

        public IEnumerator<ThicknessMapElem> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _elements.GetEnumerator();
        }
    }

    [Serializable]
    public class MaterialsMapElem
    {
        public int SmxMaterialId = -1;
        public string RsaMaterialLabelName = "";
        public MaterialsMapElem()
        {
        }

        public override bool Equals(object obj)
        {
            if (!(obj is MaterialsMapElem))
                return false;
            var other = (MaterialsMapElem)obj;
            return (this.SmxMaterialId == other.SmxMaterialId && this.RsaMaterialLabelName == other.RsaMaterialLabelName);
        }

        public override int GetHashCode()
        {
            return SmxMaterialId + 10000 * RsaMaterialLabelName.GetHashCode();
        }
    }

    /// <summary>
    /// Same layout as ThicknessMap: one row per SMX material id, while one Robot label may be
    /// shared by several material ids.
    /// </summary>
    [Serializable]
    public class MaterialsMap : IndexedTable<MaterialsMapElem>, IEnumerable<MaterialsMapElem>
    {
        public IndexedTableUniqueAccess<MaterialsMapElem> BySmxMaterialId { get; private set; }
        public IndexedTableNonuniqueAccess<MaterialsMapElem> ByRsaLabel { get; private set; }

        public MaterialsMap()
        {
            this.BySmxMaterialId = AddUniqueIndex(materialsMapElem => materialsMapElem.SmxMaterialId);
            this.ByRsaLabel = AddNonuniqueIndex(materialsMapElem => materialsMapElem.RsaMaterialLabelName);
        }

        internal void AddMap(int smxMaterialId, string rsaMaterialLabelName)
        {
            MaterialsMapElem newItem = new MaterialsMapElem();
            newItem.SmxMaterialId = smxMaterialId;
            newItem.RsaMaterialLabelName = rsaMaterialLabelName;
            Add(newItem);
        }

        /// <summary>
        /// A null from the unique index counts as a miss and leaves the label null.
        /// </summary>
        internal bool TryGetBySmx(int smxMaterialId, out string rsaMaterialLabelName)
        {
            rsaMaterialLabelName = null;
            var matchingItem = BySmxMaterialId[smxMaterialId];
            if (matchingItem == null)
                return false;
            rsaMaterialLabelName = matchingItem.RsaMaterialLabelName;
            return true;
        }

        internal bool TryGetByRsa(string rsaMaterialLabelName, out int smxMaterialId)
        {
            smxMaterialId = -1;
            var matchingItems = ByRsaLabel[rsaMaterialLabelName];
            MaterialsMapElem matchingItem = null;
            if (matchingItems != null)
            {
                matchingItem = matchingItems.FirstOrDefault();
            }
            if (matchingItem == null)
                return false;
            smxMaterialId = matchingItem.SmxMaterialId;
            return true;
        }

        public IEnumerator<MaterialsMapElem> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _elements.GetEnumerator();
        }
    }
    /// <summary>
    /// Stores the Rsa and Smx Ids of elements that are equivalent between Robot and Smx.
    /// Used for persistent storage in Rsa and exchange operations between SMX and Rsa.
    /// </summary>
    [Serializable]
    public class SessionData
    {
        /// <summary>
        /// Every map has a public setter so that XmlSerializer can restore it; SMXExportStrategy
        /// also swaps some maps for empty ones before an export.
        /// </summary>
        public IdMap1To1 NodesIdMap { get; set; }
        public IdMap1ToN BarsIdMap { get; set; }
        public IdMap1ToN ObjectsIdMap { get; set; }
        public SmxNodes2RsaEdges SmxNodesOnRsaEdgesIdMap { get; set; }
        public IdMapNToN SmxNodesOnRsaObjectsIdMap { get; set; }
        public SectionsMap SectionsMap { get; set; }
        public ThicknessMap ThicknessMap { get; set; }
        public MaterialsMap MaterialsMap { get; set; }
        public IdMap1To1 LoadCasesIdMap { get; set; }
        public IdMap1ToN LoadsIdMap { get; set; }

        /// <summary>
        /// Creates every map empty, so a new instance and a deserialized one whose XML leaves out a
        /// map both have non-null maps.
        /// </summary>
        public SessionData()
        {
            NodesIdMap = new IdMap1To1();
            BarsIdMap = new IdMap1ToN();
            ObjectsIdMap = new IdMap1ToN();
            SmxNodesOnRsaEdgesIdMap = new SmxNodes2RsaEdges();
            SmxNodesOnRsaObjectsIdMap = new IdMapNToN();
            SectionsMap = new SectionsMap();
            ThicknessMap = new ThicknessMap();
            MaterialsMap = new MaterialsMap();
            LoadCasesIdMap = new IdMap1To1();
            LoadsIdMap = new IdMap1ToN();
        }

        /// <summary>
        /// Reads back what ExportToXml produced; malformed XML makes Deserialize throw
        /// InvalidOperationException, which passes to the caller.
        /// </summary>
        internal static SessionData ImportFromXml(string xml)
        {
            using (System.IO.StringReader sr = new System.IO.StringReader(xml))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(SessionData));
                return (SessionData)deserializer.Deserialize(sr);
            }
        }

        /// <summary>
        /// Serializes by the runtime type into a StringWriter, so the XML declaration states
        /// UTF-16, the encoding StringWriter reports.
        /// </summary>
        internal string ExportToXml()
        {
            using (System.IO.StringWriter sw = new System.IO.StringWriter())
            {
                XmlSerializer serializer = new XmlSerializer(this.GetType());
                serializer.Serialize(sw, this);
                return sw.ToString();
            }
        }
    }
}
