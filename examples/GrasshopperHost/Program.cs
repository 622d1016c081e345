using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace GrasshopperHost
{
    /// <summary>
    /// Does Grasshopper's part: loads the Rhino plug-ins as Rhino would, loads ggGH through the component
    /// server (its GH_AssemblyPriority runs), places components in a document, wires them, sets their inputs,
    /// solves and prints every output and runtime message. Licensed components show the licence refusal.
    /// </summary>
    static class Program
    {
        static readonly List<GH_Component> Placed = new List<GH_Component>();
        static GH_Document Doc;

        static int Main()
        {
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            foreach (string name in new[] { "ggRhinoCommon.dll", "ggRhinoRobot.dll" })
            {
                var plugIn = Rhino.PlugIns.PlugIn.LoadPlugIn(Assembly.LoadFrom(Path.Combine(dir, name)));
                Console.WriteLine("Loaded " + name + ": " + (plugIn == null ? "no plug-in" : plugIn.GetType().FullName));
            }
            var robot = Rhino.PlugIns.PlugIn.GetPlugInInfo(new Guid("00982C9D-B46B-4b4a-A88F-52E9C00E1071"));
            Console.WriteLine("Rhino plug-in 00982C9D (ggGH's companion): " + (robot != null && robot.IsLoaded ? "loaded" : "not loaded"));
            var server = Instances.ComponentServer;
            server.LoadingException += (t, e) => Console.WriteLine("Loading " + t + " failed: " + e.Message);
            server.LoadAssembly(Assembly.LoadFrom(Path.Combine(dir, "ggGH.dll")));
            Console.WriteLine("Loaded ggGH.dll: " + server.ObjectProxies.Count + " object types");
            // No one is at the screen to close the licence warning: tick "Suppress License Warnings" as a user
            // would (the refusal itself still stands and shows as each licensed component's runtime message).
            ZenviNia.ggGHUtil.LicenseSuppression = true;
            Doc = Instances.DocumentServer.AddNewDocument();

            // A portal frame: two columns and a beam, pinned at the feet.
            var dirParam = Add("ggROBOTSupportDirParam", 1, 0.0);
            var support = Add("ggROBOTSupport", "Pin", dirParam, dirParam, dirParam);
            Add("ggCreateEdgeSupport", support, new object[] { 0, 1 });
            var n1 = Add("ggCreateOrFindNode", new Point3d(0, 0, 0), support);
            var n2 = Add("ggCreateOrFindNode", new Point3d(0, 0, 3));
            var n3 = Add("ggCreateOrFindNode", new Point3d(4, 0, 3));
            var n4 = Add("ggCreateOrFindNode", new Point3d(4, 0, 0), support);
            Add("ggCreateOrFindNode", new Point3d(4, 0, 0.0001));   // found again: the existing node 4
            Add("ggCreateEIMaterial", "S355", "steel");
            Add("ggCreateTimberMaterial", "C24", "timber", 11e9, 0.3, 0.69e9, 420.0);
            Add("ggNominateMaterial", "C30/37", 1);
            var box = Add("ggGenerateWeldedBox", 0.4, 0.2, 0.0, 0.01, 0.015);
            var tee = Add("ggGenerateT", 0.3, 0.2, 0.01, 0.015);
            var section = Add("ggCreateRCBEAMSection", box, "RC400x200", "C30/37");
            var column = Add("ggCreateRCCOLUMNSection", box, "RCC400x200", "C30/37");
            Add("ggCreateTimberBEAMSection", box, "GL400x200", "C24");
            Add("ggCreateCableSection", "Cable", "S355", 0.001, 0, 2, 0.0);
            Add("ggCreateSectionPropNonPrismatic", "Taper", "C30/37", section, column);
            Add("ggGenerateNumeric", "Explicit", "S355", 0.01, 1e-5, 2e-4, 1e-4);
            Add("ggCreateSectionProperty", tee, "T300", "S355");
            Add("ggNominateSectionProperty", "IPE 300");
            var release = Add("ggRelease", "Pinned", null, null, null, null, true, true);
            Add("ggBarRelease", "Pinned end", null, null, null, null, null, null, null, null, null, null, true, true);
            var hinge = Add("ggRobotCreateLinearRelease", "Hinge");
            var atts = Add("ggBeamAtts", release);
            var b1 = Add("ggCreateBeam", section, n1, n2);
            var b2 = Add("ggCreateBeam", section, n2, n3, null, 0.0, atts);
            var b3 = Add("ggCreateBeam", section, n3, n4);
            Add("ggCreateBeam", section, n2, n2);                     // both ends on one node (the licence check comes first)
            Add("ggDecomposeBeam", b2);
            Add("ggTransformStructure", Transform.Translation(0, 5, 0), b2);
            var restraint = Add("ggConstraint", true, true, true, false, false, false);
            Add("ggCreateRigidLink", "Link", n2, new object[] { n3 }, restraint);
            // Slab (naming its thickness, as with a template model), cladding and meshes.
            var slabOutline = new PolylineCurve(new[] { new Point3d(0, 0, 3), new Point3d(4, 0, 3), new Point3d(4, 4, 3), new Point3d(0, 4, 3), new Point3d(0, 0, 3) });
            var thickness = Add("ggROBOTCreateProp2d", "Slab200", 0.2, "C30/37");
            Add("ggCreateProp2dOrthotropic", "Ortho", 0.2, "C30/37", new Vector3d(1, 0, 0));
            Add("ggCreateProp2dHollowCore", "HC", "C30/37", 0.2, 1.2, 0.15, 0.15, 0.0);
            Add("ggNominateThicknessProperty", "TH30");
            Add("ggShellPropMod");
            var meshing = Add("ggCreateCoonsMeshing", 0.5);
            Add("ggCreateDelaunayMeshing", 0.5);
            Add("ggCreateEdgeRelease", hinge, new object[] { 0 });
            var panel = Add("ggCreatePanel", "Slab200", 2, slabOutline, null, null, null, null, null, meshing);
            Add("ggCreateCladding", new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 0, 3), new Point3d(0, 0, 3), new Point3d(0, 0, 0) }));
            var mesh = new Mesh();
            foreach (var v in new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0) }) mesh.Vertices.Add(v);
            mesh.Faces.AddFace(0, 1, 2, 3);
            var feOptions = Add("ggFEGenOptions");
            Add("ggFEConvMesh", new object[] { thickness }, mesh, null, null, feOptions);
            Add("ggFEConvMeshPanel", thickness, mesh);
            Add("ggFEMeshBrep", thickness, Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), 0.001), 0.5);
            Add("ggCreateRevolve", new PolylineCurve(new[] { new Point3d(1, 0, 0), new Point3d(1, 0, 2) }), Math.PI, new Line(0, 0, 0, 0, 0, 1), "Slab200", 8);
            Add("ggCreateList", new object[] { b1, b3 }, "Columns");
            Add("ggCreateList", new object[0], "Empty");
            Add("ggCreateBuildingStorey", "Level 1", 3.0);
            // Cases and loads.
            var dead = Add("ggLoadCase", "Dead", 1, 0, 0);
            var live = Add("ggLoadCase", "Live", 2, 1, 0);
            Add("ggLoadCaseModal", "Modal", 3);
            Add("ggLoadCaseFootfall", "Footfall", 4);
            Add("ggLoadCombination", "ULS", 10, new object[] { dead, live }, new object[] { 1.35, 1.5 });
            Add("ggLoadToMassConversion", dead);
            Add("ggLoadNode", live, n2, new Vector3d(10, 0, 0));
            Add("brasatecLoadNodeDisp", live, n1, new Vector3d(0, 0, -0.01));
            Add("ggLoadBeamUDL", live, b2, new Vector3d(0, 0, -5));
            Add("ggLoadBeamPatch", live, b2, 0.0, new Vector3d(0, 0, -5), 2.0);
            Add("ggLoadBeamConcentratedForce", live, b2, new Vector3d(0, 0, -20), 0.5);
            Add("ggLoadBeamConcentratedMoment", live, b2, new Vector3d(0, 5, 0), 0.5);
            Add("ggLoadBeamUniformMoment", live, b2, new Vector3d(0, 1, 0));
            Add("brasatecLoadBeamLackOfFit", live, b2, 0.001);
            Add("ggLoad2dFace", live, panel, new Vector3d(0, 0, -2));
            Add("ggLoad2dContour", live, slabOutline, new Vector3d(0, 0, -1));
            Add("ggLoad2dContourThreePoint", live, slabOutline, new Vector3d(0, 0, -1), new Vector3d(0, 0, -2), new Vector3d(0, 0, -3));
            Add("ggLoadFaceLine", live, panel, new Point3d(0, 2, 3), new Vector3d(0, 0, -1), new Point3d(4, 2, 3));
            Add("ggLoadFace3Point", live, panel, new Point3d(0, 0, 3), new Vector3d(0, 0, -1), new Point3d(4, 0, 3), null, new Point3d(0, 4, 3));
            Add("ggLoadGravity", dead);
            // The model as it stands, and a result set taken apart (no analysis ran: no result set arrives).
            Add("ggModelDecompose");
            Add("ggResultNodeDecompose");

            // Robot and IFC jobs: bake (its button is not pressed here), analyse with a query, the file
            // conversions; each stops at the licence check.
            Add("ggBakeModelRobot");
            var query = Add("ggQueryNodeDisp", new object[] { n2 }, new object[] { dead });
            string rtd = Path.Combine(Path.GetTempPath(), "GrasshopperHost.rtd"), ifc = Path.ChangeExtension(rtd, ".ifc");
            Add("ggSolve", true, true, null, rtd, new object[] { query });
            Add("ggSolveWithoutBake", true, rtd, new object[] { query });
            Add("ggStreamBakeIfc", true, true, ifc);
            // An IFC structural model to convert from: the Karamba link's export of a small portal frame.
            ZenviNia.ggKaramba.exportKaramba(new Karamba.GHopper.Models.GH_Model(KarambaSteps.Portal()), new ZenviNia.Structure.ExportOptions { IFC4 = true }).WriteFile(ifc);
            Add("ggConvertToIfc", true, rtd, true, ifc);
            Add("ggConvertIfcToDatabase", true, ifc);
            Add("ggConvertFromIfc", true, ifc, null, false, rtd);

            Doc.NewSolution(true);
            foreach (var c in Placed)
                Print(c);
            Instances.DocumentServer.RemoveDocument(Doc);
            KarambaSteps.Run();
            return 0;
        }

        /// <summary>
        /// Places a component (by its class name) and sets its inputs in order: null leaves an input as it is,
        /// a component or parameter is wired in as a source, an array gives a list, anything else is persistent data.
        /// </summary>
        static GH_Component Add(string type, params object[] inputs)
        {
            var proxy = Instances.ComponentServer.ObjectProxies.First(p => p.Type.Name == type);
            var c = (GH_Component)proxy.CreateInstance();
            c.NewInstanceGuid();
            for (int i = 0; i < inputs.Length; i++)
            {
                IGH_Param p = c.Params.Input[i];
                object v = inputs[i];
                var values = v as object[] ?? new[] { v };
                if (v == null)
                    continue;
                if (values.Length > 0 && values.All(x => x is GH_Component || x is IGH_Param))
                    foreach (var x in values)
                        p.AddSource(x as IGH_Param ?? ((GH_Component)x).Params.Output[0]);
                else
                    p.GetType().GetMethod("SetPersistentData", new[] { typeof(object[]) }).Invoke(p, new object[] { values });
            }
            Doc.AddObject(c, false);
            Placed.Add(c);
            return c;
        }

        static void Print(GH_Component c)
        {
            Console.WriteLine(c.Name + " (" + c.GetType().Name + ")");
            foreach (var o in c.Params.Output)
            {
                var items = o.VolatileData.AllData(true).Select(g => g.ToString()).ToList();
                if (items.Count > 0)
                    Console.WriteLine("  " + o.Name + ": " + string.Join(" | ", items));
            }
            foreach (var level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
                foreach (var m in c.RuntimeMessages(level))
                    Console.WriteLine("  " + level + ": " + m);
        }
    }
}
