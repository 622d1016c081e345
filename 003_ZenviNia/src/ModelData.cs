/*
 * Holds every collection of a structural analysis model and keeps the links between nodes and
 * elements consistent as items are added or removed. Nodes, bars, lines, surfaces, materials,
 * sections, loads and lists each have their own collection. Two point indexes map 3D positions to
 * robot node and struct node indices, so the GetOrAdd methods either snap a point to an existing
 * node within a tolerance or create a node at the next free index. The Add methods record the
 * element's id on each node it references before storing the element, and the Remove and Unlink
 * methods clear those ids again. RemoveRobotNodeIfUnused disables a node once nothing refers to
 * it. Section, release and offset labels are keyed by name, so each one is written to the Robot
 * label server once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;
using RobotOM;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using RobotBar = ZenviNia.Structure.ROBOT.RobotBar;

internal partial class ModelData {
    /// <summary>
    /// Sections is not registered in StructureArrays, so ResetArrays resets it separately and the
    /// copy constructor fills it item by item.
    /// </summary>
    internal BindListStructProp<RobotSect> Sections;
    internal StructureArrayAdvanced<Struct2DProp> Profiles;
    /// <summary>
    /// ResetArrays resets every array registered here in registration order, so an array created
    /// but not added here is skipped by that reset.
    /// </summary>
    internal List<IStructureArray> StructureArrays = new List<IStructureArray>();
    internal StructureAnalysisModel AnalysisModel;
    internal StructureArray<RobotBar> Bars;
    internal string LabelPrefix = "", LabelSuffix = "";
    internal StructureArray<StructGridLine> GridLines;
    /// <summary>
    /// PointTolerance is the Rhino absolute tolerance converted from CAD units with mScaleFromCAD,
    /// or 0.001 when no document is open. It is computed once, when this object is constructed.
    /// </summary>
    internal double PointTolerance = (RhinoDoc.ActiveDoc == null ? 0.001 : RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * ZenviNia.GGRhino.GGRhino.mScaleFromCAD);
    /// <summary>
    /// These binding lists are cleared and refilled by RefreshListNames.
    /// </summary>
    internal BindingList<string> NodeListItems = new BindingList<string>(), ElementListItems = new BindingList<string>(), ListTypeItems = new BindingList<string>();
    internal List<string> Warnings = new List<string>();
    internal ZenviNia.Units ModelUnits = new ZenviNia.Units();
    internal StructureArray<BuildingStory> Stories;
    internal List<DeferredItem> DeferredItems = new List<DeferredItem>();
    internal StructureArrayAdvanced<ROBOTNode> RobotNodes;
    internal StructureArray<StructLine> Lines;
    internal StructureArray<StructNode> StructNodes;
    internal StructureArray<StructPropSpring> Springs;
    internal StructureArray<StructAxis> Axes;
    internal StructureArray<StructGridPlane> GridPlanes;
    internal StructureArray<StructArea> Areas;
    internal StructureArrayAdvanced<StructMaterial> Materials;
    internal StructureArray<StructMember> Members;
    internal StructureArray<StructPolyLine> PolyLines;
    internal StructureArray<ResponseSpectra> ResponseSpectra;
    internal StructureArray<StructLoadCase> LoadCases;
    internal StructureArray<StructLoad> Loads;
    internal StructureArrayAdvanced<StructLoadCaseCombination> LoadCaseCombinations;
    internal StructureArray<StructAnalysisCase> AnalysisCases;
    internal StructureArray<StructTask> Tasks;
    /// <summary>
    /// ReleaseLabels is keyed by label name, and a key being present means that label was already
    /// stored in the label server.
    /// </summary>
    internal Dictionary<string, ElementReleasePair> ReleaseLabels = new Dictionary<string, ElementReleasePair>();
    /// <summary>
    /// LabelNames holds the offset label names that CreateOffsetLabel has already created in the
    /// label server.
    /// </summary>
    internal HashSet<string> LabelNames = new HashSet<string>();
    internal StructureArray<SurfaceElement> Surfaces;
    internal StructureArray<BrepSolidObject> ListItems;
    /// <summary>
    /// LinearReleases is keyed by the text from DescribeLinearRelease.
    /// </summary>
    internal Dictionary<string, RobotLinearRelease> LinearReleases = new Dictionary<string, RobotLinearRelease>(0);
    internal StructList.StructListCollection Lists;
    /// <summary>
    /// robotNodeIndex is built lazily by the robot node lookups or by ResetArrays. The struct node
    /// methods call structNodeIndex with no null check, so it must be assigned before they run.
    /// </summary>
    PointIndex structNodeIndex, robotNodeIndex;
    internal StructureArray<RobotSupport> Supports;
    internal StructureArray<RigidLinkConstraint> Joints;
    internal StructureArray<StructBeamGroup> Connections;
    internal StructureArray<StructLathe> SurfaceLoads;
    internal StructureArray<RobotPanel> Panels;
    /// <summary>
    /// Creates every collection empty and bound to model a. Most are registered in StructureArrays,
    /// and that order is the order in which ResetArrays resets them.
    /// </summary>
    internal ModelData(StructureAnalysisModel a) {
        AnalysisModel = a;
        FiniteElements = new StructureArray<FiniteElement>(a, 0); // its elements find their nodes through the model
        StructureArrays.Add(Bars = new StructureArray<RobotBar>(a, 0));
        StructureArrays.Add(GridLines = new StructureArray<StructGridLine>(a, 0));
        StructureArrays.Add(Profiles = new StructureArrayAdvanced<Struct2DProp>(a, 0));
        Sections = new BindListStructProp<RobotSect>(a);
        StructureArrays.Add(Stories = new StructureArray<BuildingStory>(a, 0));
        StructureArrays.Add(Bars = new StructureArray<RobotBar>(a, 0));
        StructureArrays.Add(RobotNodes = new StructureArrayAdvanced<ROBOTNode>(a, 0));
        StructureArrays.Add(Lines = new StructureArray<StructLine>(a, 0));
        StructureArrays.Add(StructNodes = new StructureArray<StructNode>(a, 0));
        StructureArrays.Add(Springs = new StructureArray<StructPropSpring>(a, 0));
        StructureArrays.Add(Axes = new StructureArray<StructAxis>(a, 0));
        StructureArrays.Add(GridPlanes = new StructureArray<StructGridPlane>(a, 0));
        StructureArrays.Add(Areas = new StructureArray<StructArea>(a, 0));
        StructureArrays.Add(Materials = new StructureArrayAdvanced<StructMaterial>(a, 0));
        StructureArrays.Add(Surfaces = new StructureArray<SurfaceElement>(a, 0));
        StructureArrays.Add(Supports = new StructureArray<RobotSupport>(a, 0));
        StructureArrays.Add(Joints = new StructureArray<RigidLinkConstraint>(a, 0));
        StructureArrays.Add(Connections = new StructureArray<StructBeamGroup>(a, 0));
        StructureArrays.Add(SurfaceLoads = new StructureArray<StructLathe>(a, 0));
        StructureArrays.Add(Panels = new StructureArray<RobotPanel>(a, 0));
        StructureArrays.Add(Members = new StructureArray<StructMember>(a, 0));
        StructureArrays.Add(PolyLines = new StructureArray<StructPolyLine>(a, 0));
        StructureArrays.Add(ResponseSpectra = new StructureArray<ResponseSpectra>(a, 0));
        StructureArrays.Add(LoadCases = new StructureArray<StructLoadCase>(a, 0));
        StructureArrays.Add(Loads = new StructureArray<StructLoad>(a, 0));
        StructureArrays.Add(LoadCaseCombinations = new StructureArrayAdvanced<StructLoadCaseCombination>(a, 0));
        StructureArrays.Add(AnalysisCases = new StructureArray<StructAnalysisCase>(a, 0));
        StructureArrays.Add(Tasks = new StructureArray<StructTask>(a, 0));
        StructureArrays.Add(Lists = new StructList.StructListCollection(a));
        StructureArrays.Add(ListItems = new StructureArray<BrepSolidObject>(a));
    }
    /// <summary>
    /// Starts from the empty arrays made by this(a) and passes each array of b to its counterpart's
    /// ByRef. Supports, Joints, Connections, SurfaceLoads and Lists get no ByRef call, so they stay
    /// as this(a) created them.
    /// </summary>
    internal ModelData(StructureAnalysisModel a, ModelData b) : this(a) {
        GridLines.ByRef(b.GridLines);
        Stories.ByRef(b.Stories);
        RobotNodes.ByRef(b.RobotNodes);
        Lines.ByRef(b.Lines);
        StructNodes.ByRef(b.StructNodes);
        Springs.ByRef(b.Springs);
        Axes.ByRef(b.Axes);
        GridPlanes.ByRef(b.GridPlanes);
        Areas.ByRef(b.Areas);
        Materials.ByRef(b.Materials);
        Profiles.ByRef(b.Profiles);
        // Sections is filled by adding each RobotSect of b rather than through ByRef.
        foreach (RobotSect bo in b.Sections) {
            Sections.Add(bo);
        }
        Bars.ByRef(b.Bars);
        Surfaces.ByRef(b.Surfaces);
        Panels.ByRef(b.Panels);
        Members.ByRef(b.Members);
        PolyLines.ByRef(b.PolyLines);
        ResponseSpectra.ByRef(b.ResponseSpectra);
        LoadCases.ByRef(b.LoadCases);
        Loads.ByRef(b.Loads);
        LoadCaseCombinations.ByRef(b.LoadCaseCombinations);
        AnalysisCases.ByRef(b.AnalysisCases);
        Tasks.ByRef(b.Tasks);
        ListItems.ByRef(b.ListItems);
    }
    /// <summary>
    /// Sections is always reset with true, whatever resetAll is. The robot node index is then
    /// rebuilt with tolerance min(0.001, model tolerance), taken in unscaled units: a tolerance of
    /// 0.01 gives 0.001, and 0.0001 stays 0.0001. A material named Default with index 0 is then
    /// added back.
    /// </summary>
    internal void ResetArrays(bool resetAll) {
        Sections.Reset(AnalysisModel, true);
        foreach (IStructureArray struc in StructureArrays) {
            struc.Reset(AnalysisModel, resetAll);
        }
        robotNodeIndex = new PointIndex(this, true);
        robotNodeIndex.mIntersectionTol1 = (RhinoDoc.ActiveDoc == null ? 0.001 : Math.Min(0.001, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance));
        Materials.Add(new StructMaterial(0, "Default"));
    }
    /// <summary>
    /// A point within PointTolerance of an existing node returns that node. Otherwise a node is
    /// created at the index NextIndex gives from 1.
    /// </summary>
    internal ROBOTNode GetOrAddRobotNode(Point3d p) {
        ROBOTNode ns = FindRobotNode(p);
        if (ns == null) {
            ns = new ROBOTNode(RobotNodes.NextIndex(1), p);
            AddRobotNode(ns);
        }
        return ns;
    }
    /// <summary>
    /// The caller carries iRef across calls so that the indices of created nodes keep advancing,
    /// and created reports whether a new node was made.
    /// </summary>
    internal ROBOTNode GetOrAddRobotNodeIndexed(Point3d p, ref int iRef, out bool created) {
        ROBOTNode ns = FindRobotNode(p);
        created = false;
        if (ns == null) {
            created = true;
            ns = CreateRobotNode(p, ref iRef);
        }
        return ns;
    }
    internal ROBOTNode GetOrAddRobotNodeWithTolerance(Point3d p, ref int iRef, double distToSnap, out bool created) {
        // A negative distToSnap turns snapping off, so a new node is created even if one already
        // sits at p.
        if (distToSnap < 0) {
            created = true;
            return CreateRobotNode(p, ref iRef);
        }
        ROBOTNode n = FindRobotNodeWithTolerance(p, distToSnap);
        created = false;
        if (n == null) {
            created = true;
            n = CreateRobotNode(p, ref iRef);
        }
        return n;
    }
    /// <summary>
    /// iRef is moved to NextIndex(iRef), the node takes that index, and iRef is then incremented
    /// past it. For example, if iRef is 5 and NextIndex returns 7, the node gets 7 and iRef becomes
    /// 8.
    /// </summary>
    internal ROBOTNode CreateRobotNode(Point3d p, ref int iRef) {
        iRef = RobotNodes.NextIndex(iRef);
        ROBOTNode n = new ROBOTNode(iRef++, p);
        AddRobotNode(n);
        return n;
    }
    /// <summary>
    /// getIndex returns a value below 1 when no node lies within the tolerance.
    /// </summary>
    internal ROBOTNode FindRobotNode(Point3d p) {
        if (robotNodeIndex == null)
            robotNodeIndex = new PointIndex(this, true, PointTolerance);
        int index = robotNodeIndex.getIndex(p, PointTolerance);
        if (index < 1)
            return null;
        return RobotNodes[index];
    }
    /// <summary>
    /// When the index does not exist yet, it is built with this call's distToSnap as its tolerance.
    /// </summary>
    internal ROBOTNode FindRobotNodeWithTolerance(Point3d p, double distToSnap) {
        if (robotNodeIndex == null)
            robotNodeIndex = new PointIndex(this, true, distToSnap);
        int index = robotNodeIndex.getIndex(p, distToSnap);
        if (index < 1)
            return null;
        return RobotNodes[index];
    }
    /// <summary>
    /// FindStructNode uses the struct index's own mIntersectionTol1 instead of PointTolerance.
    /// </summary>
    internal StructNode GetOrAddStructNode(Point3d p) {
        StructNode n = FindStructNode(p);
        if (n == null) {
            n = new StructNode(StructNodes.NextIndex(1), p);
            AddStructNode(n);
        }
        return n;
    }
    internal StructNode GetOrAddStructNodeWithTolerance(Point3d p, ref int iRef, double distToSnap, out bool created) {
        if (distToSnap < 0) {
            created = true;
            return CreateStructNode(p, ref iRef);
        }
        // The lookup uses the caller's distToSnap, not the index tolerance, and indices below 1
        // mean no match.
        int sIndex = structNodeIndex.getIndex(p, distToSnap);
        StructNode n = (sIndex < 1 ? null : StructNodes[sIndex]);
        created = false;
        if (n == null) {
            created = true;
            iRef = StructNodes.NextIndex(iRef);
            n = new StructNode(iRef, p);
            iRef = StructNodes.NextIndex(iRef);
            AddStructNode(n);
        }
        return n;
    }
    internal StructNode FindStructNode(Point3d p) {
        int index = structNodeIndex.getIndex(p, structNodeIndex.mIntersectionTol1);
        if (index < 1)
            return null;
        return StructNodes[index];
    }
    /// <summary>
    /// Numbers the node the same way CreateRobotNode does: it takes NextIndex(iRef), and iRef ends
    /// one past that index.
    /// </summary>
    internal StructNode CreateStructNode(Point3d p, ref int iRef) {
        iRef = StructNodes.NextIndex(iRef);
        StructNode n = new StructNode(iRef++, p);
        AddStructNode(n);
        return n;
    }
    /// <summary>
    /// The base properties come from the IFC profile when one is given, and are otherwise parsed
    /// from the name. A missing material falls back to a material named Default, which is created
    /// as elastic isotropic with all constants zero if absent. An existing section with the same
    /// name and material is reused.
    /// </summary>
    internal StructPropSec GetOrAddSection(string name, IfcProfileDef profile, IfcMaterial mat, Guid guid) {
        StructBaseProperties altn = (profile == null ? StructBaseProperties.Parse(name) : StructBaseProperties.FromIfcProfile(profile));
        // The name falls back from name to profile.Name to a generated one. With an empty name and
        // a profile named "A", altz is "A". With no name and no profile it becomes "Rectangle: "
        // plus the next section index, such as "Rectangle: 3".
        string altz = (string.IsNullOrEmpty(name) && profile != null ? profile.Name : name);
        if (string.IsNullOrEmpty(altz))
            altz = (profile == null ? "Rectangle: " + Sections.NextIndex(1).ToString() : "Profile_Id" + profile.StepId.ToString());
        StructMaterial structMaterial = null;
        if (mat == null) {
            string defMatName = "Default";
            structMaterial = Materials.getByName(defMatName);
            if (structMaterial == null) {
                structMaterial = new StructMaterialElasticIso(Materials.NextIndex(1), defMatName, 0, 0, 0, 0, 0, 0);
                Materials.Add(structMaterial);
            }
        }
        else
            structMaterial = mat.mStructMaterial;
        // Sections is scanned from index 1 to Last inclusive, and empty slots are skipped.
        int last = Sections.Last + 1;
        for (int ii = 1; ii < last; ++ii) {
            RobotSect psx = Sections[ii];
            // The name match ignores case, and the material index must also match. The same name
            // with another material therefore makes a new section.
            if (psx != null && string.Compare(psx.Name, altz, true) == 0 && psx.mMatIndex == structMaterial.Index) {
                return psx;
            }
        }
        int index = Sections.NextIndex(1);
        RobotSect s = new RobotSect(index, altz, structMaterial);
        s.mMatIndex = structMaterial.Index;
        s.mProperties = altn;
        s.ManuallyModified = false;
        if (profile != null) {
            IfcProfileProperties gross = profile.HasProperties.Where(x => string.Compare(x.Name, "GrossProperties", true) == 0).FirstOrDefault();
            if (gross != null) {
                IfcPropertySingleValue value = gross[StringTable.Get(32117)] as IfcPropertySingleValue;
                if (value != null)
                    s.mProperties.A = Convert.ToDouble(value.NominalValue.ValueString);
                value = gross[StringTable.Get(32006)] as IfcPropertySingleValue;
                if (value != null)
                    s.mProperties.Asy = Convert.ToDouble(value.NominalValue.ValueString);
                value = gross[StringTable.Get(32017)] as IfcPropertySingleValue;
                if (value != null)
                    s.mProperties.Asz = Convert.ToDouble(value.NominalValue.ValueString);
                value = gross[StringTable.Get(32028)] as IfcPropertySingleValue;
                if (value != null)
                    s.mProperties.Iyy = Convert.ToDouble(value.NominalValue.ValueString);
                value = gross[StringTable.Get(32045)] as IfcPropertySingleValue;
                if (value != null)
                    s.mProperties.Izz = Convert.ToDouble(value.NominalValue.ValueString);
                value = gross[StringTable.Get(32062)] as IfcPropertySingleValue;
                if (value != null)
                    s.mProperties.TorsionConstant = Convert.ToDouble(value.NominalValue.ValueString);
            }
        }
        // With an empty guid, the section keeps the Guid it got on construction.
        if (guid != Guid.Empty)
            s.Guid = guid;
        Sections.Add(s);
        return s;
    }
    /// <summary>
    /// The label name encodes both offsets rounded to 4 decimals, and an invalid vector is written
    /// as a string table entry. Vectors that round to the same name share the label, which stores
    /// the unrounded values of the first vector seen. For example, (0.123456,0,1) and (0.12349,0,1)
    /// both give "0.1235,0,1".
    /// </summary>
    internal string CreateOffsetLabel(Vector3d u1, Vector3d u2, IRobotLabelServer labServer) {
        int dec = 4;
        string name = "#Local#(" + (u1.IsValid ? Math.Round(u1.X, dec).ToString() + "," + Math.Round(u1.Y, dec).ToString() + "," + Math.Round(u1.Z, dec).ToString() : StringTable.Get(31978));
        name += "),#Local#(" + (u2.IsValid ? Math.Round(u2.X, dec).ToString() + "," + Math.Round(u2.Y, dec).ToString() + "," + Math.Round(u2.Z, dec).ToString() : StringTable.Get(31978));
        // A name already created is returned without touching the label server again.
        if (LabelNames.Contains(name))
            return name;

        LabelNames.Add(name);
        IRobotLabel objLab = labServer.Create(IRobotLabelType.I_LT_BAR_OFFSET, name);
        IRobotBarOffsetData data = (IRobotBarOffsetData)objLab.Data;
        data.CoordinateSystem = IRobotGeoCoordinateSystem.I_GCS_GLOBAL;
        data.Start.UX = u1.X;
        data.Start.UY = u1.Y;
        data.Start.UZ = u1.Z;
        data.End.UX = u2.X;
        data.End.UY = u2.Y;
        data.End.UZ = u2.Z;
        labServer.Store(objLab);
        return name;
    }
    /// <summary>
    /// A RobotElementRelease as start is keyed by its own Name, and end is ignored. Any other pair
    /// is keyed by the text DescribeReleases builds from start and end. A label is stored in the
    /// server only the first time its key appears.
    /// </summary>
    internal string GetOrAddElementRelease(StructElementRelease start, StructElementRelease end, IRobotLabelServer labServer) {
        if (start is RobotElementRelease art) {
            if (!ReleaseLabels.ContainsKey(art.Name)) {
                ElementReleasePair lab = new ElementReleasePair(art);
                ReleaseLabels.Add(art.Name, lab);
                lab.StoreReleaseLabel(labServer, art.Name);
            }
            return art.Name;
        }
        string n = ElementReleasePair.DescribeReleases(start, end);
        if (ReleaseLabels.ContainsKey(n))
            return n;
        ElementReleasePair cw = new ElementReleasePair(start, end);
        ReleaseLabels.Add(n, cw);
        cw.StoreReleaseLabel(labServer, n);
        return n;
    }
    /// <summary>
    /// Only x, y, z and xx are copied from the release into the new linear release before it is
    /// stored.
    /// </summary>
    internal string GetOrAddLinearRelease(StructElementRelease release, IRobotLabelServer labServer) {
        string a = RobotLinearRelease.DescribeLinearRelease(release);
        if (LinearReleases.ContainsKey(a))
            return a;
        RobotLinearRelease ro = new RobotLinearRelease(a);
        ro.x = release.x;
        ro.y = release.y;
        ro.z = release.z;
        ro.xx = release.xx;
        LinearReleases.Add(a, ro);
        ro.StoreLinearReleaseLabel(labServer);
        return a;
    }
    /// <summary>
    /// Each node the element references gets the element index in its element ids, and missing
    /// nodes are skipped. foreach needs NodeIndices to be non-null here.
    /// </summary>
    internal bool AddSurface(SurfaceElement element) {
        foreach (int ii in element.NodeIndices) {
            ROBOTNode n = RobotNodes[ii];
            n?.AddElementId(element.Index);
        }
        return Surfaces.Add(element);
    }
    /// <summary>
    /// A null line is refused. Otherwise each node in Indices that exists gets the line attached
    /// before the line is stored.
    /// </summary>
    internal bool AddLine(StructLine line) {
        if (line == null)
            return false;
        if (line.Indices != null) {
            foreach (int ii in line.Indices) {
                ROBOTNode n = RobotNodes[ii];
                n?.AddLine(line);
            }
        }
        return Lines.Add(line);
    }
    /// <summary>
    /// The end nodes record the bar in BarIds. The reference node records it in ExtraIds once,
    /// without duplicates, and those ids keep it alive in RemoveRobotNodeIfUnused.
    /// </summary>
    internal bool AddBar(RobotBar bar) {
        if (bar == null)
            return false;
        if (bar.NodeIndices != null) {
            for (int ii = 0; ii <= bar.NodeIndices.GetUpperBound(0); ++ii) {
                ROBOTNode n = RobotNodes[bar.NodeIndices[ii]];
                n?.AddBarId(bar.Index);
            }
        }

        int iStart = bar.ReferenceNodeIndex;
        if (iStart > 0) {
            ROBOTNode s = RobotNodes[iStart];
            if (s != null) {
                if (!s.ExtraIds.Contains(bar.Index))
                    s.ExtraIds.Add(bar.Index);
            }
        }
        return Bars.Add(bar);
    }
    /// <summary>
    /// When the slot already holds a node, the new node takes over its extra, bar and element ids
    /// and its lines. The old node's position is dropped from the spatial index, so replacing a
    /// node keeps its elements attached.
    /// </summary>
    internal bool AddRobotNode(ROBOTNode struc) {
        ROBOTNode ns = RobotNodes[struc.Index];
        if (ns != null) {
            struc.ExtraIds.AddRange(ns.ExtraIds);
            struc.BarIds.AddRange(ns.BarIds);
            struc.ElementIds.AddRange(ns.ElementIds);

            foreach (StructLine line in ns.Lines)
                struc.Lines.Add(line);
            robotNodeIndex.removePoint(ns);
        }
        if (robotNodeIndex == null)
            robotNodeIndex = new PointIndex(this, true);
        ((StructObj)struc).ModelContext = AnalysisModel;
        // The node is indexed with the index's current tolerance before it is stored in
        // RobotNodes.
        robotNodeIndex.addPoint(struc, robotNodeIndex.mIntersectionTol1);
        return RobotNodes.Add(struc);
    }
    /// <summary>
    /// Does the same as AddRobotNode for struct nodes, but only ExtraIds, BarIds and Lines carry
    /// over from a node being replaced.
    /// </summary>
    internal bool AddStructNode(StructNode struc) {
        StructNode ns = StructNodes[struc.Index];
        if (ns != null) {
            struc.ExtraIds.AddRange(ns.ExtraIds);
            struc.BarIds.AddRange(ns.BarIds);

            foreach (StructLine line in ns.Lines)
                struc.Lines.Add(line);
            structNodeIndex.removePoint(ns);
        }
        structNodeIndex.addPoint(struc, structNodeIndex.mIntersectionTol1);
        return StructNodes.Add(struc);
    }
    /// <summary>
    /// Removes the node from the spatial index and from RobotNodes, passing createNew on to Remove,
    /// and always returns true.
    /// </summary>
    internal bool SetRobotNodeEnabled(ROBOTNode node, bool createNew) {
        robotNodeIndex.removePoint(node);
        RobotNodes.Remove(node.Index, createNew);
        return true;
    }
    /// <summary>
    /// Returns false only when no node is stored at the index.
    /// </summary>
    internal bool SetRobotNodeEnabledById(int index, bool createNew) {
        ROBOTNode n = RobotNodes[index];
        if (n == null)
            return false;
        robotNodeIndex.removePoint(n);
        RobotNodes.Remove(n.Index, createNew);
        return true;
    }
    internal bool SetStructNodeEnabled(StructNode node, bool createNew) {
        structNodeIndex.removePoint(node);
        StructNodes.Remove(node.Index, createNew);
        return true;
    }
    internal bool SetStructNodeEnabledById(int index, bool createNew) {
        StructNode n = StructNodes[index];
        if (n == null)
            return false;
        structNodeIndex.removePoint(n);
        StructNodes.Remove(n.Index, createNew);
        return true;
    }
    /// <summary>
    /// Returns false without any change when the robot index has not been built. Otherwise it sets
    /// distToSnap as the tolerance of the indexes reached through AnalysisModel.Data, and of the
    /// struct index only when that one exists.
    /// </summary>
    internal bool SetNodeTolerance(double distToSnap) {
        if (robotNodeIndex == null)
            return false;
        AnalysisModel.Data.robotNodeIndex.mIntersectionTol1 = distToSnap;
        if (structNodeIndex != null)
            AnalysisModel.Data.structNodeIndex.mIntersectionTol1 = distToSnap;
        return true;
    }
    /// <summary>
    /// Each call releases one reservation. The node is removed only when it has no bar, extra or
    /// element ids, no lines, and Reserved is at most 0. For example, a node with Reserved 2 and no
    /// links drops to 1 and stays.
    /// </summary>
    internal void RemoveRobotNodeIfUnused(ROBOTNode n) {
        if (n == null)
            return;
        n.Reserved--;
        if (n.BarIds.Count == 0 && n.ExtraIds.Count == 0 && n.Lines.Count == 0 && n.Reserved <= 0 && n.ElementIds.Count == 0)
            SetRobotNodeEnabled(n, false);
    }
    /// <summary>
    /// The node indices are copied before UnlinkLine runs, because it detaches the line from those
    /// nodes. Each node is then decremented here, and RemoveRobotNodeIfUnused decrements it again.
    /// A node with Reserved 1 reaches -1 and is removed if it has no other links.
    /// </summary>
    public void RemoveLine(int index) {
        StructLine s = Lines[index];
        List<int> n = new List<int>();
        if (s != null) {
            if (s.Indices != null)
                n.AddRange(s.Indices);
            UnlinkLine(s, false);
        }
        for (int ii = 0; ii < n.Count; ++ii) {
            ROBOTNode b = RobotNodes[n[ii]];
            if (b != null && --b.Reserved <= 0) {
                RemoveRobotNodeIfUnused(b);
            }
        }
    }
    /// <summary>
    /// Detaches the line from each node that still exists and reports whether Lines.Remove returned
    /// an entry.
    /// </summary>
    internal bool UnlinkLine(StructLine line, bool createNew) {
        if (line.Indices != null) {
            for (int ii = 0; ii <= line.Indices.GetUpperBound(0); ++ii) {
                ROBOTNode n = RobotNodes[line.Indices[ii]];
                n?.RemoveLine(line);
            }
        }
        return Lines.Remove(line.Index, createNew) != null;
    }
    /// <summary>
    /// The scan runs from Last down to 1, so the newest matching line wins. Indices[2] is compared
    /// as the material id, and the endpoints match in either order: Indices {4,9,2} matches (type,
    /// 9, 4, 2).
    /// </summary>
    internal StructLine FindLine(StructLine.LINETYPE type, int iStart, int iEnd, int matID) {
        for (int ii = Lines.Last; ii > 0; --ii) {
            StructLine l = Lines[ii];
            if (l == null || Lines[ii].LineType != type)
                continue;
            if (l.Indices[2] == matID && (l.Indices[0] == iStart && l.Indices[1] == iEnd || l.Indices[0] == iEnd && l.Indices[1] == iStart))
                return Lines[ii];
        }
        return null;
    }
    /// <summary>
    /// When the plane has an axis, a named construction plane is added to the active document. Only
    /// its origin is scaled to CAD units, because the X and Y axes are directions.
    /// </summary>
    internal bool AddGridPlane(StructGridPlane s) {
        GridPlanes.Add(s);
        if (s.axisIndex != 0) {
            StructAxis a = s.Axis;
            if (a != null) {
                Plane p = a.Plane;
                RhinoDoc rh = RhinoDoc.ActiveDoc;
                rh?.NamedConstructionPlanes.Add(s.Name, new Plane(p.Origin * ZenviNia.GGRhino.GGRhino.mScaleToCAD, p.XAxis, p.YAxis));
            }
        }
        return true;
    }
    /// <summary>
    /// Searches robot nodes and then bars, returns the first object with the guid, and returns null
    /// when there is none.
    /// </summary>
    internal StructObj FindObjectByGuid(Guid guid) {
        int last = RobotNodes.Last;
        for (int ii = 1; ii <= last; ++ii) {
            ROBOTNode n = RobotNodes[ii];
            if (n != null && n.Guid == guid)
                return n;
        }
        int lastBar = Bars.Last;
        for (int ii = 1; ii <= lastBar; ++ii) {
            StructElem e = Bars[ii];
            if (e != null && e.Guid == guid)
                return e;
        }
        return null;
    }
    /// <summary>
    /// The second argument of Delete is Rhino's quiet flag.
    /// </summary>
    internal bool DeleteRhinoObject(RhinoDoc doc, Guid guid) {
        RhinoObject obj = doc.Objects.Find(guid);
        if (obj == null)
            return false;
        doc.Objects.Delete(guid, true);
        return false;
    }
    /// <summary>
    /// Clears the element id only on the element's own nodes, while RemoveSurface also clears the
    /// reference node's ExtraIds.
    /// </summary>
    internal bool UnlinkSurface(SurfaceElement element, bool createNew) {
        if (element.NodeIndices != null) {
            for (int ii = 0; ii <= element.NodeIndices.GetUpperBound(0); ++ii) {
                ROBOTNode n = RobotNodes[element.NodeIndices[ii]];
                n?.RemoveElementId(element.Index);
            }
        }
        return Surfaces.Remove(element.Index, createNew) != null;
    }
    /// <summary>
    /// Plane is a struct, so Transform changes only the local copy sent to Rhino, and axis.Plane
    /// stays in model units.
    /// </summary>
    internal bool AddAxis(StructAxis axis) {
        Axes.Add(axis);
        Plane p = axis.Plane;
        p.Transform(ZenviNia.GGRhino.GGRhino.mXformToCAD);
        RhinoDoc rh = RhinoDoc.ActiveDoc;
        rh?.NamedConstructionPlanes.Add(axis.Name, p);
        return true;
    }
    /// <summary>
    /// Reverses AddSurface's links: each node drops the element id, and the reference node drops it
    /// from ExtraIds.
    /// </summary>
    private void UnlinkSurfaceNodes(SurfaceElement element, bool createNew) {
        if (element == null)
            return;
        if (element.NodeIndices != null) {
            for (int ii = 0; ii <= element.NodeIndices.GetUpperBound(0); ++ii) {
                ROBOTNode n = RobotNodes[element.NodeIndices[ii]];
                n?.RemoveElementId(element.Index);
            }
        }
        if (element.ReferenceNodeIndex > 0) {
            ROBOTNode s = RobotNodes[element.ReferenceNodeIndex];
            s?.ExtraIds.Remove(element.Index);
        }
    }
    internal bool RemoveSurface(SurfaceElement element, bool createNew) {
        UnlinkSurfaceNodes(element, createNew);
        return Surfaces.Remove(element.Index, createNew) != null;
    }
    internal bool RemoveBar(RobotBar bar, bool createNew) {
        UnlinkElementNodes(bar, createNew);
        return Bars.Remove(bar.Index, createNew) != null;
    }
    /// <summary>
    /// Reverses AddBar's links: the end nodes drop the bar from BarIds, and the reference node
    /// drops it from ExtraIds.
    /// </summary>
    private void UnlinkElementNodes(StructElem w, bool createNew) {
        if (w == null)
            return;
        if (w.NodeIndices != null) {
            for (int ii = 0; ii <= w.NodeIndices.GetUpperBound(0); ++ii) {
                ROBOTNode n = RobotNodes[w.NodeIndices[ii]];
                n?.RemoveBarId(w.Index);
            }
        }
        if (w.ReferenceNodeIndex > 0) {
            ROBOTNode s = RobotNodes[w.ReferenceNodeIndex];
            s?.ExtraIds.Remove(w.Index);
        }
    }
    /// <summary>
    /// The list is added even when null. A non-null list whose type name contains "FEM" passes that
    /// name and the list layer colour to findLayer when a document is open.
    /// </summary>
    internal bool AddList(StructList sl) {
        AnalysisModel.Data.Lists.Add(sl);
        if (sl != null) {
            string typeName = sl.GetTypeName();
            if (typeName.Contains("FEM")) {
                RhinoDoc rh = RhinoDoc.ActiveDoc;
                if (rh != null)
                    ZenviNia.GGRhino.GGRhino.findLayer(rh, typeName, StructureModel.Defaults.ListLayerColor, true);
            }
        }
        return true;
    }
    /// <summary>
    /// Looks among curved bars other than id for one that meets iCheckStart at an end lying within
    /// dNodeTol of p. It picks the bar whose direction there is closest to v, and never beyond 45
    /// degrees. A match at the start sets insertAfterStart false, and a match at the end sets it
    /// true. When nothing qualifies, null is returned and insertAfterStart keeps the caller's
    /// value.
    /// </summary>
    internal StructElem FindAlignedBar(Vector3d v, Point3d p, int id, int iCheckStart, ref bool insertAfterStart) {
        StructElem closeBeam = null;
        double minAngle = ZenviNia.ggBasic.DEGREES_TO_RADIANS * 45;
        v.Unitize();
        double tol = PointTolerance;
        for (int ii = 1; ii <= Bars.Last; ++ii) {
            StructElem b = Bars[ii];
            if (b != null && b.IsCurve() && b.Index != id) {
                Curve c = b.NodeCurve;
                if (b.NodeIndices[0] == iCheckStart) {
                    Point3d s = c.PointAtStart;
                    if (s.DistanceTo(p) < StructureModel.Settings.dNodeTol) {
                        Vector3d t = c.TangentAtStart;
                        t.Unitize();
                        Vector3d diff = t - v;
                        // A tangent equal to v within PointTolerance sets minAngle to 0, so no
                        // later angle can beat it, although a later exact match still replaces it.
                        if (diff.IsTiny(tol)) {
                            minAngle = 0;
                            insertAfterStart = false;
                            closeBeam = b;
                            continue;
                        }
                        // v and t are both unit vectors, so their dot product is the cosine. For
                        // example, a tangent at 30 degrees gives about 0.524 rad, which beats the
                        // 0.785 rad limit.
                        double angle = Math.Acos(Vector3d.Multiply(v, t));
                        if (angle < minAngle) {
                            minAngle = angle;
                            insertAfterStart = false;
                            closeBeam = b;
                        }
                    }
                }
                if (b.NodeIndices[1] != iCheckStart)
                    continue;
                Point3d e = c.PointAtEnd;
                if (!(e.DistanceTo(p) < StructureModel.Settings.dNodeTol))
                    continue;
                // At the end node the direction used is the chord from the end point back to the
                // start point, not the curve tangent.
                Vector3d tangentEnd = c.PointAtStart - c.PointAtEnd;
                tangentEnd.Unitize();
                if ((tangentEnd - v).IsTiny(tol)) {
                    minAngle = 0;
                    insertAfterStart = true;
                    closeBeam = b;
                    continue;
                }
                double angleEnd = Math.Acos(Vector3d.Multiply(v, tangentEnd) / v.Length / tangentEnd.Length);
                if (!(angleEnd < minAngle))
                    continue;
                minAngle = angleEnd;
                insertAfterStart = true;
                closeBeam = b;
            }
        }
        return closeBeam;
    }
    /// <summary>
    /// Both the node and element lists start with an empty string, so real list names begin at
    /// position 1. ListTypeItems is left empty after the clear.
    /// </summary>
    internal void RefreshListNames() {
        NodeListItems.Clear();
        ElementListItems.Clear();
        ListTypeItems.Clear();
        var nodeNames = Lists.GetNames(StructListType.NODE);
        var elemNames = Lists.GetNames(StructListType.ELEMENT);

        int numNodeNames = nodeNames.Length;
        NodeListItems.Add("");
        for (int ii = 0; ii < numNodeNames; ++ii)
            NodeListItems.Add(nodeNames[ii]);

        int numElemNames = elemNames.Length;
        ElementListItems.Add("");
        for (int ii = 0; ii < numElemNames; ++ii)
            ElementListItems.Add(elemNames[ii]);
    }
}
