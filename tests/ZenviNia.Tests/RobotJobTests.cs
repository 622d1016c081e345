/*
 * Tests the Robot jobs end to end. Grasshopper components for nodes, supports, materials, bars, a
 * slab, cases and loads are solved in one document and baked into a RobotApplicationClass project.
 * The tests then read that project back, query results, convert it to and from IFC, and draw it
 * into Rhino. ggGHUtil.RobotApplication, StandInResults, the open project and the active Rhino
 * document are shared static state. The fixture therefore saves what it needs at construction, and
 * Dispose restores it, clears results, closes the project and deletes the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using RobotOM;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.ROBOT;
using ZenviNia.GH;
using ZenviNia.GH.Structure;
using static ZenviNia.Tests.Licensed;

namespace ZenviNia.Tests
{
    // Robot jobs (bake, analyse and query, open into Rhino, IFC <-> .rtd): their components and commands through the Robot stand-in, behind the licence check.
    public class RobotJobTests : IDisposable
    {
        readonly IRobotApplication savedApp = ggGHUtil.RobotApplication;
        readonly Rhino.RhinoDoc savedDoc = Rhino.RhinoDoc.ActiveDoc;
        readonly string dir = Path.Combine(Path.GetTempPath(), "robotjobs_" + Guid.NewGuid().ToString("N"));
        public RobotJobTests() { Directory.CreateDirectory(dir); }
        public void Dispose()
        {
            // A new RobotApplicationClass is created here only to close the open project, so the
            // next test starts with none.
            ggGHUtil.RobotApplication = savedApp; StandInResults.Clear(); new RobotApplicationClass().Project.Close(); Rhino.RhinoDoc.ActiveDoc = savedDoc;
            Directory.Delete(dir, true);
        }

        // A portal frame from its components: 4 nodes (2 fixed), 3 bars of an explicit section in S355, a slab of one finite
        // element, dead, live and modal cases with a node load and a bar UDL, and a combination; without members, the nodes,
        // cases, node load and combination only. The solver given goes last in the same document, asked for node 2's displacement.
        static GH_Document Frame(bool members, GH_Component solver)
        {
            // Given only to the first and fourth nodes, so exactly two nodes carry the support.
            var fix = Comp<ggROBOTSupport>("Fixed", true, true, true, true, true, true);
            // The nodes are numbered 1 to 4 in this order; n[1] at (0, 0, 3) is node 2, which
            // takes the node load and is the node queried.
            var n = new[] { Comp<ggCreateOrFindNode>(new Point3d(0, 0, 0), fix), Comp<ggCreateOrFindNode>(new Point3d(0, 0, 3)), Comp<ggCreateOrFindNode>(new Point3d(5, 0, 3)), Comp<ggCreateOrFindNode>(new Point3d(5, 0, 0), fix) };
            // The factors 1.35 and 1.5 pair with the dead and live cases fed into the
            // combination's third input on the next line.
            GH_Component dead = Comp<ggLoadCase>("Dead", 1, 0), live = Comp<ggLoadCase>("Live", 2, 1), combo = Comp<ggLoadCombination>("ULS", 1, null, new object[] { 1.35, 1.5 });
            foreach (var c in new[] { dead, live }) combo.Params.Input[2].AddSource(c.Params.Output[0]);
            // Modal case 3 has 2 as its last argument, and the bake test reads back 2 modes for
            // case 3.
            var all = n.Concat(new[] { dead, live, Comp<ggLoadCaseModal>("Modal", 3, null, 2), combo, Comp<ggLoadNode>(dead, n[1], new Vector3d(1, 0, 0)) }).ToList();
            if (members)
            {
                var mesh = new Mesh();
                // Four corners at height 3 make a 5 by 4 quad slab; two of them coincide with
                // nodes 2 and 3, and (5, 4, 3) and (0, 4, 3) become nodes 5 and 6.
                foreach (var p in new[] { new Point3d(0, 0, 3), new Point3d(5, 0, 3), new Point3d(5, 4, 3), new Point3d(0, 4, 3) }) mesh.Vertices.Add(p);
                mesh.Faces.AddFace(0, 1, 2, 3);
                var steel = Comp<ggCreateEIMaterial>("S355", "", 2.1e11, 0.3, 8.1e10, 7850.0, 1.2e-5, 0.04, 0.0, (int)StructMaterial.MaterialTypes.STEEL);
                // The bars run n[0]–n[1], n[1]–n[2] and n[2]–n[3], so bar 2 joins nodes 2 and 3.
                var bars = Enumerable.Range(0, 3).Select(i => Comp<ggCreateBeam>(1, n[i], n[i + 1])).ToList();
                all.Add(Comp<ggGenerateNumeric>("I200", steel, 0.0028, 1e-7, 2e-5, 1.3e-6));   // section 1, before the bars that name it
                all.AddRange(bars);
                all.Add(Comp<ggFEConvMeshPanel>(Comp<ggROBOTCreateProp2d>("T200", 0.2, steel), mesh));
                // The load goes on the middle bar in the live case; it reads back as -5000, just
                // as the node load of 1 reads back as 1000.
                all.Add(Comp<ggLoadBeamUDL>(live, bars[1], new Vector3d(0, 0, -5)));
            }
            all.Add(Comp<ggQueryNodeDisp>(n[1], dead));
            // The solver's last input is wired to the query's output, which is the last component
            // in the list.
            solver.Params.Input.Last().AddSource(all.Last().Params.Output[0]);
            return Solve(all.Append(solver).ToArray());
        }
        static string Printed(Action run)
        {
            // Console output is captured while run executes and restored even if run throws.
            var output = new StringWriter(); var saved = Console.Out; Console.SetOut(output);
            try { run(); } finally { Console.SetOut(saved); }
            return output.ToString();
        }

        [Fact]
        public void RobotJobsRunFromTheirComponentsShowTheRefusal()
        {
            // Loaded with no Licensed scope, so every job in this test must meet the licence
            // refusal.
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            bool suppressed = ggGHUtil.LicenseSuppression;
            ggGHUtil.LicenseSuppression = true; // no warning box: the refusal itself stays
            var app = ggGHUtil.RobotApplication = new RobotApplicationClass();
            string ifc = Path.Combine(dir, "in.ifc"), rtd = Path.Combine(dir, "in.rtd");
            // A minimal IFC file and an empty .rtd, so the converters are given files that exist.
            new ZenviNia.Ifc.DatabaseIfc(ZenviNia.Ifc.ModelView.Ifc4DesignTransfer).WriteFile(ifc); File.WriteAllText(rtd, "");
            GH_Component node = Comp<ggCreateOrFindNode>(new Point3d(0, 0, 0)), solve = Comp<ggSolve>(true, null, null, null, new GH_ResultsExtract(ggGHUtil.createResultNodeDisp(new List<int> { 1 }, 1))), fromIfc = Comp<ggConvertFromIfc>(true, ifc), toIfc = Comp<ggConvertToIfc>(true, rtd);
            string printed = Printed(() => Solve(node, solve, fromIfc, toIfc));
            // The node component still outputs its node; only the Robot side is refused.
            Assert.Single(Out(node));
            Assert.Empty(app.Project.Structure.Nodes.Items); // the bake before the analysis was refused
            // Concatenating with "" turns a missing output into an empty string, which the next
            // assertion rejects.
            string refusal = "" + fromIfc.Params.Output[0].VolatileData.AllData(true).SingleOrDefault();
            Assert.NotEqual("", refusal); Assert.DoesNotContain("Succeeded", refusal);
            Assert.Contains(refusal, printed); // ggSolve's bake printed the same refusal
            Assert.Contains("failed to initialise", Errors(toIfc));
            Assert.False(new StructureAnalysisModel().ImportAndDraw(Rhino.RhinoDoc.ActiveDoc, true, false, rtd)); // ggInterpretRobot
            Assert.ThrowsAny<Exception>(() => ggGHUtil.remoteOpen(rtd, true));                                 // "Open Model in Robot"
            ggGHUtil.LicenseSuppression = suppressed;
        }

        [Fact]
        public void BakeToRobotPutsNodesBarsLabelsCasesLoadsAndCombinationsInTheSavedProject()
        {
            string file = Path.Combine(dir, "frame.rtd"), printed;
            using (new Licensed())
            {
                ggGHUtil.RobotApplication = new RobotApplicationClass();
                var solve = Comp<ggSolve>(true, true, null, file);
                printed = Printed(() => Frame(true, solve));
                Assert.Empty(Errors(solve));
            }
            // The printed summary gives 6 nodes (4 frame corners plus 2 new slab corners) and 3
            // bars.
            Assert.Contains(StringTable.qtp(16751) + "6", printed); // the summary printed counts what Robot got
            Assert.Contains(StringTable.qtp(16485) + "3", printed);

            var back = new RobotApplicationClass();
            // The project is closed first, so Open loads only the saved file.
            back.Project.Close(); back.Project.Open(file);
            var s = back.Project.Structure;
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, s.Nodes.Items.Keys);
            Assert.Equal(5, s.Nodes.Get(3).X, 9);
            // HasLabel returns 1 or 0, not a bool.
            Assert.Equal(1, s.Nodes.Get(1).HasLabel(IRobotLabelType.I_LT_SUPPORT));
            Assert.Equal(0, s.Nodes.Get(2).HasLabel(IRobotLabelType.I_LT_SUPPORT));
            Assert.Equal(new[] { 1, 2, 3 }, s.Bars.Items.Keys);
            Assert.Equal(2, s.Bars.Get(2).StartNode); Assert.Equal(3, s.Bars.Get(2).EndNode);
            Assert.Equal("I200", s.Bars.Get(2).GetLabelName(IRobotLabelType.I_LT_BAR_SECTION));
            // Four cases: dead, live, modal and the combination, numbered 1 to 4.
            Assert.Equal(4, s.Cases.Items.Count);
            var dead = (RobotSimpleCase)s.Cases.Get(1);
            var force = dead.Records.Get(1);
            Assert.Equal(IRobotLoadRecordType.I_LRT_NODE_FORCE, force.Type);
            Assert.Equal("2", force.Objects.ToText()); Assert.Equal(1000, force.GetValue(0));
            var udl = ((RobotSimpleCase)s.Cases.Get(2)).Records.Get(1);
            Assert.Equal(IRobotLoadRecordType.I_LRT_BAR_UNIFORM, udl.Type);
            // Index 2 of the bar record holds the z value, -5000.
            Assert.Equal("2", udl.Objects.ToText()); Assert.Equal(-5000, udl.GetValue(2));
            Assert.Equal(2, ((RobotSimpleCase)s.Cases.Get(3)).ModesCount);
            var uls = (RobotCaseCombination)s.Cases.Get(4);
            Assert.Equal(new[] { 1.35, 1.5 }, uls.CaseFactors.Items.Select(f => f.Factor));
            Assert.Equal("T200", s.Objects.Get(1).GetLabelName(IRobotLabelType.I_LT_PANEL_THICKNESS));
        }

        [Fact]
        public void SolveWithoutBakeReadsGivenResultsBackThroughEveryQuery()
        {
            string rtd = Path.Combine(dir, "frame.rtd");
            using (new Licensed())
            {
                var app = ggGHUtil.RobotApplication = new RobotApplicationClass();
                Frame(true, Comp<ggSolve>(true, true, null, rtd));
                // Single() checks that the one-face slab gave exactly one finite element and one
                // object; their numbers key the results set below.
                int fe = app.Project.Structure.FiniteElems.Items.Keys.Single(), panel = app.Project.Structure.Objects.Items.Keys.Single();
                // The results are set after the bake and before any query: node 3's displacement
                // and node 4's reaction, both in case 1.
                StandInResults.SetNodeDisplacement(3, 1, 0.01, 0, -0.02, 0, 0, 0);
                StandInResults.SetNodeReaction(4, 1, -500, 0, 2000, 0, 0, 0);
                // Bar 2, case 2. At 0.5 the fourth and sixth values are 12500 and 15625; at the
                // ends 0 and 1 the fourth value is 12500 and -12500 and the second is -100.
                StandInResults.SetBarForce(2, 2, 0.5, 0, 0, 12500, 0, 15625, 0);
                StandInResults.SetBarForce(2, 2, 0, -100, 0, 12500, 0, 0, 0); StandInResults.SetBarForce(2, 2, 1, -100, 0, -12500, 0, 0, 0);
                StandInResults.SetFeStress(fe, 1, 3e6, -1e6, 0);
                StandInResults.SetPanelReduced(panel, 1, 10, 20, 30);
                // Only mode 2 of case 3 gets a frequency, so mode 1 reads back as 0.
                StandInResults.SetModalFrequency(3, 2, 4.5);
                StandInResults.SetFootfall(5, 3, 6, 4.5, 0.002, 1.5, 0.8, 1.5);
                // results[i] below is read as the output branch of queries[i], so the order here
                // fixes the indices.
                var queries = new List<ResultsExtract>
                {
                    ggGHUtil.createResultNodeDisp(new List<int> { 2, 3 }, 1),
                    ggGHUtil.createResultNodeReactionF(new List<int> { 1, 4 }, 1),
                    ggGHUtil.createResultForce1d(new List<int> { 2 }, 2, false, false, true, false, true, false, new Results1DOption { mMidPointOnly = true }),
                    ggGHUtil.createResultNodeReaction(4, 1),
                    ggGHUtil.createResultForces1d(new List<int> { 2 }, 2, new Results1DOption()),
                    ggGHUtil.createResult2dPanelPrincipalStress(1, 1, new Results2DOption()),
                    ggGHUtil.createResultPanelReduced(new List<int> { 1 }, 1, ResultPanelReduced.PanelResultReducedCutPosition.VERTICAL_MIDDLE),
                    new ResultsExtractModalFreq((StructLoadCaseModal)ggGHUtil.ActiveModel.Data.LoadCases[3]),
                    ggGHUtil.createResultFootfall(new List<int> { 5 }, new List<int>(), 3),
                    ggGHUtil.createResultForce1d(new List<int> { 2 }, 2, true, false, false, false, false, false, new Results1DOption(true)),
                };
                var solve = Comp<ggSolveWithoutBake>(true, rtd, queries.Select(q => new GH_ResultsExtract(q)).ToArray<object>());
                Solve(solve);
                var tree = solve.Params.Output[0].VolatileData;
                // ScriptVariable unwraps each goo into its result object so it can be cast.
                var results = Enumerable.Range(0, tree.PathCount).Select(i => tree.get_Branch(i).Cast<IGH_Goo>().Select(g => g.ScriptVariable()).ToList()).ToList();

                var disp = (ResultSetNode)results[0].Single();
                Assert.Equal(new[] { 2, 3 }, disp.mIDs);
                // mResults[1] is node 3, the second id asked for; likewise reac.mResults[1] is
                // node 4.
                Assert.Equal(new Vector3d(0.01, 0, -0.02), disp.mResults[1]);
                var reac = (ResultSetNode)results[1].Single();
                Assert.Equal(new[] { 1, 4 }, reac.mIDs);
                Assert.Equal(2000, reac.mResults[1].Z);
                var forces = results[2].Cast<ResultSet1dElements>().ToList();
                // This query yields two sets, whose mid-point values are the 12500 and 15625 set
                // at position 0.5.
                Assert.Equal(12500, forces[0].mResults[0][0]); Assert.Equal(15625, forces[1].mResults[0][0]);
                Assert.Equal(new Vector3d(-500, 0, 2000), ((ResultNodeReaction)results[3].Single()).Force);
                var ends = (ResultSet1dElementForces)results[4].Single();
                // Positions 0 and 1 pair with the end values 12500 and -12500.
                Assert.Equal(new[] { 12500.0, -12500 }, ends.mResultFz[0]); Assert.Equal(new[] { 0.0, 1 }, ends.mPos[0]);
                var stress = (ResultSet2dElementsPrincipalStress)results[5].Single();
                // (2.5, 2, 3) is the centre of the 5 by 4 slab at height 3.
                Assert.Equal(3e6, stress.mStressMax.Single()); Assert.Equal(new Point3d(2.5, 2, 3), stress.mLocations.Single());
                Assert.Equal(20, ((ResultPanelReduced)results[6].Single()).mMomentZ);
                Assert.Equal(new[] { 0, 4.5 }, ((ResultSetModalFreq)results[7].Single()).mFreqs);
                Assert.Equal(1.5, ((ResultSetFootfall)results[8].Single()).mFootfallResults.Single().RF_Overall);
                Assert.Equal(100, ((ResultSet1dElements)results[9].Single()).mMin);   // absolute: |-100| at both ends
            }
        }

        [Fact]
        public void SolidFacesGoToRobotAsClosedContoursOfTheirCorners()
        {
            var app = new RobotApplicationClass();
            // A 2 by 2 square face on z = 0, built with tolerance 0.001.
            var square = Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 2, 0), new Point3d(0, 2, 0), 0.001);
            new BrepSolidObject(1, square, "S").CreateRobotSolid(app.Project.Structure.Objects, app.CmpntFactory);
            // Only the solid's object has geometry; each segment's start point is one corner of
            // the contour.
            var contour = app.Project.Structure.Objects.Items.Values.Single(o => o.Main.Geometry != null).Main.Geometry.Segments.Items;
            // The first corner comes back at the end, so five segments close the square.
            Assert.Equal(new[] { "0,0", "2,0", "2,2", "0,2", "0,0" }, contour.Select(s => s.P1.X + "," + s.P1.Y));
        }

        [Fact]
        public void RtdToIfcAndIfcToRtdCarryTheFrameAcross()
        {
            string rtd = Path.Combine(dir, "frame.rtd"), ifc = Path.Combine(dir, "frame.ifc"), back = Path.Combine(dir, "back.rtd");
            using (new Licensed())
            {
                // Robot gives back no user-defined section and no finite element property, which IFC needs: nodes and loads only
                ggGHUtil.RobotApplication = new RobotApplicationClass();
                Frame(false, Comp<ggSolve>(true, true, null, rtd));
                // Closed before each conversion, so the project from the previous step is not left
                // open.
                new RobotApplicationClass().Project.Close();
                var toIfc = Comp<ggConvertToIfc>(true, rtd, true, ifc);
                Solve(toIfc);
                // The converter outputs the path of the IFC file it wrote.
                Assert.Equal(ifc, One<GH_String>(toIfc).Value);
                new RobotApplicationClass().Project.Close();
                var fromIfc = Comp<ggConvertFromIfc>(true, ifc, null, false, back);
                Solve(fromIfc);
                Assert.StartsWith("Succeeded", One<GH_String>(fromIfc).Value);
            }
            var app = new RobotApplicationClass();
            app.Project.Close(); app.Project.Open(back);
            var s = app.Project.Structure;
            // Without members no slab corners are added, so only the four frame nodes come back.
            Assert.Equal(4, s.Nodes.Items.Count);
            Assert.Contains(s.Nodes.Items.Values, n => n.X == 5 && n.Y == 0 && n.Z == 3);
            Assert.Equal(2, s.Nodes.Items.Values.Count(n => n.HasLabel(IRobotLabelType.I_LT_SUPPORT) == 1));
            // Without members only the dead case has a record, the node force, so Single finds it.
            var force = s.Cases.Items.Values.OfType<RobotSimpleCase>().Single(c => c.Records.Count == 1).Records.Get(1);
            // The loaded node is checked by its coordinates, not its number: (0, 0, 3) is where
            // node 2 was.
            Assert.Equal(1000, force.GetValue(0)); Assert.Equal(new[] { 0.0, 0, 3 }, new[] { s.Nodes.Get(force.Objects.Get(1)).X, s.Nodes.Get(force.Objects.Get(1)).Y, s.Nodes.Get(force.Objects.Get(1)).Z });
        }

        [Fact]
        public void InterpretRobotReadsTheActiveProjectAndDrawsItIntoRhino()
        {
            using (new Licensed())
            {
                ggGHUtil.RobotApplication = new RobotApplicationClass();
                // Only the first two ggSolve inputs are given, so no file is named and the model
                // stays in the active project.
                Frame(true, Comp<ggSolve>(true, true));
                // A new document is made active, so the counts below see only what the command
                // draws.
                var doc = Rhino.RhinoDoc.ActiveDoc = new Rhino.RhinoDoc();
                Assert.True(Rhino.RhinoApp.RunScript("ggInterpretRobot _Enter", true));   // scripted: no file, default draw options
                // The command fills analysisModel with the baked project's 6 nodes and 3 bars.
                Assert.Equal(6, GGRhinoUtil.Instance.analysisModel.Data.RobotNodes.Last);
                Assert.Equal(3, GGRhinoUtil.Instance.analysisModel.Data.Bars.Last);
                Assert.Equal(4, doc.Objects.Count(o => o.Geometry is Rhino.Geometry.Point));   // licensed: the bars' nodes only
                // Three curves, one per bar.
                Assert.Equal(3, doc.Objects.Count(o => o.Geometry is Curve));
            }
        }
    }
}
