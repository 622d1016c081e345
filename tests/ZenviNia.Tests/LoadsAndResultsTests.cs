/*
 * Checks how loads, a model summary, storeys, panels, finite elements and result queries come
 * through a bake by the solve component into a Robot project. Each test builds the shared two-bar
 * frame, adds its own components and solves them together in one document. Results that the
 * queries should read are preset in StandInResults, keyed by Robot's element, panel or node number
 * and by case number, so the expected values also check the mapping between model ids and Robot
 * numbers. Each test instance gets its own application object as the program's Robot application,
 * and Dispose clears the presets, closes the project and restores the earlier application.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using RobotOM;
using Xunit;
using ZenviNia.GH.Structure;
using ZenviNia.Structure.Results;

namespace ZenviNia.Tests
{
    /// <summary>
    /// Loads, the model summary and Robot results: components in a document behind the licence check, baked
    /// by ggSolve into the Robot stand-in, with results put into the stand-in beforehand per Robot number and case.
    /// </summary>
    public class LoadsAndResultsTests : IDisposable
    {
        readonly IRobotApplication savedApp = ggGHUtil.RobotApplication;
        /// <summary>
        /// Field initialisers run in order, so the previous application is saved before this one
        /// replaces it.
        /// </summary>
        readonly IRobotApplication app = ggGHUtil.RobotApplication = new RobotApplicationClass();
        public void Dispose() { StandInResults.Clear(); app.Project.Close(); ggGHUtil.RobotApplication = savedApp; }

        // Two bars (model 1, 2) on three nodes, a thickness and a dead case; Robot numbers finite elements after the bars.
        static GH_Component[] Frame(out GH_Component b2, out GH_Component prop, out GH_Component dead)
        {
            // The nodes come first in the returned array, so cs[1] is n2 at (0,0,3), the node the
            // queries use.
            var n1 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(0, 0, 0));
            var n2 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(0, 0, 3));
            var n3 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(4, 0, 3));
            b2 = Licensed.Comp<ggCreateBeam>(1, n2, n3);
            prop = Licensed.Comp<ggROBOTCreateProp2d>("T200", 0.2, "S355");
            dead = Licensed.Comp<ggLoadCase>("Dead", 1);
            // The n1–n2 beam is listed before b2, which matches the model numbers 1 and 2 given
            // above.
            return new[] { n1, n2, n3, Licensed.Comp<ggCreateBeam>(1, n1, n2), b2, prop, dead };
        }
        // A 2 x 2 mesh: four faces, model elements 1..4 in face order, Robot's 3..6.
        static Mesh Mesh4()
        {
            var mesh = new Mesh();
            // The nine vertices are added row by row at z = 3, so vertex (i, j) has index j*3+i.
            for (int j = 0; j < 3; j++) for (int i = 0; i < 3; i++) mesh.Vertices.Add(new Point3d(i, j, 3));
            // Each face runs counter-clockwise around a unit square. Face (0,0), with vertices
            // 0,1,4,3, has its centre at (0.5,0.5,3), and the fourth face has its centre at
            // (1.5,1.5,3). The location assertions below expect these centres.
            for (int j = 0; j < 2; j++) for (int i = 0; i < 2; i++) mesh.Faces.AddFace(j * 3 + i, j * 3 + i + 1, j * 3 + i + 4, j * 3 + i + 3);
            return mesh;
        }
        // Four more elements (5..8, Robot's 7..10) outside any panel: Robot gathers them into its panel 1.
        static GH_Component Loose(GH_Component prop) { var m = Mesh4(); m.Translate(new Vector3d(0, 5, 0)); return Licensed.Comp<ggFEConvMesh>(prop, m); }
        /// <summary>
        /// The two true inputs are set, the two nulls keep their defaults, and the query is wired
        /// into the fifth input.
        /// </summary>
        static GH_Component Solve(GH_Component query) => Licensed.Comp<ggSolve>(true, true, null, null, query);
        /// <summary>
        /// The solve component must output exactly one item, and its wrapped value is returned.
        /// </summary>
        static T Result<T>(GH_Component solve) => ((GH_Goo<T>)Assert.Single(Licensed.Out(solve))).Value;
        /// <summary>
        /// Cases are fetched by their Robot number, so Case(1) is the dead case numbered 1 in
        /// Frame.
        /// </summary>
        RobotSimpleCase Case(int n) => (RobotSimpleCase)app.Project.Structure.Cases.Get(n);

        [Fact]
        public void PointForceOnABarIsBakedOnTheAxisAsked()
        {
            using (new Licensed())
            {
                var cs = Frame(out var bar, out _, out var dead).ToList();
                // Both loads act on b2, the n2–n3 bar, with the same force and position. They
                // differ only in the axis flag.
                var global = Licensed.Comp<ggLoadBeamConcentratedForce>(dead, bar, new Vector3d(0, 0, -20), -0.5, false);
                var local = Licensed.Comp<ggLoadBeamConcentratedForce>(dead, bar, new Vector3d(0, 0, -20), -0.5, true);
                var query = Licensed.Comp<ggQueryNodeDisp>(cs[1], dead);
                // The query and solve components are added because the bake into Robot happens
                // when the solve component runs.
                cs.AddRange(new GH_Component[] { global, local, query, Solve(query) });
                Licensed.Solve(cs.ToArray());
                var records = Case(1).Records;
                // The records follow the order of the load components: the global load first, the
                // local one second.
                Assert.Equal(2, records.Count);
                Assert.Equal(0, records.Get(1).GetValue(11)); // value 11: 1 for a load on the bar's local axes
                Assert.Equal(1, records.Get(2).GetValue(11));
                // The -20 force input is stored as -20000 in the record, a factor of 1000.
                Assert.Equal(-20000, records.Get(2).GetValue(2));
            }
        }

        [Fact]
        public void ModelSummaryShowsEachBarOnceAndTheMaterials()
        {
            using (new Licensed())
            {
                var cs = Frame(out _, out var prop, out _).ToList();
                var mat = Licensed.Comp<ggCreateEIMaterial>("S355", "steel");
                var decompose = Licensed.Comp<ggModelDecompose>();
                cs.AddRange(new GH_Component[] { mat, Licensed.Comp<ggFEConvMesh>(prop, Mesh4()), decompose });
                Licensed.Solve(cs.ToArray());
                var tree = (Grasshopper.Kernel.Data.GH_Structure<GH_String>)decompose.Params.Output[0].VolatileData;
                var branches = Enumerable.Range(0, tree.Paths.Count).Select(i => tree.get_Branch(i).Select(s => s.Value).ToList()).ToList();
                var m = ggGHUtil.ActiveModel.Data;
                // nodes, sections, materials, thicknesses, bars, finite elements, lists, cases, combinations
                Assert.Equal(9, branches.Count);
                // The third branch holds the materials, and only S355 appears.
                Assert.Equal(new[] { "S355" }, branches[2]);
                // The bar branch must equal the model's own bar strings in order, which excludes
                // any duplicates.
                Assert.Equal(m.Bars.Select(x => x.ToString()), branches[4]);
                Assert.Equal(m.Surfaces.Select(x => x.ToString()), branches[5]);
            }
        }

        [Fact]
        public void BakeKeepsTheModelsIdsAndThePanelQueryReadsItsOwnElements()
        {
            using (new Licensed())
            {
                var cs = Frame(out _, out var prop, out var dead).ToList();
                var panel = Licensed.Comp<ggFEConvMeshPanel>(prop, Mesh4());
                var query = Licensed.Comp<ggQueryResult2dPrincipalStressPanel>(panel, dead);
                var solve = Solve(query);
                // Listed with Roof first, the storeys get model ids 1 and 2, while Robot numbers
                // them the other way.
                var storeys = new[] { Licensed.Comp<ggCreateBuildingStorey>("Roof", 6.0), Licensed.Comp<ggCreateBuildingStorey>("Ground", 0.0) }; // Robot's 2 and 1
                cs.AddRange(storeys.Concat(new GH_Component[] { panel, Loose(prop), Licensed.Comp<ggLoad2dFace>(dead, panel, new Vector3d(0, 0, -2)), query, solve }));
                // Every Robot element from 3 to 10 gets a preset stress of fe × 1e6 in case 1.
                // This covers the panel's four elements and the four loose ones.
                for (int fe = 3; fe <= 10; fe++) StandInResults.SetFeStress(fe, 1, fe * 1e6, 0, 0);
                var doc = Licensed.Solve(cs.ToArray());
                // The loop's step re-solves the document, so the second pass checks that a second
                // bake keeps the same ids and counts.
                for (int run = 0; run < 2; run++, doc.NewSolution(true))
                {
                    // The panel's faces take model ids 1 to 4, and the loose elements take 5 to 8.
                    Assert.Equal(Enumerable.Range(1, 8), ggGHUtil.ActiveModel.Data.Surfaces.Select(s => s.ID));
                    Assert.Equal(2, app.Project.Structure.Storeys.Count);
                    Assert.Equal(new[] { "Roof 1", "Ground 2" }, ggGHUtil.ActiveModel.Data.Stories.Where(s => s != null).Select(s => s.Name + " " + s.ID));
                    // Robot's finite elements are numbered 3 to 10, after the two bars.
                    Assert.Equal(Enumerable.Range(3, 8), app.Project.Structure.FiniteElems.Items.Keys);
                    Assert.Equal("2", Case(1).Records.Get(1).Objects.ToText()); // the model's panel 1 is Robot's 2
                    var stress = Result<ResultSet2dElementsPrincipalStress>(solve);
                    // Only elements 3 to 6 are read, because the loose elements in Robot's panel 1
                    // stay out of the panel query.
                    Assert.Equal(new[] { 3e6, 4e6, 5e6, 6e6 }, stress.mStressMax);
                    Assert.Equal(new Point3d(0.5, 0.5, 3), stress.mLocations[0]);
                }
            }
        }

        [Fact]
        public void ElementStressQueryReadsTheElementsAsked()
        {
            using (new Licensed())
            {
                var cs = Frame(out _, out var prop, out var dead).ToList();
                var fes = Licensed.Comp<ggFEConvMesh>(prop, Mesh4());
                var query = Licensed.Comp<ggQueryResult2dPrincipalStress>(fes, dead);
                var solve = Solve(query);
                cs.AddRange(new GH_Component[] { fes, query, solve });
                // Each element fe gets a maximum of fe × 1e6 and a minimum of -fe × 1e5. For
                // element 6 that gives 6e6 and -6e5.
                for (int fe = 3; fe <= 6; fe++) StandInResults.SetFeStress(fe, 1, fe * 1e6, -fe * 1e5, 0);
                Licensed.Solve(cs.ToArray());
                var stress = Result<ResultSet2dElementsPrincipalStress>(solve);
                // The results carry the model's ids 1 to 4, not Robot's 3 to 6.
                Assert.Equal(new[] { 1, 2, 3, 4 }, stress.mIDs);
                Assert.Equal(new[] { 3e6, 4e6, 5e6, 6e6 }, stress.mStressMax);
                Assert.Equal(-6e5, stress.mStressMin[3]);
                // Index 3 is the fourth face, centred at (1.5,1.5,3).
                Assert.Equal(new Point3d(1.5, 1.5, 3), stress.mLocations[3]);
            }
        }

        [Fact]
        public void PanelReducedResultKeepsItsCut()
        {
            using (new Licensed())
            {
                var cs = Frame(out _, out var prop, out var dead).ToList();
                var panel = Licensed.Comp<ggFEConvMeshPanel>(prop, Mesh4());
                var query = Licensed.Comp<ggQueryResultPanelReduced>(panel, dead, 0);
                var solve = Solve(query);
                var decompose = Licensed.Comp<ggResultPanelReducedDecompose>(solve);
                cs.AddRange(new GH_Component[] { panel, Loose(prop), query, solve, decompose });
                StandInResults.SetPanelReduced(2, 1, 10, 20, 30); // the model's panel 1 is Robot's 2
                Licensed.Solve(cs.ToArray());
                // The query's third input, 0, comes back from decompose output 2 as
                // HORIZONTAL_BOTTOM.
                Assert.Equal("HORIZONTAL_BOTTOM", Licensed.One<GH_String>(decompose, 2).Value);
                // Output 5 returns the first preset value, 10, which was read from Robot's panel
                // 2.
                Assert.Equal(10, Licensed.One<GH_Number>(decompose, 5).Value);
            }
        }

        [Fact]
        public void FootfallCaseBakesWithTheOtherCasesAndItsResultsNameTheCase()
        {
            using (new Licensed())
            {
                var cs = Frame(out _, out _, out var dead).ToList();
                var footfall = Licensed.Comp<ggLoadCaseFootfall>("Footfall", 4);
                // The footfall query is wired to the footfall case and to n2, the model's node 2,
                // and its second input keeps its default.
                var query = Licensed.Comp<ggQueryResultFootfallNode>(footfall, null, cs[1]);
                var solve = Solve(query);
                var decompose = Licensed.Comp<ggResultFootfallDecompose>(solve);
                cs.AddRange(new GH_Component[] { footfall, Licensed.Comp<ggLoadNode>(dead, cs[1], new Vector3d(10, 0, 0)),
                    Licensed.Comp<ggLoadCombination>("ULS", 10, dead, 1.35), query, solve, decompose });
                // The footfall results are preset for node 2 in case 4, matching the case number
                // given to the footfall component.
                StandInResults.SetFootfall(2, 4, 3, 4.5, 0.002, 1.5, 0.8, 1.5);
                Licensed.Solve(cs.ToArray());
                Assert.Equal(IRobotCaseAnalizeType.I_CAT_DYNAMIC_FOOTFALL, Case(4).AnalizeType);
                // Case 1 holds only the node load, since the footfall case bakes as a separate
                // case 4.
                Assert.Equal(1, Case(1).Records.Count);
                Assert.IsType<RobotCaseCombination>(app.Project.Structure.Cases.Get(10));
                // Output 1 names the case by its number, 4.
                Assert.Equal("4", Licensed.One<GH_String>(decompose, 1).Value);
                Assert.Equal(1.5, Licensed.One<GH_Number>(decompose, 5).Value);
            }
        }
    }
}
