/*
 * Gives ModelData extra member names, each forwarding to another of its members, so code written
 * against any of these names reaches the same tables and operations. The properties are
 * expression-bodied and read their target on every access. The methods return whatever the
 * forwarded call returns.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using RobotOM;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;
using RobotBar = ZenviNia.Structure.ROBOT.RobotBar;

/// <summary>The other names under which callers reach the tables and operations of ModelData.</summary>
internal partial class ModelData {
    /// <summary>
    /// Several names share one target; for example, sectionList and mROBOTSects both read Sections,
    /// so replacing Sections changes what each of them returns.
    /// </summary>
    internal BindListStructProp<RobotSect> sectionList => Sections;
    internal BindListStructProp<RobotSect> mROBOTSects => Sections;
    internal StructureArrayAdvanced<Struct2DProp> Properties2D => Profiles;
    internal StructureArrayAdvanced<Struct2DProp> panelProps => Profiles;
    internal StructureArrayAdvanced<Struct2DProp> mStruct2DProps => Profiles;
    internal StructureArray<RobotBar> elements => Bars;
    internal StructureArray<RobotBar> mBars => Bars;
    internal StructureArray<RobotBar> mRobotBars => Bars;
    internal StructureArray<RobotBar> CurveElements => Bars;
    internal StructureArrayAdvanced<ROBOTNode> nodes => RobotNodes;
    internal StructureArrayAdvanced<ROBOTNode> Nodes => RobotNodes;
    internal StructureArrayAdvanced<ROBOTNode> mStructNodes => RobotNodes;
    internal StructureArrayAdvanced<StructMaterial> materials => Materials;
    internal StructureArrayAdvanced<StructMaterial> matList => Materials;
    internal StructureArrayAdvanced<StructMaterial> mStructMaterials => Materials;
    internal StructureArray<SurfaceElement> surfaces => Surfaces;
    internal StructureArray<SurfaceElement> SurfaceElements => Surfaces;
    /// <summary>Finite elements read back from Robot (made by the constructor), and Robot's element numbers to the model's.</summary>
    internal StructureArray<FiniteElement> FiniteElements;
    /// <summary>
    /// Created empty with the object, so lookups never meet a null map.
    /// </summary>
    internal Dictionary<int, int> FiniteElementMap = new Dictionary<int, int>();

    internal ROBOTNode FindNode(Point3d p) => FindRobotNode(p);
    internal bool addNode(ROBOTNode n) => AddRobotNode(n);
    internal bool addBar(RobotBar bar) => AddBar(bar);
    /// <summary>
    /// The index argument is passed on as the id, and createNew as the second argument, unchanged.
    /// </summary>
    internal bool removeNodeObj(int index, bool createNew) => SetRobotNodeEnabledById(index, createNew);
}
