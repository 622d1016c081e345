using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;
using Atts = ZenviNia.Structure.Elements.StructElem.StructCurveElemAtts;

namespace ZenviNia.Tests
{
    /// <summary>
    /// The Grasshopper model-building jobs (issue 12). Unlicensed components run in a document; licensed ones are
    /// tested from behind their check, at the model code they call once it has passed, reading ggGHUtil.ActiveModel.
    /// </summary>
    public class GrasshopperJobTests : IDisposable
    {
        readonly StructureAnalysisModel saved = ggGHUtil.ActiveModel;
        readonly bool savedSuppression = ggGHUtil.LicenseSuppression;
        readonly ModelData d;

        public GrasshopperJobTests()
        {
            ggGHUtil.ActiveModel = new StructureAnalysisModel();
            d = ggGHUtil.ActiveModel.chb;
            ggGHUtil.LicenseSuppression = true;    // no dialog: nobody is there to close it
        }
        public void Dispose() { ggGHUtil.ActiveModel = saved; ggGHUtil.LicenseSuppression = savedSuppression; }

        /// <summary>A component with its inputs in order: null leaves one as it is, a component is wired in, an array is a list.</summary>
        internal static T Comp<T>(params object[] inputs) where T : GH_Component, new()
        {
            var c = new T();
            for (int i = 0; i < inputs.Length; i++)
            {
                IGH_Param p = c.Params.Input[i];
                if (inputs[i] is GH_Component up)
                    p.AddSource(up.Params.Output[0]);
                else if (inputs[i] != null)
                    p.GetType().GetMethod("SetPersistentData", new[] { typeof(object[]) }).Invoke(p, new object[] { inputs[i] as object[] ?? new[] { inputs[i] } });
            }
            return c;
        }
        static void Solve(params GH_Component[] cs)
        {
            var doc = new GH_Document();
            foreach (var c in cs) doc.AddObject(c, false);
            doc.NewSolution(true);
        }
        static List<IGH_Goo> Out(GH_Component c, int i = 0) => c.Params.Output[i].VolatileData.AllData(true).ToList();
        static T One<T>(GH_Component c, int i = 0) => Assert.IsAssignableFrom<T>(Assert.Single(Out(c, i)));

        StructNode Node(double x, double y, double z) => ggGHUtil.allocateNode(new Point3d(x, y, z), null, 1, 0, true);
        static RobotBar Bar(int a, int b, Atts atts = null) => ggGHUtil.AllocateBeamCore(atts ?? new Atts(), 1, a, b, Point3d.Unset, Point3d.Unset, null, 0, Point3d.Unset, 0);
        // What ggGHUtil.allocateLoadCase and the allocateLoad* methods do once their licence check has passed.
        StructLoadCase Case(int id, string name)
        {
            var lc = new StructLoadCase(id, name, StructLoadCase.TYPE.PERMANENT, StructLoadCase.NATURE.LINEAR);
            lc.crk = d.LoadCases.byq(Math.Max(lc.crk, 1));
            d.LoadCases.Add(lc);
            return lc;
        }
        T Load<T>(T load) where T : StructLoad { load.crk = d.Loads.byq(1); d.Loads.Add(load); return load; }

        [Fact] // job 1
        public void NodesAreFoundWithinToleranceElseCreated()
        {
            var a = Comp<ggCreateOrFindNode>(new Point3d(0, 0, 3));
            var again = Comp<ggCreateOrFindNode>(new Point3d(0, 0, 3.0001));
            var forced = Comp<ggCreateOrFindNode>(new Point3d(0, 0, 3), null, 5, -1.0);
            Solve(a, again, forced);
            Assert.Same(One<GH_Node>(a).Value, One<GH_Node>(again).Value);
            Assert.Equal(new[] { 1, 5 }, new[] { One<GH_Node>(a).Value.ID, One<GH_Node>(forced).Value.ID });
            Assert.Equal(new Point3d(0, 0, 3 * GGRhino.GGRhino.mScaleFromCAD), d.RobotNodes[1].ModelPoint);
            Assert.Equal(2, d.RobotNodes[1].Reserved);
        }

        [Fact] // jobs 2 and 3
        public void BarsJoinTheirNodesWithTheAttributesAndReleasesGiven()
        {
            var release = Comp<ggRelease>("Pin", null, null, null, null, true, true);
            var atts = Comp<ggBeamAtts>(release, new Vector3d(0, 0, 0.1));
            var hinge = Comp<ggRobotCreateLinearRelease>("Hinge", true);
            var sameName = Comp<ggRobotCreateLinearRelease>("Hinge");
            Solve(release, atts, hinge, sameName);
            Assert.True(One<GH_ElemRelease>(release).Value.yy && One<GH_ElemRelease>(release).Value.zz);
            Assert.True(d.LinearReleases["Hinge"].x);
            Assert.Contains("Existing linear release with name Hinge", sameName.RuntimeMessages(GH_RuntimeMessageLevel.Warning));

            var n1 = Node(0, 0, 0); var n2 = Node(0, 0, 3);
            RobotBar bar = Bar(n1.ID, n2.ID, One<GH_BeamAtts>(atts).Value);
            Assert.Same(bar, d.Bars[1]);
            Assert.Equal(new[] { 1, 2 }, bar.dwc);
            Assert.True(bar.mRelease[0].yy && bar.mRelease[0].zz);
            Assert.Equal(new Vector3d(0, 0, 0.1 * GGRhino.GGRhino.mScaleFromCAD), bar.mOffsets[0]);
            // From points: the far end makes a node, the near one is found; the same node at both ends is refused.
            RobotBar fromPoints = ggGHUtil.AllocateBeamCore(new Atts(), 1, 0, 0, new Point3d(0, 0, 3), new Point3d(4, 0, 3), null, 0, Point3d.Unset, 0);
            Assert.Equal(new[] { 2, 3 }, fromPoints.dwc);
            var ex = Assert.Throws<Exception>(() => Bar(n2.ID, n2.ID));
            Assert.StartsWith("Duplicate Node IDs", ex.Message);
            Assert.Equal(3, d.RobotNodes[2].Reserved);    // its node holds the two bars and its own allocation, no more
        }

        [Fact] // job 4
        public void BarsDecomposeIntoTheirPartsAndTransformIntoCopies()
        {
            RobotBar bar = Bar(Node(0, 0, 0).ID, Node(4, 0, 0).ID);
            var decompose = Comp<ggDecomposeBeam>(new GH_Beam(bar));
            Solve(decompose);
            Assert.Equal(1, One<GH_Integer>(decompose).Value);
            Assert.Equal(new[] { 1, 2 }, new[] { One<GH_Node>(decompose, 2).Value.ID, One<GH_Node>(decompose, 3).Value.ID });
            Assert.Equal(Vector3d.XAxis, One<GH_Plane>(decompose, 4).Value.XAxis);
            // ggGHUtil.TransformBeam once its licence check has passed: a copy on transformed copies of the nodes.
            var copy = new RobotBar(bar) { crk = d.Bars.byq(1) };
            var move = Transform.Translation(0, 5, 0);
            copy.dwc = bar.dwc.Select(n => { var p = d.RobotNodes[n].ModelPoint; p.Transform(move); return ggGHUtil.allocateNode(p, null, 1, 0, false).ID; }).ToArray();
            d.com(copy);
            Assert.Equal(2, copy.ID);
            Assert.Equal(new Point3d(4, 5, 0), d.RobotNodes[copy.dwc[1]].ModelPoint);
        }

        [Fact] // job 5
        public void SupportsFixTheDirectionsOfTheirNodes()
        {
            var dirParam = Comp<ggROBOTSupportDirParam>(0, 2.0);
            Solve(dirParam);
            Assert.Equal(2.0, One<GH_RobotSupportDirParams>(dirParam).Value.mElasticStiffness);
            // ggGHUtil.allocateSupport once its licence check has passed.
            var fix = new RobotSupport.RobotSupportDirParams { mDirectionFixed = true };
            var free = new RobotSupport.RobotSupportDirParams();
            var pin = new RobotSupport(d.Supports.byq(1), "Pin", Plane.Unset, fix, fix, fix, free, free, free);
            d.Supports.Add(pin);
            var node = Comp<ggCreateOrFindNode>(new Point3d(0, 0, 0), new GH_Support(pin));
            var edge = Comp<ggCreateEdgeSupport>(new GH_Support(pin), new object[] { 0, 2 });
            Solve(node, edge);
            ROBOTNode n = d.RobotNodes[One<GH_Node>(node).Value.ID];
            Assert.Equal(1, n.SupportPropertyIndex);
            Assert.True(n.RestraintData.Z && !n.RestraintData.XX);
            Assert.Single(Out(edge));
        }

        [Fact] // job 6
        public void RigidLinksTieSlavesToTheirMaster()
        {
            var restraint = Comp<ggConstraint>(true, true, true);
            Solve(restraint);
            StructNodeRestraint r = One<GH_Constraint>(restraint).Value;
            Assert.True(r.X && r.Z && !r.XX);
            // ggGHUtil.allocateConstraint once its licence check has passed.
            var link = new RigidLinkConstraint("Link", Node(0, 0, 0), new List<StructNode> { Node(1, 0, 0) }, r);
            link.crk = d.Joints.byq(1);
            d.Joints.Add(link);
            Assert.Equal(1, d.Joints[1].cdf);
            Assert.Equal("2", d.Joints[1].LinkKey);
            Assert.Same(r, d.Joints[1].cdg);
        }

        [Fact] // job 7
        public void MaterialsTakeTheNextNumberAndServeTheirSections()
        {
            // ggGHUtil.allocateMaterial once its licence check has passed: number 0 asks for the next free one.
            StructMaterial Allocate(StructMaterial m) { if (m.crk == 0) m.crk = d.Materials.byq(1); d.Materials.Add(m); return m; }
            var concrete = Allocate(new StructMaterial(0, "C30/37", 3.3e10, 0.2, 1.4e10, 2500, 1e-5, 0, StructMaterial.MaterialTypes.CONCRETE));
            var steel = Allocate(new StructMaterial(0, "S355", 2.1e11, 0.3, 8.1e10, 7850, 1.2e-5, 0, StructMaterial.MaterialTypes.STEEL));
            var named = Allocate(new StructMaterial(7, "Kept"));
            Assert.Equal(new[] { 1, 2, 7 }, new[] { concrete.ID, steel.ID, named.ID });
            var box = Comp<ggGenerateWeldedBox>(0.4, 0.2, 0.0, 0.01, 0.015);
            var rc = Comp<ggCreateRCBEAMSection>(box, "RC", new GH_StructMaterial(concrete));
            var notConcrete = Comp<ggCreateRCBEAMSection>(box, "RC2", new GH_StructMaterial(steel));
            Solve(box, rc, notConcrete);
            Assert.Equal(concrete.ID, Assert.IsType<RobotRCBeamRect>(d.Sections[1]).mMatIndex);
            Assert.Contains("Material must be Concrete!", notConcrete.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact] // jobs 8 and 9
        public void SectionsAreMadeFromProfileShapes()
        {
            var tee = Comp<ggGenerateT>(0.3, 0.2, 0.01, 0.015);
            var box = Comp<ggGenerateWeldedBox>(0.4, 0.2, 0.0, 0.01, 0.015);
            var beam = Comp<ggCreateRCBEAMSection>(box, "B", "C30/37");
            var column = Comp<ggCreateRCCOLUMNSection>(box, "C", "C30/37");
            var timber = Comp<ggCreateTimberBEAMSection>(box, "T", "GL24");
            var cable = Comp<ggCreateCableSection>("K", "S355", 0.001, 0, 2, 100.0);
            var concreteCable = Comp<ggCreateCableSection>("K2", new GH_StructMaterial(new StructMaterial(0, "C", 3e10, 0.2, 0, 2500, 0, 0, StructMaterial.MaterialTypes.CONCRETE)), 0.001, 0, 2, 100.0);
            Solve(tee, box, beam, column, timber, cable, concreteCable);
            var t = Assert.IsType<StructTapTeeProperties>(One<GH_StructProfileShape>(tee).Value);
            Assert.Equal(0.3 * GGRhino.GGRhino.mScaleFromCAD, t.Depth);
            Assert.Equal(new[] { "B", "C", "T", "K" }, Enumerable.Range(1, 4).Select(i => d.Sections[i].Name));
            Assert.IsType<RobotRCBeamRect>(d.Sections[1]);
            Assert.Empty(Out(concreteCable));
            Assert.Contains("Material must be Steel!", concreteCable.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact] // job 10
        public void ShellPropertiesCarryThicknessAndModifiers()
        {
            var mod = Comp<ggShellPropMod>(0.5);
            Solve(mod);
            var rm = (Robot2dPropOrthotropic.RobotOrthotropicModifiers)One<GH_ShellPropMod>(mod).Value;
            // ggGHUtil.allocate2dProp once its licence check has passed.
            Struct2DProp Allocate(Struct2DProp p, int lo) { p.crk = d.Profiles.byq(lo); d.Profiles.Add(p); return p; }
            Allocate(new Struct2DProp(0, "Slab", "C30/37", 0.2), 1);
            var ortho = (Robot2dPropOrthotropic)Allocate(new Robot2dPropOrthotropic(0, "Ortho", "C30/37", 0.2, rm, Vector3d.Unset), 1);
            Assert.Equal(new[] { "Slab", "Ortho" }, new[] { d.Profiles[1].Name, d.Profiles[2].Name });
            Assert.Same(rm, ortho.Modifiers);
            Assert.Same(d.Profiles[1], d.Profiles.establishByName("Slab"));
        }

        RobotPanel Panel(RobotMeshing meshing = null)
        {
            // ggGHUtil.allocatePanel once its licence check has passed.
            var outline = new Polyline(new[] { new Point3d(0, 0, 3), new Point3d(4, 0, 3), new Point3d(4, 4, 3), new Point3d(0, 4, 3), new Point3d(0, 0, 3) });
            var pan = new RobotPanel(d.Panels.byq(1), outline, new List<Polyline>(), "Slab", RobotPanel.Type.SLAB, null, null, null, ggGHUtil.ActiveModel, Vector3d.XAxis, meshing);
            d.Panels.Add(pan);
            return pan;
        }

        [Fact] // job 11
        public void PanelsKeepTheirOutlineAndMeshingOptions()
        {
            var coons = Comp<ggCreateCoonsMeshing>(0.5, 2, 3);
            var edgeRelease = Comp<ggCreateEdgeRelease>(new GH_LinearRelease(new RobotLinearRelease("Hinge")), new object[] { 1, 3 });
            Solve(coons, edgeRelease);
            RobotPanel pan = Panel(One<GH_MeshingParameters>(coons).Value);
            Assert.Same(pan, d.Panels[1]);
            Assert.Equal(5, pan.mPerimeter.Count);
            Assert.Same(One<GH_MeshingParameters>(coons).Value, pan.Meshing);
            Assert.Equal(new[] { 1, 3 }, One<GH_EdgeRelease>(edgeRelease).mEdges);
        }

        [Fact] // job 12
        public void MeshFacesBecomeFiniteElementsOnSharedNodes()
        {
            var options = Comp<ggFEGenOptions>(0.01, false, 1, 1);
            Solve(options);
            Assert.False(One<GH_FiniteElemOptions>(options).Value.mCorrection);
            // ggGHUtil.MeshGenFE and allocateFE once their licence checks have passed: vertices merge into nodes, faces into elements.
            var pts = new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), new Point3d(2, 0, 0), new Point3d(2, 1, 0), new Point3d(1, 0, 0.00001) };
            int lo = 1;
            int[] ids = pts.Select(p => { bool isNew; var n = d.cnx(p, ref lo, 0.001, out isNew); n.Reserved++; return n.ID; }).ToArray();
            foreach (var face in new[] { new[] { 0, 1, 2, 3 }, new[] { 6, 4, 5, 2 } })
                d.coj(new SurfaceElement(d.Surfaces.byq(1), 1, face.Select(i => ids[i]).ToArray()));
            Assert.Equal(6, d.RobotNodes.Last);
            Assert.Equal(new[] { 2, 5, 6, 3 }, d.Surfaces[2].cIndex);
        }

        [Fact] // job 13
        public void RevolutionsKeepTheirProfileAndMakeASurface()
        {
            // ggGHUtil.allocateGeoRevolve once its licence check has passed.
            var lathe = new StructLathe(d.SurfaceLoads.byq(1), new Polyline(new[] { new Point3d(1, 0, 0), new Point3d(1, 0, 2) }), Math.PI, new Line(0, 0, 0, 0, 0, 1), "Slab", 8);
            d.SurfaceLoads.Add(lathe);
            Assert.Same(lathe, d.SurfaceLoads[1]);
            Assert.NotNull(lathe.Surface);
            Assert.True(lathe.Surface.PointAt(lathe.Surface.Domain(0).Max, lathe.Surface.Domain(1).Max).DistanceTo(new Point3d(-1, 0, 2)) < 1e-9);
        }

        // ggGHUtil.allocateList once its licence check has passed.
        StructList List(StructListType type, string name, params string[] ids)
        {
            var li = new DelimitedStructList(d.Lists.byq(1), name, string.Join(" ", ids), type);
            li.dqy();
            d.Lists.Add(li);
            return li;
        }

        [Fact] // job 14
        public void GroupsListTheirMembers()
        {
            Bar(Node(0, 0, 0).ID, Node(0, 0, 3).ID); Bar(2, Node(4, 0, 3).ID);
            StructList columns = List(StructListType.BeamIDs, "Columns", "1", "2");
            Assert.Same(columns, d.Lists[1]);
            Assert.Equal(new[] { 1, 2 }, ggGHUtil.GetListElements(1).Select(o => o.ID));
            Assert.Empty(ggGHUtil.GetListElements(9));
            var empty = Comp<ggCreateList>(new object[0], "Empty");
            Solve(empty);
            Assert.Empty(Out(empty));
        }

        [Fact] // job 15
        public void StoreysTakeTheFirstFreeNumber()
        {
            // ggGHUtil.allocateStorey once its licence check has passed.
            foreach (var s in new[] { ("Ground", 0.0), ("Level 1", 3.0) })
                d.Stories.Add(new BuildingStory(d.Stories.byq(1), s.Item1, s.Item2));
            Assert.Equal("Level 1", d.Stories[2].Name);
            Assert.Equal(3.0, d.Stories[2].mElevation);
        }

        [Fact] // job 16
        public void CombinationsTakeACaseNumberOfTheirOwn()
        {
            StructLoadCase dead = Case(1, "Dead"), live = Case(2, "Live");
            var modal = new StructLoadCaseModal(3, "Modal", StructLoadCase.TYPE.PERMANENT, StructLoadCase.NATURE.LINEAR, new ModalParameters());
            modal.crk = d.LoadCases.byq(modal.crk); d.LoadCases.Add(modal);
            var combo = Comp<ggLoadCombination>("ULS", 2, new object[] { new GH_LoadCase(dead), new GH_LoadCase(live) }, new object[] { 1.35, 1.5 });
            Solve(combo);
            var c = (StructLoadCaseCombination)One<GH_LoadCaseCombo>(combo).Value;
            Assert.Equal(4, c.ID);                                  // 2 is a case: the next free case number
            Assert.Same(c, d.LoadCaseCombinations[4]);
            Assert.True(d.LoadCases[4].crp);                        // its placeholder case
            Assert.Same(modal, d.LoadCases[3]);
            // ggGHUtil.allocateLoadToMassConversion once its licence check has passed.
            var mass = Load(new LoadToMassConversion(dead.ID, 1.0, CARTAXIS.Z, true, true, true));
            Assert.Equal(1, mass.CaseId);
        }

        [Fact] // job 17
        public void NodeLoadsActOnTheirNodeInTheirCase()
        {
            var nothing = Comp<ggLoadNode>(new GH_LoadCase(Case(1, "Live")), new GH_Node(Node(0, 0, 3)));
            Solve(nothing);
            Assert.Contains("Force or moment vector should be defined!", nothing.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // ggGHUtil.allocateLoadNode and allocateLoadNodeDisplacement once their licence checks have passed.
            var force = Load(new StructLoadNode(1, 1, 0, new Vector3d(10, 0, 0), Vector3d.Unset));
            var disp = Load(new StructLoadNodeDisp("1", 1, new Vector3d(0, 0, -0.01), Vector3d.Zero));
            Assert.Equal(new StructLoad[] { force, disp }, new[] { d.Loads[1], d.Loads[2] });
            Assert.Equal("1", disp.ListExpression);
        }

        [Fact] // job 18
        public void BarLoadsActOnTheirBars()
        {
            StructLoadCase live = Case(1, "Live");
            RobotBar bar = Bar(Node(0, 0, 0).ID, Node(4, 0, 0).ID);
            // ggGHUtil.allocateLoadBeamUDL and allocateLoadBeamPointForce once their licence checks have passed.
            var udl = Load(new StructLoadBeamUDL(bar.ID.ToString(), live.crk, false, false, new Vector3d(0, 0, -5)));
            var point = Load(new StructLoadBeamPoint(bar.ID.ToString(), live.crk, false, 0.5, new Vector3d(0, 0, -20)));
            Assert.Equal(new[] { 1, 2 }, new[] { udl.ID, point.ID });
            Assert.All(new StructLoad[] { udl, point }, l => Assert.Equal(("1", 1), (l.ListExpression, l.CaseId)));
        }

        [Fact] // job 19
        public void PanelLoadsActOnTheirPanel()
        {
            var face = Comp<ggLoad2dFace>(new GH_LoadCase(Case(1, "Live")), new GH_RobotPanel(Panel()), new Vector3d(0, 0, -2));
            var notPanel = Comp<ggLoad2dFace>(new GH_LoadCase(d.LoadCases[1]), new GH_List(List(StructListType.Node, "N", "1")), new Vector3d(0, 0, -2));
            Solve(face, notPanel);
            var load = Assert.IsType<StructLoad2DFace>(d.Loads[1]);
            Assert.Equal(1, load.CaseId);
            Assert.Contains("Panels not recognized as panels or list of panels!", notPanel.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact] // job 20
        public void GravityActsOnAllOrOnAListOfElements()
        {
            var live = new GH_LoadCase(Case(1, "Live"));
            var all = Comp<ggLoadGravity>(live);
            var columns = Comp<ggLoadGravity>(live, new GH_List(List(StructListType.Element, "Columns", "1")), 0.0, 0.0, -9.81);
            var nodes = Comp<ggLoadGravity>(live, new GH_List(List(StructListType.Node, "Nodes", "1")));
            Solve(all, columns, nodes);
            Assert.Equal(("ALL", 1), (d.Loads[1].ListExpression, d.Loads[1].CaseId));
            Assert.Equal("\"Columns\"", d.Loads[2].ListExpression);
            Assert.Equal(new Vector3d(0, 0, -9.81), ((StructLoadGravity)d.Loads[2]).GravityVector);
            Assert.Contains("List type must be of Elements!", nodes.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact] // job 27
        public void ResultSetsDecomposeIntoTheirValues()
        {
            var set = new ResultSetNode(new List<int> { 1, 2 }, "Live", "Displacement", "m", new List<Vector3d> { new Vector3d(0, 0, -1), new Vector3d(0, 0, -2) }, Vector3d.Zero, new Vector3d(0, 0, -2));
            var node = Comp<ggResultNodeDecompose>(new GH_ResultSetNode(set));
            var reaction = Comp<ggResultNodeReactionDecompose>(new GH_ResultNodeReaction(new ResultNodeReaction(3, "Live", "Reaction", "kN", new Vector3d(0, 0, 5), Vector3d.Zero)));
            Solve(node, reaction);
            Assert.Equal(new[] { 1, 2 }, Out(node).Cast<GH_Integer>().Select(g => g.Value));
            Assert.Equal(-2, Out(node, 4).Cast<GH_Vector>().Last().Value.Z);
            Assert.Equal(new Vector3d(0, 0, -2), One<GH_Vector>(node, 6).Value);
            Assert.Equal(3, One<GH_Integer>(reaction).Value);
            Assert.Equal(5, One<GH_Vector>(reaction, 4).Value.Z);
        }

        [Fact] // job 32
        public void ModelDecomposeListsWhatTheModelHolds()
        {
            Bar(Node(0, 0, 0).ID, Node(0, 0, 3).ID);
            Case(1, "Live");
            var decompose = Comp<ggModelDecompose>();
            Solve(decompose);
            Assert.Equal(2, Out(decompose, 1).Count);
            Assert.Equal(1, One<GH_Beam>(decompose, 2).Value.ID);
            Assert.Equal("Live", One<GH_LoadCase>(decompose, 7).Value.Name);
        }

        [Fact]
        public void LicensedComponentsRunFromTheirStartShowTheRefusal()
        {
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            ggGHUtil.LicenseSuppression = true;    // loading the plug-in reads the options afresh
            var node = Comp<ggCreateOrFindNode>(new Point3d(0, 0, 0));
            var lc = Comp<ggLoadCase>("Live");
            GH_Component[] licensed = { Comp<ggCreateBeam>(1, node, new Point3d(0, 0, 3)), Comp<ggCreateEIMaterial>("S355"), Comp<ggCreateBuildingStorey>("L1", 3.0), Comp<ggGenerateNumeric>("Explicit", "S355", 0.01, 1e-5, 2e-4, 1e-4), Comp<ggLoadNode>(lc, node, new Vector3d(1, 0, 0)), lc };
            Solve(licensed.Prepend(node).ToArray());
            Assert.Single(Out(node));
            Assert.All(licensed, c => Assert.Contains(c.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("failed to initialise")));
            Assert.Equal(1, d.RobotNodes.Last);
            Assert.Equal(0, d.Bars.Last + d.Materials.Last + d.Stories.Last + d.Sections.Last + d.Loads.Last);
        }
    }
}
