using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLoads;
using RobotBar = ZenviNia.Structure.ROBOT.RobotBar;

namespace ZenviNia.Tests
{
    // IFC jobs (issues 10 and 14): model -> .ifc file -> model, from Grasshopper and from the Rhino commands.
    public class IfcJobTests : IDisposable
    {
        readonly StructureAnalysisModel savedModel = ggGHUtil.ActiveModel;
        readonly bool savedSuppression = ggGHUtil.LicenseSuppression;
        readonly TextReader savedIn = Console.In;
        readonly string dir = Path.Combine(Path.GetTempPath(), "ifcjobs_" + Guid.NewGuid().ToString("N"));
        public IfcJobTests() { Directory.CreateDirectory(dir); }
        public void Dispose()
        {
            ggGHUtil.ActiveModel = savedModel; ggGHUtil.LicenseSuppression = savedSuppression; Console.SetIn(savedIn);
            Directory.Delete(dir, true);
        }

        // A portal: 4 nodes (feet fixed), 3 bars of one section and material, one case with a node load and a global projected bar UDL.
        static StructureAnalysisModel Portal()
        {
            var m = new StructureAnalysisModel();
            m.modelInformation.Title = "Portal";
            ModelData d = m.Data;
            var steel = new StructMaterialElasticIso(d.Materials.NextIndex(1), "S355", 2.1e11, 0.3, 8.1e10, 7850, 1.2e-5, 0);
            d.Materials.Add(steel);
            var sec = new RobotSect(d.Sections.NextIndex(1), "RECT 200x400", steel) { mProperties = new StructRectProperties("", 0.4, 0.2) };
            d.Sections.Add(sec);
            ROBOTNode[] n = new[] { new Point3d(0, 0, 0), new Point3d(0, 0, 3), new Point3d(5, 0, 3), new Point3d(5, 0, 0) }.Select(p => d.GetOrAddRobotNode(p)).ToArray();
            n[0].Restraint = n[3].Restraint = new StructNodeRestraint(true, true, true, true, true, true);
            for (int i = 0; i < 3; i++) d.AddBar(new RobotBar(d.Bars.NextIndex(1), sec.Index, n[i].Id, n[i + 1].Id));
            d.LoadCases.Add(new StructLoadCase(1, "Live", StructLoadCase.TYPE.LIVE, StructLoadCase.NATURE.LINEAR));
            StructLoad[] loads = { new StructLoadNode(n[1].Id, 1, 0, new Vector3d(10000, 0, 0), new Vector3d(0, 2000, 0)), new StructLoadBeamUDL("2", 1, false, true, new Vector3d(0, 0, -5000)) };
            foreach (StructLoad l in loads) { l.crk = d.Loads.byq(1); d.Loads.Add(l); }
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
                RobotSect s = d.Sections[b.dwa];
                var mat = d.Materials[s.mMatIndex] as StructMaterialElasticIso;
                r.Add($"bar {b.Index} {b.NodeA}-{b.NodeB} {s.Name} {s.mProperties?.GetType().Name} {s.mProperties?.mHeight}x{s.mProperties?.mWidth} {mat?.Name} E={mat?.E}");
            }
            foreach (StructLoadCase c in d.LoadCases) r.Add($"case {c.crk} {c.Name} {c.mType}");
            foreach (StructLoad l in d.Loads)
                r.Add(l is StructLoadNode ln ? $"node load {ln.ListExpression} case {ln.LoadCaseId} {ln.Load} {ln.Moment}"
                    : l is StructLoadBeamUDL u ? $"bar load {u.ListExpression} case {u.LoadCaseId} {u.Direction} {u.mAxisRef} {u.mProjected}" : l.GetType().Name);
            return r;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StreamBakeIfcFileConvertsBackIntoTheDatabaseWithTheSameModel(bool ifc4)
        {
            string path = Path.Combine(dir, "portal.ifc");
            using (new Licensed())
            {
                StructureAnalysisModel m = ggGHUtil.ActiveModel = Portal();
                var export = Licensed.Comp<ZenviNia.GH.ggStreamBakeIfc>(true, ifc4, path);
                Licensed.Solve(export);
                Assert.Equal(path, Licensed.One<Grasshopper.Kernel.Types.GH_String>(export).Value);
                StructureAnalysisModel sam = ggGHUtil.ActiveModel = new StructureAnalysisModel();
                var import = Licensed.Comp<ZenviNia.GH.ggConvertIfcToDatabase>(true, path); // default options, Database Insert
                Licensed.Solve(import);
                Assert.Equal("Succeeded", Licensed.One<Grasshopper.Kernel.Types.GH_String>(import).Value);
                Assert.Equal("Portal", sam.modelInformation.Title); // ConvertFromIFC's model title
                Assert.Equal(Describe(m), Describe(sam));
            }
        }

        [Fact]
        public void RhinoConvertCommandsWriteAndReadTheFileNamedOnTheCommandLine()
        {
            string name = Path.Combine(dir, "portal");
            Console.SetIn(new StringReader(name + "\n" + name + ".ifc\n\n"));
            using (new Licensed())
            {
                // ggRobotConvertToIFC reads its model from Robot: the portal baked there first
                ggGHUtil.ActiveModel = Portal();
                var robot = new RobotOM.RobotApplicationClass();
                Assert.True(ggGHUtil.bakeVirtual(new StructureAnalysisModel.BakeOptions()));
                var before = new StructureAnalysisModel();
                Assert.True(before.LoadRobotProject(""));
                Assert.True(Rhino.RhinoApp.RunScript("ggRobotConvertToIFC", true));
                Assert.Equal(3, new DatabaseIfc(name + ".ifc").Objects.OfType<IfcStructuralCurveMember>().Count());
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
            m.Data.Sections[1].mProperties = null;
            string path = Path.Combine(dir, "portal.ifc");
            Assert.True(m.ConvertToIfc(ModelView.Ifc4DesignTransfer, new StructureAnalysisModel.ConvertToIfcOptions()).WriteFile(path));
            var db = new DatabaseIfc(path);
            Assert.Empty(db.Objects.OfType<IfcBuiltElement>());
            var back = new StructureAnalysisModel();
            ((IfcProject)db.Context).extractStructureAnalysis(back, new IfcStructuralAnalysisModel.ConvertFromIfcOptions(db.ScaleSI));
            Assert.Equal(new[] { "1-2", "2-3", "3-4" }, back.Data.Bars.Select(b => b.NodeA + "-" + b.NodeB));
        }

        [Fact]
        public void AFileThatIsNotIfcReadsAsADatabaseWithNoProject()
        {
            // ConvertFromIFC then answers "Source IFC not IfcProject"; convertFromIFC prints that the file has no IFC context
            string path = Path.Combine(dir, "notes.ifc");
            File.WriteAllText(path, "# Notes; not IFC = (see below;\n#12= x = f(a;\n");
            Assert.Null(new DatabaseIfc(path).Context);
        }

        [Fact]
        public void GrasshopperIfcJobsRunFromTheirStartShowTheRefusal()
        {
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            ggGHUtil.LicenseSuppression = true; // no warning box (it would wait for a click); the refusal stays
            string output = Path.Combine(dir, "out.ifc"), input = Path.Combine(dir, "in.ifc");
            new DatabaseIfc(ModelView.Ifc4DesignTransfer).WriteFile(input);
            var doc = new GH_Document();
            GH_Component export = Licensed.Comp<ZenviNia.GH.ggStreamBakeIfc>(true, null, output), import = Licensed.Comp<ZenviNia.GH.ggConvertIfcToDatabase>(true, input);
            doc.AddObject(export, false); doc.AddObject(import, false);
            doc.NewSolution(true);
            foreach (var c in new[] { export, import })
                Assert.Contains(c.RuntimeMessages(GH_RuntimeMessageLevel.Error), e => e.Contains("failed to initialise"));
            Assert.False(File.Exists(output));
            // the bake menu's Export Model to IFC items
            var bake = new ZenviNia.GH.Structure.ggBakeModelRobot();
            foreach (string item in new[] { "BakeToIFC4", "BakeToIFC2x3" })
                Assert.Contains("failed to initialise", Assert.ThrowsAny<Exception>(() => ((EventHandler)Delegate.CreateDelegate(typeof(EventHandler), bake, item))(null, EventArgs.Empty)).Message);
        }
    }
}
