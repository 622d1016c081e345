/*
 * Describes a structural panel and writes it out two ways: as a panel in an SMX schema model, or
 * as a Robot object with its labels, supports, releases and meshing. Constructors fill one of
 * three states: a perimeter with outlines, a list of finite element IDs, or a cladding perimeter
 * with a load distribution. CreateRobotObject picks its path from whether mPerimeter is null. It
 * updates Number as objects are created and appends the panel's outlines to the caller's list. It
 * also looks up surfaces, supports and linear releases through ModelContext.Data.
 * RobotCylinderPanel replaces the whole Robot write with a single cylinder creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using Rhino;
using Rhino.Geometry;

using ZenviNia.Structure;
using RobotOM;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure.ROBOT
{
    public class RobotPanel : StructArea
    {
        public enum Type
        {
            SLAB,
            WALL,
            UNDEFINED,
            CLADDING
        }
        /// <summary>
        /// Set only by the cladding constructor; it switches CreateRobotObject from the thickness
        /// label and structural type to a cladding label.
        /// </summary>
        private bool isCladding;
        public string PanelCalculationModel { get { return mPanelCalculationModel; } set { mPanelCalculationModel = value; } }
        private string mPanelCalculationModel = "";
        /// <summary>
        /// Each outline is stored closed, with its first point repeated at the end when open.
        /// Outlines are not written into the Robot object; they are appended to the caller's list
        /// after Update.
        /// </summary>
        internal List<Polyline> Outlines = new List<Polyline>();
        /// <summary>
        /// Filled only by the element-based constructor and read only when there is no perimeter.
        /// </summary>
        internal List<int> ElementIds = new List<int>();
        internal string Label;
        internal Type PanelType = Type.UNDEFINED;
        /// <summary>
        /// Stays Unset unless given; CreateRobotObject applies it only when valid and longer than
        /// 0.1.
        /// </summary>
        internal Vector3d LocalXAxis = Vector3d.Unset;
        internal CladdingLoadDist CladdingDistribution;
        internal List<RobotEdgeSupport> EdgeSupports;
        /// <summary>
        /// Each index in mEdgeIndexs is a 0-based perimeter index, where edge i runs from vertex i
        /// to the next vertex.
        /// </summary>
        public class RobotEdgeSupport
        {
            public int mSupportID;
            public List<int> mEdgeIndexs = new List<int>();

            public RobotEdgeSupport() { }
            public RobotEdgeSupport(int supportID, List<int> edgeIndexs)
            {
                mSupportID = supportID;
                mEdgeIndexs = edgeIndexs;
            }
        }
        /// <summary>
        /// Entry ai is matched against perimeter segment ai, so the list order must follow the
        /// perimeter.
        /// </summary>
        internal List<StructElementRelease> ElementReleases;
        /// <summary>
        /// Zero means no panel support; only values above zero are written.
        /// </summary>
        internal int SupportId;
        public enum CladdingLoadDist
        {
            Cladding,
            X,
            Y,
            XY,
            /// <summary>
            /// Single shares Cladding's value, so a panel given Single is handled exactly like
            /// Cladding.
            /// </summary>
            Single = Cladding
        }
        public Brep Brep;
        internal RobotMeshing Meshing;
        public RobotPanel()
            : base() { }
        /// <summary>
        /// Passes a null perimeter and model to the base, so a subclass using it must build its
        /// Robot geometry from its own fields.
        /// </summary>
        protected RobotPanel(int id, int prop, RobotPanel.Type type) : base(id, prop, (Polyline)null, (StructureAnalysisModel)null) { }
        /// <summary>
        /// Unlike the cladding constructor, this one closes only the outlines and leaves the
        /// perimeter as given. Releases are copied into a new list, and only the support's ID is
        /// kept.
        /// </summary>
        internal RobotPanel(int id, Polyline perimeter, List<Polyline> outlines, string label, Type type, List<RobotEdgeSupport> edgeSupports, List<StructElementRelease> releases, RobotSupport support, StructureAnalysisModel model, Vector3d localXAxis, RobotMeshing meshing) : base(id, 0, perimeter, model)
        { Meshing = meshing; Label = label; PanelType = type; if (outlines != null && outlines.Count > 0) { for (int k = 0; k < outlines.Count; k++) { Outlines.Add(new Polyline(outlines[k])); if (!outlines[k].IsClosed) Outlines[k].Add(Outlines[k][0]); } } LocalXAxis = localXAxis; EdgeSupports = edgeSupports; if (releases != null && releases.Count > 0) ElementReleases = new List<StructElementRelease>(releases); if (support != null) SupportId = support.ID; }
        internal RobotPanel(int id, List<SurfaceElement> elements, string label, RobotPanel.Type type, StructureAnalysisModel model)
            : base(id, 0, (Polyline)null, model)
        { ElementIds = elements.ConvertAll(o => o.ID); Label = label; PanelType = type; }
        /// <summary>
        /// An open perimeter is closed in place. For example, four square corners become five
        /// points with the first repeated last. Open outlines are closed the same way on their
        /// copies.
        /// </summary>
        internal RobotPanel(int id, Polyline perimeter, List<Polyline> outlines, CladdingLoadDist distribution, Vector3d localXAxis, StructureAnalysisModel model)
            : base(id, 0, perimeter, model)
        {
            isCladding = true;
            if (!this.mPerimeter.IsClosed)
                this.mPerimeter.Add(this.mPerimeter[0]);
            if (outlines != null && outlines.Count > 0)
            {
                for (int g = 0; g < outlines.Count; g++)
                {
                    this.Outlines.Add(new Polyline(outlines[g]));
                    if (!outlines[g].IsClosed)
                        this.Outlines[g].Add(this.Outlines[g][0]);
                }
            }
            this.CladdingDistribution = distribution;
            this.LocalXAxis = localXAxis;
        }
        /// <summary>
        /// Returns null when there is no perimeter. Otherwise the contour becomes a schema panel
        /// that gets this panel's section index and ID.
        /// </summary>
        internal virtual Panel CreateSchemaPanel(Model model)
        {
            Panel panel = null;
            if (this.mPerimeter != null)
            {
                // A loop, not a lambda: a lambda typed with WPF's Point3D would sit in the class's shared lambda cache, which
                // then fails to load where WPF is missing (Mono) and takes the element constructor's lambda with it.
                List<Point3D> pts = new List<Point3D>(); foreach (Point3d p in this.mPerimeter) pts.Add(new Point3D(p.X, p.Y, p.Z));
                Contour3D contour = new Autodesk.SMX.Core.Contour3D(pts);
                panel = model.Data.AddPanel(contour);
            }
            if (panel != null)
            {
                panel.PanelSectionId = this.mPropIndex;
                panel.Id = this.ID;
            }
            return panel;
        }
        /// <summary>
        /// Reserves a free number, then builds the Robot object from the perimeter contour or from
        /// existing finite elements.
        /// </summary>
        internal virtual RobotObjObject CreateRobotObject(RobotObjObjectServer server, RobotComponentFactory factory, IRobotParamServer parameters, IRobotLabelServer labels, RobotSelectionFactory selections, List<Polyline> outlines)
        {
            this.Number = server.FreeNumber;
            if (this.mPerimeter != null)
            {
                // Robot's points array is indexed from 1, so vertex i is written at i + 1.
                RobotPointsArray points = (RobotPointsArray)factory.Create(IRobotComponentType.I_CT_POINTS_ARRAY); points.SetSize(this.mPerimeter.Count);
                for (int i = 0; i < this.mPerimeter.Count; i++)
                {
                    Point3d point = this.mPerimeter[i]; points.Set(i + 1, point.X, point.Y, point.Z);
                }
                server.CreateContour(this.Number, points);
            }
            else
            {
                // Each stored element ID is mapped to its Robot number through
                // ModelContext.Data.Surfaces, and the panel is created on that selection. This
                // path returns early, so cladding, supports, releases and meshing below are never
                // applied to it; it yields null when the object cannot be read back.
                IRobotSelection selection = selections.Create(IRobotObjectType.I_OT_FINITE_ELEMENT);
                for (int m = 0; m < this.ElementIds.Count; m++)
                    selection.AddOne(ModelContext.Data.Surfaces[this.ElementIds[m]].Number);
                string text = selection.ToText();
                RobotNumbersCollection numbers = server.CreateOnFiniteElems(text, this.Number);
                IRobotDataObject dataObject = server.Get(this.Number);
                if (dataObject != null)
                {
                    RobotObjObject created = dataObject as RobotObjObject;
                    created.Mesh.Freeze = true;
                    created.SetLabel(IRobotLabelType.I_LT_PANEL_THICKNESS, this.Label);
                    created.Update();
                    // Sets a parameter on the created object by its UniqueId, using the two
                    // StringTable texts as name and value.
                    parameters.SetParam(created.UniqueId, StringTable.qtp(22815), StringTable.qtp(22820));
                    this.Number = created.Number;
                    RobotObjObject stored = (RobotObjObject)server.Get(this.Number);
                    stored.Main.Attribs.Meshed = Convert.ToInt32(true);
                    return created;
                }
                return null;
            }
            // Only the contour path reaches here; the object is read back by the reserved number
            // and initialized before attributes are set.
            RobotObjObject obj = (RobotObjObject)server.Get(this.Number);
            obj.Initialize();
            if (this.isCladding)
            {
                // This first test stands apart from the chain below, so Cladding (and Single) gets
                // its label here and matches none of the X, Y or XY branches.
                if (this.CladdingDistribution == CladdingLoadDist.Cladding)
                    obj.Main.Attribs.SetLabel(IRobotLabelType.I_LT_CLADDING, StringTable.qtp(22828));
                if (this.CladdingDistribution == CladdingLoadDist.X)
                    obj.Main.Attribs.SetLabel(IRobotLabelType.I_LT_CLADDING, StringTable.qtp(22845));
                else if (this.CladdingDistribution == CladdingLoadDist.Y)
                    obj.Main.Attribs.SetLabel(IRobotLabelType.I_LT_CLADDING, StringTable.qtp(22607));
                else if (this.CladdingDistribution == CladdingLoadDist.XY)
                    obj.Main.Attribs.SetLabel(IRobotLabelType.I_LT_CLADDING, StringTable.qtp(22542));
            }
            else
            {
                obj.Main.Attribs.SetLabel(IRobotLabelType.I_LT_PANEL_THICKNESS, this.Label);
                // SLAB maps to a shell plate and WALL to a shell wall; UNDEFINED and CLADDING get
                // no structural type.
                obj.StructuralType = this.PanelType == Type.SLAB ? IRobotObjectStructuralType.I_STRUC_SHELL_PLATE : this.PanelType == Type.WALL ? IRobotObjectStructuralType.I_STRUC_SHELL_WALL : IRobotObjectStructuralType.I_STRUC_NONE;
            }
            if (!string.IsNullOrEmpty(this.PanelCalculationModel))
                obj.Main.Attribs.SetLabel(IRobotLabelType.I_LT_PANEL_CALC_MODEL, this.PanelCalculationModel);
            // Edge ends are compared with this tolerance in model units, both for edge supports
            // and for releases.
            double tolerance = 0.0001; IRobotObjAttributes attributes = obj.Main.Attribs; attributes.Meshed = 1;
            if (this.LocalXAxis.IsValid && this.LocalXAxis.Length > 0.1)
                attributes.SetDirX(IRobotObjLocalXDirDefinitionType.I_OLXDDT_CARTESIAN, this.LocalXAxis.X, this.LocalXAxis.Y, this.LocalXAxis.Z);
            // Update must run before edges are read, because the edge loops below look up the
            // object's edges.
            obj.Update(); outlines.AddRange(this.Outlines);
            this.Number = obj.Number;
            if (this.EdgeSupports != null)
            {
                foreach (RobotEdgeSupport support in this.EdgeSupports)
                {
                    if (support != null)
                    {
                        string supportLabel = ModelContext.Data.Supports.getByID(support.mSupportID).Name;
                        foreach (int index in support.mEdgeIndexs)
                        {
                            int edgeCount = obj.Main.Edges.Count;
                            // For index 2 on a five-point square, p1 is vertex 2 and p2 is vertex
                            // 3. When index is edgeCount - 1, p2 wraps to vertex 0.
                            Point3d p1 = this.mPerimeter[index], p2 = index < edgeCount - 1 ? this.mPerimeter[index + 1] : this.mPerimeter[0];
                            var edge = obj.Main.Edges.Get(index + 1) as IRobotObjEdge;
                            var q1 = edge.Path.Get(1) as RobotGeoPoint3D;
                            var q2 = edge.Path.Get(2) as RobotGeoPoint3D;
                            Point3d m1 = new Point3d(q1.X, q1.Y, q1.Z);
                            Point3d m2 = new Point3d(q2.X, q2.Y, q2.Z);
                            double d11 = p1.DistanceTo(m1);
                            double d22 = p2.DistanceTo(m2);
                            double d12 = p1.DistanceTo(m2);
                            double d21 = p2.DistanceTo(m1);
                            // The Robot edge with the same position (index + 1) is tried first and
                            // accepted if its ends match p1 and p2 in either direction.
                            if ((d11 < tolerance && d22 < tolerance) || (d12 < tolerance && d21 < tolerance))
                            {
                                edge.SetLabel(IRobotLabelType.I_LT_SUPPORT, supportLabel);
                            }
                            else
                            {
                                // Otherwise every edge is scanned and each matching one is
                                // labelled. A message then reports the 1-based edge index and the
                                // panel number.
                                for (int j = 0; j < edgeCount; j++)
                                {
                                    edge = obj.Main.Edges.Get(j + 1) as IRobotObjEdge;
                                    q1 = edge.Path.Get(1) as RobotGeoPoint3D;
                                    q2 = edge.Path.Get(2) as RobotGeoPoint3D;
                                    m1 = new Point3d(q1.X, q1.Y, q1.Z);
                                    m2 = new Point3d(q2.X, q2.Y, q2.Z);
                                    d11 = p1.DistanceTo(m1);
                                    d22 = p2.DistanceTo(m2);
                                    d12 = p1.DistanceTo(m2);
                                    d21 = p2.DistanceTo(m1);
                                    if ((d11 < tolerance && d22 < tolerance) || (d12 < tolerance && d21 < tolerance))
                                        edge.SetLabel(IRobotLabelType.I_LT_SUPPORT, supportLabel);
                                }
                                ggBasic.printMessage(StringTable.qtp(22566) + (index + 1).ToString() + StringTable.qtp(22726) + this.Number.ToString());
                            }
                        }
                    }
                }
            }
            if (this.ElementReleases != null)
            {
                for (int ai = 0; ai < this.ElementReleases.Count; ai++)
                {
                    StructElementRelease release = this.ElementReleases[ai]; RobotLinearRelease linearRelease = release as RobotLinearRelease;
                    // A release is written when it is a RobotLinearRelease or has any of its six
                    // flags set. Its label comes either from the linear release itself or from
                    // GetOrAddLinearRelease.
                    if (linearRelease != null || release.x || release.y || release.z || release.xx || release.yy || release.zz)
                    {
                        string releaseLabel = linearRelease != null ? linearRelease.LinearReleaseLabel : ModelContext.Data.GetOrAddLinearRelease(release, labels);
                        // Segment ai runs from vertex ai to vertex ai + 1, wrapping to vertex 0
                        // for the last release entry.
                        Point3d start = this.mPerimeter[ai], end = this.mPerimeter[ai + 1 < this.ElementReleases.Count ? ai + 1 : 0];
                        for (int k = 1; k <= obj.Main.Edges.Count; k++)
                        {
                            IRobotObjEdge edge = obj.Main.Edges.Get(k) as IRobotObjEdge;
                            RobotGeoPoint3D q1 = edge.Path.Get(1) as RobotGeoPoint3D;
                            RobotGeoPoint3D q2 = edge.Path.Get(2) as RobotGeoPoint3D;
                            Point3d m1 = new Point3d(q1.X, q1.Y, q1.Z);
                            Point3d m2 = new Point3d(q2.X, q2.Y, q2.Z);
                            if ((start.DistanceTo(m1) < tolerance && end.DistanceTo(m2) < tolerance) || (start.DistanceTo(m2) < tolerance && end.DistanceTo(m1) < tolerance))
                            {
                                // Only the first edge whose ends match, in either direction, gets
                                // the release; k is Robot's 1-based edge index.
                                server.LinearReleases.Set(this.Number, k, this.Number, 1, releaseLabel); break;
                            }
                        }
                    }
                }
            }
            // A whole-panel support label is set only for a positive SupportId, looked up by ID to
            // get its name.
            if (this.SupportId > 0)
                obj.SetLabel(IRobotLabelType.I_LT_SUPPORT, ModelContext.Data.Supports.getByID(this.SupportId).Name);
            if (this.Meshing != null)
            {
                // Mesh settings are applied after all labels and releases, and a second Update
                // commits them.
                this.Meshing.ApplyMeshSettings(obj); obj.Update();
            }
            return obj;
        }
    }
    /// <summary>
    /// Builds a cylinder from a base circle instead of a perimeter. Labels, supports, releases and
    /// meshing from the base method are not applied, and outlines is left untouched.
    /// </summary>
    public class RobotCylinderPanel : RobotPanel
    {
        internal Circle BaseCircle = Circle.Unset;
        internal double Radius;
        internal bool HasTopCap, HasBottomCap, IsClosed;
        internal int RadialDivisions = 5;
        internal int HeightDivisions = 1;
        /// <summary>
        /// The constructor's division counts replace the field defaults of 5 and 1.
        /// </summary>
        internal RobotCylinderPanel(int id, int prop, RobotPanel.Type type, Circle baseCircle, double radius, bool hasTopCap, bool hasBottomCap, bool isClosed, int radialDivisions, int heightDivisions)
            : base(id, prop, type)
        { this.BaseCircle = baseCircle; this.Radius = radius; this.HasTopCap = hasTopCap; this.HasBottomCap = hasBottomCap; this.IsClosed = isClosed; this.RadialDivisions = radialDivisions; this.HeightDivisions = heightDivisions; }
        internal override RobotObjObject CreateRobotObject(RobotObjObjectServer server, RobotComponentFactory factory, IRobotParamServer parameters, IRobotLabelServer labels, RobotSelectionFactory selections, List<Polyline> outlines)
        {
            this.Number = server.FreeNumber;
            // Three points lie on the circle at angles 0, π/2 and π, and the fourth is the circle
            // plane's origin moved by Radius along the normal. For a radius-2 circle on the world
            // XY plane this gives (2,0,0), (0,2,0), (-2,0,0) and (0,0,2).
            RobotPointsArray points = new RobotPointsArray(); points.SetSize(5); Point3d point = this.BaseCircle.PointAt(0.0);
            points.Set(1, point.X, point.Y, point.Z);
            point = this.BaseCircle.PointAt(Math.PI / 2.0);
            points.Set(2, point.X, point.Y, point.Z);
            point = this.BaseCircle.PointAt(Math.PI);
            points.Set(3, point.X, point.Y, point.Z);
            point = this.BaseCircle.Plane.Origin + this.Radius * this.BaseCircle.Plane.Normal;
            points.Set(4, point.X, point.Y, point.Z);
            // The caps, division counts and closed flag go straight to Robot, and the created
            // object is returned as is.
            return server.CreateCylinder(this.Number, points, this.HasTopCap, this.HasBottomCap, this.RadialDivisions, this.HeightDivisions, this.IsClosed);
        }
    }
}
