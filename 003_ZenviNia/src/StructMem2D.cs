/*
 * Defines a surface (area) finite element and a text-list type whose name is normalised to
 * newline-delimited form. A SurfaceElement holds its corner node indices in cIndex and can be
 * built from a Robot finite element, from another element or from explicit nodes.
 * ToIfcSurfaceMember reads node vertices and a material from the shared model data to build an IFC
 * shell member. DelimitedStructList converts escaped line breaks in its name and makes sure the
 * name starts and ends with a newline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using Newtonsoft.Json;

internal class SurfaceElement : ZenviNia.Structure.ROBOT.RobotElement, ZenviNia.Structure.Elements.IStructFiniteElement, ZenviNia.Structure.Elements.IStructElement, ZenviNia.Structure.IStructObj, ISerializable, IDisposable
{
    public int NodeC { get { return cIndex[2]; } }
    /// <summary>
    /// A triangle has only three nodes, so this returns 0 for it. Callers treat 0 as "no fourth
    /// node".
    /// </summary>
    public int NodeD { get { return (cIndex.Length > 3 ? cIndex[3] : 0); } }
    internal int LocalIndex = -1;
    public SurfaceElement() : base() { elemType = ZenviNia.Structure.Elements.StructElem.ELEMTYPE.AREA; }
    internal SurfaceElement(ZenviNia.Structure.Elements.IStructFiniteElement other) : base(other) { InitializeSurface(); }
    internal SurfaceElement(SurfaceElement other) : base(other) { InitializeSurface(); }
    internal SurfaceElement(RobotOM.RobotFiniteElement fe)
    {
        if (fe != null)
        {
            Index = fe.Number;
            // The Robot numbers array is 1-based, hence Get(i + 1) for the 0-based cIndex slot i.
            // If fe is null, cIndex is left unset, but the element is still marked as an area.
            RobotOM.IRobotNumbersArray na = ((RobotOM.IRobotFiniteElementNodes)fe.Nodes).GetAll();
            cIndex = new int[na.Count];
            for (int i = 0; i < na.Count; i++)
                cIndex[i] = (int)na.Get(i + 1);
        }
        InitializeSurface();
    }
    internal SurfaceElement(int ind, int sectionID, int[] nodes) { Index = ind; PropID = sectionID; cIndex = nodes; InitializeSurface(); }

    internal static string DefaultSurfaceLabel = StringTable.qtp(23227);
    internal void InitializeSurface()
    {
        cro = DefaultSurfaceLabel;
        elemType = ZenviNia.Structure.Elements.StructElem.ELEMTYPE.AREA;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="strDef">The text command that defines the finite element</param>
    /// <returns>The parsed finite element</returns>
    internal static SurfaceElement Parse(string strDef, ZenviNia.Structure.StructureAnalysisModel mb, double scale)
    {
        // Splits the text into words with FieldTextUtil.cbs. An empty word list returns null
        // before any field parsing.
        List<string> words = FieldTextUtil.cbs(strDef);
        if (words.Count < 1)
            return null;
        return ParseSurfaceFields(words, mb, scale);
    }
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="words">The text command that defines the finite element as a list of words</param>
    /// <returns>The parsed finite element</returns>
    internal static SurfaceElement ParseSurfaceFields(List<string> words, ZenviNia.Structure.StructureAnalysisModel mb, double scale)
    {
        if (words.Count < 1)
            return null;
        // The keyword match is case-insensitive, so "$surf" is accepted as well as "$SURF".
        if (string.Compare(words[0], "$SURF", true) != 0)
            return null;
        SurfaceElement ret = null;
        return ret;
    }
    /// <summary>
    /// Class to parse from string
    /// </summary>
    /// <returns>The string for viewports/summary</returns>
    public override string ToString()
    {
        return Index.ToString();
    }

    internal ZenviNia.Ifc.IfcStructuralSurfaceMember ToIfcSurfaceMember(IfcProduct owner, IfcStructuralAnalysisModel sam, ZenviNia.Structure.StructureModel.eg est)
    {
        List<int> void_list = new List<int>();
        string n = tagger;
        // The first three corners are always taken from the model's node table. The fourth is
        // added only when NodeD is positive, so a triangle gives a three-vertex face and a quad a
        // four-vertex face.
        List<IfcVertexPoint> vertices = new List<IfcVertexPoint>() { model.Data.nodes[NodeA].vertex.Vertex, model.Data.nodes[NodeB].vertex.Vertex, model.Data.nodes[NodeC].vertex.Vertex};
        if (NodeD > 0)
            vertices.Add(model.Data.nodes[NodeD].vertex.Vertex);
        IfcFace loop = new IfcFace(vertices, void_list);
        ZenviNia.Structure.Props.Struct2DProp prop = model.Data.panelProps[PropID];
        // The material comes from matList at index dst, and ConstructDB gets the owner history and
        // the eg value.
        IfcMaterial mat = model.Data.matList[dst].ConstructDB(owner.OwnerHistory, est);
        IfcStructuralSurfaceMember panel = new IfcStructuralSurfaceMember(sam, loop, IfcStructuralSurfaceMemberTypeEnum.SHELL, areaThickness, mat, Index, void_list) { Name = tagger };
        // Keeps the created IFC member on the element so it can be used again after this call.
        ifcMember = panel;
        return panel;
    }
}

internal class DelimitedStructList : ZenviNia.Structure.StructLists.StructList
{
    /// <summary>
    /// Escaped line breaks "\\n" and "\\N" become real newlines, and a newline is added at either
    /// end if missing. For example, "a\\nb" becomes "\na\nb\n". Angle brackets are removed first by
    /// removeAngleBrackets.
    /// </summary>
    internal DelimitedStructList(string t1) : base()
    {
        name = t1;
        bool ret = removeAngleBrackets();
        name = name.Replace("\\n", "\n");
        name = name.Replace("\\N", "\n");
        if (!name.EndsWith("\n"))
            name += "\n";
        if (!name.StartsWith("\n"))
            name = "\n" + name;
    }
    /// <summary>
    /// Applies the same newline normalisation as the single-string constructor, after the base
    /// constructor has set the name.
    /// </summary>
    internal DelimitedStructList(int ind, string n, string s, ZenviNia.Structure.StructLists.StructListType l) : base(ind, n, l, s)
    {
        bool ret = removeAngleBrackets();
        name = name.Replace("\\n", "\n");
        name = name.Replace("\\N", "\n");
        if (!name.EndsWith("\n"))
            name += "\n";
        if (!name.StartsWith("\n"))
            name = "\n" + name;
    }
    public override string ToString()
    {
        return tagger + "=\"" + name;
    }
}
