/*
 * Tests of the SMX validator's rule methods and of ModelAnalyzer's reduction to selection, run on
 * models built from the shared Frame fixture. The rule methods are private instance methods, so
 * Call finds each one by name through reflection, and Check runs one on a fresh Validator with a
 * collecting Observer, returning the messages as strings. Each message names its severity, its
 * rule and the offending elements as Kind(id) pairs, so the expected strings use the ids of the
 * elements the test has just added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using Autodesk.SMX.Tools.Analyzer;
using Autodesk.SMX.Tools.Validation;
using Xunit;

namespace ZenviNia.Tests
{
    // RunValidation and CheckAreaLoadBoundary hold WPF Point3D/Vector3D locals, so Mono can't compile them;
    // the rule methods that use none are called here, on a Validator built as a caller builds it.
    public class SmxValidatorTests
    {
        /// <summary>
        /// Collects every validator message as its string, always lets validation go on, and
        /// answers no to every confirmation.
        /// </summary>
        class Observer : IObserver
        {
            public readonly List<string> Got = new List<string>();
            public void Message(Message message) { Got.Add(((ValidatorMessage)message).ToString()); }
            public bool ShouldContinue() { return true; }
            public bool Confirm(ObserverConfirmationDesc request) { return false; }
        }

        static object Call(Validator validator, string rule, params object[] args)
        {
            // If no non-public instance method has that name, GetMethod returns null and the call
            // fails; an exception thrown inside the rule arrives wrapped in
            // TargetInvocationException.
            return typeof(Validator).GetMethod(rule, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(validator, args);
        }

        static List<string> Check(string rule, Model model)
        {
            var observer = new Observer();
            // The same model goes to both the constructor and the rule, and the same observer
            // collects what the rule reports.
            Call(new Validator(model, observer), rule, model, observer);
            return observer.Got;
        }

        /// <summary>
        /// Returns the node it added so the caller can use its newly assigned Id straight away.
        /// </summary>
        static Node Add(SMXModel d, double x, double y, double z) { var n = new Node { X = x, Y = y, Z = z }; d.Nodes.Add(n); return n; }

        [Fact]
        public void CheckSupportsIsFatalWhenNothingIsSupported()
        {
            // An empty model gets no message; only a model that has elements but no support is
            // fatal.
            Assert.Empty(Check("CheckSupports", new Model()));
            var m = SmxModelTests.Frame();
            Assert.Empty(Check("CheckSupports", m));
            m.Data.PointSupports.Clear();
            Assert.Equal(new[] { "Fatal: UnsupportedStructure: SMX:" }, Check("CheckSupports", m));
        }

        [Fact]
        public void CheckSupportsWarnsOfEachPartNotReachedFromASupport()
        {
            var m = SmxModelTests.Frame();   // nodes 1..3, column 1-2 on a support, beam 2-3
            var d = m.Data;
            // With arguments evaluated left to right, the new nodes are 4 at (2,0,3) and 5. Node 4
            // sits mid-span on the beam without being one of its nodes, so this bar is reached by
            // contact.
            d.AddBar(Add(d, 2, 0, 3).Id, Add(d, 2, 0, 6).Id);                 // 4-5 stands on the beam's span: joined by touch
            // The rigid link runs from node 3 to the new node 6, and the bar below hangs from node
            // 6.
            d.AddRigidLink(new RigidLink { StartNode = 3, EndNode = Add(d, 4, 0, 6).Id }, true);
            d.AddBar(6, Add(d, 6, 0, 6).Id);                                  // 6-7 hangs on the rigid link 3-6
            // The far nodes become 8 to 11, and the bar's top node becomes 12.
            var far = new[] { Add(d, 10, 0, 0), Add(d, 12, 0, 0), Add(d, 12, 2, 0), Add(d, 10, 2, 0) }.Select(n => n.Id).ToList();
            var bar = d.AddBar(far[0], Add(d, 10, 0, 3).Id);                 // a bar and a panel apart from the rest
            var panel = d.AddPanel(far);

            // One warning lists only the detached bar and panel; everything chained to the support
            // through nodes, contact or links is left out.
            Assert.Equal(new[] { "Warning: UnsupportedPartOfStructure: SMX:Bar(" + bar.Id + "),Panel(" + panel.Id + ")" },
                Check("CheckSupports", m));
        }

        [Fact]
        public void CheckOverlappingBarsReportsBarsSharingAStretch()
        {
            var m = SmxModelTests.Frame();   // beam from (0,0,3) to (4,0,3)
            var d = m.Data;
            // This bar continues the beam past node 3, and touching at a single end point does not
            // count as overlap.
            d.AddBar(3, Add(d, 6, 0, 3).Id);                                  // in line, end to end: no overlap
            Assert.Empty(Check("CheckOverlappingBars", m));

            // The new bar from x 2 to 3 lies inside the beam's span from x 0 to 4, so it and bar 2
            // make one fatal message with the new bar listed first.
            var over = d.AddBar(Add(d, 2, 0, 3).Id, Add(d, 3, 0, 3).Id);     // lies on the beam
            Assert.Equal(new[] { "Fatal: OverlappingBars: SMX:Bar(" + over.Id + "),Bar(2)" }, Check("CheckOverlappingBars", m));
        }

        [Fact]
        public void MaterialRulesSkipGlassStoneAndMissingMaterialsAndCollectWhatUsesAMaterial()
        {
            var m = SmxModelTests.Frame();
            var d = m.Data;
            d.Bars[1].MaterialId = 2;                                         // bar 1 of material 1, bar 2 of material 2
            d.PanelSections.Add(new PanelSection { MaterialId = 1, Thickness = 0.2 });
            d.AddPanel(new[] { 1, 2, 3 }).PanelSectionId = 1;
            d.AddPanel(new[] { 1, 2, 3 }).PanelSectionId = 9;                // its section is missing: skipped
            var validator = new Validator(m, new Observer());

            // Steel and concrete pass, while glass, stone and a null material do not.
            Assert.Equal(new[] { true, true, false, false, false }, new[] { MaterialType.Steel, MaterialType.Concrete, MaterialType.Glass, MaterialType.Stone }
                .Select(t => new Material { MaterialType = t }).Concat(new Material[] { null }).Select(x => (bool)Call(validator, "MaterialOK", x)));
            // The list starts with material 1. addObjectsWithMater appends bar 1 and the panel
            // whose section uses material 1, and leaves out bar 2 and the panel with missing
            // section 9.
            var found = new List<Element> { d.Materials[0] };
            Call(validator, "addObjectsWithMater", found, 1, d);
            Assert.Equal(new Element[] { d.Materials[0], d.Bars[0], d.Panels[0] }, found);
        }

        [Fact]
        public void ReduceModelToSelectionDropsRigidLinksWhoseHostBarsAreGone()
        {
            var d = SmxModelTests.Frame().Data;   // bar 1 selected, bar 2 (nodes 2-3) goes
            // Hosts lists the bars a link belongs to: gone's only host is bar 2, which reduction
            // removes; hosted keeps bar 1; free has no Hosts at all.
            var gone = new RigidLink { StartNode = 2, EndNode = 3 };
            var hosted = new RigidLink { StartNode = 1, EndNode = 2 };
            var free = new RigidLink { StartNode = 2, EndNode = 1 };
            ExternalParameters.SetSmxAttribute(gone, "Hosts", new[] { 2 });
            ExternalParameters.SetSmxAttribute(hosted, "Hosts", new[] { 2, 1 });
            foreach (var l in new[] { gone, hosted, free }) d.AddRigidLink(l, true);

            ModelAnalyzer.ReduceModelToSelection(d, false);
            // A link with at least one host left, or with no Hosts, stays after reduction.
            Assert.Equal(new[] { hosted, free }, d.RigidLinks);
            Assert.Equal(new[] { 1, 2 }, d.Nodes.Select(n => n.Id));        // node 3 was held only by the dropped link
        }

        [Fact]
        public void ReduceModelToSelectionKeepsWhatSelectedPanelsAndSupportsUse()
        {
            var d = SmxModelTests.Frame().Data;
            d.Materials.Add(new Material { Name = "C30" });
            d.Materials.Add(new Material { Name = "C40" });
            d.PanelSections.Add(new PanelSection { MaterialId = 2, Thickness = 0.2 });
            d.PanelSections.Add(new PanelSection { MaterialId = 3, Thickness = 0.3 });
            // These are nodes 4 to 7, and h is used only as the kept panel's hole point.
            var a = Add(d, 0, 5, 0).Id; var b = Add(d, 5, 5, 0).Id; var c = Add(d, 5, 9, 0).Id; var h = Add(d, 4, 8, 0).Id;
            var kept = d.AddPanel(new[] { a, b, c });
            kept.PanelSectionId = 1; kept.Selected = true;
            kept.Holes.Add(new Contour { Nodes = { h } });
            // This unselected panel uses section 2 and through it material 3, so all three must
            // go.
            d.AddPanel(new[] { a, b, c }).PanelSectionId = 2;
            d.PointSupportTypes.Add(new PointSupportType { Name = "fixed" });
            d.PointSupportTypes.Add(new PointSupportType { Name = "pinned" });
            // The support on node 1 uses type 2, so only "pinned" is expected to remain.
            d.PointSupports[0].PointSupportTypeId = 2;

            ModelAnalyzer.ReduceModelToSelection(d, false);
            Assert.Equal(new[] { kept }, d.Panels);
            Assert.Equal(new[] { 1 }, d.PanelSections.Select(s => s.Id));
            Assert.Equal(new[] { "S235", "C30" }, d.Materials.Select(x => x.Name));
            // The nodes kept are the column's 1 and 2, the panel corners and the hole node h; node
            // 3 goes with the beam.
            Assert.Equal(new[] { 1, 2, a, b, c, h }, d.Nodes.Select(n => n.Id));
            Assert.Equal(new[] { "pinned" }, d.PointSupportTypes.Select(t => t.Name));
        }

        [Fact]
        public void DetectSupportsAddsNoneWhereNoUnselectedElementTouches()
        {
            var d = SmxModelTests.Frame().Data;
            d.Bars[1].Selected = true;                                        // the beam meets the column, both selected
            d.AddBar(Add(d, 1, -1, 2).Id, Add(d, 2, 1, 5).Id);                // unselected, its box meets the beam, the bar does not

            // Passing true asks reduction to detect supports, yet the only support expected is the
            // original one on node 1, and the unselected bar 3 is removed.
            ModelAnalyzer.ReduceModelToSelection(d, true);
            Assert.Equal(new[] { 1 }, d.PointSupports.Select(s => s.Node));
            Assert.Equal(new[] { 1, 2 }, d.Bars.Select(x => x.Id));
        }
    }
}
