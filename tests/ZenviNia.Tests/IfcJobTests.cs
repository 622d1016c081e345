/*
 * Moves structural models through IFC files and back, then compares them. A model is built in code
 * (Portal) or by components, written by a Grasshopper component, a Rhino command or ConvertToIfc,
 * then read into a fresh model. The two models are compared as the text lines Describe produces.
 * Each test instance gets its own temporary folder and first saves the active model, licence
 * suppression and console input, which tests change. Dispose restores them and deletes the folder.
 * Rhino commands read file names from Console.In, so tests set prompt answers with Console.SetIn
 * before running a script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Karamba.CrossSections;
using Karamba.Elements;
using Karamba.GHopper.Models;
using Karamba.Materials;
using Rhino.Geometry;
using RobotOM;
using Xunit;
using ZenviNia.GH;
using ZenviNia.GH.Structure;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;
using RobotBar = ZenviNia.Structure.ROBOT.RobotBar;
using K = Karamba.Geometry;

namespace ZenviNia.Tests
{
    // IFC jobs: model -> .ifc file -> model, from Grasshopper and from the Rhino commands.
    public class IfcJobTests : IDisposable
    {
        /// <summary>
        /// Captured when xUnit constructs the instance for a test, before that test changes
        /// anything, so Dispose can restore it.
        /// </summary>
        readonly StructureAnalysisModel savedModel = ggGHUtil.ActiveModel;
        readonly bool savedSuppression = ggGHUtil.LicenseSuppression;
        readonly TextReader savedIn = Console.In;
        /// <summary>
        /// A fresh GUID per instance ("N" gives no hyphens), so each test writes into its own
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ifcjobs_" + Guid.NewGuid().ToString("N"));
        public IfcJobTests() { Directory.CreateDirectory(dir); }
        public void Dispose()
        {
            ggGHUtil.ActiveModel = savedModel; ggGHUtil.LicenseSuppression = savedSuppression; Console.SetIn(savedIn);
            // Deletes recursively, so files written by the test go with the folder.
            Directory.Delete(dir, true);
        }

        // A portal: 4 nodes (feet fixed), 3 bars of one section and material, one case with a node load and a global projected bar UDL.
        static StructureAnalysisModel Portal()
        {
            // A portal with nodes (0,0,0), (0,0,3), (5,0,3) and (5,0,0). Bars join consecutive
            // nodes: two columns and a beam.
            var m = new StructureAnalysisModel();
            m.modelInformation.Title = "Portal";
            ModelData d = m.Data;
            // Material and section take the first free index in the empty model, and the section
            // refers to the steel.
            var steel = new StructMaterialElasticIso(d.Materials.NextIndex(1), "S355", 2.1e11, 0.3, 8.1e10, 7850, 1.2e-5, 0);
            d.Materials.Add(steel);
            var sec = new RobotSect(d.Sections.NextIndex(1), "RECT 200x400", steel) { mProperties = new StructRectProperties("", 0.4, 0.2) };
            d.Sections.Add(sec);
            ROBOTNode[] n = new[] { new Point3d(0, 0, 0), new Point3d(0, 0, 3), new Point3d(5, 0, 3), new Point3d(5, 0, 0) }.Select(p => d.GetOrAddRobotNode(p)).ToArray();
            // Both feet share one restraint fixing all six directions; the top nodes stay free.
            n[0].Restraint = n[3].Restraint = new StructNodeRestraint(true, true, true, true, true, true);
            // Bar i runs from node i to node i + 1, so bar 2 is the beam between nodes 2 and 3.
            for (int i = 0; i < 3; i++) d.AddBar(new RobotBar(d.Bars.NextIndex(1), sec.Index, n[i].Id, n[i + 1].Id));
            d.LoadCases.Add(new StructLoadCase(1, "Live", StructLoadCase.TYPE.LIVE, StructLoadCase.NATURE.LINEAR));
            // A 10000 force in x and 2000 moment about y on node 2, plus a -5000 z UDL on list
            // "2", the beam.
            StructLoad[] loads = { new StructLoadNode(n[1].Id, 1, 0, new Vector3d(10000, 0, 0), new Vector3d(0, 2000, 0)), new StructLoadBeamUDL("2", 1, false, true, new Vector3d(0, 0, -5000)) };
            // Each load takes the next free ID before it is added.
            foreach (StructLoad l in loads) { l.ID = d.Loads.NextIndex(1); d.Loads.Add(l); }
            return m;
        }

        // What the round trip must keep: nodes with supports, bars with section and material, cases, loads.
        static List<string> Describe(StructureAnalysisModel m)
        {
            ModelData d = m.Data;
            var r = new List<string>();
            foreach (ROBOTNode n in d.RobotNodes)
                r.Add($"node {n.Id} {n.ModelPoint} " + (n.Restraint == null ? "free" : $"{n.Restraint.X}{n.Restraint.Y}{n.Restraint.Z}{n.Restraint.XX}{n.Restraint.YY}{n.Restraint.ZZ}"));
            foreach (RobotBar b in d.Bars)
            {
                // Section found by the bar's PropID and material by the section's mMatIndex. The
                // as-cast and ?. turn a missing or other kind of material or profile into blanks
                // instead of throwing.
                RobotSect s = d.Sections[b.PropID];
                var mat = d.Materials[s.mMatIndex] as StructMaterialElasticIso;
                r.Add($"bar {b.Index} {b.NodeA}-{b.NodeB} {s.Name} {s.mProperties?.GetType().Name} {s.mProperties?.mHeight}x{s.mProperties?.mWidth} {mat?.Name} E={mat?.E}");
            }
            foreach (StructLoadCase c in d.LoadCases) r.Add($"case {c.ID} {c.Name} {c.mType}");
            foreach (StructLoad l in d.Loads)
                r.Add(l is StructLoadNode ln ? $"node load {ln.ListExpression} case {ln.LoadCaseId} {ln.Load} {ln.Moment}"
                    : l is StructLoadBeamUDL u ? $"bar load {u.ListExpression} case {u.LoadCaseId} {u.Direction} {u.mAxisRef} {u.mProjected}" : l.GetType().Name);
            return r;
        }

        /// <summary>
        /// Runs once for IFC4 and once for the other view ggStreamBakeIfc offers.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StreamBakeIfcFileConvertsBackIntoTheDatabaseWithTheSameModel(bool ifc4)
        {
            string path = Path.Combine(dir, "portal.ifc");
            using (new Licensed())
            {
                // The export reads ggGHUtil.ActiveModel, so the portal must be active before
                // Solve.
                StructureAnalysisModel m = ggGHUtil.ActiveModel = Portal();
                var export = Licensed.Comp<ZenviNia.GH.ggStreamBakeIfc>(true, ifc4, path);
                Licensed.Solve(export);
                Assert.Equal(path, Licensed.One<Grasshopper.Kernel.Types.GH_String>(export).Value);
                // A new empty model is made active before import, so sam holds only what the file
                // gave back.
                StructureAnalysisModel sam = ggGHUtil.ActiveModel = new StructureAnalysisModel();
                var import = Licensed.Comp<ZenviNia.GH.ggConvertIfcToDatabase>(true, path); // default options, Database Insert
                Licensed.Solve(import);
                Assert.Equal("Succeeded", Licensed.One<Grasshopper.Kernel.Types.GH_String>(import).Value);
                // The title set in Portal comes back from the file.
                Assert.Equal("Portal", sam.modelInformation.Title); // ConvertFromIFC's model title
                Assert.Equal(Describe(m), Describe(sam));
            }
        }

        [Fact]
        public void RhinoConvertCommandsWriteAndReadTheFileNamedOnTheCommandLine()
        {
            string name = Path.Combine(dir, "portal");
            // Three prompt answers, used in order: the name to write, the .ifc file to read, and
            // an empty line that answers the second command's option prompt with Enter.
            Console.SetIn(new StringReader(name + "\n" + name + ".ifc\n\n"));
            using (new Licensed())
            {
                // ggRobotConvertToIFC reads its model from Robot: the portal baked there first
                ggGHUtil.ActiveModel = Portal();
                var robot = new RobotOM.RobotApplicationClass();
                // Bakes the active model into Robot.
                Assert.True(ggGHUtil.bakeVirtual(new StructureAnalysisModel.BakeOptions()));
                var before = new StructureAnalysisModel();
                // before is read back from Robot, so both sides of the final comparison are what
                // Robot holds.
                Assert.True(before.LoadRobotProject(""));
                Assert.True(Rhino.RhinoApp.RunScript("ggRobotConvertToIFC", true));
                // Three portal bars give three curve members in the written file.
                Assert.Equal(3, new DatabaseIfc(name + ".ifc").Objects.OfType<IfcStructuralCurveMember>().Count());
                // Closed before the import command bakes into Robot again.
                robot.Project.Close();
                // ggRobotConvertFromIFC reads the file named and bakes it into Robot (Enter: analysis members only)
                Assert.True(Rhino.RhinoApp.RunScript("ggRobotConvertFromIFC", true));
                var after = new StructureAnalysisModel();
                Assert.True(after.LoadRobotProject(""));
                robot.Project.Close();
                // Robot gives its sections back without profile or material: nodes, supports, cases and loads are compared
                Assert.Equal(Describe(before).Where(l => !l.StartsWith("bar ")), Describe(after).Where(l => !l.StartsWith("bar ")));
            }
        }

        [Fact]
        public void BarsWhoseSectionHasNoProfileStillGoToTheFileAsAnalysisMembers()
        {
            // e.g. a section Robot gives back with a shape the model does not know (ggRobotConvertToIFC reads its model from Robot)
            StructureAnalysisModel m = Portal();
            // A section without a profile, which the export must still handle.
            m.Data.Sections[1].mProperties = null;
            string path = Path.Combine(dir, "portal.ifc");
            Assert.True(m.ConvertToIfc(ModelView.Ifc4DesignTransfer, new StructureAnalysisModel.ConvertToIfcOptions()).WriteFile(path));
            var db = new DatabaseIfc(path);
            // No built (physical) elements are written, only analysis members.
            Assert.Empty(db.Objects.OfType<IfcBuiltElement>());
            var back = new StructureAnalysisModel();
            ((IfcProject)db.Context).extractStructureAnalysis(back, new IfcStructuralAnalysisModel.ConvertFromIfcOptions(db.ScaleSI));
            // The three bars come back joining the same consecutive nodes.
            Assert.Equal(new[] { "1-2", "2-3", "3-4" }, back.Data.Bars.Select(b => b.NodeA + "-" + b.NodeB));
        }

        [Fact]
        public void AFileThatIsNotIfcReadsAsADatabaseWithNoProject()
        {
            // ConvertFromIFC then answers "Source IFC not IfcProject"; convertFromIFC prints that the file has no IFC context
            string path = Path.Combine(dir, "notes.ifc");
            // Plain text with no IFC header or entities.
            File.WriteAllText(path, "# Notes; not IFC = (see below;\n#12= x = f(a;\n");
            // Reading it gives a database whose Context is null rather than an exception.
            Assert.Null(new DatabaseIfc(path).Context);
        }

        [Fact]
        public void GrasshopperIfcJobsRunFromTheirStartShowTheRefusal()
        {
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            // Not restored here: Dispose puts the saved value back.
            ggGHUtil.LicenseSuppression = true; // no warning box (it would wait for a click); the refusal stays
            string output = Path.Combine(dir, "out.ifc"), input = Path.Combine(dir, "in.ifc");
            // An empty but real IFC4 file, so the import has an existing file to refuse.
            new DatabaseIfc(ModelView.Ifc4DesignTransfer).WriteFile(input);
            var doc = new GH_Document();
            GH_Component export = Licensed.Comp<ZenviNia.GH.ggStreamBakeIfc>(true, null, output), import = Licensed.Comp<ZenviNia.GH.ggConvertIfcToDatabase>(true, input);
            doc.AddObject(export, false); doc.AddObject(import, false);
            // Solved in a plain document outside any Licensed scope, so both components meet the
            // licence check.
            doc.NewSolution(true);
            foreach (var c in new[] { export, import })
                Assert.Contains(c.RuntimeMessages(GH_RuntimeMessageLevel.Error), e => e.Contains("failed to initialise"));
            // The refused export wrote no file.
            Assert.False(File.Exists(output));
            // the bake menu's Export Model to IFC items
            var bake = new ZenviNia.GH.Structure.ggBakeModelRobot();
            foreach (string item in new[] { "BakeToIFC4", "BakeToIFC2x3" })
                Assert.Contains("failed to initialise", Assert.ThrowsAny<Exception>(() => ((EventHandler)Delegate.CreateDelegate(typeof(EventHandler), bake, item))(null, EventArgs.Empty)).Message);
        }

        // A 6 x 4 x 3.5 m frame and a wall of finite elements from the components (the thickness property names its material
        // only), to IFC (physical members by ggStreamBakeIfc, IFC2x3 with analysis by what it runs) and back by ggConvertIfcToDatabase, behind
        // the licence check: the release asked for, the wall's members with their material, the physical members in place.
        [Fact]
        public void FrameWithAWallOfFiniteElementsGoesToIfc2x3AndBackInPlace()
        {
            using (new Licensed())
            {
                // The material is shared by the column section and the wall's thickness property.
                var concrete = Licensed.Comp<ggCreateEIMaterial>("C30", "", 3.3e10, 0.2, 0.0, 2500.0, 1e-5, 0.0, 0.0, 2);
                var box = Licensed.Comp<ggGenerateWeldedBox>(0.4, 0.2, 0.0, 0.01, 0.015);
                var section = Licensed.Comp<ggCreateRCCOLUMNSection>(box, "B400", concrete);
                var wall = Licensed.Comp<ggROBOTCreateProp2d>("Wall", 0.2, concrete);
                var comps = new List<GH_Component> { concrete, box, section, wall };
                Point3d[] feet = { new Point3d(0, 0, 0), new Point3d(6, 0, 0), new Point3d(6, 4, 0), new Point3d(0, 4, 0) };
                Vector3d up = new Vector3d(0, 0, 3.5);
                for (int i = 0; i < 4; i++)
                    comps.Add(Licensed.Comp<ggCreateBeam>(section, feet[i], feet[i] + up));
                for (int i = 0; i < 4; i++)
                    comps.Add(Licensed.Comp<ggCreateBeam>(section, feet[i] + up, feet[(i + 1) % 4] + up));
                var mesh = new Mesh();
                // Vertices alternate bottom and top at x = 0, 3 and 6 in the plane y = 0, the
                // frame's front side.
                foreach (double x in new[] { 0.0, 3, 6 }) { mesh.Vertices.Add(new Point3d(x, 0, 0)); mesh.Vertices.Add(new Point3d(x, 0, 3.5)); }
                // Two 3 × 3.5 quads, the wall's two finite elements.
                mesh.Faces.AddFace(0, 2, 3, 1); mesh.Faces.AddFace(2, 4, 5, 3);
                comps.Add(Licensed.Comp<ggFEConvMesh>(wall, mesh));
                comps.Add(Licensed.Comp<ggLoadCase>("Live", 1, 1, 0));
                string analysis = Path.Combine(dir, "analysis.ifc"), physical = Path.Combine(dir, "physical.ifc");
                comps.Add(Licensed.Comp<ggStreamBakeIfc>(true, true, physical, false));   // IFC4, physical members only
                Licensed.Solve(comps.ToArray());
                ModelData d = ggGHUtil.ActiveModel.Data;
                d.Loads.Add(new StructLoad2DTemp("1", 1, 20) { ID = d.Loads.NextIndex(1) });   // a temperature load on wall element 1
                // what ggStreamBakeIfc runs, with a view no component offers: IFC2x3 not assigned, with the analysis model
                Assert.True(ggGHUtil.ExportToIFC(ModelView.Ifc2x3NotAssigned, analysis, new StructureAnalysisModel.ConvertToIfcOptions()));
                // Exactly one action carries a temperature load, and it must be assigned to a
                // surface member.
                var temperature = Assert.Single(new DatabaseIfc(analysis).Objects.OfType<IfcStructuralAction>(), a => a.AppliedLoad is IfcStructuralLoadTemperature);
                Assert.IsAssignableFrom<IfcStructuralSurfaceMember>(temperature.AssignedToStructuralItem.RelatingElement);
                // The bar end points are taken before the imports replace the active model.
                var bars = ggGHUtil.ActiveModel.Data.Bars.Select(b => Ends(ggGHUtil.ActiveModel, b)).ToList();
                Assert.Equal(ReleaseVersion.IFC2x3, new DatabaseIfc(analysis).Release);
                foreach (string path in new[] { analysis, physical })
                {
                    StructureAnalysisModel back = ggGHUtil.ActiveModel = new StructureAnalysisModel();
                    var import = Licensed.Comp<ggConvertIfcToDatabase>(true, path);
                    Licensed.Solve(import);
                    Assert.Equal("Succeeded", Licensed.One<Grasshopper.Kernel.Types.GH_String>(import).Value);
                    // Bars are compared by end coordinates, not node IDs, so renumbering on import
                    // does not matter.
                    Assert.Equal(bars, back.Data.Bars.Select(b => Ends(back, b)));
                    // Only the analysis file carries the wall elements and the load case.
                    if (path == analysis)
                    {
                        Assert.Equal(2, back.Data.Panels.Count());
                        Assert.Equal("Live", Assert.Single(back.Data.LoadCases).Name);
                    }
                }
            }
        }
        /// <summary>
        /// Both end points as text, so bars from different models compare by position alone.
        /// </summary>
        static string Ends(StructureAnalysisModel m, RobotBar b) => m.Data.RobotNodes[b.NodeA].ModelPoint + " " + m.Data.RobotNodes[b.NodeB].ModelPoint;

        // The Karamba components' IFC menus: the file is the one the save prompt is answered with.
        [Fact]
        public void KarambaExportMenusWriteTheFileNamedAtThePrompt()
        {
            // A one-beam Karamba model: two nodes 5 apart and one HEA200 beam between them.
            var m = new Karamba.Models.Model();
            var steel = new FemMaterial_Isotrop("Steel", "S235", 2.1e8, 8.1e7, 8.1e7, 78.5, 2.35e5, -2.35e5, FemMaterial.FlowHypothesis.von_Mises, 1.2e-5, System.Drawing.Color.Empty);
            var sec = new CroSec_I("HEA", "HEA200", "", System.Drawing.Color.Empty, steel, 19, 20, 20, 1, 1, 0.65, 1.8, 0, 0);
            m.materials.Add(steel); m.crosecs.Add(sec);
            m.nodes.Add(new Karamba.Nodes.Node(0, new K.Point3(0, 0, 0))); m.nodes.Add(new Karamba.Nodes.Node(1, new K.Point3(5, 0, 0)));
            m.elems.Add(new ModelBeam { id = "B0", ind = 0, crosec = sec, node_inds = new List<int> { 0, 1 } });
            string ifc4 = Path.Combine(dir, "karamba4.ifc"), ifc2x3 = Path.Combine(dir, "karamba2x3.ifc");
            // One save-prompt answer per menu click, in the loop's order: the IFC4 file first.
            Console.SetIn(new StringReader(ifc4 + "\n" + ifc2x3 + "\n"));
            var export = new ggGHExportKaramba { mKarambaModel = new GH_Model(m) };
            var robot = new ggGHExportKarambaSSRobot { mKarambaModel = new GH_Model(m) };
            // The export component offers the IFC4 item and the Robot export component the IFC2x3
            // item.
            foreach (var (c, item) in new (GH_Component, string)[] { (export, "Export to IFC4"), (robot, "Export to IFC2x3") })
            {
                var menu = new ContextMenuStrip();
                c.AppendAdditionalMenuItems(menu);
                // The item is found by its text and clicked as a user would.
                menu.Items.OfType<ToolStripMenuItem>().Single(x => x.Text == item).PerformClick();
                Assert.Empty(Licensed.Errors(c));
            }
            Assert.Equal(ReleaseVersion.IFC4, new DatabaseIfc(ifc4).Release);
            Assert.Equal(ReleaseVersion.IFC2x3, new DatabaseIfc(ifc2x3).Release);
            // The single beam becomes a single curve member.
            Assert.Single(new DatabaseIfc(ifc4).Objects.OfType<IfcStructuralCurveMember>());
        }

        // ggRobotConvertToIFC on Robot's open project as Robot holds it: I-section columns, an RHS beam, bars and sections in S355, a Live case.
        [Fact]
        public void RobotConvertToIfcWritesProfilesWithTheirMaterialTheHollowSectionAndTheCaseType()
        {
            var app = new RobotApplicationClass();
            // Closing, then making a new 3D frame project, starts from an empty Robot structure.
            app.Project.Close(); app.Project.New(IRobotProjectType.I_PT_FRAME_3D);
            try
            {
                RobotStructure s = app.Project.Structure;
                var mat = s.Labels.Create(IRobotLabelType.I_LT_MATERIAL, "S355"); var md = (IRobotMaterialData)mat.Data;
                md.Name = "S355"; md.E = 2.1e11; md.NU = 0.3; md.GMean = 8.1e10; md.RO = 77000; md.Type = IRobotMaterialType.I_MT_STEEL; s.Labels.Store(mat);
                // Two standard sections sharing S355, set by depth, flange width and web
                // thickness, each with a 0.01 flange.
                foreach (var (name, shape, d, b, t) in new[] { ("HEA 200", IRobotBarSectionShapeType.I_BSST_STD_I_A, 0.19, 0.2, 0.0065), ("RHS 200x100x8", IRobotBarSectionShapeType.I_BSST_STD_RHSC_PR, 0.2, 0.1, 0.008) })
                {
                    var label = s.Labels.Create(IRobotLabelType.I_LT_BAR_SECTION, name); var data = (RobotBarSectionData)label.Data;
                    data.ShapeType = shape; data.MaterialName = "S355";
                    data.SetValue(IRobotBarSectionDataValue.I_BSDV_D, d); data.SetValue(IRobotBarSectionDataValue.I_BSDV_BF, b); data.SetValue(IRobotBarSectionDataValue.I_BSDV_TW, t); data.SetValue(IRobotBarSectionDataValue.I_BSDV_TF, 0.01);
                    s.Labels.Store(label);
                }
                // a welded box, 400 high and 200 wide, read as a rectangle
                var welded = s.Labels.Create(IRobotLabelType.I_LT_BAR_SECTION, "BOX"); var wd = (RobotBarSectionData)welded.Data;
                wd.ShapeType = IRobotBarSectionShapeType.I_BSST_STD_RECT_WELDED; wd.MaterialName = "S355";
                // The welded box's non-standard data gives height 0.4 and breadth 0.2.
                var hb = wd.CreateNonstd(0); hb.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_H, 0.4); hb.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_B, 0.2);
                s.Labels.Store(welded);
                // Nodes lie in the plane y = 0: feet at x 0 and 6, tops at z 3.5.
                foreach (var (n, x, z) in new[] { (1, 0.0, 0.0), (2, 6.0, 0.0), (3, 0.0, 3.5), (4, 6.0, 3.5) }) s.Nodes.Create(n, x, 0, z);
                // Two HEA columns, an RHS beam across the top, and a BOX diagonal from node 1 to
                // 4.
                foreach (var (n, a, e, name) in new[] { (1, 1, 3, "HEA 200"), (2, 2, 4, "HEA 200"), (3, 3, 4, "RHS 200x100x8"), (4, 1, 4, "BOX") })
                {
                    var bar = s.Bars.Create(n, a, e); bar.SetLabel(IRobotLabelType.I_LT_BAR_SECTION, name); bar.SetLabel(IRobotLabelType.I_LT_MATERIAL, "S355");
                }
                s.Cases.CreateSimple(1, "Live", IRobotCaseNature.I_CN_EXPLOATATION, IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);
                string path = Path.Combine(dir, "robot.ifc");
                using (new Licensed())
                    Assert.True(Rhino.RhinoApp.RunScript("ggRobotConvertToIFC " + path, true));
                var db = new DatabaseIfc(path);
                Assert.All(db.Objects.OfType<IfcMaterialProfile>(), p => Assert.Equal("S355", p.Material?.Name));
                var rhs = Assert.IsType<IfcRectangleHollowProfileDef>(db.Objects.OfType<IfcMaterialProfile>().First(p => p.Name.StartsWith("RHS")).Profile);
                // The RHS's 0.1 width is XDim and its 0.2 depth YDim.
                Assert.Equal(new[] { 0.1, 0.2, 0.008 }, new[] { rhs.XDim, rhs.YDim, rhs.WallThickness });
                var box = Assert.IsType<IfcRectangleProfileDef>(db.Objects.OfType<IfcMaterialProfile>().First(p => p.Name == "BOX").Profile);
                // The box reads as a solid rectangle: width 0.2 as XDim, height 0.4 as YDim.
                Assert.Equal(new[] { 0.2, 0.4 }, new[] { box.XDim, box.YDim });
                IfcStructuralLoadCase live = db.Objects.OfType<IfcStructuralLoadCase>().Single();
                Assert.Equal(new[] { "VARIABLE_Q", "LIVE_LOAD_Q" }, new[] { live.ActionType.ToString(), live.ActionSource.ToString() });
            }
            finally { app.Project.Close(); }
        }

        [Fact]
        public void BakeToRobotPassesOverADeletedLoadAndKeepsAGroupWhoseBarsAreGone()
        {
            StructureAnalysisModel m = Portal();
            // Removes load 1, the node load, so the bar UDL is the only record left in case 1.
            m.Data.Loads.Remove(1, false);
            // The portal has three bars, so the group's element 9 does not exist.
            m.Data.Lists.Add(new StructList(1, "Gone", StructListType.ELEMENT, "9"));
            // The Robot instance is swapped in for the bake and restored in the finally block with
            // the project closed.
            var app = ggGHUtil.RobotApplication; var robot = ggGHUtil.RobotApplication = new RobotApplicationClass();
            try
            {
                using (new Licensed())
                {
                    ggGHUtil.ActiveModel = m;
                    Assert.True(ggGHUtil.bakeVirtual(new StructureAnalysisModel.BakeOptions()));
                }
                Assert.Equal(IRobotLoadRecordType.I_LRT_BAR_UNIFORM, ((RobotSimpleCase)robot.Project.Structure.Cases.Get(1)).Records.Get(1).Type);
                // The group is still baked, with an empty list.
                Assert.Equal("", Assert.Single(robot.Project.Structure.Groups.Items, g => g.Name == "Gone").List);
            }
            finally { robot.Project.Close(); ggGHUtil.RobotApplication = app; }
        }

        [Fact]
        public void IfcProfilesReadInMetresFromAMillimetreFileWithThePropertySetsWeakAxisInertia()
        {
            // the sections an IFC import makes (ModelData.GetOrAddSection) from a file in millimetres
            var db = new DatabaseIfc(ModelView.Ifc4NotAssigned);
            // The project's millimetre length unit sets the scale the profile readers convert
            // from.
            new IfcProject(new IfcBuilding(db, "B"), "P", IfcUnitAssignment.Length.Millimetre);
            var asym = (StructAsymmetricIProperties)StructBaseProperties.FromIfcProfile(new IfcAsymmetricIShapeProfileDef(db, "AI", 200, 400, 10, 15, 150) { BottomFlangeEdgeRadius = 5 });
            // 400 mm reads as 0.4 m and the 5 mm bottom flange radius as 0.005, rounded to 9
            // places to drop floating-point residue.
            Assert.Equal(new[] { 0.4, 0.005 }, new[] { asym.mHeight, asym.dco }.Select(x => Math.Round(x, 9)));
            var bare = new IfcProfileDef(db, "X");
            // The bare profile has no dimensions, so Izz can only come from this property set's
            // "Weak@Y-YAxis" value.
            new IfcProfileProperties("Structural Section Properties", new IfcProperty[] { new IfcPropertySingleValue(db, "Weak@Y-YAxis", new IfcMomentOfInertiaMeasure(2e-5)) }, bare);
            Assert.Equal(2e-5, StructBaseProperties.FromIfcProfile(bare).Izz);
        }
    }
}
