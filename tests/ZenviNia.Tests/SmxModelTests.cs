/*
 * Tests that build a small SMX frame in memory and check what survives XML export and import,
 * saving to a file, reduction to the selected elements, and a transfer plan that pairs the
 * elements of two models by a shared attribute. Frame is the fixture each test starts from, and
 * the other test classes in this namespace reuse it. The tests refer to elements by ids 1, 2, 3 in
 * the order they were added, as the id assertions expect.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using Autodesk.SMX.Tools.Analyzer;
using Xunit;

namespace ZenviNia.Tests
{
    public class SmxModelTests
    {
        // A column 1-2 (selected) and a beam 2-3, a load on 3, a support on 1, one material and section.
        internal static Model Frame()
        {
            // No ids are set here; the bars refer to nodes 1 to 3, material 1 and sections 1 and 2
            // purely by the order in which those entries are added above them.
            var m = new Model();
            var d = m.Data;
            d.Nodes.Add(new Node { X = 0, Y = 0, Z = 0 });
            d.Nodes.Add(new Node { X = 0, Y = 0, Z = 3 });
            d.Nodes.Add(new Node { X = 4, Y = 0, Z = 3 });
            d.Materials.Add(new Material { Name = "S235", E = 2.1e11, NU = 0.3 });
            d.Sections.Add(new SectionParam { Name = "R1", SectionType = SectionType.RECT, Dimensions = { b = 0.2, h = 0.3 } });
            d.Sections.Add(new SectionDB { Name = "IPE 200", Database = "EURO" });
            var column = d.AddBar(1, 2);
            column.MaterialId = 1; column.SectionId = 1; column.Selected = true;
            // Six release flags go on the column's start only, so after import the beam's
            // StartReleases is expected to stay null.
            column.StartReleases = new System.Collections.ObjectModel.ObservableCollection<int> { 0, 0, 0, 1, 1, 1 };
            var beam = d.AddBar(2, 3);
            beam.MaterialId = 1; beam.SectionId = 2;
            d.LoadCases.Add(new LoadCase { Name = "G" });
            d.Loads.Add(new PointLoad { Node = 3, Fz = -10, LoadCaseId = 1 });
            // The column and this support are the only selected elements, which is what the
            // reduction tests rely on.
            d.PointSupports.Add(new PointSupport { Node = 1, Selected = true });
            return m;
        }

        [Fact]
        public void ModelRoundTripsThroughXml()
        {
            var m = Frame();
            // An int list attribute goes on the first bar, and the round trip must bring back the
            // same two values through GetSmxAttributeListInt.
            ExternalParameters.SetSmxAttribute(m.Data.Bars[0], "RobotId", new[] { 5, 6 });
            var xml = m.ExportToXmlString();
            var back = Model.ImportFromXmlString(xml);

            // Exporting the re-imported model must give the identical string, so a single import
            // neither loses nor reorders anything.
            Assert.Equal(xml, back.ExportToXmlString());
            Assert.Equal(new[] { 5, 6 }, back.Data.Bars[0].GetSmxAttributeListInt("RobotId"));
            Assert.Null(back.Data.Bars[1].StartReleases);
            Assert.Equal(0.3, ((SectionParam)back.Data.SectionsById[1]).Dimensions.h);
            Assert.IsType<SectionDB>(back.Data.SectionsById[2]);
            Assert.Equal(-10, ((PointLoad)back.Data.Loads.Single()).Fz);
            // XML whose root is not a model must not import; the test expects
            // InvalidOperationException.
            Assert.Throws<System.InvalidOperationException>(() => Model.ImportFromXmlString("<Other/>"));
        }

        [Fact]
        public void ASavedModelLoadsBackEqualWithItsSuperBar()
        {
            var m = Frame();
            // Node 4 at (8,0,3) lies on the beam's line past node 3, so bar 2-4 covers the beam
            // and carries on; its tessellation lists nodes 2, 3, 4 in order.
            m.Data.Nodes.Add(new Node { X = 8, Y = 0, Z = 3 });
            var super = m.Data.AddBar(2, 4);   // a super bar over the beam 2-3 and on to 4, as the export builds it
            foreach (var n in new[] { 2, 3, 4 }) super.Tessellation.Add(n);
            // GetTempFileName creates the file, so the finally block deletes it whether or not an
            // assertion fails.
            string path = Path.GetTempFileName();
            try
            {
                m.SaveAs(path);
                // Loading into an XmlDocument only checks that the saved file is well-formed XML;
                // the document is discarded.
                new XmlDocument().Load(path);
                var back = Model.ImportFromXmlString(File.ReadAllText(path));
                Assert.Equal(m.ExportToXmlString(), back.ExportToXmlString());
                // A bar with a tessellation reports its tessellation nodes, while a plain bar
                // reports just its two end nodes.
                Assert.Equal(new[] { 2, 3, 4 }, back.Data.BarsById[super.Id].GetAllNodesWithTessallation());
                Assert.Equal(new[] { 1, 2 }, back.Data.Bars[0].GetAllNodesWithTessallation());
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void ReduceModelToSelectionKeepsOnlyTheSelectedPartAndWhatItUses()
        {
            var d = Frame().Data;
            // Only column 1 and the support on node 1 are selected, so the beam, node 3, the load
            // on node 3 and section 2 must go, while material 1 and section 1 stay because the
            // column uses them.
            ModelAnalyzer.ReduceModelToSelection(d, false);

            Assert.Equal(new[] { 1 }, d.Bars.Select(b => b.Id));
            Assert.Equal(new[] { 1, 2 }, d.Nodes.Select(n => n.Id));
            Assert.Empty(d.Loads);
            Assert.Equal(new[] { 1 }, d.Sections.Select(s => s.Id));
            Assert.Single(d.Materials);
            Assert.Single(d.PointSupports);
            // Reduction also clears the Selected flag of the elements it keeps.
            Assert.False(d.Bars[0].Selected || d.PointSupports[0].Selected);
        }

        [Fact]
        public void TransferPlannerMatchesElementsByRobotId()
        {
            var robot = Frame();   // what Robot holds: bars 1, 2 as Robot bars 11, 12
            ExternalParameters.SetSmxAttribute(robot.Data.Bars[0], "RobotId", "11");
            ExternalParameters.SetSmxAttribute(robot.Data.Bars[1], "RobotId", "12");
            var incoming = Frame(); // bar 1 is Robot bar 11, bar 2 is new; Robot bar 12 goes
            ExternalParameters.SetSmxAttribute(incoming.Data.Bars[0], "RobotId", "11");

            // The existing model is passed first, the incoming one second, and RobotId is the
            // attribute that pairs their elements.
            var plan = new TransferPlanner(robot, incoming, null, "RobotId", null).CreatePlan();
            var bars = plan.Actions.Where(a => a.AffectedTable == ETable.Bar).ToList();
            // Each action is written as its kind, the base ids, '>' and then the incoming ids. Bar
            // 1, matched on 11, becomes an update; incoming bar 2 has no id and becomes an insert;
            // base bar 2 (id 12) has no match and becomes a delete.
            Assert.Equal(new[] { "Update 1>1", "Insert >2", "Delete 2>" },
                bars.Select(a => a.Kind + " " + string.Join(",", a.BaseSmxIds) + ">" + string.Join(",", a.IncomingSmxIds)));
            // An update action leads back both to the base element's native id and to the incoming
            // object itself.
            Assert.Equal("11", plan.getBaseEntityNativeId(bars[0]));
            Assert.Same(incoming.Data.Bars[0], plan.getIncomingEntity(bars[0]));
            Assert.False(plan.IsAlmostWholeModelChanging());

            // Restricting to native id 11 drops the delete of the bar with native id 12, which is
            // not in the list.
            plan.RestrictChangesToBaseNativeIds(new[] { "11" });
            Assert.DoesNotContain(plan.Actions, a => a.Kind == TransferAction.ActionKind.Delete);
            // After updates are turned into inserts there are two bar inserts: the former update
            // of bar 1 and the insert of bar 2.
            plan.ChangeUpdatesToInserts();
            Assert.Equal(2, plan.Actions.Count(a => a.AffectedTable == ETable.Bar && a.Kind == TransferAction.ActionKind.Insert));
        }
    }
}
