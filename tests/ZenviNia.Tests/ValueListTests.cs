/*
 * Tests of Grasshopper components whose integer inputs carry named value lists. A label picked
 * from the list, or an input left at its default, must reach the structural model as the matching
 * enum member or as a number scaled by the unit. Pick sets an input's persistent data to the
 * integer behind a label, so the tests choose enum values by name without knowing their numbers.
 * Further tests cover reading load-case natures from saved chunk layouts, the project type set by
 * the bake components, and loads applied to a group of panels.
 */
using System;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.StructLoads;
using L = ZenviNia.Tests.Licensed;

namespace ZenviNia.Tests
{
    // Value lists and defaults: a label as picked, or an input left at its default, gives the model the named value.
    public class ValueListTests
    {
        /// <summary>Picks a label of an integer input's value list, as a user does.</summary>
        static T Pick<T>(T c, int input, string label) where T : GH_Component
        {
            // Single throws unless exactly one entry carries that label, so a renamed or
            // duplicated label fails at this step.
            var p = (Param_Integer)c.Params.Input[input];
            p.SetPersistentData(p.NamedValues.Single(n => n.Key == label).Value);
            return c;
        }

        [Fact]
        public void LabelsOfTheFirstCommitsEnumsGiveTheirValues()
        {
            using (new L())
            {
                // Input 9 of the material component holds the material type list.
                var steel = Pick(L.Comp<ggCreateEIMaterial>("S355"), 9, "STEEL");
                var concrete = Pick(L.Comp<ggCreateEIMaterial>("C30"), 9, "CONCRETE");
                var truss = Pick(L.Comp<ggBeamAtts>(), 6, "TRUSS");
                var uplift = Pick(L.Comp<ggROBOTSupportDirParam>(), 0, "POSITIVE");
                // No assembling label is picked for the cable, so FORCE_FO is the value expected
                // by default.
                var cable = L.Comp<ggCreateCableSection>("Cable", "S355", 0.001, null, null, 2.0);
                // The layer input is left at its default, and LOWER is expected.
                var layer = L.Comp<ggResult2dOptions>(null, 0.0);
                L.Solve(steel, concrete, truss, uplift, cable, layer);
                Assert.Equal(StructMaterial.MaterialTypes.STEEL, L.One<GH_StructMaterial>(steel).Value.mMaterialType);
                Assert.Equal(StructMaterial.MaterialTypes.CONCRETE, L.One<GH_StructMaterial>(concrete).Value.mMaterialType);
                Assert.Equal(RobotBar.BARTYPE.TRUSS, L.One<GH_BeamAtts>(truss).Value.mBarType);
                Assert.Equal(RobotSupport.RIGIDSUPPORTUPLIFT.POSITIVE, L.One<GH_RobotSupportDirParams>(uplift).Value.mUpliftCondition);
                Assert.Equal(RobotCableAssembling.FORCE_FO, ((RobotCableProperty)L.One<GH_StructPropSec>(cable).Value).Assembling);
                Assert.Equal(Result2dLayer.LOWER, L.One<GH_Results2dOptions>(layer).Value.mLayer);
            }
        }

        [Fact]
        public void UnitLabelsScaleLoadsByTheirUnit()
        {
            using (new L())
            {
                var lc = L.Comp<ggLoadCase>("Live", 1);
                var n1 = L.Comp<ggCreateOrFindNode>(new Point3d(0, 0, 0));
                var n2 = L.Comp<ggCreateOrFindNode>(new Point3d(4, 0, 0));
                var box = L.Comp<ggGenerateWeldedBox>(0.4, 0.2, 0.0, 0.01, 0.015);
                var section = L.Comp<ggCreateRCBEAMSection>(box, "RC400x200", "C30/37");
                var beam = L.Comp<ggCreateBeam>(section, n1, n2);
                // Input 4 picks kip. The load of 1 is expected back as 4448.2 on X, which is 1 kip
                // in newtons.
                var kip = Pick(L.Comp<ggLoadNode>(lc, n2, new Vector3d(1, 0, 0)), 4, "kip");
                // KN_M turns the -1 on Z into -1000, a factor of 1000.
                var udl = Pick(L.Comp<ggLoadBeamUDL>(lc, beam, new Vector3d(0, 0, -1)), 5, "KN_M");
                var (material, thickness, panel) = Panel();
                // mPa is expected to scale the -1 by 1e6, and KN_PER_M2 by 1000.
                var mpa = Pick(L.Comp<ggLoad2dFace>(lc, panel, new Vector3d(0, 0, -1)), 5, "mPa");
                var kpa = Pick(L.Comp<ggLoad2dFace>(lc, panel, new Vector3d(0, 0, -1)), 5, "KN_PER_M2");
                L.Solve(lc, n1, n2, material, box, section, beam, kip, udl, thickness, panel, mpa, kpa);
                // The last argument is the number of decimal places compared.
                Assert.Equal(4448.2, ((StructLoadNode)L.One<GH_StructLoad>(kip).Value).Load.X, 1);
                Assert.Equal(-1000, ((StructLoadBeamUDL)L.One<GH_StructLoad>(udl).Value).Direction.Z, 6);
                Assert.Equal(-1e6, ((StructLoad2DFace)L.One<GH_StructLoad>(mpa).Value).Direction.Z, 6);
                Assert.Equal(-1000, ((StructLoad2DFace)L.One<GH_StructLoad>(kpa).Value).Direction.Z, 6);
            }
        }

        [Fact]
        public void PositionsGiveTheValuesOfEnumsNotNumberedFromZero()
        {
            // The application held by ggGHUtil is restored in the finally block whatever the test
            // does.
            var savedApp = ggGHUtil.RobotApplication;
            using (new L())
            {
                // Input 3 holds the nature list and input 2 the type list, and each picked label
                // must come back as the enum member of the same name.
                var modal = Pick(L.Comp<ggLoadCase>("Modal", 1), 3, "MODAL");
                var footfall = Pick(L.Comp<ggLoadCase>("Footfall", 2), 3, "DYNAMIC_FOOTFALL");
                var none = Pick(Pick(L.Comp<ggLoadCase>("None", 3), 2, "NONE"), 3, "NONE");
                var footfallNone = Pick(L.Comp<ggLoadCaseFootfall>("Walk", 4), 2, "NONE");
                var modalNone = Pick(L.Comp<ggLoadCaseModal>("Modes", 5), 2, "NONE");
                // FRAME_3D is picked on the first bake component, while the second keeps its
                // default; the loop below expects BUILDING from it.
                var frame = Pick(new ggBakeModelRobot(), 0, "FRAME_3D");
                var building = new ggBakeModelRobot();
                var (material, thickness, panel) = Panel();
                // The panel query with its position left at the default is expected to cut at
                // HORIZONTAL_TOP.
                var query = L.Comp<ggQueryResultPanelReduced>(panel, modal);
                L.Solve(modal, footfall, none, footfallNone, modalNone, frame, building, material, thickness, panel, query);
                Assert.Equal(StructLoadCase.NATURE.MODAL, ((StructLoadCase)L.One<GH_LoadCase>(modal).Value).Nature);
                Assert.Equal(StructLoadCase.NATURE.DYNAMIC_FOOTFALL, ((StructLoadCase)L.One<GH_LoadCase>(footfall).Value).Nature);
                var lc = (StructLoadCase)L.One<GH_LoadCase>(none).Value;
                Assert.Equal((StructLoadCase.TYPE.NONE, StructLoadCase.NATURE.NONE), (lc.mType, lc.Nature));
                Assert.All(new GH_Component[] { footfallNone, modalNone }, c => Assert.Equal(StructLoadCase.TYPE.NONE, ((StructLoadCase)L.One<GH_LoadCase>(c).Value).mType));
                Assert.Equal(ResultPanelReduced.PanelResultReducedCutPosition.HORIZONTAL_TOP, ((ResultExtract2dPanelReduced)L.One<GH_ResultsExtract>(query).Value).mPosition);
                try
                {
                    // the "Bake Model" menu item of each bake component
                    var robot = new RobotOM.RobotApplicationClass().Project;
                    foreach (var (bake, type) in new[] { (frame, ProjectType.FRAME_3D), (building, ProjectType.BUILDING) })
                    {
                        // Menu_Clicked is a private method of the base bake class and is invoked
                        // with a null sender. After each click, the open project's structure type
                        // must match the type paired with that component.
                        typeof(ZenviNia.GH.ggBakeAbstract).GetMethod("Menu_Clicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bake, new object[] { null, EventArgs.Empty });
                        Assert.Equal((RobotOM.IRobotProjectType)type, robot.Structure.Type);
                    }
                    // the bake param's project type list ticks the type in force
                    var menu = new System.Windows.Forms.ToolStripDropDown();
                    var param = new ZenviNia.GH.GH_GGBakeStructure();
                    // The param joins the document of the BUILDING component before its menu is
                    // built.
                    building.OnPingDocument().AddObject(param, false);
                    param.AppendAdditionalMenuItems(menu);
                    // Single demands exactly one ProjectType item and, below, exactly one ticked
                    // type.
                    var types = menu.Items.OfType<System.Windows.Forms.ToolStripMenuItem>().Single(i => i.Text == "ProjectType").DropDownItems.OfType<System.Windows.Forms.ToolStripMenuItem>();
                    Assert.Equal("BUILDING", types.Single(i => i.Checked).Text);
                }
                finally { ggGHUtil.RobotApplication = savedApp; new RobotOM.RobotApplicationClass().Project.Close(); }
            }
        }

        [Fact]
        public void SavedNaturesReadBackFromEachFileLayout()
        {
            using (new L())
            {
                // the param's own layout, from a picked label
                var own = new GH_IO.Serialization.GH_Chunk("Object");
                // Write stores the component, with MODAL picked, in its current layout.
                Pick(L.Comp<ggLoadCase>("Modal", 1), 3, "MODAL").Write(own);
                // older layouts: a lone item under Data, and the enum's chunk in a persistent item
                var lone = new GH_IO.Serialization.GH_Chunk("Object");
                // The index 3 on param_input addresses the nature input, as Pick used above.
                lone.CreateChunk("param_input", 3).CreateChunk("Data").CreateChunk("Item").SetString("NATURE", "MODAL");
                var named = new GH_IO.Serialization.GH_Chunk("Object");
                var data = named.CreateChunk("param_input", 3).CreateChunk("PersistentData");
                // The counts and the {0} path describe a tree with one branch holding one item.
                data.SetInt32("Count", 1);
                var branch = data.CreateChunk("Branch", 0);
                branch.SetString("Path", "{0}");
                branch.SetInt32("Count", 1);
                branch.CreateChunk("Item", 0).CreateChunk("NATURE").SetString("NATURE", "DYNAMIC_FOOTFALL");
                // Each component reads one of the three layouts and is given a case number from 1
                // to 3.
                var cases = new[] { own, lone, named }.Select((chunk, i) => { var c = L.Comp<ggLoadCase>("Case", i + 1); c.Read(chunk); return c; }).ToArray();
                L.Solve(cases);
                Assert.Equal(new[] { StructLoadCase.NATURE.MODAL, StructLoadCase.NATURE.MODAL, StructLoadCase.NATURE.DYNAMIC_FOOTFALL },
                    cases.Select(c => ((StructLoadCase)L.One<GH_LoadCase>(c).Value).Nature).ToArray());
            }
        }

        [Fact]
        public void PanelLoadsTakeAGroupOfPanels()
        {
            using (new L())
            {
                var lc = L.Comp<ggLoadCase>("Live", 1);
                var (material, thickness, panel) = Panel();
                // The panel is wrapped in a list named Slabs, and each load component takes that
                // group in place of the panel.
                var group = L.Comp<ggCreateList>(panel, "Slabs");
                var face = L.Comp<ggLoad2dFace>(lc, group, new Vector3d(0, 0, -1));
                var line = L.Comp<ggLoadFaceLine>(lc, group, new Point3d(0, 2, 3), new Vector3d(0, 0, -1), new Point3d(4, 2, 3));
                var threePoint = L.Comp<ggLoadFace3Point>(lc, group, new Point3d(0, 0, 3), new Vector3d(0, 0, -1), new Point3d(4, 0, 3), null, new Point3d(0, 4, 3));
                L.Solve(lc, material, thickness, panel, group, face, line, threePoint);
                int id = L.One<GH_RobotPanel>(panel).Value.ID;
                // Each load is expected to hold only the single panel's ID, read from the panel
                // output.
                Assert.Equal(new[] { id }, ((StructLoad2DFace)L.One<GH_StructLoad>(face).Value).PanelIds);
                Assert.Equal(new[] { id }, ((StructLoadLinear3D)L.One<GH_StructLoad>(line).Value).PanelIds);
                Assert.Equal(new[] { id }, ((StructLoad2DFace3Point)L.One<GH_StructLoad>(threePoint).Value).PanelIds);
            }
        }

        /// <summary>A slab panel on its thickness and material, as placed in a document.</summary>
        static (GH_Component, GH_Component, GH_Component) Panel()
        {
            // A closed 4 by 4 outline at height 3, its last point repeating the first.
            var outline = new PolylineCurve(new[] { new Point3d(0, 0, 3), new Point3d(4, 0, 3), new Point3d(4, 4, 3), new Point3d(0, 4, 3), new Point3d(0, 0, 3) });
            // The names tie the parts together: the thickness refers to material C30/37, and the
            // panel refers to thickness Slab200.
            return (L.Comp<ggNominateMaterial>("C30/37", 1), L.Comp<ggROBOTCreateProp2d>("Slab200", 0.2, "C30/37"), L.Comp<ggCreatePanel>("Slab200", 2, outline));
        }
    }
}
