/*
 * Tests the core of ggGHUtil's active model. A node request reuses the nearest node within a
 * tolerance or else takes a new number, and released numbers are handed out again. List text
 * expands to sorted numbers and is written back in compact form, and sections are found by name
 * whatever the case. Each test holds a Licensed object and reads the model through the data field;
 * the expected numbers start at 1, so each test relies on an empty model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.Tests
{
    /// <summary>The model core: node lookup by tolerance, numbered stores and list text, through ggGHUtil's active model, behind the licence check.</summary>
    public class ModelCoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Licensed, which
        /// Dispose disposes.
        /// </summary>
        readonly Licensed licensed = new Licensed();
        /// <summary>
        /// Read once at construction, so the Last, Lists and Sections checks all look at the model
        /// that is active when the instance is built.
        /// </summary>
        readonly ModelData data = ggGHUtil.ActiveModel.Data;

        public void Dispose() => licensed.Dispose();

        /// <summary>
        /// Allocates at (x, y, 0) from the low number lo with tolerance tol. For example, Node(5,
        /// lo: 10) asks for the first free number from 10.
        /// </summary>
        static StructNode Node(double x, double y = 0, double tol = 0, int lo = 1) => ggGHUtil.allocateNode(new Point3d(x, y, 0), null, lo, tol, true);

        /// <summary>
        /// Each string in ids is a separate text line of the list.
        /// </summary>
        static StructList AddList(StructListType type, string name, params string[] ids) => ggGHUtil.allocateList(type, 1, name, ids.ToList(), System.Drawing.Color.Empty);
        static List<int> Expand(StructList li) => ggGHUtil.expandList(li);

        [Fact]
        public void AllocateNodeTakesTheNearestNodeWithinToleranceElseMakesOne()
        {
            var a = Node(0);
            Assert.Same(a, Node(0.0004));           // tolerance 0 means 0.0005
            // 0.0006 from a is just beyond the default 0.0005, so this takes number 2; x = 0.0012
            // is 0.0006 from b and takes 3.
            var b = Node(0.0006);
            var c = Node(0.0012);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { a.ID, b.ID, c.ID });
            Assert.Same(b, Node(0.0007, tol: 0.1));  // all within 0.1: the nearest
            Assert.Equal(4, Node(0, tol: -1).ID);    // a negative tolerance always makes a node
            Assert.Equal(new Point3d(0, 0, 0), a.ModelPoint);
            // The count is 2: one from a's allocation and one from the lookup at 0.0004, which
            // returned a.
            Assert.Equal(2, a.Reserved);
            Assert.Same(a, ggGHUtil.RetrieveNode(1));
            Assert.Null(ggGHUtil.RetrieveNode(99));
        }

        [Fact]
        public void NodeLookupSearchesTheNeighbouringCellsOfALargeModel()
        {
            // More nodes than the cells a lookup visits, so the lookup goes through the cells.
            for (int i = 0; i < 130; i++)
                Node(i, 0.0009);
            // The 130 nodes sit at (i, 0.0009) and are numbered i + 1, so the node at x = 7 is
            // number 8.
            Assert.Equal(8, Node(7, 0.0011).ID);                // next cell, 0.0002 away
            Assert.Equal(6, Node(5, 0.0027, 0.0019).ID);        // two cells on, 0.0018 away
            Assert.Equal(131, Node(5, 0.0031, 0.0019).ID);      // 0.0022 away: a new node
            Assert.Equal(132, Node(9, -0.0001).ID);             // 0.001 away: a new node
        }

        [Fact]
        public void ReleasedNodesFreeTheirPlaceAndNumberForTheNext()
        {
            // Node 3 at x = 1.002 is 0.002 from node 2, beyond the default tolerance, so it is a
            // separate node.
            Node(0); var old = Node(1); Node(1.002);
            Node(1);                                           // reserved twice
            // The first release undoes only one of node 2's two reservations, so it can still be
            // retrieved.
            ggGHUtil.releaseNode(2);
            Assert.Same(old, ggGHUtil.RetrieveNode(2));
            ggGHUtil.releaseNode(2);
            Assert.Null(ggGHUtil.RetrieveNode(2));
            Assert.Equal(3, data.RobotNodes.Last);
            // x = 1.0008 is 0.0012 from node 3 and only 0.0008 from the old node 2, yet it gets 3.
            Assert.Equal(3, Node(1.0008, tol: 0.0015).ID);     // the released node no longer answers a lookup
            var again = Node(1);                               // its place: a new node, in the free number
            Assert.NotSame(old, again);
            Assert.Equal(2, again.ID);
            // Node 3 was reserved twice, by its allocation and by the lookup above, so it takes
            // two releases to free it.
            ggGHUtil.releaseNode(3);
            ggGHUtil.releaseNode(3);
            Assert.Equal(2, data.RobotNodes.Last);
            Assert.Equal(10, Node(5, lo: 10).ID);              // a low number given: the first free from it
            Assert.Equal(10, data.RobotNodes.Last);
            // Number 3, freed above, is the lowest free number from 1, so it is taken even though
            // Last is 10.
            Assert.Equal(3, Node(6).ID);
        }

        [Fact]
        public void ListTextExpandsToSortedNumbersAndIsWrittenBackCompactly()
        {
            var a = AddList(StructListType.ELEMENT, "A", "1to5 7", "9to13by2");
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 7, 9, 11, 13 }, Expand(a));
            // 7 continues the step of 2 up to 13, so it merges into the run 7to13by2.
            Assert.Equal("1to5 7to13by2", a.dpy);
            Assert.True(a.dqg(data.Lists));
            // Brackets, commas, semicolons, the reversed range 13to9by2 and the repeated 2 still
            // give sorted numbers with no duplicates.
            var b = AddList(StructListType.ELEMENT, "B", "<13to9by2,", "3;1 2 2>");
            Assert.Equal(new[] { 1, 2, 3, 9, 11, 13 }, Expand(b));
            Assert.Equal("1to3 9to13by2", b.dpy);
            Assert.Equal(2, b.ID);
            // The freed number 1 goes to the next list instead of 3.
            ggGHUtil.releaseList(1);
            Assert.Equal(1, AddList(StructListType.ELEMENT, "C", "4").ID);
        }

        [Fact]
        public void ListsNamingListsTakeTheirNumbersOnceEvenInACycle()
        {
            for (int i = 1; i <= 5; i++)
                Node(i);
            AddList(StructListType.NODE, "Ends", "1 5");
            var all = AddList(StructListType.NODE, "All", "{Ends}", "\"Mid\" 3");
            // Mid names All and All names Mid, so the references form a cycle.
            AddList(StructListType.NODE, "Mid", "2to4 {All}");
            // The cycle stops without repeats: 1 and 5 come from Ends, 2 to 4 from Mid, and 3 from
            // All itself.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Expand(all));
            Assert.Equal("1to5", all.dpy);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, ggGHUtil.GetListElements(all.ID).Select(o => o.ID));
            Assert.All(ggGHUtil.GetListElements(all.ID), o => Assert.IsType<ROBOTNode>(o));
            Assert.Empty(ggGHUtil.GetListElements(99));
        }

        [Fact]
        public void MalformedListTextIsANamePatternNotNumbers()
        {
            // Of the tokens, only 4 reads as a number.
            var m = AddList(StructListType.NODE, "M", "Col* 4 1to x9");
            Assert.Equal(new[] { 4 }, Expand(m));
            Assert.False(m.dqg(data.Lists));
            Assert.Equal("4", m.dpy);
            // Col* matches COL12 in a different case, and the tokens 4 and x9 match as written;
            // Beam1, 5 and 1 match nothing.
            Assert.Equal(StructList.SectionFlag.Selected, m.dqs(new[] { "COL12" }, null, 0));
            Assert.Equal(StructList.SectionFlag.Selected, m.dqs(new[] { "4" }, null, 0));
            Assert.Equal(StructList.SectionFlag.Selected, m.dqs(new[] { "x9" }, null, 0));
            Assert.Equal(StructList.SectionFlag.None, m.dqs(new[] { "Beam1", "5", "1" }, null, 0));
        }

        [Fact]
        public void EstablishByNameFindsANameInAnyCaseElseTakesTheFirstFreeNumber()
        {
            // As the Robot import reads section labels.
            data.Sections.Add(new RobotSect(1, "IPE 200"));
            data.Sections.Add(new RobotSect(3, "HEA 100"));
            // The lookup ignores case, so "hea 100" finds section 3.
            Assert.Equal(3, data.Sections.establishByName("hea 100").ID);
            var s = data.Sections.establishByName("UPN 80");
            // UPN 80 is new, so it fills the gap at 2 rather than taking Last + 1, and Last stays
            // 3.
            Assert.Equal(2, s.ID);
            Assert.Same(s, data.Sections.getByName("upn 80"));
            Assert.Same(s, data.Sections.getByID(2));
            Assert.Equal(3, data.Sections.Last);
        }

        [Fact]
        public void ReleasingTheHighestSectionFreesItsNumberOthersKeepAPlaceholder()
        {
            RobotSect Section(string name) => ggGHUtil.allocateSection("", name, null, new ZenviNia.Structure.Props.StructPropSec.Parameters());
            Section("A"); Section("B");
            ggGHUtil.releaseSectionProperty(2);
            Assert.Null(data.Sections[2]);
            Assert.Equal(2, Section("B").ID);                 // a re-solve keeps the number
            // Section 1 is not the highest, so its slot keeps an entry with crp set, and C goes to
            // 3 instead of reusing 1.
            ggGHUtil.releaseSectionProperty(1);
            Assert.True(data.Sections[1].crp);
            Assert.Equal("B", data.Sections[2].Name);
            Assert.Equal(3, Section("C").ID);
        }
    }
}
