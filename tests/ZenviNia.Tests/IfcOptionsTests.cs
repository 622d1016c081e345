/*
 * Writes small IFC4 STEP files into a temporary folder, converts each one through the options
 * component wired into the conversion component, and compares the bars and pinned nodes that
 * result with expected strings of rounded coordinates. The tests cover several behaviours: how
 * plan, vertical and flexibility tolerances join member ends and split members; how nodes snap to
 * planes, storeys and grids; how restraint planes pin nodes; and how include and exclude filter
 * entity types. A further test checks that a gravity load survives a bake-and-read round trip.
 * Dispose resets Rhino's scales to metres, because one case switches them to millimetres, and then
 * deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    // IFC import options and self weight on import: ggConvertIfcOptions -> ggConvertIfcToDatabase.
    public class IfcOptionsTests : IDisposable
    {
        /// <summary>
        /// The folder name carries a fresh GUID for each test-class instance, so files written by
        /// different tests never share a folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ifcoptions_" + Guid.NewGuid().ToString("N"));
        public IfcOptionsTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { GGRhino.GGRhino.setScales(Rhino.UnitSystem.Meters); Directory.Delete(dir, true); }

        // A physical IFC file (no analysis model): beams and columns by their axes, a storey at 3 m, grid axes.
        string Frame(params (string type, Point3d a, Point3d b)[] members)
        {
            // The header declares the IFC4 schema, and the DATA section follows.
            var step = new StringBuilder("ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION((''),'2;1');\nFILE_NAME('frame.ifc','',(''),(''),'','','');\nFILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\n");
            // The project's only length unit is the SI metre, so every coordinate written below is
            // read in metres.
            step.Append("#1=IFCPROJECT('p',$,'Frame',$,$,$,$,$,#2);\n#2=IFCUNITASSIGNMENT((#3));\n#3=IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.);\n");
            // Placement #4 sits at the origin and is shared by the grid and by every member.
            step.Append("#4=IFCLOCALPLACEMENT($,#5);\n#5=IFCAXIS2PLACEMENT3D(#6,$,$);\n#6=IFCCARTESIANPOINT((0.,0.,0.));\n");
            // The storey's elevation of 3 is what the stories option snaps nodes to.
            step.Append("#7=IFCBUILDINGSTOREY('s',$,'Level 1',$,$,$,$,$,.ELEMENT.,3.);\n");
            // Grid axis '8' runs from (8,-5) to (8,0), and axis 'A' below runs from (-5,0) to
            // (8,0). Together they give the lines x = 8 and y = 0 that the grids option uses.
            step.Append("#8=IFCGRID('g',$,'Grid',$,$,#4,$,(#9),(#12),$,$);\n#9=IFCGRIDAXIS('8',#10,.T.);\n#10=IFCPOLYLINE((#11,#15));\n#11=IFCCARTESIANPOINT((8.,-5.));\n");
            step.Append("#12=IFCGRIDAXIS('A',#13,.T.);\n#13=IFCPOLYLINE((#14,#15));\n#14=IFCCARTESIANPOINT((-5.,0.));\n#15=IFCCARTESIANPOINT((8.,0.));\n");
            // The invariant culture keeps a point as the decimal separator whatever the machine's
            // locale is.
            Func<Point3d, string> point = p => string.Format(CultureInfo.InvariantCulture, "IFCCARTESIANPOINT(({0},{1},{2}))", p.X, p.Y, p.Z);
            // Member entity ids start at 20, above the fixed entities #1 to #15.
            int id = 20;
            foreach (var m in members)
            {
                // Each member uses six entities: its two end points, a polyline between them, an
                // 'Axis' representation, a product definition shape, and the element of the given
                // type placed at #4.
                step.Append($"#{id}={point(m.a)};\n#{id + 1}={point(m.b)};\n#{id + 2}=IFCPOLYLINE((#{id},#{id + 1}));\n#{id + 3}=IFCSHAPEREPRESENTATION($,'Axis','Curve3D',(#{id + 2}));\n");
                step.Append($"#{id + 4}=IFCPRODUCTDEFINITIONSHAPE($,$,(#{id + 3}));\n#{id + 5}={m.type}('m{id}',$,'{m.type}',$,$,#4,#{id + 4},$,$);\n");
                // A step of 10 ids per member leaves room for its six entities, so no two members
                // ever collide.
                id += 10;
            }
            // The file name is numbered by the count of files already in the folder, so successive
            // calls in one test write frame0.ifc, frame1.ifc and so on without overwriting.
            string path = Path.Combine(dir, "frame" + Directory.GetFiles(dir).Length + ".ifc");
            File.WriteAllText(path, step.Append("ENDSEC;\nEND-ISO-10303-21;\n").ToString());
            return path;
        }

        // The options component's inputs (in metres), its output into ggConvertIfcToDatabase; the model that comes back, as bars between points and pinned nodes.
        static List<string> Convert(string path, double plan, double vertical, double flex, bool split, bool stories = false, bool grids = false, object[] horizontal = null, object[] projection = null, object[] restraint = null, object[] include = null, object[] exclude = null, double unit = 1)
        {
            using (new Licensed())
            {
                // Each length is multiplied by unit, so with unit 1000 a 0.05 m tolerance goes in
                // as 50 to a document in millimetres. The null positions keep those inputs'
                // defaults.
                var options = Licensed.Comp<ggConvertIfcOptions>(plan * unit, vertical * unit, null, flex * unit, null, split, stories, grids, horizontal, projection, restraint, include, exclude);
                var convert = Licensed.Comp<ggConvertIfcToDatabase>(true, path, options);
                Licensed.Solve(options, convert);
                // Warnings count as well as errors, so both must be empty.
                Assert.Equal("", Licensed.Errors(options) + Licensed.Errors(convert));
                Assert.Equal("Succeeded", Licensed.One<GH_String>(convert).Value);
                ModelData d = ggGHUtil.ActiveModel.Data;
                // Coordinates are rounded to 3 decimals, giving for example (8.03,0,3.02), and
                // formatted without culture.
                Func<int, string> at = n => { Point3d p = d.RobotNodes[n].ModelPoint; return FormattableString.Invariant($"({Math.Round(p.X, 3)},{Math.Round(p.Y, 3)},{Math.Round(p.Z, 3)})"); };
                // Bars come first in model order, followed by each restrained node. ToList runs
                // inside the using block, before Dispose restores the previous active model.
                return d.Bars.Select(b => at(b.NodeA) + "-" + at(b.NodeB)).Concat(d.RobotNodes.Where(n => n.Restraint != null).Select(n => "pinned " + at(n.Id) + " " + n.Restraint)).ToList();
            }
        }

        /// <summary>
        /// In the first two rows, the beam's end (8,0,3) joins the top (8.03,0,3.02), since the
        /// 0.03 plan offset and 0.02 drop are within 0.05. The beam is also split at (4,0,2.98),
        /// which lies 0.02 below it, within flex. With split off, or flex 0.01, the beam stays
        /// whole. With plan or vertical 0.01, the end stays at (8,0,3) and the column at 8.03 is
        /// split there instead.
        /// </summary>
        [Theory]
        [InlineData(0.05, 0.05, 0.05, true, 1, "(0,0,0)-(0,0,3)|(4,0,0)-(4,0,2.98)|(8.03,0,0)-(8.03,0,3.02)|(0,0,3)-(4,0,2.98)|(4,0,2.98)-(8.03,0,3.02)")]
        [InlineData(0.05, 0.05, 0.05, true, 1000, "(0,0,0)-(0,0,3)|(4,0,0)-(4,0,2.98)|(8.03,0,0)-(8.03,0,3.02)|(0,0,3)-(4,0,2.98)|(4,0,2.98)-(8.03,0,3.02)")]
        [InlineData(0.05, 0.05, 0.05, false, 1, "(0,0,0)-(0,0,3)|(4,0,0)-(4,0,2.98)|(8.03,0,0)-(8.03,0,3.02)|(0,0,3)-(8.03,0,3.02)")]
        [InlineData(0.05, 0.05, 0.01, true, 1, "(0,0,0)-(0,0,3)|(4,0,0)-(4,0,2.98)|(8.03,0,0)-(8.03,0,3.02)|(0,0,3)-(8.03,0,3.02)")]
        [InlineData(0.01, 0.05, 0.05, true, 1, "(0,0,0)-(0,0,3)|(4,0,0)-(4,0,2.98)|(8.03,0,0)-(8,0,3)|(8,0,3)-(8.03,0,3.02)|(0,0,3)-(4,0,2.98)|(4,0,2.98)-(8,0,3)")]
        [InlineData(0.05, 0.01, 0.05, true, 1, "(0,0,0)-(0,0,3)|(4,0,0)-(4,0,2.98)|(8.03,0,0)-(8,0,3)|(8,0,3)-(8.03,0,3.02)|(0,0,3)-(4,0,2.98)|(4,0,2.98)-(8,0,3)")]
        public void MemberEndsWithinThePlanAndVerticalTolerancesMeetAndSplitSplitsMembersAtNodesOnThem(double plan, double vertical, double flex, bool split, double unit, string bars)
        {
            // A beam's end 3 cm off a column top in plan and 2 cm below it (else on the column's axis); its span passes 2 cm above another column's top.
            string path = Frame(("IFCCOLUMN", new Point3d(0, 0, 0), new Point3d(0, 0, 3)), ("IFCCOLUMN", new Point3d(4, 0, 0), new Point3d(4, 0, 2.98)),
                ("IFCCOLUMN", new Point3d(8.03, 0, 0), new Point3d(8.03, 0, 3.02)), ("IFCBEAM", new Point3d(0, 0, 3), new Point3d(8, 0, 3)));
            // Only the 1000 row switches the document's units; Dispose switches them back.
            if (unit == 1000) GGRhino.GGRhino.setScales(Rhino.UnitSystem.Millimeters);   // a document in millimetres: the inputs are in mm
            Assert.Equal(bars.Split('|'), Convert(path, plan, vertical, flex, split, unit: unit));
        }

        [Fact]
        public void NodesNearPlanesStoreysAndGridsMoveOntoThemAndColumnsOnRestraintPlanesArePinned()
        {
            // The left column stands 0.02 above the ground and stops 0.02 below 3. The right
            // column is off the grid lines by 0.03 and 0.04. The beam at 3.2 is 0.2 above both
            // column tops, too far to join them.
            string path = Frame(("IFCCOLUMN", new Point3d(0, 0, 0.02), new Point3d(0, 0, 2.98)), ("IFCCOLUMN", new Point3d(8.03, 0.04, 0), new Point3d(8.03, 0.04, 3)), ("IFCBEAM", new Point3d(0, 0, 3.2), new Point3d(8.03, 0.04, 3.2)));
            string[] none = { "(0,0,0.02)-(0,0,2.98)", "(8.03,0.04,0)-(8.03,0.04,3)", "(0,0,3.2)-(8.03,0.04,3.2)" };
            // Without planes, storeys or grids, every node keeps its position.
            Assert.Equal(none, Convert(path, 0.05, 0.05, 0.05, true));
            // a horizontal plane at 0 and another plane (its tolerance the plan radius) at 3.2
            object[] ground = { new GH_Plane(Plane.WorldXY) }, roof = { new GH_Plane(new Plane(new Point3d(0, 0, 3.2), Vector3d.ZAxis)) };
            // The foot at z = 0.02 lies within the vertical tolerance of 0.05 and drops onto the
            // ground plane.
            Assert.Equal(new[] { "(0,0,0)-(0,0,2.98)", "(8.03,0.04,0)-(8.03,0.04,3)", "(0,0,3.2)-(8.03,0.04,3.2)" }, Convert(path, 0.05, 0.05, 0.05, true, horizontal: ground));
            // With a vertical tolerance of 0.01, the 0.02 gap is too wide, so nothing moves.
            Assert.Equal(none, Convert(path, 0.05, 0.01, 0.05, true, horizontal: ground));
            // The roof plane is 0.2 and 0.22 above the column tops, which is beyond a plan radius
            // of 0.05.
            Assert.Equal(none, Convert(path, 0.05, 0.05, 0.05, true, projection: roof));
            // A plan radius of 0.5 lifts both column tops to 3.2, where they meet the beam's ends.
            Assert.Equal(new[] { "(0,0,0.02)-(0,0,3.2)", "(8.03,0.04,0)-(8.03,0.04,3.2)", "(0,0,3.2)-(8.03,0.04,3.2)" }, Convert(path, 0.5, 0.05, 0.05, true, projection: roof));
            // Project: nodes within the vertical range of the storey at 3 m; Grids: nodes within the plan radius of the axes x = 8 and y = 0
            Assert.Equal(new[] { "(0,0,0.02)-(0,0,3)", "(8.03,0.04,0)-(8.03,0.04,3)", "(0,0,3.2)-(8.03,0.04,3.2)" }, Convert(path, 0.05, 0.05, 0.05, true, stories: true));
            // The right column's nodes and the beam's end move from (8.03,0.04) to (8,0), the
            // crossing of the two axes.
            Assert.Equal(new[] { "(0,0,0.02)-(0,0,2.98)", "(8,0,0)-(8,0,3)", "(0,0,3.2)-(8,0,3.2)" }, Convert(path, 0.05, 0.05, 0.05, true, grids: true));
            // restraint plane at 0: the column foot within the vertical range is pinned, the other not
            Assert.Equal(none.Append("pinned (8.03,0.04,0) XXXfff"), Convert(path, 0.05, 0.01, 0.05, true, restraint: ground));
            // With vertical 0.05, both feet are pinned, and the raised foot is reported at
            // (0,0,0.02).
            Assert.Equal(none.Append("pinned (0,0,0.02) XXXfff").Append("pinned (8.03,0.04,0) XXXfff"), Convert(path, 0.05, 0.05, 0.05, true, restraint: ground));
        }

        [Fact]
        public void IncludeAndExcludeFilterTheElements()
        {
            string path = Frame(("IFCCOLUMN", new Point3d(0, 0, 0), new Point3d(0, 0, 3)), ("IFCBEAM", new Point3d(0, 0, 3), new Point3d(4, 0, 3)));
            string column = "(0,0,0)-(0,0,3)", beam = "(0,0,3)-(4,0,3)";
            Assert.Equal(new[] { column, beam }, Convert(path, 0.05, 0.05, 0.05, true));
            // The default run just above returns both members, so include narrows the set to the
            // named type.
            Assert.Equal(new[] { beam }, Convert(path, 0.05, 0.05, 0.05, true, include: new object[] { "IfcBeam" }));
            // Naming the common supertype keeps both the column and the beam.
            Assert.Equal(new[] { column, beam }, Convert(path, 0.05, 0.05, 0.05, true, include: new object[] { "IfcBuildingElement" }));
            Assert.Equal(new[] { column }, Convert(path, 0.05, 0.05, 0.05, true, exclude: new object[] { "IfcBeam" }));
            // Exclude, naming a supertype of the column, removes it even though include names the
            // column.
            Assert.Empty(Convert(path, 0.05, 0.05, 0.05, true, include: new object[] { "IfcColumn" }, exclude: new object[] { "IfcBuiltElement" }));
        }

        [Fact]
        public void SelfWeightComesBackAsAGravityLoad()
        {
            // The file is written here by the bake component and read back by the converter.
            string path = Path.Combine(dir, "gravity.ifc");
            using (new Licensed())
            {
                // a beam, a case with self weight, written by ggStreamBakeIfc (IFC4, analysis) and read back by ggConvertIfcToDatabase
                var beam = Licensed.Comp<ggCreateBeam>(1, new Point3d(0, 0, 0), new Point3d(4, 0, 0));
                var dead = Licensed.Comp<ggLoadCase>("Dead");
                var gravity = Licensed.Comp<ggLoadGravity>(dead, null, 0.0, 0.0, -1.0);
                // Solving the stream bake component with its first two inputs true writes the
                // model, with its load case and gravity load, to the path.
                Licensed.Solve(beam, dead, gravity, Licensed.Comp<ggStreamBakeIfc>(true, true, path));
                // A fresh active model is set before the read, so the load and case found
                // afterwards can only come from the import.
                ggGHUtil.ActiveModel = new StructureAnalysisModel();
                Licensed.Solve(Licensed.Comp<ggConvertIfcToDatabase>(true, path));
                ModelData d = ggGHUtil.ActiveModel.Data;
                var load = Assert.IsType<StructLoadGravity>(Assert.Single(d.Loads));
                // The imported gravity load applies to "ALL", keeps the case name Dead, and keeps
                // the vector (0,0,-1).
                Assert.Equal(("ALL", "Dead", new Vector3d(0, 0, -1)), (load.ListExpression, d.LoadCases[load.CaseId].Name, load.GravityVector));
            }
        }
    }
}
