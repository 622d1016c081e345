using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Geometry;
using RobotOM;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Tests
{
    // Robot jobs (bake, analyse and query, open into Rhino, IFC <-> .rtd) through the Robot stand-in, behind the licence check.
    public class RobotJobTests : IDisposable
    {
        readonly StructureAnalysisModel savedModel = ggGHUtil.ActiveModel;
        readonly IRobotApplication savedApp = ggGHUtil.RobotApplication;
        readonly Rhino.RhinoDoc savedDoc = Rhino.RhinoDoc.ActiveDoc;
        readonly string dir = Path.Combine(Path.GetTempPath(), "robotjobs_" + Guid.NewGuid().ToString("N"));
        public RobotJobTests() { Directory.CreateDirectory(dir); }
        public void Dispose()
        {
            ggGHUtil.ActiveModel = savedModel; ggGHUtil.RobotApplication = savedApp; StandInResults.Clear(); new RobotApplicationClass().Project.Close(); Rhino.RhinoDoc.ActiveDoc = savedDoc;
            Directory.Delete(dir, true);
        }

        // A portal frame: 4 nodes (2 fixed), 3 bars, a slab, a material, section and thickness, dead, live and modal cases
        // with a node load and a bar UDL, and a combination; each as the allocate* code does once the licence check passed.
        static StructureAnalysisModel Frame()
        {
            var m = ggGHUtil.ActiveModel = new StructureAnalysisModel();
            var fix = new StructNodeAttributes(Color.Empty, new StructNodeRestraint(true, true, true, true, true, true), null, "", 0, 1);
            var n = new[] { new Point3d(0, 0, 0), new Point3d(0, 0, 3), new Point3d(5, 0, 3), new Point3d(5, 0, 0) }
                .Select((p, i) => ggGHUtil.allocateNode(p, i == 0 || i == 3 ? fix : null, 1, 0, false)).ToList();
            var mat = new StructMaterial(0, "S355", 2.1e11, 0.3, 8.1e10, 7850, 1.2e-5, 0.04, StructMaterial.MaterialTypes.STEEL);
            mat.crk = m.chb.cms.byq(1); m.chb.cms.Add(mat);
            var sec = new RobotSect(m.chb.cmc.bzd(1), "I200", mat) { dea = new StructIProperties("I200", 0.2, 0.1, 0.0056, 0.0085, 0) };
            m.chb.cmc.Add(sec);
            for (int i = 0; i < 3; i++)
                ggGHUtil.AllocateBeamCore(new StructElem.StructCurveElemAtts(), sec.ID, n[i].crk, n[i + 1].crk, Point3d.Unset, Point3d.Unset, null, 0, Point3d.Unset, 0);
            // a slab of one finite element (nodes 2, 3, 5, 6) as allocatePanel(Mesh) makes it
            var slab = new Struct2DProp(m.chb.cmd.byq(1), "T200", "S355", 0.2); m.chb.cmd.Add(slab);
            int n5 = ggGHUtil.allocateNode(new Point3d(5, 4, 3), null, 1, 0, false).crk, n6 = ggGHUtil.allocateNode(new Point3d(0, 4, 3), null, 1, 0, false).crk;
            var fe = new SurfaceElement(m.chb.cne.byq(1), slab.ID, new[] { n[1].crk, n[2].crk, n5, n6 }) { LocalIndex = m.chb.cnt.byq(1) };
            m.chb.coj(fe);
            m.chb.cnt.Add(new RobotPanel(fe.LocalIndex, new List<SurfaceElement> { fe }, "T200", RobotPanel.Type.SLAB, m));
            var dead = new StructLoadCase(0, "Dead", StructLoadCase.TYPE.PERMANENT, false);
            var live = new StructLoadCase(0, "Live", StructLoadCase.TYPE.LIVE, false);
            var modal = new StructLoadCaseModal(0, "Modal", StructLoadCase.TYPE.PERMANENT, StructLoadCase.NATURE.MODAL, new ModalParameters { mModeCount = 2 });
            foreach (var lc in new[] { dead, live, modal }) { lc.crk = m.chb.cmw.byq(1); m.chb.cmw.Add(lc); }
            var ln = new StructLoadNode(n[1].ID, dead.crk, 0, new Vector3d(1000, 0, 0), Vector3d.Zero) { crk = m.chb.cmx.byq(1) };
            m.chb.cmx.Add(ln);
            var udl = new StructLoadBeamUDL("2", live.crk, false, false, new Vector3d(0, 0, -5000)) { crk = m.chb.cmx.byq(1) };
            m.chb.cmx.Add(udl);
            ggGHUtil.allocateCaseCombination(1, "ULS", StructLoadCaseCombination.Type.ULTIMATE, new List<int> { dead.crk, live.crk }, new List<double> { 1.35, 1.5 });
            return m;
        }

        // BakeCore from its licence check on: the same steps in the same order, then the end of the bake and SaveAs.
        static void BakeBehindCheck(StructureAnalysisModel m, IRobotApplication app, string file, StructureAnalysisModel.BakeOptions o)
        {
            app.Interactive = 0; app.Visible = 0;
            if (app.Project.IsActive == 0) app.Project.New((IRobotProjectType)o.ProjectType);
            o.ApplyTargets(null, app);
            var f = new StructureAnalysisModel.BakeFactory();
            Call(m, "PrepareProject", o, app, true, (IRobotProjectType)o.ProjectType);
            foreach (var step in new[] { "BakeMaterials", "BakeSections", "BakeStoreys", "BakeNodes", "BakeSupports", "BakeBars", "BakeLinesAndAreas",
                "BakeGridLines", "BakePanels", "BakeGroups", "BakeRigidLinks", "BakeLoads", "BakeCombinations" })
                Call(m, step, o, f);
            app.Project.Structure.FiniteElems.Update(); app.Project.Structure.Bars.Update(); app.Project.Structure.Objects.EndMultiOperation();
            app.Interactive = 1; app.Visible = 1;
            if (file != "") app.Project.SaveAs(file);
        }
        static void Call(object target, string name, params object[] args)
        {
            var mi = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try { mi.Invoke(target, args.Take(mi.GetParameters().Length).ToArray()); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        [Fact]
        public void RobotJobsRunFromTheirComponentsShowTheRefusal()
        {
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            bool suppressed = ggGHUtil.LicenseSuppression;
            ggGHUtil.LicenseSuppression = true; // no warning box: the refusal itself stays
            Frame();
            var app = ggGHUtil.RobotApplication = new RobotApplicationClass();
            string ifc = Path.Combine(dir, "in.ifc"), rtd = Path.Combine(dir, "in.rtd");
            new ZenviNia.Ifc.DatabaseIfc(ZenviNia.Ifc.ModelView.Ifc4DesignTransfer).WriteFile(ifc); File.WriteAllText(rtd, "");
            var doc = new Grasshopper.Kernel.GH_Document();
            Grasshopper.Kernel.GH_Component solve = Licensed.Comp<ZenviNia.GH.Structure.ggSolve>(true), fromIfc = Licensed.Comp<ZenviNia.GH.ggConvertFromIfc>(true, ifc),
                toIfc = Licensed.Comp<ZenviNia.GH.Structure.ggConvertToIfc>(true, rtd);
            foreach (var c in new[] { solve, fromIfc, toIfc }) doc.AddObject(c, false);
            var output = new StringWriter(); var saved = Console.Out; Console.SetOut(output);
            try { doc.NewSolution(true); } finally { Console.SetOut(saved); }
            Assert.Empty(app.Project.Structure.Nodes.Items); // the bake before the analysis was refused
            string refusal = "" + fromIfc.Params.Output[0].VolatileData.AllData(true).SingleOrDefault();
            Assert.NotEqual("", refusal); Assert.DoesNotContain("Succeeded", refusal);
            Assert.Contains(refusal, output.ToString()); // ggSolve's bake printed the same refusal
            Assert.Contains(toIfc.RuntimeMessages(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error), m => m.Contains("failed to initialise"));
            Assert.False(new StructureAnalysisModel().ImportAndDraw(Rhino.RhinoDoc.ActiveDoc, true, false, rtd)); // ggInterpretRobot
            Assert.ThrowsAny<Exception>(() => ggGHUtil.remoteOpen(rtd, true));                                 // "Open Model in Robot"
            ggGHUtil.LicenseSuppression = suppressed;
        }

        [Fact]
        public void BakeToRobotPutsNodesBarsLabelsCasesLoadsAndCombinationsInTheSavedProject()
        {
            var m = Frame();
            var app = new RobotApplicationClass();
            var opts = new StructureAnalysisModel.BakeOptions { ProjectType = ProjectType.FRAME_3D };
            string file = Path.Combine(dir, "frame.rtd");
            BakeBehindCheck(m, app, file, opts);
            Assert.Contains(StringTable.qtp(16751) + "6", opts.summaryBuilder.ToString()); // the summary printed counts what Robot got
            Assert.Contains(StringTable.qtp(16485) + "3", opts.summaryBuilder.ToString());

            var back = new RobotApplicationClass();
            back.Project.Open(file);
            var s = back.Project.Structure;
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, s.Nodes.Items.Keys);
            Assert.Equal(5, s.Nodes.Get(3).X, 9);
            Assert.Equal(1, s.Nodes.Get(1).HasLabel(IRobotLabelType.I_LT_SUPPORT));
            Assert.Equal(0, s.Nodes.Get(2).HasLabel(IRobotLabelType.I_LT_SUPPORT));
            Assert.Equal(new[] { 1, 2, 3 }, s.Bars.Items.Keys);
            Assert.Equal(2, s.Bars.Get(2).StartNode); Assert.Equal(3, s.Bars.Get(2).EndNode);
            Assert.Equal("I200", s.Bars.Get(2).GetLabelName(IRobotLabelType.I_LT_BAR_SECTION));
            Assert.Equal(4, s.Cases.Items.Count);
            var dead = (RobotSimpleCase)s.Cases.Get(1);
            var force = dead.Records.Get(1);
            Assert.Equal(IRobotLoadRecordType.I_LRT_NODE_FORCE, force.Type);
            Assert.Equal("2", force.Objects.ToText()); Assert.Equal(1000, force.GetValue(0));
            var udl = ((RobotSimpleCase)s.Cases.Get(2)).Records.Get(1);
            Assert.Equal(IRobotLoadRecordType.I_LRT_BAR_UNIFORM, udl.Type);
            Assert.Equal("2", udl.Objects.ToText()); Assert.Equal(-5000, udl.GetValue(2));
            Assert.Equal(2, ((RobotSimpleCase)s.Cases.Get(3)).ModesCount);
            var uls = (RobotCaseCombination)s.Cases.Get(4);
            Assert.Equal(new[] { 1.35, 1.5 }, uls.CaseFactors.Items.Select(f => f.Factor));
            Assert.Equal("T200", s.Objects.Get(1).GetLabelName(IRobotLabelType.I_LT_PANEL_THICKNESS));
        }

        [Fact]
        public void SolveWithoutBakeReadsGivenResultsBackThroughEveryQuery()
        {
            var m = Frame();
            var app = new RobotApplicationClass();
            BakeBehindCheck(m, app, "", new StructureAnalysisModel.BakeOptions { ProjectType = ProjectType.FRAME_3D });
            ggGHUtil.RobotApplication = app;
            int fe = app.Project.Structure.FiniteElems.Items.Keys.Single(), panel = app.Project.Structure.Objects.Items.Keys.Single();
            StandInResults.SetNodeDisplacement(3, 1, 0.01, 0, -0.02, 0, 0, 0);
            StandInResults.SetNodeReaction(4, 1, -500, 0, 2000, 0, 0, 0);
            StandInResults.SetBarForce(2, 2, 0.5, 0, 0, 12500, 0, 15625, 0);
            StandInResults.SetBarForce(2, 2, 0, -100, 0, 12500, 0, 0, 0); StandInResults.SetBarForce(2, 2, 1, -100, 0, -12500, 0, 0, 0);
            StandInResults.SetFeStress(fe, 1, 3e6, -1e6, 0);
            StandInResults.SetPanelReduced(panel, 1, 10, 20, 30);
            StandInResults.SetModalFrequency(3, 2, 4.5);
            StandInResults.SetFootfall(5, 3, 6, 4.5, 0.002, 1.5, 0.8, 1.5);
            var queries = new List<ResultsExtract>
            {
                ggGHUtil.createResultNodeDisp(new List<int> { 2, 3 }, 1),
                ggGHUtil.createResultNodeReactionF(new List<int> { 1, 4 }, 1),
                ggGHUtil.createResultForce1d(new List<int> { 2 }, 2, false, false, true, false, true, false, new Results1DOption { mMidPointOnly = true }),
                ggGHUtil.createResultNodeReaction(4, 1),
                ggGHUtil.createResultForces1d(new List<int> { 2 }, 2, new Results1DOption()),
                ggGHUtil.createResult2dPanelPrincipalStress(1, 1, new Results2DOption()),
                ggGHUtil.createResultPanelReduced(new List<int> { 1 }, 1, ResultPanelReduced.PanelResultReducedCutPosition.VERTICAL_MIDDLE),
                new ResultsExtractModalFreq((StructLoadCaseModal)m.chb.cmw[3]),
                ggGHUtil.createResultFootfall(new List<int> { 5 }, new List<int>(), 3),
            };
            var results = new List<List<object>>();
            ggGHUtil.solve(false, new StructureAnalysisModel.BakeOptions(), queries, results);

            var disp = (ResultSetNode)results[0].Single();
            Assert.Equal(new[] { 2, 3 }, disp.mIDs);
            Assert.Equal(new Vector3d(0.01, 0, -0.02), disp.mResults[1]);
            var reac = (ResultSetNode)results[1].Single();
            Assert.Equal(new[] { 1, 4 }, reac.mIDs);
            Assert.Equal(2000, reac.mResults[1].Z);
            var forces = results[2].Cast<ResultSet1dElements>().ToList();
            Assert.Equal(12500, forces[0].mResults[0][0]); Assert.Equal(15625, forces[1].mResults[0][0]);
            Assert.Equal(new Vector3d(-500, 0, 2000), ((ResultNodeReaction)results[3].Single()).Force);
            var ends = (ResultSet1dElementForces)results[4].Single();
            Assert.Equal(new[] { 12500.0, -12500 }, ends.mResultFz[0]); Assert.Equal(new[] { 0.0, 1 }, ends.mPos[0]);
            var stress = (ResultSet2dElementsPrincipalStress)results[5].Single();
            Assert.Equal(3e6, stress.mStressMax.Single()); Assert.Equal(new Point3d(2.5, 2, 3), stress.mLocations.Single());
            Assert.Equal(20, ((ResultPanelReduced)results[6].Single()).mMomentZ);
            Assert.Equal(new[] { 0, 4.5 }, ((ResultSetModalFreq)results[7].Single()).mFreqs);
            Assert.Equal(1.5, ((ResultSetFootfall)results[8].Single()).mFootfallResults.Single().RF_Overall);
        }

        [Fact]
        public void RtdToIfcAndIfcToRtdCarryTheFrameAcross()
        {
            string rtd = Path.Combine(dir, "frame.rtd"), ifc = Path.Combine(dir, "frame.ifc"), back = Path.Combine(dir, "back.rtd");
            var m = Frame();
            // Robot gives back no user-defined section and no finite element property, which IFC needs: nodes and loads only
            for (int i = 1; i <= 3; i++) m.chb.cpf(m.chb.Bars[i], false);
            m.chb.cpe(m.chb.cne[1], false); m.chb.cnt.Remove(1, false);
            BakeBehindCheck(m, new RobotApplicationClass(), rtd, new StructureAnalysisModel.BakeOptions { ProjectType = ProjectType.FRAME_3D });
            new RobotApplicationClass().Project.Close();
            // ggConvertToIfc: ExportToIFC(src) from its licence check on
            var sam = new StructureAnalysisModel();
            Assert.True(sam.LoadRobotModel(StructObj.STATUS.ACTIVE, rtd));
            Assert.True(sam.ConvertToIfc(ZenviNia.Ifc.ModelView.Ifc4DesignTransfer, new StructureAnalysisModel.ConvertToIfcOptions()).WriteFile(ifc));
            // ggConvertFromIfc: BakeFromIFC from its licence check on, then BakeCore from its own
            var db = new ZenviNia.Ifc.DatabaseIfc(ifc);
            var from = new StructureAnalysisModel(); from.chb.cmi = 0.001;
            ((ZenviNia.Ifc.IfcProject)db.Context).extractStructureAnalysis(from, new ZenviNia.Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions(db.ScaleSI));
            new RobotApplicationClass().Project.Close();
            BakeBehindCheck(from, new RobotApplicationClass(), back, new StructureAnalysisModel.BakeOptions { ProjectType = ProjectType.BUILDING });
            var app = new RobotApplicationClass();
            app.Project.Close(); app.Project.Open(back);
            var s = app.Project.Structure;
            Assert.Equal(6, s.Nodes.Items.Count);
            Assert.Contains(s.Nodes.Items.Values, n => n.X == 5 && n.Y == 4 && n.Z == 3);
            Assert.Equal(2, s.Nodes.Items.Values.Count(n => n.HasLabel(IRobotLabelType.I_LT_SUPPORT) == 1));
            var force = s.Cases.Items.Values.OfType<RobotSimpleCase>().Single(c => c.Records.Count == 1).Records.Get(1);
            Assert.Equal(1000, force.GetValue(0)); Assert.Equal(new[] { 0.0, 0, 3 }, new[] { s.Nodes.Get(force.Objects.Get(1)).X, s.Nodes.Get(force.Objects.Get(1)).Y, s.Nodes.Get(force.Objects.Get(1)).Z });
        }

        [Fact]
        public void InterpretRobotReadsTheActiveProjectAndDrawsItIntoRhino()
        {
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            BakeBehindCheck(Frame(), new RobotApplicationClass(), "", new StructureAnalysisModel.BakeOptions { ProjectType = ProjectType.FRAME_3D });
            var doc = Rhino.RhinoDoc.ActiveDoc = new Rhino.RhinoDoc();
            // openModel's new model, through ImportAndDraw from its licence check on (scripted: no file, default draw options)
            var read = new StructureAnalysisModel();
            read.PrepareDocumentObjects(doc);
            Assert.True(read.LoadRobotProject(""));
            Assert.Equal(6, read.chb.RobotNodes.Last); Assert.Equal(3, read.chb.Bars.Last);
            Assert.Equal(Rhino.Commands.Result.Success, read.DrawModel(doc));
            Assert.Equal(6, doc.Objects.Count(o => o.Geometry is Rhino.Geometry.Point));
            Assert.Equal(3, doc.Objects.Count(o => o.Geometry is Curve));
        }
    }
}
