/*
 * Exercises the structural model's Grasshopper components by wiring them with Licensed.Comp,
 * solving them in a new document with Licensed.Solve and reading their outputs through Out and
 * One. Every test runs inside a using block on Licensed, so each starts from a new active
 * StructureAnalysisModel, and the status and model are put back when the block ends. Some tests
 * add to a solved document or solve it again, to check that later solutions reuse or release what
 * earlier ones put in the model. Expected values are worked from the inputs: section dimensions in
 * metres, orientation axes, element ids and triangle counts.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;

namespace ZenviNia.Tests
{
    /// <summary>Grasshopper model building: the components solved in a document behind the licence check.</summary>
    public class ModelBuildingTests
    {
        [Fact]
        public void SectionComponentsAllocateAndRecordTheirSections()
        {
            using (new Licensed())
            {
                var tee = Licensed.Comp<ggGenerateT>(0.3, 0.2, 0.01, 0.015);
                // The tee component goes into the first input as a wire, and the fourth input, 5,
                // comes back below as the section's ID.
                var fromShape = Licensed.Comp<ggCreateSectionProperty>(tee, "T300", "S355", 5);
                // The null leaves the second input as the component made it, so this section has
                // only a text and a material.
                var fromText = Licensed.Comp<ggCreateSectionProperty>("dia100", null, "S355");
                var outline = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(0.2, 0, 0), new Point3d(0.2, 0.4, 0), new Point3d(0, 0.4, 0), new Point3d(0, 0, 0) });
                var fromCurve = Licensed.Comp<ggCreateSectionProperty>(outline, "Drawn", "S355");
                var nominated = Licensed.Comp<ggNominateSectionProperty>("IPE 300");
                var doc = Licensed.Solve(tee, fromShape, fromText, fromCurve, nominated);
                var shape = (StructPropSec)Licensed.One<GH_StructPropSec>(fromShape).Value;
                Assert.Equal(("T300", 5, "S355"), (shape.mName, shape.ID, shape.mStrMaterial));
                Assert.Equal("dia100", Licensed.One<GH_StructPropSec>(fromText).Value.mName);
                Assert.IsType<StructUserCurveProperties>(((StructPropSec)Licensed.One<GH_StructPropSec>(fromCurve).Value).mProperties);
                var nom = Licensed.One<GH_StructPropSec>(nominated).Value;
                Assert.Equal(("IPE 300", StructObj.STATUS.Existing), (nom.mName, nom.Status));
                // a nominated name already in the model is that section
                var again = Licensed.Comp<ggNominateSectionProperty>("T300");
                // Adding to the same document and solving again keeps the model from the first
                // solution, so findSection can return the T300 section made above.
                doc.AddObject(again, false);
                doc.NewSolution(true);
                Assert.Same(ggGHUtil.findSection("T300"), Licensed.One<GH_StructPropSec>(again).Value);
                // The sections are T300, dia100, Drawn and IPE 300, and the second T300 nomination
                // adds none. Sections with crp set are left out of the count.
                Assert.Equal(4, ggGHUtil.ActiveModel.Data.Sections.Count(s => s != null && !s.crp));
            }
        }

        [Fact]
        public void TextSectionsReadTheirDimensionPairAndTheirUnitWord()
        {
            using (new Licensed())
            {
                // a code with a dimension pair, and descriptions in millimetres and in feet, as depth times width in metres
                var texts = new[] { "300x200", "Generic Generic-mm 300 200", "Generic Generic-ft 1 2" };
                // Each expected area is depth times width: 0.3 × 0.2 = 0.06 for the code and for
                // the millimetre text, and 0.3048 × 0.6096 for 1 and 2 feet.
                var sections = texts.Select(t => Licensed.Comp<ggCreateSectionProperty>(t, null, "S355")).ToArray();
                Licensed.Solve(sections);
                var rects = sections.Select(c => Assert.IsType<StructRectProperties>(((StructPropSec)Licensed.One<GH_StructPropSec>(c).Value).mProperties));
                // Rounding to nine places lets the products from converted units equal the
                // literals despite floating-point error.
                Assert.Equal(new[] { 0.06, 0.06, 0.3048 * 0.6096 }, rects.Select(r => Math.Round(r.Depth * r.Width, 9)));
                // I codes with grade and mu separators as depth, width, web and flange; diameter codes after their prefix letter
                var codes = new[] { "UBP300x310grd10mu20", "PFC300x9grd15mu100", "Ø100", "D100" }.Select(t => Licensed.Comp<ggCreateSectionProperty>(t, null, "S355")).ToArray();
                Licensed.Solve(codes);
                var props = codes.Select(c => ((StructPropSec)Licensed.One<GH_StructPropSec>(c).Value).mProperties).ToArray();
                // The expected strings give the mapping. UBP300x310grd10mu20 reads as 0.3, 0.31,
                // 0.01 and 0.02. For PFC300x9grd15mu100 the 9 is the web (0.009), grd15 the flange
                // (0.015) and mu100 the width (0.1).
                Assert.Equal(new[] { "0.3 0.31 0.01 0.02", "0.3 0.1 0.009 0.015" }, props.Take(2).Cast<StructIProperties>().Select(p => $"{p.mHeight} {p.mWidth} {p.BackingWebThickness} {p.BackingFlangeThickness}"));
                // The Ø and D prefixes both lead to a circle with a diameter of 100 mm, that is
                // 0.1 m.
                Assert.All(props.Skip(2), p => Assert.Equal(0.1, Assert.IsType<StructCircProperties>(p).Diameter));
            }
        }

        [Fact]
        public void HiddenBeamFromNodeIdsTakesTheSurfaceNormalAtItsMiddle()
        {
            using (new Licensed())
            {
                // a bar along x at z = 3 oriented by a floor below it: local z is the floor's normal, not the direction from the bar to the origin
                var floor = Brep.CreateFromCornerPoints(new Point3d(0, -1, 0), new Point3d(4, -1, 0), new Point3d(4, 1, 0), new Point3d(0, 1, 0), 0.001);
                var n1 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(0, 0, 3));
                var n2 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(4, 0, 3));
                // The node components are wired in as the two ends, and the floor surface goes in
                // as the fourth input.
                var bar = Licensed.Comp<ggCreateBeamSS3_OBSOLETE>(1, n1, n2, new GH_Surface(floor));
                Licensed.Solve(n1, n2, bar);
                // The floor is flat at z = 0, so its normal is the same at any parameter. The
                // direction from the bar's middle (2, 0, 3) to the origin is (−2, 0, −3), which
                // would give a different axis.
                Vector3d normal = floor.Faces[0].NormalAt(0, 0);
                var z = Licensed.One<GH_Beam>(bar).Value.OrientationPlane().ZAxis;
                Assert.True((z - normal).Length < 1e-9, z.ToString());
            }
        }

        [Fact]
        public void RecomputesReleaseWhatTheLastSolutionAllocated()
        {
            using (new Licensed())
            {
                // The model data is read once here. The counts below read it again after each
                // solution.
                var d = ggGHUtil.ActiveModel.Data;
                var material = Licensed.Comp<ggNominateMaterial>("C30/37", 1);
                var numeric = Licensed.Comp<ggGenerateNumeric>("Explicit", "S355", 0.01, 1e-5, 2e-4, 1e-4);
                var n1 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(0, 0, 0));
                var n2 = Licensed.Comp<ggCreateOrFindNode>(new Point3d(4, 0, 0));
                var bar = Licensed.Comp<ggCreateBeam>(1, n1, n2);
                var list = Licensed.Comp<ggCreateList>(bar, "Bars");
                var lc = Licensed.Comp<ggLoadCase>("Live", 1, 0, 0);
                var one = Licensed.Comp<brasatecLoadBeamLackOfFit>(lc, bar, 0.001);
                var group = Licensed.Comp<brasatecLoadBeamLackOfFit>(lc, list, 0.001);
                // Materials, sections without crp and loads are counted, skipping null slots.
                Func<int[]> counts = () => new[] { d.Materials.Count(x => x != null), d.Sections.Count(x => x != null && !x.crp), d.Loads.Count(x => x != null) };
                int[] before = counts();
                var doc = Licensed.Solve(material, numeric, n1, n2, bar, list, lc, one, group);
                // one material, one section and two loads more, and no more on the next solution
                Assert.Equal(before.Zip(new[] { 1, 1, 2 }, (a, b) => a + b), counts());
                // Solving the same document again runs every component once more. The counts must
                // equal the first solution's, so nothing from that solution is left allocated.
                doc.NewSolution(true);
                Assert.Equal(before.Zip(new[] { 1, 1, 2 }, (a, b) => a + b), counts());
            }
        }

        [Fact]
        public void MovedBarKeepsItsOrientation()
        {
            using (new Licensed())
            {
                var atts = Licensed.Comp<ggBeamAtts>(null, new Vector3d(0, 0, 0.5), new Vector3d(0, 0, 0.5));
                // The ends are plain points, not node components. The null leaves the fifth input
                // as made, 270 is the roll, and the attribute component is wired into the sixth
                // input.
                var bar = Licensed.Comp<ggCreateBeam>(1, new Point3d(0, 0, 0), new Point3d(4, 0, 0), null, 270.0, atts);
                var move = Licensed.Comp<ggTransformStructure>(Transform.Translation(0, 5, 0), bar);
                Licensed.Solve(atts, bar, move);
                // the copy of a bar offset from its nodes, moved along y: local z stays (0, 1, 0), roll 270
                var b = Licensed.One<GH_Beam>(move).Value;
                Assert.True((b.OrientationPlane().ZAxis - new Vector3d(0, 1, 0)).Length < 1e-9, b.OrientationPlane().ZAxis.ToString());
                // The roll is read from the moved copy and must still be 270 to nine places.
                Assert.Equal(270, ((StructElem)b).mSectRotation, 9);
            }
        }

        [Fact]
        public void MeshTrianglesAreNumberedFromTheLowElementId()
        {
            using (new Licensed())
            {
                // There are five vertices, with a quad over the first four and a triangle over
                // vertices 1, 4 and 2.
                var mesh = new Mesh();
                foreach (var v in new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), new Point3d(2, 0, 0) }) mesh.Vertices.Add(v);
                mesh.Faces.AddFace(0, 1, 2, 3);
                mesh.Faces.AddFace(1, 4, 2);
                var prop = Licensed.Comp<ggROBOTCreateProp2d>("Slab200", 0.2, "C30/37");
                // Only the fourth option is set. The test relies on it as the first element id.
                var options = Licensed.Comp<ggFEGenOptions>(null, null, null, 200);
                var fe = Licensed.Comp<ggFEConvMesh>(prop, mesh, null, null, options);
                Licensed.Solve(prop, options, fe);
                // The two faces give two elements, numbered 200 and 201 in face order.
                Assert.Equal(new[] { 200, 201 }, Licensed.Out(fe).Select(g => ((GH_FiniteElem)g).Value.ID));
            }
        }

        [Fact]
        public void BrepMeshingHonoursSizeAndPoints()
        {
            using (new Licensed())
            {
                var brep = Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 2, 0), new Point3d(0, 2, 0), 0.001);
                var prop = Licensed.Comp<ggROBOTCreateProp2d>("Slab200", 0.2, "C30/37");
                // The 2 × 2 square is meshed with a size of 1 here and of 0.5 in the second
                // component, which also gets a list of two points.
                var coarse = Licensed.Comp<ggFEMeshBrep>(prop, brep, 1.0);
                var fine = Licensed.Comp<ggFEMeshBrep>(prop, brep, 0.5, new object[] { new Point3d(0.3, 0.7, 0), new Point3d(5, 5, 0) });
                Licensed.Solve(prop, coarse, fine);
                // edges of at most 1 and 0.5: 16 and 64 triangles; the point on the brep splits its triangle in three
                Assert.Equal(16, Licensed.Out(coarse).Count);
                // The finer mesh has 64 triangles. The point at (0.3, 0.7) lies on the square and
                // splits one triangle into three, giving 64 + 2 = 66. The point at (5, 5) lies off
                // the square and adds none.
                Assert.Equal(66, Licensed.Out(fine).Count);
                // The second output holds the nodes, and one of them must lie at the inserted
                // point.
                Assert.Contains(Licensed.Out(fine, 1), g => ((GH_Node)g).Value.ModelPoint.DistanceTo(new Point3d(0.3, 0.7, 0)) < 1e-6);
                // No node may lie beyond x = 2, so the point at (5, 5) off the brep adds no node.
                Assert.DoesNotContain(Licensed.Out(fine, 1), g => ((GH_Node)g).Value.ModelPoint.X > 2);
            }
        }
    }
}
