/*
 * Builds small structural models through the Grasshopper components and checks what each leaves in
 * the shared model. Each test creates components with Comp, passing one component as another's
 * input to chain them (or using Wire to feed several into one input). It runs them together with
 * Solve, then reads outputs through One, Out and Errors, and reads the active model's data through
 * D. The asserted IDs start at 1, so each test counts on beginning with an empty model. Most tests
 * run inside `using (new Licensed())`. The last test sets the model and licence suppression itself
 * and restores them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.StructLoads;
using static ZenviNia.Tests.Licensed;

namespace ZenviNia.Tests
{
    /// <summary>
    /// The Grasshopper model-building jobs: each job's components placed in a document and solved, licensed
    /// ones behind the check (Licensed), reading the outputs and ggGHUtil.ActiveModel.
    /// </summary>
    public class GrasshopperJobTests
    {
        /// <summary>
        /// A property, not a field: it reads ggGHUtil.ActiveModel on every access, so it follows
        /// the model a test swaps in.
        /// </summary>
        static ModelData D => ggGHUtil.ActiveModel.Data;
        /// <summary>
        /// Two Node calls at the same point resolve to one node, because ggCreateOrFindNode returns
        /// an existing node found within tolerance.
        /// </summary>
        static GH_Component Node(double x, double y, double z) => Comp<ggCreateOrFindNode>(new Point3d(x, y, z));
        /// <summary>Wires several components' first outputs into one input (Licensed.Comp wires one).</summary>
        static T Wire<T>(T c, int input, params GH_Component[] ups) where T : GH_Component
        {
            // Every upstream's first output is added as another source of the same input, so
            // values arrive in the order of ups. GroupsListTheirMembers relies on this to list bar
            // 1 before bar 2.
            foreach (var up in ups) c.Params.Input[input].AddSource(up.Params.Output[0]);
            // Returning the component lets a wired component be passed inline as another
            // component's input.
            return c;
        }
        /// <summary>
        /// A closed 4 x 4 square at z = 3 whose last point repeats the first, five points in all.
        /// The panel test asserts a perimeter count of 5, so the closing point is kept.
        /// </summary>
        static readonly PolylineCurve Outline = new PolylineCurve(new[] { new Point3d(0, 0, 3), new Point3d(4, 0, 3), new Point3d(4, 4, 3), new Point3d(0, 4, 3), new Point3d(0, 0, 3) });

        [Fact]
        public void NodesAreFoundWithinToleranceElseCreated()
        {
            using (new Licensed())
            {
                var a = Node(0, 0, 3);
                // 3.0001 is 0.0001 from a's point, inside the tolerance, so this finds node 1
                // instead of creating node 2.
                var again = Comp<ggCreateOrFindNode>(new Point3d(0, 0, 3.0001));
                // Asks for ID 5. The assert below shows the asked ID is kept rather than the next
                // free number, which would be 2.
                var forced = Comp<ggCreateOrFindNode>(new Point3d(0, 0, 3), null, 5, -1.0);
                Solve(a, again, forced);
                Assert.Same(One<GH_Node>(a).Value, One<GH_Node>(again).Value);
                Assert.Equal(new[] { 1, 5 }, new[] { One<GH_Node>(a).Value.ID, One<GH_Node>(forced).Value.ID });
                // Stored points are scaled by mScaleFromCAD, so the input z of 3 is kept as 3 *
                // mScaleFromCAD.
                Assert.Equal(new Point3d(0, 0, 3 * GGRhino.GGRhino.mScaleFromCAD), D.RobotNodes[1].ModelPoint);
                // Node 1 is reached by two components, a creating it and again finding it, and
                // both count towards Reserved.
                Assert.Equal(2, D.RobotNodes[1].Reserved);
            }
        }

        [Fact]
        public void BarsJoinTheirNodesWithTheAttributesAndReleasesGiven()
        {
            using (new Licensed())
            {
                // The two trailing trues end up as the yy and zz releases checked at end 0 of the
                // bar.
                var release = Comp<ggRelease>("Pin", null, null, null, null, true, true);
                // The 0.1 offset along z is scaled like a point, as the assert on mOffsets shows.
                var atts = Comp<ggBeamAtts>(release, new Vector3d(0, 0, 0.1));
                var hinge = Comp<ggRobotCreateLinearRelease>("Hinge", true);
                // A second release with an existing name only warns, so the first Hinge's x flag
                // is what the model keeps.
                var sameName = Comp<ggRobotCreateLinearRelease>("Hinge");
                GH_Component n1 = Node(0, 0, 0), n2 = Node(0, 0, 3);
                // Bar 1 joins n1 and n2, which were created first and second, giving node indices
                // 1 and 2.
                var bar = Comp<ggCreateBeam>(1, n1, n2, null, null, atts);
                var fromPoints = Comp<ggCreateBeam>(1, new Point3d(0, 0, 3), new Point3d(4, 0, 3));   // the far end makes a node, the near one is found
                // Both ends on one node: the component reports "Duplicate Node IDs", gives no
                // output and stores no bar.
                var sameNode = Comp<ggCreateBeam>(1, n2, n2);
                Solve(release, atts, hinge, sameName, n1, n2, bar, fromPoints, sameNode);
                Assert.True(D.LinearReleases["Hinge"].x);
                Assert.Contains("Existing linear release with name Hinge", sameName.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
                RobotBar b = Assert.IsType<RobotBar>(One<GH_Beam>(bar).Value);
                Assert.Same(b, D.Bars[1]);
                Assert.Equal(new[] { 1, 2 }, b.NodeIndices);
                Assert.True(b.mRelease[0].yy && b.mRelease[0].zz);
                Assert.Equal(new Vector3d(0, 0, 0.1 * GGRhino.GGRhino.mScaleFromCAD), b.mOffsets[0]);
                // (0, 0, 3) is node 2's point, so it is found, while (4, 0, 3) is new and becomes
                // node 3, giving {2, 3}.
                Assert.Equal(new[] { 2, 3 }, ((RobotBar)One<GH_Beam>(fromPoints).Value).NodeIndices);
                Assert.Empty(Out(sameNode));
                Assert.Contains("Duplicate Node IDs", Errors(sameNode));
                Assert.Equal(3, D.RobotNodes[2].Reserved);    // its node holds the two bars and its own allocation, no more
            }
        }

        [Fact]
        public void BarsDecomposeIntoTheirPartsAndTransformIntoCopies()
        {
            using (new Licensed())
            {
                // A bar along world X from (0,0,0) to (4,0,0), so its local plane's X axis is
                // Vector3d.XAxis.
                var bar = Comp<ggCreateBeam>(1, Node(0, 0, 0), Node(4, 0, 0));
                var decompose = Comp<ggDecomposeBeam>(bar);
                var move = Comp<ggTransformStructure>(Transform.Translation(0, 5, 0), bar);
                Solve(bar, decompose, move);
                // Output 0 is the bar ID, outputs 2 and 3 the end nodes, and output 4 the local
                // plane.
                Assert.Equal(1, One<GH_Integer>(decompose).Value);
                Assert.Equal(new[] { 1, 2 }, new[] { One<GH_Node>(decompose, 2).Value.ID, One<GH_Node>(decompose, 3).Value.ID });
                Assert.Equal(Vector3d.XAxis, One<GH_Plane>(decompose, 4).Value.XAxis);
                // Translating by (0, 5, 0) makes a new bar, number 2, whose far end lands at (4,
                // 5, 0).
                var copy = (RobotBar)One<GH_Beam>(move).Value;
                Assert.Same(copy, D.Bars[2]);
                Assert.Equal(new Point3d(4, 5, 0), D.RobotNodes[copy.NodeIndices[1]].ModelPoint);
            }
        }

        [Fact]
        public void SupportsFixTheDirectionsOfTheirNodes()
        {
            using (new Licensed())
            {
                // The 2.0 becomes the spring's UZ elastic stiffness, read back as 2000 below.
                var dirParam = Comp<ggROBOTSupportDirParam>(0, 2.0);
                // Three trues make a support that fixes Z but leaves XX free, as the node's
                // restraint data shows.
                var pin = Comp<ggROBOTSupport>("Pin", true, true, true);
                var spring = Comp<ggROBOTSupport>("Spring", null, null, dirParam);
                // Pin is the first support created, so the node's SupportPropertyIndex is 1.
                var node = Comp<ggCreateOrFindNode>(new Point3d(0, 0, 0), pin);
                // A support on edges 0 and 2 of the pin still yields a single output item.
                var edge = Comp<ggCreateEdgeSupport>(pin, new object[] { 0, 2 });
                Solve(dirParam, pin, spring, node, edge);
                Assert.Equal(new[] { "Pin", "Spring" }, new[] { D.Supports[1].Name, D.Supports[2].Name });
                Assert.Equal(2000, ((RobotSupport)D.Supports[2]).mUZSupportCondition.mElasticStiffness);   // kN/m to N/m
                ROBOTNode n = D.RobotNodes[One<GH_Node>(node).Value.ID];
                Assert.Equal(1, n.SupportPropertyIndex);
                Assert.True(n.RestraintData.Z && !n.RestraintData.XX);
                Assert.Single(Out(edge));
            }
        }

        [Fact]
        public void RigidLinksTieSlavesToTheirMaster()
        {
            using (new Licensed())
            {
                var restraint = Comp<ggConstraint>(true, true, true);
                // The two nodes are created first and second, so the 1 and "2" asserted below are
                // their IDs.
                var link = Comp<ggCreateRigidLink>("Link", Node(0, 0, 0), Node(1, 0, 0), restraint);
                Solve(restraint, link);
                Assert.Same(D.Joints[1], One<GH_StructObj>(link).Value);
                Assert.Equal(1, D.Joints[1].cdf);
                Assert.Equal("2", D.Joints[1].LinkKey);
                Assert.True(D.Joints[1].cdg.X && D.Joints[1].cdg.Z && !D.Joints[1].cdg.XX);
            }
        }

        [Fact]
        public void MaterialsTakeTheNextNumberAndServeTheirSections()
        {
            using (new Licensed())
            {
                // The G argument is 0.0, so shear modulus is derived from E and ν.
                var concrete = Comp<ggCreateEIMaterial>("C30/37", "", 3.3e10, 0.2, 0.0, 2500.0, 1e-5, 0.0, 0.0, (int)StructMaterial.MaterialTypes.CONCRETE);
                // Given only a name, this material still takes the next number, 2.
                var steel = Comp<ggCreateEIMaterial>("S355");
                // The nominated material is stored third, after the two created ones, whatever its
                // second argument.
                var nominated = Comp<ggNominateMaterial>("C25/30", 2);
                var box = Comp<ggGenerateWeldedBox>(0.4, 0.2, 0.0, 0.01, 0.015);
                var rc = Comp<ggCreateRCBEAMSection>(box, "RC", concrete);
                // An RC section needs a concrete material. Given S355 it reports an error, so only
                // "RC" becomes section 1.
                var notConcrete = Comp<ggCreateRCBEAMSection>(box, "RC2", steel);
                Solve(concrete, steel, nominated, box, rc, notConcrete);
                Assert.Equal(new[] { "C30/37", "S355", "C25/30" }, Enumerable.Range(1, 3).Select(i => D.Materials[i].Name));
                // G = E / (2(1 + ν)) = 3.3e10 / (2 × 1.2) = 3.3e10 / 2.4 ≈ 1.375e10, compared to 3
                // decimals.
                Assert.Equal(3.3e10 / 2.4, D.Materials[1].G, 3);   // G 0: from E and ν
                Assert.Same(D.Materials[3], One<GH_StructMaterial>(nominated).Value);
                Assert.Equal(1, Assert.IsType<RobotRCBeamRect>(D.Sections[1]).mMatIndex);
                Assert.Contains("Material must be Concrete!", Errors(notConcrete));
                var saved = new GH_IO.Serialization.GH_Chunk("Item");   // a material read back from a file saves again
                // Write, read back into a fresh goo, then write again. The last Write returning
                // true shows the material read from a chunk is complete enough to save.
                One<GH_StructMaterial>(nominated).Write(saved);
                var read = new GH_StructMaterial();
                read.Read(saved);
                Assert.True(read.Write(new GH_IO.Serialization.GH_Chunk("Item")));
            }
        }

        [Fact]
        public void SectionsAreMadeFromProfileShapes()
        {
            using (new Licensed())
            {
                // The tee's depth of 0.3 is stored scaled by mScaleFromCAD, like node points.
                var tee = Comp<ggGenerateT>(0.3, 0.2, 0.01, 0.015);
                var box = Comp<ggGenerateWeldedBox>(0.4, 0.2, 0.0, 0.01, 0.015);
                var beam = Comp<ggCreateRCBEAMSection>(box, "B", "C30/37");
                var column = Comp<ggCreateRCCOLUMNSection>(box, "C", "C30/37");
                var timber = Comp<ggCreateTimberBEAMSection>(box, "T", "GL24");
                var cable = Comp<ggCreateCableSection>("K", "S355", 0.001, 0, 2, 100.0);
                // Same cable, but with a concrete material. It errors with "Material must be
                // Steel!" and makes no section, so it is absent from the names below.
                var concreteCable = Comp<ggCreateCableSection>("K2", new GH_StructMaterial(new StructMaterial(0, "C", 3e10, 0.2, 0, 2500, 0, 0, StructMaterial.MaterialTypes.CONCRETE)), 0.001, 0, 2, 100.0);
                var taper = Comp<ggCreateSectionPropNonPrismatic>("Taper", "C30/37", beam, column);
                var numeric = Comp<ggGenerateNumeric>("Explicit", "S355", 0.01, 1e-5, 2e-4, 1e-4);
                Solve(tee, box, beam, column, timber, cable, concreteCable, taper, numeric);
                var t = Assert.IsType<StructTapTeeProperties>(One<GH_StructProfileShape>(tee).Value);
                Assert.Equal(0.3 * GGRhino.GGRhino.mScaleFromCAD, t.Depth);
                // Profile shapes (tee, box) are not sections, so sections 1 to 6 are the six
                // accepted section components in solve order.
                Assert.Equal(new[] { "B", "C", "T", "K", "Taper", "Explicit" }, Enumerable.Range(1, 6).Select(i => D.Sections[i].Name));
                Assert.IsType<RobotRCBeamRect>(D.Sections[1]);
                // the timber rectangle goes to Robot with its depth as height and its width as breadth
                var robot = new RobotOM.RobotApplicationClass();
                try
                {
                    // Writes section 3, the timber one, into Robot as label number 1 under its
                    // name "T".
                    D.Sections[3].ApplyToLabel(robot.Project.Structure.Labels, 1);
                    var rect = ((RobotOM.RobotBarSectionData)robot.Project.Structure.Labels.Get(RobotOM.IRobotLabelType.I_LT_BAR_SECTION, "T").Data).Nonstd[0];
                    var wood = (StructRectProperties)D.Sections[3].mProperties;
                    // Robot's rectangle height must equal the timber depth and its breadth the
                    // width.
                    Assert.Equal((wood.Depth, wood.Width), (rect.GetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_H), rect.GetValue(RobotOM.IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_B)));
                    // Depth and width differ here, so a swapped pair would fail the assert above
                    // instead of passing by chance.
                    Assert.NotEqual(wood.Depth, wood.Width);
                }
                finally { robot.Project.Close(); }
                Assert.Empty(Out(concreteCable));
                Assert.Contains("Material must be Steel!", Errors(concreteCable));
            }
        }

        [Fact]
        public void ShellPropertiesCarryThicknessAndModifiers()
        {
            using (new Licensed())
            {
                // A modifier of 0.5. The orthotropic property keeps this same instance rather than
                // a copy.
                var mod = Comp<ggShellPropMod>(0.5);
                var slab = Comp<ggROBOTCreateProp2d>("Slab", 0.2, "C30/37");
                var ortho = Comp<ggCreateProp2dOrthotropic>("Ortho", 0.2, "C30/37", null, mod);
                Solve(mod, slab, ortho);
                Assert.Equal(new[] { "Slab", "Ortho" }, new[] { D.Profiles[1].Name, D.Profiles[2].Name });
                Assert.Equal(0.2, D.Profiles[1].mThickness);
                Assert.Same(One<GH_ShellPropMod>(mod).Value, ((Robot2dPropOrthotropic)D.Profiles[2]).Modifiers);
                // Looking a profile up by a name already held returns the existing profile, not a
                // new one.
                Assert.Same(D.Profiles[1], D.Profiles.establishByName("Slab"));
            }
        }

        [Fact]
        public void PanelsKeepTheirOutlineAndMeshingOptions()
        {
            using (new Licensed())
            {
                // Coons meshing options given to the panel are held by reference, as asserted
                // below.
                var coons = Comp<ggCreateCoonsMeshing>(0.5, 2, 3);
                // An edge release over edges 1 and 3 keeps that edge list as given.
                var edgeRelease = Comp<ggCreateEdgeRelease>(new GH_LinearRelease(new RobotLinearRelease("Hinge")), new object[] { 1, 3 });
                // Meshing options are the ninth input. The nulls in between leave the optional
                // inputs unset.
                var panel = Comp<ggCreatePanel>("Slab", 2, Outline, null, null, null, null, null, coons);
                Solve(coons, edgeRelease, panel);
                RobotPanel pan = One<GH_RobotPanel>(panel).Value;
                Assert.Same(pan, D.Panels[1]);
                Assert.Equal(5, pan.mPerimeter.Count);
                Assert.Same(One<GH_MeshingParameters>(coons).Value, pan.Meshing);
                Assert.Equal(new[] { 1, 3 }, One<GH_EdgeRelease>(edgeRelease).mEdges);
            }
        }

        [Fact]
        public void MeshFacesBecomeFiniteElementsOnSharedNodes()
        {
            using (new Licensed())
            {
                // The 0.001 z offset of vertex 6 is inside the 0.01 tolerance set at options, so
                // it merges with vertex 1's node. Face 1 (0,1,2,3) makes nodes 1 to 4. Face 2
                // (6,4,5,2) gives 2, then new 5 and 6, then 3, hence last node 6 and {2, 5, 6, 3}.
                var mesh = new Mesh();   // two quads on a shared edge, one corner given twice within the tolerance
                foreach (var v in new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), new Point3d(2, 0, 0), new Point3d(2, 1, 0), new Point3d(1, 0, 0.001) })
                    mesh.Vertices.Add(v);
                mesh.Faces.AddFace(0, 1, 2, 3); mesh.Faces.AddFace(6, 4, 5, 2);
                var slab = Comp<ggROBOTCreateProp2d>("Slab", 0.2, "C30/37");
                var options = Comp<ggFEGenOptions>(0.01, false, 1, 1);
                var fe = Comp<ggFEConvMesh>(slab, mesh, null, null, options);
                Solve(slab, options, fe);
                Assert.Equal(2, Out(fe).Count);
                Assert.Equal(6, D.RobotNodes.Last);
                Assert.Equal(new[] { 2, 5, 6, 3 }, D.Surfaces[2].cIndex);
            }
        }

        [Fact]
        public void RevolutionsKeepTheirProfileAndMakeASurface()
        {
            using (new Licensed())
            {
                // The profile is a vertical line at x = 1 from z 0 to 2, swept by π about the
                // world Z axis in 8 segments with property Slab.
                var lathe = Comp<ggCreateRevolve>(new PolylineCurve(new[] { new Point3d(1, 0, 0), new Point3d(1, 0, 2) }), Math.PI, new Line(0, 0, 0, 0, 0, 1), "Slab", 8);
                Solve(lathe);
                Surface s = ((StructLathe)D.SurfaceLoads[1]).Surface;
                // A half turn takes the profile's top point (1, 0, 2) to (-1, 0, 2), which is
                // where the surface's far corner must lie.
                Assert.True(s.PointAt(s.Domain(0).Max, s.Domain(1).Max).DistanceTo(new Point3d(-1, 0, 2)) < 1e-9);
                Assert.Single(Out(lathe));
            }
        }

        [Fact]
        public void GroupsListTheirMembers()
        {
            using (new Licensed())
            {
                GH_Component n1 = Node(0, 0, 0), n2 = Node(0, 0, 3);
                GH_Component c1 = Comp<ggCreateBeam>(1, n1, n2), c2 = Comp<ggCreateBeam>(1, n2, Node(4, 0, 3));
                // The list's element input is left null and filled by wiring both bars, so its
                // members are bars 1 and 2 in wiring order.
                var columns = Wire(Comp<ggCreateList>(null, "Columns"), 0, c1, c2);
                // An empty element list makes no group: no output, and Lists.Last stays at 1.
                var empty = Comp<ggCreateList>(new object[0], "Empty");
                Solve(c1, c2, columns, empty);
                Assert.Same(D.Lists[1], One<GH_List>(columns).Value);
                Assert.Equal(new[] { 1, 2 }, ggGHUtil.GetListElements(1).Select(o => o.ID));
                // An unknown list number gives an empty sequence rather than an exception.
                Assert.Empty(ggGHUtil.GetListElements(9));
                Assert.Empty(Out(empty));
                Assert.Equal(1, D.Lists.Last);
            }
        }

        [Fact]
        public void StoreysTakeTheFirstFreeNumber()
        {
            using (new Licensed())
            {
                // Created in order, so Ground takes storey 1 and Level 1 takes storey 2.
                GH_Component ground = Comp<ggCreateBuildingStorey>("Ground", 0.0), level = Comp<ggCreateBuildingStorey>("Level 1", 3.0);
                Solve(ground, level);
                Assert.Same(D.Stories[2], One<GH_Storey>(level).Value);
                Assert.Equal(("Level 1", 3.0), (D.Stories[2].Name, D.Stories[2].mElevation));
            }
        }

        [Fact]
        public void CombinationsTakeACaseNumberOfTheirOwn()
        {
            using (new Licensed())
            {
                GH_Component dead = Comp<ggLoadCase>("Dead", 1), live = Comp<ggLoadCase>("Live", 2), modal = Comp<ggLoadCaseModal>("Modal", 3);
                // The combination asks for number 2, already held by Live. Cases Dead and Live are
                // wired into input 2 alongside factors 1.35 and 1.5.
                var combo = Wire(Comp<ggLoadCombination>("ULS", 2, null, new object[] { 1.35, 1.5 }), 2, dead, live);
                // Converts the Dead case's loads to mass. The stored conversion keeps case 1.
                var mass = Comp<ggLoadToMassConversion>(dead);
                Solve(dead, live, modal, combo, mass);
                Assert.Equal(new[] { "Dead", "Live", "Modal" }, Enumerable.Range(1, 3).Select(i => D.LoadCases[i].Name));
                Assert.IsType<StructLoadCaseModal>(D.LoadCases[3]);
                var c = (StructLoadCaseCombination)One<GH_LoadCaseCombo>(combo).Value;
                Assert.Equal(4, c.ID);                                  // 2 is a case: the next free case number
                Assert.Same(c, D.LoadCaseCombinations[4]);
                Assert.True(D.LoadCases[4].crp);                        // its placeholder case
                Assert.Equal(1, Assert.IsType<LoadToMassConversion>(D.Loads[1]).CaseId);
            }
        }

        [Fact]
        public void NodeLoadsActOnTheirNodeInTheirCase()
        {
            using (new Licensed())
            {
                GH_Component live = Comp<ggLoadCase>("Live"), node = Node(0, 0, 3);
                // With no force or moment vector this load errors and is not stored, so force and
                // disp become loads 1 and 2.
                var nothing = Comp<ggLoadNode>(live, node);
                var force = Comp<ggLoadNode>(live, node, new Vector3d(10, 0, 0));
                var disp = Comp<brasatecLoadNodeDisp>(live, node, new Vector3d(0, 0, -0.01));
                Solve(live, node, nothing, force, disp);
                Assert.Contains("Force or moment vector should be defined!", Errors(nothing));
                Assert.Equal(new StructLoad[] { One<GH_StructLoad>(force).Value, One<GH_StructLoad>(disp).Value }, new[] { D.Loads[1], D.Loads[2] });
                Assert.IsType<StructLoadNode>(D.Loads[1]);
                // The list expression is the node's ID as text, "1", and the case is Live's number
                // 1.
                Assert.Equal(("1", 1), (D.Loads[2].ListExpression, D.Loads[2].CaseId));
            }
        }

        [Fact]
        public void BarLoadsActOnTheirBars()
        {
            using (new Licensed())
            {
                GH_Component live = Comp<ggLoadCase>("Live"), bar = Comp<ggCreateBeam>(1, Node(0, 0, 0), Node(4, 0, 0));
                var udl = Comp<ggLoadBeamUDL>(live, bar, new Vector3d(0, 0, -5));
                var point = Comp<ggLoadBeamConcentratedForce>(live, bar, new Vector3d(0, 0, -20), 0.5);
                // dilations in a millimetre document: an absolute one is a length, a relative one a strain
                var absolute = Comp<brasatecLoadBeamLackOfFit>(live, bar, 5.0);
                // With false, 0.002 is a relative strain and is kept as 0.002, untouched by the
                // scale.
                var relative = Comp<brasatecLoadBeamLackOfFit>(live, bar, 0.002, false);
                double scale = GGRhino.GGRhino.mScaleFromCAD;
                // mScaleFromCAD is shared static state. The finally block puts it back so later
                // tests keep their scale even if Solve throws.
                GGRhino.GGRhino.mScaleFromCAD = 0.001;
                try { Solve(live, bar, udl, point, absolute, relative); }
                finally { GGRhino.GGRhino.mScaleFromCAD = scale; }
                Assert.IsType<StructLoadBeamUDL>(D.Loads[1]);
                Assert.IsType<StructLoadBeamPoint>(D.Loads[2]);
                Assert.Equal(new[] { 0.005, 0.002 }, new[] { D.Loads[3].LoadValue, D.Loads[4].LoadValue });
                // Both bar loads act on "1", bar 1's ID, in case 1.
                Assert.All(new GH_Component[] { udl, point }, c => Assert.Equal(("1", 1), (One<GH_StructLoad>(c).Value.ListExpression, One<GH_StructLoad>(c).Value.CaseId)));
            }
        }

        [Fact]
        public void PanelLoadsActOnTheirPanel()
        {
            using (new Licensed())
            {
                GH_Component live = Comp<ggLoadCase>("Live"), panel = Comp<ggCreatePanel>("Slab", 2, Outline);
                var face = Comp<ggLoad2dFace>(live, panel, new Vector3d(0, 0, -2));
                // A face load given a list of nodes is refused with the panel error and stores
                // nothing.
                var notPanel = Comp<ggLoad2dFace>(live, Wire(Comp<ggCreateList>(null, "N"), 0, Node(0, 0, 0)), new Vector3d(0, 0, -2));
                Solve(live, panel, face, notPanel);
                var load = Assert.IsType<StructLoad2DFace>(D.Loads[1]);
                Assert.Same(load, One<GH_StructLoad>(face).Value);
                Assert.Equal(1, load.CaseId);
                Assert.Contains("Panels not recognized as panels or list of panels!", Errors(notPanel));
            }
        }

        [Fact]
        public void GravityActsOnAllOrOnAListOfElements()
        {
            using (new Licensed())
            {
                var live = Comp<ggLoadCase>("Live");
                // With no list, gravity acts on "ALL".
                var all = Comp<ggLoadGravity>(live);
                // A named list is written as its quoted name, "\"Columns\"", and the vector given
                // is kept as the gravity vector.
                var columns = Comp<ggLoadGravity>(live, Wire(Comp<ggCreateList>(null, "Columns"), 0, Comp<ggCreateBeam>(1, Node(0, 0, 0), Node(0, 0, 3))), 0.0, 0.0, -9.81);
                // A list of nodes is refused, because gravity needs an element list.
                var nodes = Comp<ggLoadGravity>(live, Wire(Comp<ggCreateList>(null, "Nodes"), 0, Node(4, 0, 0)));
                Solve(live, all, columns, nodes);
                Assert.Equal(("ALL", 1), (D.Loads[1].ListExpression, D.Loads[1].CaseId));
                Assert.Equal("\"Columns\"", D.Loads[2].ListExpression);
                Assert.Equal(new Vector3d(0, 0, -9.81), ((StructLoadGravity)One<GH_StructLoad>(columns).Value).GravityVector);
                Assert.Contains("List type must be of Elements!", Errors(nodes));
            }
        }

        [Fact]
        public void ResultSetsDecomposeIntoTheirValues()
        {
            // A node result set for nodes 1 and 2 with two vectors; its last vector argument, (0,
            // 0, -2), is the one output 6 gives back.
            var set = new ResultSetNode(new List<int> { 1, 2 }, "Live", "Displacement", "m", new List<Vector3d> { new Vector3d(0, 0, -1), new Vector3d(0, 0, -2) }, Vector3d.Zero, new Vector3d(0, 0, -2));
            var node = Comp<ggResultNodeDecompose>(new GH_ResultSetNode(set));
            var reaction = Comp<ggResultNodeReactionDecompose>(new GH_ResultNodeReaction(new ResultNodeReaction(3, "Live", "Reaction", "kN", new Vector3d(0, 0, 5), Vector3d.Zero)));
            Solve(node, reaction);
            // Output 0 gives back the node IDs, and output 4 the vectors, the last with Z of -2.
            Assert.Equal(new[] { 1, 2 }, Out(node).Cast<GH_Integer>().Select(g => g.Value));
            Assert.Equal(-2, Out(node, 4).Cast<GH_Vector>().Last().Value.Z);
            Assert.Equal(new Vector3d(0, 0, -2), One<GH_Vector>(node, 6).Value);
            Assert.Equal(3, One<GH_Integer>(reaction).Value);
            // Output 0 is the reaction's node 3, and output 4 its force with Z of 5.
            Assert.Equal(5, One<GH_Vector>(reaction, 4).Value.Z);
        }

        [Fact]
        public void ModelDecomposeListsWhatTheModelHolds()
        {
            using (new Licensed())
            {
                GH_Component bar = Comp<ggCreateBeam>(1, Node(0, 0, 0), Node(0, 0, 3)), live = Comp<ggLoadCase>("Live");
                var decompose = Comp<ggModelDecompose>();
                Solve(bar, live, decompose);
                // Output 1 lists the two nodes, output 2 the bar, and output 7 the load cases.
                Assert.Equal(2, Out(decompose, 1).Count);
                Assert.Same(D.Bars[1], One<GH_Beam>(decompose, 2).Value);
                Assert.Equal("Live", One<GH_LoadCase>(decompose, 7).Value.Name);
            }
        }

        [Fact]
        public void LicensedComponentsRunFromTheirStartShowTheRefusal()
        {
            // The plug-in is loaded and the model set by hand here, because this test runs outside
            // a Licensed scope.
            Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPlugin).Assembly);
            // Both static values are saved as a tuple and restored in the finally block, so later
            // tests see them unchanged.
            var saved = (ggGHUtil.ActiveModel, ggGHUtil.LicenseSuppression);
            ggGHUtil.ActiveModel = new StructureAnalysisModel();
            ggGHUtil.LicenseSuppression = true;    // no dialog: nobody is there to close it
            try
            {
                var node = Node(0, 0, 0);
                var lc = Comp<ggLoadCase>("Live");
                // The load case lc is both refused and the source of the node load. The node
                // component is not in this array and is expected to run.
                GH_Component[] licensed = { Comp<ggCreateBeam>(1, node, new Point3d(0, 0, 3)), Comp<ggCreateEIMaterial>("S355"), Comp<ggCreateBuildingStorey>("L1", 3.0), Comp<ggGenerateNumeric>("Explicit", "S355", 0.01, 1e-5, 2e-4, 1e-4), Comp<ggLoadNode>(lc, node, new Vector3d(1, 0, 0)), lc };
                Solve(licensed.Prepend(node).ToArray());
                // Only the node component produced output, and node 1 is its one entry in the
                // model.
                Assert.Single(Out(node));
                Assert.All(licensed, c => Assert.Contains("failed to initialise", Errors(c)));
                Assert.Equal(1, D.RobotNodes.Last);
                // Each refused component left its collection empty, so the Last values sum to 0.
                Assert.Equal(0, D.Bars.Last + D.Materials.Last + D.Stories.Last + D.Sections.Last + D.Loads.Last);
            }
            finally { (ggGHUtil.ActiveModel, ggGHUtil.LicenseSuppression) = saved; }
        }
    }
}
