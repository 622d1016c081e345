/*
 * Tests the two-way link between Karamba and IFC. A Karamba portal and a Karamba truss go to an
 * IFC structural analysis model, and through the export component to a ZenviNia model baked to
 * Robot. A ZenviNia portal set as the active model comes back out of the import component as
 * Karamba points, beams, supports, loads, sections and materials. Static builders make a fresh
 * model on each call, and most assertions trace a unit change across the link, such as kN to N or
 * cm² to m². Component runs sit inside a Licensed scope, while the refusal test runs outside one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Karamba.CrossSections;
using Karamba.Elements;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Karamba.GHopper.CrossSections;
using Karamba.GHopper.Elements;
using Karamba.GHopper.Loads;
using Karamba.GHopper.Materials;
using Karamba.GHopper.Models;
using Karamba.GHopper.Supports;
using Karamba.Loads;
using Karamba.Loads.Beam;
using Karamba.Materials;
using Karamba.Models;
using Karamba.Supports;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLoads;
using RobotBar = ZenviNia.Structure.ROBOT.RobotBar;
using K = Karamba.Geometry;

namespace ZenviNia.Tests
{
    /// <summary>The Karamba link: Karamba model to IFC and a ZenviNia model, IFC structural model to Karamba model.</summary>
    public class KarambaTests : IDisposable
    {
        // The export asks for a file name to write its IFC file to: no answer, no file.
        readonly System.IO.TextReader savedIn = Console.In;
        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor and Dispose wrap every
        /// test. Any read of a file name meets end of input at once.
        /// </summary>
        public KarambaTests() { Console.SetIn(new System.IO.StringReader("")); }
        /// <summary>
        /// Putting the saved reader back keeps the swap from reaching code that runs after the
        /// test.
        /// </summary>
        public void Dispose() { Console.SetIn(savedIn); }

        /// <summary>A Karamba portal (m, kN, cm): 4 nodes, 3 beams of one I section and material, 2 fixed supports, gravity, a node load and a beam load.</summary>
        static GH_Model KarambaPortal()
        {
            Model m = new Model();
            FemMaterial steel = new FemMaterial_Isotrop("Steel", "S235", 2.1e8, 8.1e7, 8.1e7, 78.5, 2.35e5, -2.35e5, FemMaterial.FlowHypothesis.von_Mises, 1.2e-5, Color.Empty);
            CroSec sec = new CroSec_I("HEA", "HEA200", "", Color.Empty, steel, 19, 20, 20, 1, 1, 0.65, 1.8, 0, 0);
            m.materials.Add(steel); m.crosecs.Add(sec);
            K.Point3[] pts = { new K.Point3(0, 0, 0), new K.Point3(0, 0, 3), new K.Point3(5, 0, 3), new K.Point3(5, 0, 0) };
            for (int i = 0; i < 4; i++) m.nodes.Add(new Karamba.Nodes.Node(i, pts[i]));
            // Beam i runs from node i to node i+1, so B0 is the left column, B1 the 5 m girder at
            // z 3 and B2 the right column. The line load below names B1.
            for (int i = 0; i < 3; i++) m.elems.Add(new ModelBeam { id = "B" + i, ind = i, crosec = sec, node_inds = new List<int> { i, i + 1 } });
            // Nodes 0 and 3 are the column bases, and six true entries fix every translation and
            // rotation.
            foreach (int n in new[] { 0, 3 }) m.supports.Add(new Support(n, Enumerable.Repeat(true, 6).ToList(), new K.Plane3(K.Point3.Zero, K.Vector3.XAxis, K.Vector3.YAxis)));
            // Slot 0 holds the gravity of LC0, a unit factor pointing down, which the IFC check
            // reads back as a self-weight Z of -1.
            m.gravities[0] = new GravityLoad(new K.Vector3(0, 0, -1), "LC0");
            // A 10 kN push along x at the top of the left column, which IFC carries as 10000 N.
            m.ploads.Add(new PointLoad(1, new K.Vector3(10, 0, 0), new K.Vector3(0, 0, 0), "LC0", false));
            // Equal values at positions 0 and 1 give a constant 5 kN/m over the whole girder,
            // pointing down.
            m.elems[1].Elem_loads.Add(new DistributedForce(new List<string> { "B1" }, new List<Guid>(), "LC0", LoadOrientation.global, new K.Vector3(0, 0, -1),
                new List<DistributedLoad.LoadPositionValue> { new DistributedLoad.LoadPositionValue(0, 5), new DistributedLoad.LoadPositionValue(1, 5) }));
            return new GH_Model(m);
        }

        [Fact]
        public void KarambaModelBecomesIfcDatabaseAndBehindTheLicenceAZenviNiaModel()
        {
            // What exportFromKaramba runs: the Karamba model to IFC (unguarded) ...
            DatabaseIfc db = ggKaramba.exportKaramba(KarambaPortal(), new ExportOptions { Compliant = false, IncludeFiniteElements = true });
            // Single throws if the export wrote no analysis model or more than one.
            IfcStructuralAnalysisModel sam = db.Objects.OfType<IfcStructuralAnalysisModel>().Single();
            // The analysis model reaches its nodes and members only through the groups that hold
            // them.
            var related = sam.IsGroupedBy.SelectMany(x => x.RelatedObjects).ToList();
            Assert.Equal(4, related.OfType<IfcStructuralPointConnection>().Count());
            // Only the two base nodes carry a support, so only they get an applied condition.
            Assert.Equal(2, related.OfType<IfcStructuralPointConnection>().Count(x => x.AppliedCondition != null));
            Assert.Equal(3, related.OfType<IfcStructuralCurveMember>().Count());
            IfcStructuralLoadCase lc = sam.LoadedBy.OfType<IfcStructuralLoadCase>().Single();
            Assert.Equal(-1, lc.SelfWeightVector.Z);
            var actions = lc.IsGroupedBy.SelectMany(x => x.RelatedObjects).OfType<IfcStructuralAction>().ToList();
            // 10 kN × 1000 = 10000 N.
            Assert.Equal(10000, ((IfcStructuralLoadSingleForce)actions.OfType<IfcStructuralPointAction>().Single().AppliedLoad).ForceX);
            // 5 kN/m times the direction's -1, in N/m: -5000.
            Assert.Equal(-5000, ((IfcStructuralLoadLinearForce)actions.OfType<IfcStructuralCurveAction>().Single().AppliedLoad).LinearForce.Z);

            // ... and the export component behind the licence check: BakeFromIFC makes it a ZenviNia model and bakes that to Robot.
            using (new Licensed())
            {
                // The component gets true and a fresh portal as its inputs, and its first output
                // reports the run.
                var export = Licensed.Comp<ggGHExportKaramba>(true, KarambaPortal());
                Licensed.Solve(export);
                Assert.Equal("Succeeded", Licensed.One<Grasshopper.Kernel.Types.GH_String>(export).Value);
            }
            // This Robot application is what the component baked into, and the test reads its
            // project back.
            var robot = new RobotOM.RobotApplicationClass();
            StructureAnalysisModel model = new StructureAnalysisModel();
            // Data holds the baked nodes, bars, sections and loads only after this load returns
            // true.
            Assert.True(model.LoadRobotProject(""));
            ModelData d = model.Data;
            var nodes = d.RobotNodes.ToList();
            var bars = d.Bars.ToList();
            Assert.Equal(4, nodes.Count);
            // X and ZZ together mark a fixed base, and both bases must have them.
            Assert.Equal(2, nodes.Count(x => x.Restraint != null && x.Restraint.X && x.Restraint.ZZ));
            Assert.Equal(3, bars.Count);
            // A bar names its section through PropID, the key into Sections.
            Assert.Equal("HEA200", d.Sections[bars[0].PropID].Name);
            Assert.Equal("S235", robot.Project.Structure.Bars.Get(1).GetLabelName(RobotOM.IRobotLabelType.I_LT_MATERIAL));
            var mat = (RobotOM.RobotMaterialData)robot.Project.Structure.Labels.Get(RobotOM.IRobotLabelType.I_LT_MATERIAL, "S235").Data;
            // 2.1e8 kN/m² × 1000 = 2.1e11 N/m².
            Assert.Equal(2.1e11, mat.E);
            Assert.Equal(78.5 * 1000, mat.RO, 6); // 78.5 kN/m³: the model's kg/m³ baked back as a unit weight
            var loads = d.Loads.ToList();
            Assert.Equal(10000, loads.OfType<StructLoadNode>().Single().Load.X);
            Assert.Equal(-5000, loads.OfType<StructLoadBeamUDL>().Single().Direction.Z);
            // Load case 1 keeps the Karamba name LC0.
            Assert.Equal("LC0", d.LoadCases[1].Name);
            // Closing the project keeps this one from reaching the next test.
            robot.Project.Close();
        }

        [Fact]
        public void ExportComponentFindsKarambaAndShowsTheRefusal()
        {
            // Loads the plugin from the assembly that holds ggPlugin before the component is built
            // and solved.
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            var c = new ggGHExportKaramba();
            ((Param_Boolean)c.Params.Input[0]).SetPersistentData(true);
            ((Param_GenericObject)c.Params.Input[1]).SetPersistentData(KarambaPortal());
            // The component has to sit in a document so that OnPingDocument returns one to solve.
            new GH_Document().AddObject(c, false);
            c.OnPingDocument().NewSolution(false);
            string refusal = "";
            // Outside a Licensed scope, validation fails, and Validate writes the refusal text to
            // its ref argument.
            Assert.NotEqual(LicenseManager.VALIDATE.VALID, LicenseManager.Instance.Validate(ref refusal));
            // the stand-in passes the Karamba detection (Guid and 3.1 release), so the log is the licence's refusal
            Assert.Equal(refusal, c.Params.Output[0].VolatileData.AllData(true).Single().ToString());
            Assert.NotNull(c.mKarambaModel); // kept for the component's IFC menu
        }

        /// <summary>A ZenviNia portal: 4 nodes, 3 bars of one section in S355, 2 fixed supports, one case with a node load and a bar load.</summary>
        static StructureAnalysisModel ZenviNiaPortal()
        {
            // ZenviNia units: N, m, Pa and kg/m³.
            StructureAnalysisModel m = new StructureAnalysisModel();
            ModelData d = m.Data;
            // Each material, section, bar and load gets its index from NextIndex(1) on its own
            // collection before it is added.
            StructMaterial steel = new StructMaterialElasticIso(d.Materials.NextIndex(1), "S355", 2.1e11, 0.3, 8.1e10, 7850, 1.2e-5, 0);
            d.Materials.Add(steel);
            // a section given by its properties: written to IFC as a plain profile with Pset_ProfileMechanical
            RobotSect sec = new RobotSect(d.Sections.NextIndex(1), "P80", steel) { mMatIndex = steel.Index, mProperties = new StructBaseProperties("P80", 0.08, 1.07e-3, 2.7e-4, 7.3e-4, 0.067, 0.067) };
            d.Sections.Add(sec);
            Point3d[] pts = { new Point3d(0, 0, 0), new Point3d(0, 0, 3), new Point3d(5, 0, 3), new Point3d(5, 0, 0) };
            // The nodes come back in point order, so n[0] and n[3] are the bases and n[1] is the
            // top of the left column.
            ROBOTNode[] n = pts.Select(p => d.GetOrAddRobotNode(p)).ToArray();
            // Both bases share one restraint object, with all six directions fixed.
            n[0].Restraint = n[3].Restraint = new StructNodeRestraint(true, true, true, true, true, true);
            // Each bar joins consecutive nodes by their Ids and uses the section by its index.
            for (int i = 0; i < 3; i++) d.AddBar(new RobotBar(d.Bars.NextIndex(1), sec.Index, n[i].Id, n[i + 1].Id));
            d.LoadCases.Add(new StructLoadCase(1, "Live", StructLoadCase.TYPE.PERMANENT, StructLoadCase.NATURE.LINEAR));
            StructLoad[] loads = { new StructLoadNode(n[1].Id, 1, 0, new Vector3d(10000, 0, 0), Vector3d.Zero), new StructLoadBeamUDL("2", 1, true, false, new Vector3d(0, 0, -5000)) };
            // Each load takes the next free load index as its ID before it is added.
            foreach (StructLoad l in loads) { l.ID = d.Loads.NextIndex(1); d.Loads.Add(l); }
            return m;
        }

        [Fact]
        public void IfcStructuralModelBecomesKarambaModel()
        {
            // The import component behind the licence check: the active model as an IFC structural model, then to Karamba.
            using (new Licensed())
            {
                // The import component converts whatever model is set as active, so this set must
                // come before the solve.
                ggGHUtil.ActiveModel = ZenviNiaPortal();
                var import = Licensed.Comp<ggGHImportKaramba>(true);
                Licensed.Solve(import);
                // Output 0 holds the node points, and the other outputs index into this list by
                // node_ind.
                var points = Licensed.Out(import).Select(x => ((Grasshopper.Kernel.Types.GH_Point)x).Value).ToList();
                Assert.Equal(4, points.Count);
                var beams = Licensed.Out(import, 1).Select(x => (BuilderBeam)((GH_Element)x).Value).ToList();
                Assert.Equal(3, beams.Count);
                // Two columns of 3 m and a girder of 5 m, sorted so that the order of the beams
                // does not matter.
                Assert.Equal(new[] { 3.0, 3, 5 }, beams.Select(b => points[b.node_inds[0]].DistanceTo(points[b.node_inds[1]])).OrderBy(x => x));
                var supports = Licensed.Out(import, 2).Select(x => ((GH_Support)x).Value).ToList();
                Assert.Equal(2, supports.Count);
                // Both supports fix all six directions and sit on the bases at z 0.
                Assert.All(supports, x => { Assert.True(x.Condition.All(c => c)); Assert.Equal(0, points[x.node_ind].Z); });
                Assert.Equal(800, ((CroSec_Beam)Licensed.One<GH_CrossSection>(import, 4).Value).A, 6); // from Pset_ProfileMechanical, 0.08 m² in cm²
                // 2.1e11 Pa / 1000 = 2.1e8 kN/m².
                Assert.Equal(2.1e8, ((FemMaterial_Isotrop)Licensed.One<GH_FemMaterial>(import, 5).Value)._E);
                // -5000 N/m / 1000 = -5 kN/m.
                Assert.Equal(-5, Licensed.Out(import, 3).Select(x => ((GH_Load)x).Value).OfType<DistributedForce>().Single().Direction.Z); // IFC4 CONST curve action
            }
        }

        /// <summary>A truss in Karamba's units (m, kN, sections in cm): RHS 20x10x0.8 chords B1-B3, CHS 11.4x0.6 diagonals B4-B7, a pin and a roller,
        /// gravity, a node load and a line load in LC0, a second line load in LC1.</summary>
        static GH_Model KarambaTruss()
        {
            Model m = new Model();
            FemMaterial steel = new FemMaterial_Isotrop("Steel", "S235", 2.1e8, 8.1e7, 8.1e7, 78.5, 2.35e5, -2.35e5, FemMaterial.FlowHypothesis.von_Mises, 1.2e-5, Color.Empty);
            // RHS: 20 cm by 10 cm with 0.8 cm walls. CHS: 11.4 cm across with a 0.6 cm wall.
            CroSec rhs = new CroSec_Box("RHS", "RHS200x100x8", "", Color.Empty, steel, 20, 10, 10, 0.8, 0.8, 0.8, 0, -1), chs = new CroSec_Circle("CHS", "CHS114x6", "", Color.Empty, steel, 11.4, 0.6);
            m.materials.Add(steel); m.crosecs.Add(rhs); m.crosecs.Add(chs);
            // The bottom chord is nodes 0 to 2 at x 0, 4 and 8 on z 0. The top nodes 3 and 4 sit
            // at x 2 and 6 on z 2.
            K.Point3[] pts = { new K.Point3(0, 0, 0), new K.Point3(4, 0, 0), new K.Point3(8, 0, 0), new K.Point3(2, 0, 2), new K.Point3(6, 0, 2) };
            for (int i = 0; i < 5; i++) m.nodes.Add(new Karamba.Nodes.Node(i, pts[i]));
            // Row i holds the end nodes of element B(i+1): B1 and B2 form the bottom chord, B3 the
            // top chord, and B4 to B7 the diagonals.
            int[,] ends = { { 0, 1 }, { 1, 2 }, { 3, 4 }, { 0, 3 }, { 3, 1 }, { 1, 4 }, { 4, 2 } };
            for (int i = 0; i < 7; i++)
            {
                // The first three elements are RHS beams and the rest are CHS trusses, which the
                // IFC export writes as pin-joined members.
                ModelElement e = i < 3 ? (ModelElement)new ModelBeam() : new ModelTruss();
                e.id = "B" + (i + 1); e.ind = i; e.crosec = i < 3 ? rhs : chs; e.node_inds = new List<int> { ends[i, 0], ends[i, 1] };
                m.elems.Add(e);
            }
            // Node 0 is a pin: translations fixed, rotations free.
            m.supports.Add(new Support(0, new List<bool> { true, true, true, false, false, false }, new K.Plane3(K.Point3.Zero, K.Vector3.XAxis, K.Vector3.YAxis)));
            // Node 2 is a roller, free along x.
            m.supports.Add(new Support(2, new List<bool> { false, true, true, false, false, false }, new K.Plane3(K.Point3.Zero, K.Vector3.XAxis, K.Vector3.YAxis)));
            m.gravities[0] = new GravityLoad(new K.Vector3(0, 0, -1), "LC0");
            m.ploads.Add(new PointLoad(3, new K.Vector3(0, 0, -20), new K.Vector3(0, 0, 0), "LC0", false));
            // Each tuple is element index, case and kN/m: B3 carries 5 in LC0 and B1 carries 2 in
            // LC1.
            foreach (var (elem, lc, q) in new[] { (2, "LC0", 5.0), (0, "LC1", 2.0) })
                m.elems[elem].Elem_loads.Add(new DistributedForce(new List<string> { m.elems[elem].id }, new List<Guid>(), lc, LoadOrientation.global, new K.Vector3(0, 0, -1),
                    new List<DistributedLoad.LoadPositionValue> { new DistributedLoad.LoadPositionValue(0, q), new DistributedLoad.LoadPositionValue(1, q) }));
            return new GH_Model(m);
        }

        [Fact]
        public void KarambaModelExportedAndImportedBackKeepsSectionSizesLoadsAndElementIds()
        {
            GH_Model karamba = KarambaTruss();
            Model km = (Model)karamba.Value;
            // The Robot application is saved here so it can be put back after the component's run.
            var app = ggGHUtil.RobotApplication;
            using (new Licensed())
            {
                // The export component: Karamba model -> IFC -> ZenviNia model baked to Robot, sections in metres
                var export = Licensed.Comp<ggGHExportKaramba>(true, karamba, true, true);
                Licensed.Solve(export);
                Assert.Equal("Succeeded", Licensed.Out(export).Single().ToString());
                var labels = ggGHUtil.RobotApplication.Project.Structure.Labels;
                // Robot keeps the sections under their Karamba names.
                var rhs = (RobotOM.RobotBarSectionData)labels.Get(RobotOM.IRobotLabelType.I_LT_BAR_SECTION, "RHS200x100x8").Data;
                var chs = (RobotOM.RobotBarSectionData)labels.Get(RobotOM.IRobotLabelType.I_LT_BAR_SECTION, "CHS114x6").Data;
                // The project is closed and the application restored before any assert, so a
                // failing assert leaves neither open nor swapped.
                ggGHUtil.RobotApplication.Project.Close(); ggGHUtil.RobotApplication = app;
                // 10 cm and 20 cm become 0.1 m and 0.2 m. Rounding to 9 digits absorbs floating
                // error.
                Assert.Equal(new[] { 0.1, 0.2 }, rhs.Nonstd[0].Values.Values.Select(x => Math.Round(x, 9)));
                // 20×10 − 18.4×8.4 = 200 − 154.56 = 45.44 cm², which is 45.44e-4 m².
                Assert.Equal(45.44e-4, rhs.GetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_AX), 9); // cm² to m²
                // (10·20³ − 8.4·18.4³)/12 = (80000 − 52327.83)/12 ≈ 2306.0139 cm⁴.
                Assert.Equal(2306.0138667e-8, rhs.GetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_IY), 12); // cm⁴ to m⁴
                // 11.4 cm and 0.6 cm become 0.114 m and 0.006 m.
                Assert.Equal(new[] { 0.114, 0.006 }, chs.Nonstd[0].Values.Values.Select(x => Math.Round(x, 9)));
            }
            // Back: the same IFC structural model (the component's IFC export) to Karamba as the import component converts it.
            km.elems[1].Elem_loads.Add(new ConcentratedForce(new List<string> { "B2" }, "LC1", 0.25, new K.Vector3(0, 0, -10)));
            DatabaseIfc db = ggKaramba.exportKaramba(karamba, new ExportOptions { Compliant = false, IncludeFiniteElements = true });
            // the diagonals are trusses: both ends pinned, all translations fixed and the rotations free
            var trussEnds = db.Objects.OfType<IfcRelConnectsStructuralMember>().Where(r => (r.mRelatingStructuralMember as IfcStructuralCurveMember)?.PredefinedType == IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER).Select(r => (IfcBoundaryNodeCondition)r.AppliedCondition).ToList();
            // Four diagonals with two ends each give 8 connections.
            Assert.Equal(8, trussEnds.Count);
            Assert.All(trussEnds, c => Assert.Equal(new[] { true, true, true, false, false, false }, new IfcStiffnessSelect[] { c.TranslationalStiffnessX, c.TranslationalStiffnessY, c.TranslationalStiffnessZ, c.RotationalStiffnessX, c.RotationalStiffnessY, c.RotationalStiffnessZ }.Select(x => x.Rigid)));
            // Calls the importer directly on the analysis model, without the component.
            ggKarambaModel k = ggKaramba.importKarambaIFC(db.Objects.OfType<IfcStructuralAnalysisModel>().Single());
            // Element ids come back in the same order.
            Assert.Equal(km.elems.Select(e => e.id), k.mElements.Select(x => ((GH_Element)x).Value.id));
            var secs = k.mSections.Select(x => (CroSec_Beam)((GH_CrossSection)x).Value).ToList();
            // Sections come back in Karamba order, RHS first and then CHS.
            var box = (CroSec_Box)secs[0]; var tube = (CroSec_Circle)secs[1];
            Assert.Equal(new[] { 20, 10, 0.8 }, new[] { box._height, box.uf_width, box.uf_thick }.Select(x => Math.Round(x, 9)));
            Assert.Equal(new[] { 11.4, 0.6 }, new[] { tube.getHeight(), tube.getThickness() }.Select(x => Math.Round(x, 9)));
            for (int i = 0; i < 2; i++)
            {
                // Properties are compared to 6 decimals, with null read as 0.
                Assert.Equal(km.crosecs[i].props.Select(x => Math.Round(x ?? 0, 6)), secs[i].props.Select(x => Math.Round(x ?? 0, 6)));
                Assert.Equal(km.crosecs[i].name, secs[i].name);
            }
            // The RHS section lists the three chord elements that use it.
            Assert.Equal(new[] { "B1", "B2", "B3" }, secs[0].elemIds);
            // a line load is its values times its direction, on the same element in the same case
            var lines = k.mLoads.Select(x => ((GH_Load)x).Value).OfType<DistributedForce>().ToList();
            // The direction's Z of -1 times the values 5 and 2 gives -5 and -2.
            Assert.Equal(new[] { "LC0 B3 -5 -5", "LC1 B1 -2 -2" }, lines.Select(d => $"{d.LcName} {d.ElementIds.Single()} {d.Direction.Z * d.Values[0]} {d.Direction.Z * d.Values[1]}"));
            var point = k.mLoads.Select(x => ((GH_Load)x).Value).OfType<ConcentratedForce>().Single();
            // The position of 0.25 along B2 and the -10 kN survive the round trip.
            Assert.Equal("LC1 B2 0.25 -10", $"{point.LcName} {point.ElementIds.Single()} {point.Position} {point.Values.Z}");
            // a model in centimetres goes to the file in metres, each member's z axis across it
            var units = Karamba.Utilities.UnitsConversionFactory.Conv(); var length = units.base_length;
            // Lengths switch to cm only for this export, and finally restores the original unit
            // for the code that follows.
            units.base_length = new Karamba.Utilities.UnitConversion("cm", 0.01);
            try { db = ggKaramba.exportKaramba(karamba, new ExportOptions { Compliant = false }); }
            finally { units.base_length = length; }
            // For all 7 members, the product of the axis line direction and the member's z axis is
            // near zero.
            Assert.Equal(7, db.Objects.OfType<IfcStructuralCurveMember>().Count(m => Math.Abs(m.AxisLine().Direction * m.Axis.Vector) < 1e-12));
        }
    }
}
