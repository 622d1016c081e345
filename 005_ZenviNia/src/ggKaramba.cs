/*
 * Translates structural models between Karamba and IFC in both directions. Export goes through
 * KarambaExporterToIfc, which pulls the Karamba Model out of a GH_Model and builds the IFC data in
 * a fixed order: units, materials, profiles and spring property sets, point connections for point
 * loads and supports, curve or surface members with their loads, and finally groups. The database
 * is then written to file. Import walks an IfcStructuralAnalysisModel in a fixed order as well:
 * point connections become nodes first, then curve members, then surface members, then load cases.
 * The conversion helpers share dictionaries keyed by STEP id or by a name or tag, which lets loads
 * find their nodes, elements and meshes and lets equal materials, sections and joints be reused.
 * Forces are divided by 1000 on import and multiplied by 1000 on metric export, so the two
 * directions use the same scale.
 */
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using System;
using Karamba.Elements;
using Karamba.Utilities;
using Karamba.Loads;
using Karamba.Loads.Beam;
using Karamba.CrossSections;
using Karamba.Materials;
using Karamba.Nodes;
using Karamba.Geometry;
using Karamba.Models;
using Karamba;
using System.Reflection;
using Karamba.GHopper.Models;
using ZenviNia.STEP;

namespace ZenviNia
{
    /// <summary>
    /// Static entry points for both directions, plus private convert overloads that each turn one
    /// IFC entity into its Karamba counterpart while filling the dictionaries passed in by the
    /// caller.
    /// </summary>
    public class ggKaramba
    {
        /// <summary>
        /// Reports a fixed Karamba version of v3_0; nothing here checks it against the Karamba
        /// assembly that is actually loaded.
        /// </summary>
        public static KarambaVersion Version { get { return KarambaVersion.v3_0; } }
        /// <summary>
        /// The model is cast with as, so any object that is not a GH_Model reaches the exporter as
        /// null. A new exporter is made on every call, so load cases cached by name are never
        /// shared between two exports.
        /// </summary>
        public static DatabaseIfc exportKaramba(object karambaModel, Structure.ExportOptions options) { return (new KarambaExporterToIfc(options)).exportKaramba(karambaModel as GH_Model); }
        /// <summary>
        /// Exports the Karamba model to IFC, detects a structural model in the result and bakes it
        /// into the Rhino document. The return value is the baking result. Any exception is caught:
        /// its message replaces log and false is returned.
        /// </summary>
        public static bool exportFromKaramba(object karambaModel, bool independent, bool includeFiniteElements, ref string log)
        {
            try
            {
                // Compliant is set to false, so each shell is written as a single triangulated
                // face set rather than as one surface member per triangle. IncludeFiniteElements
                // decides whether shells are written at all.
                DatabaseIfc dbIfc = exportKaramba(karambaModel, new ExportOptions() { Compliant = false, IncludeFiniteElements = includeFiniteElements });
                // Node seeking and vertical checks reuse the database tolerance, which the
                // exporter sets to 0.0005. Brace nodes are looked for within 0.005 and flexibility
                // within 0.000001, all in the file's units scaled by ScaleSI.
                IfcStructuralAnalysisModel.DetectOptions strucOptions = new IfcStructuralAnalysisModel.DetectOptions(dbIfc.ScaleSI) { NodeSeekTolerance = dbIfc.Tolerance, FlexTolerance = 0.000001, VerticalTolerance = dbIfc.Tolerance, BraceNodeSeekTolerance = 0.005 };
                // Asks the IFC-to-Rhino conversion to create finite elements, so shells from the
                // exported face sets come back as meshes.
                IfcStructuralAnalysisModel.ConvertFromIfcOptions convertOptions = new IfcStructuralAnalysisModel.ConvertFromIfcOptions(strucOptions) { GenerateFiniteElements = true };
                // Baking also fills log, which holds messages whether or not it succeeds. The
                // empty string is passed through unchanged.
                return ggGHUtil.BakeFromIFC(dbIfc, independent, "", convertOptions, ref log);
            }
            catch (Exception e) { log = e.Message; }
            // Reached only when the try block threw, after log has been overwritten with the
            // exception message.
            return false;
        }
        public static Structure.ggKarambaModel importKaramba(string filePath)
        {
            string log = "";
            IfcStructuralAnalysisModel ifcFile = null;
            if (ifcFile == null) return new ggKarambaModel();
            return importKarambaIFC(ifcFile);
        }
        /// <summary>
        /// Rebuilds a Karamba model from an IFC structural analysis model and returns null when
        /// none is given. Nodes must exist before members and loads are converted, because those
        /// conversions look nodes and elements up by STEP id. Each member is converted inside its
        /// own try/catch, so one bad member only prints a message and is left out.
        /// </summary>
        public static Structure.ggKarambaModel importKarambaIFC(IfcStructuralAnalysisModel sam)
        {
            if (sam == null)
                return null;
            // Factor from the file's length unit to SI units. It is applied to node coordinates
            // and to profile sizes; for a file in millimetres it is 0.001, so a coordinate of 5000
            // becomes 5.
            double scale = sam.Database.ScaleSI;
            // Nodes are keyed by the STEP id of their point connection. A node's index is the
            // dictionary count at the moment it is created, so indices run 0, 1, 2 in the order of
            // discovery.
            Dictionary<int, Karamba.Nodes.Node> nodes = new Dictionary<int, Karamba.Nodes.Node>();
            List<Karamba.Supports.Support> supports = new List<Karamba.Supports.Support>();
            List<IfcStructuralCurveMember> members = new List<IfcStructuralCurveMember>();
            List<IfcStructuralSurfaceMember> planarmembers = new List<IfcStructuralSurfaceMember>();
            // Point connections are converted as soon as they are met in the model's groups, while
            // members are only collected. This way every grouped node gets its index before any
            // member can create extra nodes for connections that are not grouped.
            foreach (IfcObjectDefinition objDef in sam.IsGroupedBy.SelectMany(x => x.RelatedObjects))
            {
                IfcStructuralPointConnection spc = objDef as IfcStructuralPointConnection;
                if (spc != null)
                    convert(spc, supports, scale, nodes);
                else
                {
                    IfcStructuralCurveMember member = objDef as IfcStructuralCurveMember;
                    if (member != null)
                        members.Add(member);
                    else
                    {
                        IfcStructuralSurfaceMember member2 = objDef as IfcStructuralSurfaceMember;
                        if (member2 != null)
                            planarmembers.Add(member2);
                    }
                }
            }
            // Materials are keyed by IFC material name, cross sections by profile name or by a
            // thickness tag such as "Th0.2", and joints by a string built from the end
            // stiffnesses. Elements and meshes are keyed by the STEP id of their member, which is
            // how actions find their targets later.
            Dictionary<string, Karamba.Materials.FemMaterial> femMaterials = new Dictionary<string, Karamba.Materials.FemMaterial>();
            Dictionary<string, Karamba.CrossSections.CroSec> crossSections = new Dictionary<string, Karamba.CrossSections.CroSec>();
            Dictionary<string, Karamba.Joints.Joint> joints = new Dictionary<string, Karamba.Joints.Joint>();
            Dictionary<int, Karamba.Elements.BuilderElement> elements = new Dictionary<int, Karamba.Elements.BuilderElement>();
            Dictionary<int, Karamba.Geometry.IMesh> meshReps = new Dictionary<int, Karamba.Geometry.IMesh>();
            // A curve member with fewer than two point connections throws when its beam is built.
            // The exception is caught here, its message is printed, and that member is simply
            // missing from the result.
            foreach (IfcStructuralCurveMember member in members)
            {
                try { convert(member, femMaterials, crossSections, elements, nodes, supports, joints, scale); }
                catch (Exception err) { ggBasic.printMessage(err.Message); }
            }
            // The surface converter returns null for faces with holes or for meshes with no faces.
            // Such members add nothing to elements or meshReps, so planar loads on them are
            // dropped later.
            foreach (IfcStructuralSurfaceMember member in planarmembers)
            {
                try { convert(member, femMaterials, crossSections, elements, nodes, supports, scale, meshReps); }
                catch (Exception err) { ggBasic.printMessage(err.Message); }
            }
            List<Karamba.Loads.Load> loads = new List<Karamba.Loads.Load>();
            // Only groups whose PredefinedType is LOAD_CASE are read; combinations and every other
            // group type are ignored.
            foreach (IfcStructuralLoadGroup sl in sam.LoadedBy)
            {
                IfcLoadGroupTypeEnum ltype = sl.PredefinedType;
                if (ltype == IfcLoadGroupTypeEnum.LOAD_CASE)
                {
                    string loadCase = sl.Name;
                    // A group typed as a load case that is not an IfcStructuralLoadCase object
                    // gives neither gravity nor actions.
                    IfcStructuralLoadCase lc = sl as IfcStructuralLoadCase;
                    if (lc != null)
                    {
                        Vector3d vec = lc.SelfWeightVector;
                        // The self-weight vector becomes a Karamba gravity load only when it is
                        // valid and longer than 0.1. For example, (0,0,-1) is kept, while
                        // (0,0,-0.05) or an unset vector produces no gravity load for the case.
                        if (vec.IsValid && vec.Length > 0.1)
                            loads.Add(new Karamba.Loads.GravityLoad(new Karamba.Geometry.Vector3(vec.X, vec.Y, vec.Z), loadCase));
                        // Each action converter adds its load to the list itself, so its return
                        // value is not needed here. Actions of any other IFC type are filtered out
                        // by OfType.
                        foreach (IfcStructuralAction action in lc.IsGroupedBy.SelectMany(x => x.RelatedObjects).OfType<IfcStructuralAction>())
                            convert(action, loadCase, loads, nodes, elements, meshReps);
                    }
                }
            }
            // The result collects wrapped Grasshopper objects. Points are taken from the node
            // positions, which are already scaled to SI units.
            ggKarambaModel kModel = new ggKarambaModel();
            foreach (Karamba.Nodes.Node node in nodes.Values)
                kModel.mPoints.Add(new Point3d(node.pos.X, node.pos.Y, node.pos.Z));
            // Elements, supports, loads, sections, materials and joints are wrapped one to one.
            // Karamba joins them to each other by the element ids and node indices set during
            // conversion.
            kModel.mElements.AddRange(elements.Values.ToList().ConvertAll(x => new Karamba.GHopper.Elements.GH_Element(x)));
            kModel.mSupports.AddRange(supports.ConvertAll(x => new Karamba.GHopper.Supports.GH_Support(x)));
            kModel.mLoads.AddRange(loads.ConvertAll(x => new Karamba.GHopper.Loads.GH_Load(x)));
            kModel.mSections.AddRange(crossSections.Values.ToList().ConvertAll(x => new Karamba.GHopper.CrossSections.GH_CrossSection(x)));
            kModel.mMaterials.AddRange(femMaterials.Values.ToList().ConvertAll(x => new Karamba.GHopper.Materials.GH_FemMaterial(x)));
            kModel.mJoints.AddRange(joints.Values.ToList().ConvertAll(x => new Karamba.GHopper.Joints.GH_Joint(x)));
            return kModel;
        }
        /// <summary>
        /// Builds a Karamba beam from an IFC curve member and registers it in elements under the
        /// member's STEP id. Along the way it creates any missing end nodes and supports, collects
        /// end-release stiffnesses into a shared joint, and attaches the member to a material and a
        /// cross section reused by name. The returned beam is also stored in elements.
        /// </summary>
        private static BuilderBeam convert(IfcStructuralCurveMember member, Dictionary<string, Karamba.Materials.FemMaterial> femMaterials, Dictionary<string, Karamba.CrossSections.CroSec> crossSections
            , Dictionary<int, Karamba.Elements.BuilderElement> elements, Dictionary<int, Karamba.Nodes.Node> nodes, List<Karamba.Supports.Support> supports, Dictionary<string, Karamba.Joints.Joint> joints, double scale)
        {
            int mid = member.ID;
            // Uses the member's own ID when it is not zero, otherwise the next element count. For
            // example, ID 7 gives "B7", and ID 0 with three elements already converted gives "B4".
            string id = "B" + (mid == 0 ? (elements.Count + 1) : mid).ToString();
            List<Karamba.Nodes.Node> enodes = new List<Karamba.Nodes.Node>();
            // Slots 0 to 5 hold X, Y and Z translation then X, Y and Z rotation at the first end,
            // and slots 6 to 11 hold the same at the second end. A null slot means rigid or
            // unspecified, 0 means free, and any other value is a spring stiffness.
            double?[] springStiffness = new double?[12];
            List<IfcRelConnectsStructuralMember> rels = member.ConnectedBy.ToList();
            // Only the first two connection relations are read, and their order in ConnectedBy
            // decides which end is the start and which is the end.
            for (int i = 0; i < Math.Min(2, rels.Count); i++)
            {
                IfcRelConnectsStructuralMember rel = rels[i];
                IfcStructuralPointConnection connect = rel.RelatedStructuralConnection as IfcStructuralPointConnection;
                if (connect != null)
                {
                    // A connection that was already converted is reused by STEP id. Otherwise it
                    // is converted now, which also adds its support if it carries a boundary
                    // condition.
                    if (nodes.ContainsKey(connect.StepId))
                        enodes.Add(nodes[connect.StepId]);
                    else
                        enodes.Add(convert(connect, supports, scale, nodes));
                }
                // The relation's own applied condition describes the member end. It is read even
                // when the related connection is not a point connection.
                IfcBoundaryNodeCondition condition= rel.AppliedCondition as IfcBoundaryNodeCondition;
                if (condition != null)
                {
                    // The same rule is used for all six components. A missing or rigid component
                    // leaves its slot null. A non-rigid component stores its stiffness measure, or
                    // 0 when the stiffness is missing or NaN; for example, a non-rigid X with
                    // stiffness 5000 stores 5000 in slot 0 or 6.
                    if (condition.TranslationalStiffnessX != null && !condition.TranslationalStiffnessX.Rigid)
                        springStiffness[6 * i] = (condition.TranslationalStiffnessX.Stiffness == null || double.IsNaN(condition.TranslationalStiffnessX.Stiffness.Measure)) ? 0 : condition.TranslationalStiffnessX.Stiffness.Measure;
                    if (condition.TranslationalStiffnessY != null && !condition.TranslationalStiffnessY.Rigid)
                        springStiffness[6 * i + 1] = (condition.TranslationalStiffnessY.Stiffness == null || double.IsNaN(condition.TranslationalStiffnessY.Stiffness.Measure)) ? 0 : condition.TranslationalStiffnessY.Stiffness.Measure;
                    if (condition.TranslationalStiffnessZ != null && !condition.TranslationalStiffnessZ.Rigid)
                        springStiffness[6 * i + 2] = (condition.TranslationalStiffnessZ.Stiffness == null || double.IsNaN(condition.TranslationalStiffnessZ.Stiffness.Measure)) ? 0 : condition.TranslationalStiffnessZ.Stiffness.Measure;
                    if (condition.RotationalStiffnessX != null && !condition.RotationalStiffnessX.Rigid)
                        springStiffness[6 * i + 3] = (condition.RotationalStiffnessX.Stiffness == null || double.IsNaN(condition.RotationalStiffnessX.Stiffness.Measure)) ? 0 : condition.RotationalStiffnessX.Stiffness.Measure;
                    if (condition.RotationalStiffnessY != null && !condition.RotationalStiffnessY.Rigid)
                        springStiffness[6 * i + 4] = (condition.RotationalStiffnessY.Stiffness == null || double.IsNaN(condition.RotationalStiffnessY.Stiffness.Measure)) ? 0 : condition.RotationalStiffnessY.Stiffness.Measure;
                    if (condition.RotationalStiffnessZ != null && !condition.RotationalStiffnessZ.Rigid)
                        springStiffness[6 * i + 5] = (condition.RotationalStiffnessZ.Stiffness == null || double.IsNaN(condition.RotationalStiffnessZ.Stiffness.Measure)) ? 0 : condition.RotationalStiffnessZ.Stiffness.Measure;
                }
            }
            // The beam connects the Karamba indices of the first two end nodes. Fewer than two
            // ends makes enodes[1] throw ArgumentOutOfRangeException, which the caller catches.
            BuilderBeam beam = new BuilderBeam(enodes[0].ind, enodes[1].ind);
            beam.id = id;
            // A joint is created only when at least one of the twelve slots holds a value; a
            // member with only rigid or unset ends gets none.
            bool any = false;
            for (int i = 0; i < 12; i++)
            {
                if (springStiffness[i] != null)
                {
                    any = true;
                    break;
                }
            }
            if (any)
            {
                // The tag joins all twelve slots with underscores, and null slots print as empty
                // text. A member whose only release is a free X translation at the start gets "0"
                // followed by eleven underscores. Every member with identical end conditions
                // shares one joint.
                string tag = springStiffness[0] + "_" + springStiffness[1] + "_" + springStiffness[2] + "_" + springStiffness[3] + "_" + springStiffness[4] + "_" + springStiffness[5] + "_" + springStiffness[6] + "_" + springStiffness[7] + "_" + springStiffness[8] + "_" + springStiffness[9] + "_" + springStiffness[10] + "_" + springStiffness[11];
                Karamba.Joints.Joint joint;
                // A new joint is named from the count before it is added, so the third distinct
                // set of end conditions becomes "J3".
                if (!joints.TryGetValue(tag, out joint))
                {
                    joint = new Karamba.Joints.Joint(springStiffness);
                    joint.name = "J" + (joints.Count + 1).ToString();
                    joints.Add(tag, joint);
                }
                // The joint lists the elements that use it by their string id, so it must use the
                // same id that was given to the beam.
                joint.AddElemId(id);
            }
            // Cable, compression, pin-joined and tension members lose bending stiffness. Every
            // other member type keeps Karamba's default.
            if (member.PredefinedType == IfcStructuralCurveMemberTypeEnum.CABLE || member.PredefinedType == IfcStructuralCurveMemberTypeEnum.COMPRESSION_MEMBER || member.PredefinedType == IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER || member.PredefinedType == IfcStructuralCurveMemberTypeEnum.TENSION_MEMBER)
                beam.bending_stiff = false;
            IfcMaterial material = null;
            IfcProfileDef profile = null;
            // Both values are filled through ref parameters and may stay null. A null material
            // leads to a null FemMaterial, and a null profile leads to no cross section.
            member.MaterialProfile(ref material, ref profile);
            Karamba.Materials.FemMaterial fMat = null;
            // If material conversion throws, the exception is ignored and the section is built
            // without a material.
            try { fMat = createOrFind(material, femMaterials); }
            catch (Exception) { }
            Karamba.CrossSections.CroSec_Beam cs = null;
            // Sections are shared by profile name. The first member that uses a name decides the
            // section's dimensions and material for every later member with that name, and a
            // profile without a name gives no section.
            if (profile != null && !string.IsNullOrEmpty(profile.Name))
            {
                if (!crossSections.ContainsKey(profile.Name))
                {
                    cs = convert(profile, scale, fMat);
                    if (cs != null)
                    {
                        crossSections[profile.Name] = cs;
                    }
                }
                else
                    cs = crossSections[profile.Name] as Karamba.CrossSections.CroSec_Beam;
            }
            // The section records the beam id. A member without a section keeps whatever Karamba
            // uses as its default.
            if (cs != null)
                cs.AddElemId(id);
            // Dictionary.Add throws ArgumentException when the same member STEP id is converted
            // twice; the caller's try/catch reports it.
            elements.Add(member.StepId, beam);
            return beam;
        }
        /// <summary>
        /// Builds a Karamba shell from an IFC surface member. Each polygonal face of its
        /// representation is turned into triangles of a new mesh, and that mesh is stored under the
        /// member's STEP id for planar loads. Shells of equal thickness share one cross section.
        /// Null is returned, with nothing registered, when a face has holes or no triangle is
        /// produced.
        /// </summary>
        private static BuilderShell convert(IfcStructuralSurfaceMember member, Dictionary<string, Karamba.Materials.FemMaterial> femMaterials, Dictionary<string, Karamba.CrossSections.CroSec> crossSections
            , Dictionary<int, Karamba.Elements.BuilderElement> elements, Dictionary<int, Karamba.Nodes.Node> nodes, List<Karamba.Supports.Support> supports, double scale, Dictionary<int, Karamba.Geometry.IMesh> meshReps)
        {
            int mid = member.ID;
            // The same ID rule as for beams, with an "S" prefix. For example, ID 0 with five
            // elements already converted gives "S6".
            string id = "S" + (mid == 0 ? (elements.Count + 1) : mid).ToString();
            List<Karamba.Nodes.Node> enodes = new List<Karamba.Nodes.Node>();
            double thickness = member.Thickness;
            IfcMaterialSelect ms = member.MaterialSelect;
            // Only a plain IfcMaterial is used. Any other material selection leaves material null,
            // so the shell section is made without a material layer.
            IfcMaterial material = ms as IfcMaterial;
            List<IfcFace> faces = member.Representation.Extract<IfcFace>();
            Karamba.Geometry.Mesh3 mesh = new Karamba.Geometry.Mesh3();
            foreach (IfcFace tri in faces)
            {
                SET<IfcFaceBound> faceBounds = tri.Bounds;
                // A face with more than one bound, meaning a face with holes, rejects the whole
                // member, even if earlier faces were already added to the mesh.
                if (faceBounds.Count > 1)
                    return null;
                // Only the first bound is read, and only when it is a poly loop; faces with other
                // bound types are skipped silently.
                IfcPolyLoop pl = faceBounds.First().Bound as IfcPolyLoop;
                if (pl != null)
                {
                    List<Point3d> pts = pl.Polygon.ToList().ConvertAll(x => x.Location);
                    // Polygons with more than four points are skipped. Triangles add one face, and
                    // quads add two faces split along the diagonal from the first to the third
                    // corner.
                    if (pts.Count > 4)
                        continue;
                    // Vertices are not shared between faces, and each polygon's corners are
                    // appended after the existing ones. After two quads, which make 8 vertices,
                    // the next triangle uses indices 8, 9 and 10.
                    int count = mesh.Vertices.Count;
                    foreach (Point3d pt in pts)
                        mesh.AddVertex(pt.X, pt.Y, pt.Z);
                    if (pts.Count == 4)
                    {
                        mesh.AddFace(count, count + 1, count + 2);
                        mesh.AddFace(count, count + 2, count + 3);
                    }
                    else
                        mesh.AddFace(count, count + 1, count + 2);
                }
            }
            // A member with no faces at all returns null before its mesh is registered, so loads
            // assigned to it find no mesh.
            if (mesh.Faces.Count < 1)
                return null;
            // The mesh is registered before the thickness check, so a planar load can reach a
            // shell even when that shell gets no cross section.
            meshReps.Add(member.StepId, mesh);
            // A thickness at or below the database tolerance gives no cross section; the shell
            // element is still created.
            if (thickness > member.Database.Tolerance)
            {
                // Shell sections are keyed only by thickness. A 0.2 thickness gives "Th0.2", and
                // every shell of that thickness shares the section and the material of the first
                // one converted.
                string tag = "Th" + thickness.ToString();
                Karamba.CrossSections.CroSec cs = null;
                if (!crossSections.TryGetValue(tag, out cs))
                {
                    List<Karamba.CrossSections.CroSec_Shell_ElemData> items = new List<Karamba.CrossSections.CroSec_Shell_ElemData>();
                    // A null material gives a null FemMaterial. In that case the item list stays
                    // empty and the section has no layer.
                    Karamba.Materials.FemMaterial fMat = createOrFind(material, femMaterials);
                    if (fMat != null)
                        items.Add(new Karamba.CrossSections.CroSec_Shell_ElemData(thickness, 0, fMat));
                    // The tag is used as the section name, so the same "Th..." string later
                    // identifies it in the Karamba model.
                    cs = new Karamba.CrossSections.CroSec_Shell("", tag, "", System.Drawing.Color.Empty, items);
                    if (cs != null)
                        crossSections.Add(tag, cs);
                }
                if (cs != null)
                    cs.AddElemId(id);
            }
            // The shell element is built straight from the triangulated mesh; its vertices are not
            // matched to the node indices created from point connections.
            Karamba.Elements.BuilderShell shell = new Karamba.Elements.BuilderShell(mesh);
            shell.id = id;
            elements.Add(member.StepId, shell);
            return shell;
        }
        /// <summary>
        /// Turns an IFC material into an isotropic Karamba material and caches it by material name.
        /// A null material returns null, and a name seen before returns the cached material without
        /// being converted again.
        /// </summary>
        private static Karamba.Materials.FemMaterial createOrFind(IfcMaterial material, Dictionary<string, Karamba.Materials.FemMaterial> femMaterials)
        {
            if (material == null)
                return null;
            Karamba.Materials.FemMaterial fMat = null;
            if (femMaterials.TryGetValue(material.Name, out fMat))
                return fMat;
            Structure.StructMaterial mat = material.convert();
            // A shear modulus below 0.00001 is treated as missing and derived from E and ν as E /
            // (2(1+ν)). For example, E = 210000 and ν = 0.3 give about 80769.
            double G = mat.G < 0.00001 ? (mat.E / (2 * (1 + mat.ν))) : mat.G;
            // E, G, yield strength and the unit weight are divided by 1000, and the unit weight is
            // ρ·9.806/1000, so ρ = 7850 gives about 76.98. The same G is passed for both shear
            // moduli, and α is passed unscaled.
            fMat = new Karamba.Materials.FemMaterial_Isotrop("", material.Name, mat.E / 1000, G / 1000, G / 1000, mat.ρ * 9.806 / 1000, mat.Fy / 1000, 0, Karamba.Materials.FemMaterial.FlowHypothesis.von_Mises, mat.α, System.Drawing.Color.Empty);
            // Storing under the name means two different IFC materials with the same name share
            // the first conversion.
            femMaterials[material.Name] = fMat;
            return fMat;
        }
        /// <summary>
        /// Creates a Karamba node for a point connection, registers it under its STEP id and, when
        /// the connection carries a boundary condition, adds a matching support on that node index.
        /// </summary>
        private static Karamba.Nodes.Node convert(IfcStructuralPointConnection spc, List<Karamba.Supports.Support> supports, double scale, Dictionary<int, Karamba.Nodes.Node> nodes)
        {
            // The index equals the number of nodes created so far, so the fourth node created gets
            // index 3. Supports and beams refer to the node through this index.
            int id = nodes.Count;
            Point3d loc = spc.Vertex.VertexGeometry.Location;
            // Coordinates are multiplied by the SI scale; in a millimetre file a point at x = 5000
            // lands at x = 5.
            Karamba.Nodes.Node node = new Karamba.Nodes.Node(id, new Karamba.Geometry.Point3(loc.X, loc.Y, loc.Z) * scale);
            // Dictionary.Add throws for a STEP id that is already registered. The member path
            // checks for this first, but the grouped-object loop converts each connection it meets
            // without checking.
            nodes.Add(spc.StepId, node);
            IfcBoundaryNodeCondition bnc = spc.AppliedCondition;
            if (bnc != null)
                supports.Add(convert(bnc, id));
            return node;
        }
        /// <summary>
        /// Builds a support from a boundary condition. Each of the six degrees of freedom is fixed
        /// only when its component is present and rigid, so spring components are treated as free.
        /// The support plane is always the global XY plane at the origin; any condition coordinate
        /// system on the connection is not read.
        /// </summary>
        private static Karamba.Supports.Support convert(IfcBoundaryNodeCondition bnc, int pos)
        {
            List<bool> spr = new List<bool>();
            IfcTranslationalStiffnessSelect tX = bnc.TranslationalStiffnessX;
            IfcTranslationalStiffnessSelect tY = bnc.TranslationalStiffnessY;
            IfcTranslationalStiffnessSelect tZ = bnc.TranslationalStiffnessZ;
            IfcRotationalStiffnessSelect rxx = bnc.RotationalStiffnessX;
            IfcRotationalStiffnessSelect ryy = bnc.RotationalStiffnessY;
            IfcRotationalStiffnessSelect rzz = bnc.RotationalStiffnessZ;
            // Translations X, Y, Z then rotations X, Y, Z give the six entries in the order the
            // Support constructor receives them.
            spr.Add(tX != null && tX.Rigid);
            spr.Add(tY != null && tY.Rigid);
            spr.Add(tZ != null && tZ.Rigid);
            spr.Add((rxx != null && rxx.Rigid));
            spr.Add((ryy != null && ryy.Rigid));
            spr.Add((rzz != null && rzz.Rigid));
            Karamba.Supports.Support sup = new Karamba.Supports.Support(pos, spr, new Karamba.Geometry.Plane3(Karamba.Geometry.Point3.Zero, Karamba.Geometry.Vector3.XAxis, Karamba.Geometry.Vector3.YAxis));
            return sup;
        }
        /// <summary>
        /// Turns an IFC profile into a Karamba beam section. Its dimensions come from the profile
        /// type: I-shape, rectangle (solid or hollow), circle (solid or hollow), or a fallback
        /// solid circle of 50 for any other type. Section values found in the profile's property
        /// sets then override the computed area, inertias, torsion constant and shear areas.
        /// </summary>
        private static Karamba.CrossSections.CroSec_Beam convert(IfcProfileDef profile, double siScale, Karamba.Materials.FemMaterial material)
        {
            // Profile dimensions are scaled by the SI factor and then by 100, so metres become
            // centimetres; e.g. a 0.3 m depth becomes 30. Areas and inertias below follow (cm², cm⁴).
            double scale = siScale * 100;
            Karamba.CrossSections.CroSec_Beam beam = null;
            System.Drawing.Color col = System.Drawing.Color.Empty;
            // The I-shape is symmetric: overall width and flange thickness are used for both
            // flanges. The fillet radius is scaled like the other dimensions, and the two trailing
            // values are 0.
            IfcIShapeProfileDef I = profile as IfcIShapeProfileDef;
            if (I != null)
                beam = new Karamba.CrossSections.CroSec_I("", profile.Name, "", col, material, I.OverallDepth * scale, I.OverallWidth * scale, I.OverallWidth * scale, I.FlangeThickness * scale, I.FlangeThickness * scale, I.WebThickness * scale, I.FilletRadius * scale, 0, 0);
            else
            {
                // A hollow rectangle is also a rectangle, so it is detected by a second cast
                // inside this branch. With metres, scale is 100, so XDim 0.2 and YDim 0.4 give a
                // section 40 high and 20 wide, with wall thickness and fillet set to 0 when the
                // rectangle is solid.
                IfcRectangleProfileDef R = profile as IfcRectangleProfileDef;
                if (R != null)
                {
                    IfcRectangleHollowProfileDef RH = profile as IfcRectangleHollowProfileDef;
                    double t = RH == null ? 0 : RH.WallThickness * scale;
                    beam = new Karamba.CrossSections.CroSec_Box("", profile.Name, "", col, material, R.YDim * scale, R.XDim * scale, R.XDim * scale, t, t, t, RH == null ? 0 : RH.OuterFilletRadius * scale, -1);
                }
                else
                {
                    // A circle's diameter is twice its radius times the scale, so a radius of 0.1
                    // m gives 20. Profiles of no recognised type fall back to a solid circle of
                    // diameter 50.
                    IfcCircleProfileDef C = profile as IfcCircleProfileDef;
                    if (C != null)
                    {
                        IfcCircleHollowProfileDef CH = profile as IfcCircleHollowProfileDef;
                        beam = new Karamba.CrossSections.CroSec_Circle("", profile.Name, "", col, material, C.Radius * 2 * scale, CH == null ? 0 : (CH.WallThickness * scale));
                    }
                    else
                        beam = new Karamba.CrossSections.CroSec_Circle("", profile.Name, "", col, material, 50, 0);
                }
            }
            // Values are gathered from every property set on the profile; only single values are
            // looked at, and their names are matched without regard to case.
            List<IfcPropertySingleValue> values = profile.HasProperties.SelectMany(x => x.Properties.Values).OfType<IfcPropertySingleValue>().ToList();
            foreach (IfcPropertySingleValue val in values)
            {
                // Each value is read in its own try. If a value holds the wrong measure type, the
                // cast gives null and the access throws. The message is printed and only that
                // value is skipped, while the others still apply.
                try
                {
                    if (string.Compare(val.Name, "CrossSectionArea", true) == 0)
                    {
                        IfcAreaMeasure m = val.NominalValue as IfcAreaMeasure;
                        // Areas scale with the square of the scale factor: 0.01 m² with scale 100
                        // becomes 100. Inertias and the torsion constant scale with its fourth
                        // power, so 1e-4 m⁴ becomes 10000.
                        beam.A = m.Measure * scale * scale;
                    }
                    if (string.Compare(val.Name, "MomentOfInertiaY", true) == 0)
                    {
                        IfcMomentOfInertiaMeasure m = val.NominalValue as IfcMomentOfInertiaMeasure;
                        beam.Iyy = m.Measure * Math.Pow(scale, 4);
                    }
                    if (string.Compare(val.Name, "MomentOfInertiaZ", true) == 0)
                    {
                        IfcMomentOfInertiaMeasure m = val.NominalValue as IfcMomentOfInertiaMeasure;
                        beam.Izz = m.Measure * Math.Pow(scale, 4);
                    }
                    if (string.Compare(val.Name, "TorsionalConstantX", true) == 0)
                    {
                        IfcMomentOfInertiaMeasure m = val.NominalValue as IfcMomentOfInertiaMeasure;
                        beam.Ipp = m.Measure * Math.Pow(scale, 4);
                    }
                    if (string.Compare(val.Name, "ShearAreaZ", true) == 0)
                    {
                        IfcAreaMeasure m = val.NominalValue as IfcAreaMeasure;
                        beam.Az = m.Measure * scale * scale;
                    }
                    if (string.Compare(val.Name, "ShearAreaY", true) == 0)
                    {
                        IfcAreaMeasure m = val.NominalValue as IfcAreaMeasure;
                        beam.Ay = m.Measure * scale * scale;
                    }
                }
                catch (Exception e) { ggBasic.printMessage(e.Message); }
            }
            return beam;
        }
        /// <summary>
        /// Turns one IFC structural action into a Karamba load and adds it to loads. Point forces
        /// on converted nodes, uniform or single forces on curve members, and planar forces on
        /// converted meshes are supported. Null is returned when the action has no assignment, when
        /// its target was not converted, or when the load type is not handled.
        /// </summary>
        private static Karamba.Loads.Load convert(IfcStructuralAction action, string loadCase, List<Karamba.Loads.Load> loads, Dictionary<int, Karamba.Nodes.Node> nodes, Dictionary<int, Karamba.Elements.BuilderElement> elements, Dictionary<int, Karamba.Geometry.IMesh> mesh)
        {
            if (action == null)
                return null;
            // Only GLOBAL_COORDS maps to global orientation; a local or unset value gives local
            // orientation.
            Karamba.Loads.LoadOrientation orientation = action.GlobalOrLocal == IfcGlobalOrLocalEnum.GLOBAL_COORDS ? Karamba.Loads.LoadOrientation.global : Karamba.Loads.LoadOrientation.local;
            IfcRelConnectsStructuralActivity rel = action.AssignedToStructuralItem;
            // An action that is not assigned to any structural item yields no load.
            if (rel == null)
                return null;
            IfcStructuralActivityAssignmentSelect activityAssignment = rel.RelatingElement;
            IfcStructuralLoad load = action.AppliedLoad;
            IfcStructuralPointConnection pc = activityAssignment as IfcStructuralPointConnection;
            // A single force on a converted node becomes a point load. Force and moment are both
            // divided by 1000, so ForceZ = -10000 becomes -10. If the node is unknown or the load
            // is of another type, the code moves on to the element lookup, which finds nothing for
            // a point connection.
            if (pc != null)
            {
                Karamba.Nodes.Node node = null;
                if (nodes.TryGetValue(pc.StepId, out node))
                {
                    IfcStructuralLoadSingleForce force = load as IfcStructuralLoadSingleForce;
                    if (force != null)
                    {
                        Karamba.Loads.PointLoad pl = new Karamba.Loads.PointLoad(node.ind, new Vector3(force.ForceX / 1000, force.ForceY / 1000, force.ForceZ / 1000), new Vector3(force.MomentX / 1000, force.MomentY / 1000, force.MomentZ / 1000), loadCase, false);
                        loads.Add(pl);
                        return pl;
                    }
                }
            }
            Karamba.Elements.BuilderElement elem = null;
            // Elements are looked up by the STEP id of the item the action is assigned to. Actions
            // on members that failed to convert return null here.
            if (!elements.TryGetValue(activityAssignment.StepId, out elem))
                return null;
            IfcStructuralCurveAction curveAction = action as IfcStructuralCurveAction;
            if (curveAction != null)
            {
                IfcStructuralLinearAction linAction = curveAction as IfcStructuralLinearAction;
                // IFC4 writes a uniform line load as a CONST curve action (IfcStructuralLinearAction is IFC2x3's name for it).
                if (linAction != null || curveAction.PredefinedType == IfcStructuralCurveActivityTypeEnum.CONST)
                {
                    // A uniform linear force divided by 1000 becomes the direction vector, so
                    // -5000 along Z gives (0,0,-5) over the whole beam.
                    IfcStructuralLoadLinearForce linForce = load as IfcStructuralLoadLinearForce;
                    if (linForce != null)
                    {
                        Vector3d force = linForce.LinearForce/1000;
                        List<string> elemIds = new List<string>();
                        // The distributed load refers to its beam by string id, which is the
                        // "B..." id set when the beam was converted.
                        elemIds.Add(elem.id);
                        List<Karamba.Loads.Beam.DistributedLoad.LoadPositionValue> LoadPositionValues = new List<DistributedLoad.LoadPositionValue>();
                        // The distributed load is built with the value 1 at both positions, so the
                        // direction vector carries the magnitude over the whole beam.
                        LoadPositionValues.Add(new Karamba.Loads.Beam.DistributedLoad.LoadPositionValue(0, 1));
                        LoadPositionValues.Add(new Karamba.Loads.Beam.DistributedLoad.LoadPositionValue(1, 1));
                        Karamba.Loads.Beam.DistributedForce distForce = new Karamba.Loads.Beam.DistributedForce(elemIds, new List<Guid>(), loadCase, orientation, new Karamba.Geometry.Vector3(force.X, force.Y, force.Z), LoadPositionValues);
                        loads.Add(distForce);
                        return distForce;

                    }
                }
                // A load configuration with exactly one value on a curve member is unwrapped to
                // that value. Otherwise the applied load itself is tested as a single force, so
                // configurations with several values produce no load.
                IfcStructuralLoadConfiguration config = load as IfcStructuralLoadConfiguration;
                IfcStructuralCurveMember curveMember = activityAssignment as IfcStructuralCurveMember;
                IfcStructuralLoadSingleForce sf = (config != null && curveMember != null && config.Values.Count == 1 ? config.Values[0] : load) as IfcStructuralLoadSingleForce;
                if (sf != null)
                {
                    // A single force on a curve member is a concentrated force at its distance
                    // along the member (the start when none is given), as a fraction of its length.
                    double position = config == null ? 0 : config.mLocations[0] / curveMember.AxisLine().Length;
                    // Only the force components are carried over; moments of a single force on a
                    // member are dropped.
                    ConcentratedForce cf = new ConcentratedForce(new List<string> { elem.id }, loadCase, position, new Vector3(sf.ForceX / 1000, sf.ForceY / 1000, sf.ForceZ / 1000));
                    loads.Add(cf);
                    return cf;
                }
                else
                    return null;
            }
            else
            {
                // Planar forces apply only to surface members whose mesh was registered during
                // conversion.
                IfcStructuralPlanarAction planarAction = action as IfcStructuralPlanarAction;
                if (planarAction != null)
                {
                    IfcStructuralLoadPlanarForce planarForce = load as IfcStructuralLoadPlanarForce;
                    if (planarForce != null)
                    {
                        if (!mesh.ContainsKey(activityAssignment.StepId))
                            return null;
                        IMesh m = mesh[activityAssignment.StepId];
                        Vector3d force = planarForce.PlanarForce/1000;
                        // The unit load is built on the registered mesh with the force divided by
                        // 1000, so 2000 becomes 2. Its vertex loads are computed before it is
                        // attached to the mesh load.
                        MeshUnitLoad meshUnitLoad = new MeshUnitLoad(m, orientation, new List<Vector3>() { new Vector3(force.X, force.Y, force.Z) }, new List<bool>() { false, true });
                        meshUnitLoad.calculateMeshVertexLoads();

                        // The mesh load receives the same force vector and the load case name. Its
                        // unit loads are set from the mesh unit load with empty point and id
                        // lists.
                        MeshLoad ml = new MeshLoad(new List<Vector3>() { new Vector3(force.X, force.Y, force.Z) }, loadCase);
                        ModelUnitLoads mul = new ModelUnitLoads(new List<Point3>(), new List<string>(), meshUnitLoad);
                        ml.SetModelUnitLoads(mul);
                        loads.Add(ml);
                    }
                    // The mesh load has already been added to loads, and null is returned either
                    // way; the caller does not use the return value.
                    return null;
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// Converts one Karamba model into a new IFC database. The release is fixed at construction
        /// from the options, and load cases are cached by name across all the loads of one export,
        /// so each instance serves exactly one model.
        /// </summary>
        internal class KarambaExporterToIfc
        {
            private DatabaseIfc mDatabase = null;
            private ExportOptions mExportOptions = null;
            /// <summary>
            /// Maps a Karamba load case name to its IFC load case, so gravity, point and element
            /// loads with the same name end up in one case.
            /// </summary>
            private Dictionary<string, IfcStructuralLoadCase> mLoadCases = new Dictionary<string, IfcStructuralLoadCase>();
            internal KarambaExporterToIfc(ExportOptions options)
            {
                // The IFC4 option selects IFC4; otherwise the database is IFC2x3. This decides,
                // for example, whether trapezoid profiles can be written.
                ReleaseVersion version = options.IFC4 ? ReleaseVersion.IFC4 : ReleaseVersion.IFC2x3;
                mDatabase = new DatabaseIfc(true, version);
                mExportOptions = options;
            }
            /// <summary>
            /// Returns the cached case for the load's name, or creates one on the model and caches
            /// it. It never returns null, so every load name gets a case.
            /// </summary>
            private IfcStructuralLoadCase identifyLoadCase(IfcStructuralAnalysisModel model, Load load)
            {
                IfcStructuralLoadCase lc = null;
                string name = load.LcName;
                if (mLoadCases.TryGetValue(name, out lc))
                    return lc;
                lc = new IfcStructuralLoadCase(model, name);
                mLoadCases[name] = lc;
                return lc;
            }
            /// <summary>
            /// Builds the whole IFC model from a Karamba model and writes it. The order matters:
            /// units come first; then materials and profiles keyed by Karamba guid; then
            /// connections for point loads and supports; then elements with their loads; then
            /// groups from beam sets. Connections are created lazily in a cache keyed by node index
            /// + 1, which ends up shared by all these steps.
            /// </summary>
            internal DatabaseIfc exportKaramba(GH_Model karamba)
            {
                DatabaseIfc dBase = mDatabase;
                // This tolerance of 0.0005 is used for the database, for merging connections, for
                // ignoring small support displacements, for yield points and for comparing
                // trapezoid widths.
                double tol = 0.0005; 
                dBase.Tolerance = mDatabase.Tolerance = tol;
                // valueTol compares load positions and values. The angle tolerance defaults to one
                // degree and is replaced by the active Rhino document's tolerance when a document
                // is open.
                double valueTol = 0.000001, angTol = Math.PI / 180; RhinoDoc doc = RhinoDoc.ActiveDoc; if (doc != null) { angTol = doc.ModelAngleToleranceRadians; }
                IfcBuilding building = new IfcBuilding(dBase, "KarambaBuilding");
                bool isString = false;
                string unit = "";
                double conv = 1;
                // Karamba's current base length unit decides between an imperial unit assignment
                // (feet or inches) and a metric project.
                Karamba.Utilities.UnitsConversionFactory uf = Karamba.Utilities.UnitsConversionFactory.Conv();
                Karamba.Utilities.UnitConversion conversion = uf.base_length;
                unit = conversion.unit;
                if (string.Compare(unit, "ft", true) == 0 || string.Compare(unit, "feet", true) == 0)
                    isString = true;
                else if (string.Compare(unit, "in", true) == 0 || string.Compare(unit, "inches", true) == 0)
                {
                    conv = 12.0 / 144.0;
                    isString = true;
                }
                IfcProject project = null;
                // The imperial project declares feet, radians, square and cubic feet, slugs and
                // slug per cubic foot, kips, kips per square inch, kip-feet, kips per foot and per
                // square foot, Fahrenheit and its inverse for thermal expansion. In this branch
                // forces are written without scaling.
                if (isString)
                {
                    List<IfcUnit> unitsList = new List<IfcUnit>();
                    isString = true;
                    IfcConversionBasedUnit foot = dBase.Factory.ConversionUnit(IfcConversionBasedUnit.CommonUnitName.foot);
                    unitsList.Add(foot);
                    unitsList.Add(new IfcSIUnit(dBase, IfcUnitEnum.PLANEANGLEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.RADIAN));
                    IfcConversionBasedUnit squareFoot = dBase.Factory.ConversionUnit(IfcConversionBasedUnit.CommonUnitName.square_foot);
                    unitsList.Add(squareFoot);
                    IfcConversionBasedUnit cubicFoot = dBase.Factory.ConversionUnit(IfcConversionBasedUnit.CommonUnitName.cubic_foot);
                    unitsList.Add(cubicFoot);
                    IfcSIUnit poundDenominator = dBase.Factory.SIUnit(IfcUnitEnum.MASSUNIT, IfcSIPrefix.KILO, IfcSIUnitName.GRAM);
                    IfcConversionBasedUnit slug = new IfcConversionBasedUnit(IfcUnitEnum.MASSUNIT, "Slug", new IfcMeasureWithUnit(new IfcMassMeasure(14.5939), poundDenominator));
                    unitsList.Add(slug);
                    IfcDerivedUnit slugPerCubicFoot = new IfcDerivedUnit(new IfcDerivedUnitElement(slug, 1), new IfcDerivedUnitElement(cubicFoot, -1), IfcDerivedUnitEnum.MASSDENSITYUNIT);
                    unitsList.Add(slugPerCubicFoot);
                    IfcNamedUnit forceUnit = new IfcSIUnit(dBase, IfcUnitEnum.FORCEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.NEWTON);
                    IfcMeasureWithUnit fm = new IfcMeasureWithUnit(new IfcForceMeasure(1 / Units.getForceUnitFactor(Units.Force.kip)), forceUnit);
                    IfcConversionBasedUnit k = new IfcConversionBasedUnit(IfcUnitEnum.FORCEUNIT, "Kips", fm);
                    unitsList.Add(k);
                    IfcConversionBasedUnit inch = new IfcConversionBasedUnit(IfcUnitEnum.LENGTHUNIT, "Inches", new IfcMeasureWithUnit(new IfcLengthMeasure(0.0254), dBase.Factory.SILength));
                    unitsList.Add(new IfcDerivedUnit(new IfcDerivedUnitElement(k, 1), new IfcDerivedUnitElement(inch, -2), IfcDerivedUnitEnum.MODULUSOFELASTICITYUNIT));
                    IfcDerivedUnitElement kips = new IfcDerivedUnitElement(k, 1);
                    unitsList.Add(new IfcDerivedUnit(kips, new IfcDerivedUnitElement(foot, 1), IfcDerivedUnitEnum.TORQUEUNIT));
                    unitsList.Add(new IfcDerivedUnit(kips, new IfcDerivedUnitElement(foot, -1), IfcDerivedUnitEnum.LINEARFORCEUNIT));
                    unitsList.Add(new IfcDerivedUnit(kips, new IfcDerivedUnitElement(foot, -2), IfcDerivedUnitEnum.PLANARFORCEUNIT));
                    IfcSIUnit kelvin = new IfcSIUnit(dBase, IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT, IfcSIPrefix.NONE, IfcSIUnitName.KELVIN);
                    IfcConversionBasedUnit f = new IfcConversionBasedUnit(IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT, "Fahrenheit", new IfcMeasureWithUnit(new IfcThermodynamicTemperatureMeasure(0.5555555555555556), kelvin));
                    unitsList.Add(f);
                    unitsList.Add(new IfcDerivedUnit(new IfcDerivedUnitElement(f, -1), IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT));
                    project = new IfcProject(building, "KarambaProject") { UnitsInContext = new IfcUnitAssignment(unitsList) };
                }
                else
                {
                    // A metric project is set in metres with structural units. conv turns Karamba
                    // lengths into metres: 0.01 for cm and 0.001 for mm, so a node at 250 cm is
                    // written at 2.5; for any other unit conv stays 1.
                    project = new IfcProject(building, "KarambaProject", IfcUnitAssignment.Length.Meter);
                    project.SetStructuralUnits();
                    if (string.Compare(unit, "cm", true) == 0)
                        conv = 0.01;
                    else if (string.Compare(unit, "mm", true) == 0)
                        conv = 0.001;
                }
                // All members, connections, loads and groups below are attached to this single
                // analysis model on the building.
                IfcStructuralAnalysisModel model = building.CreateOrFindStructAnalysisModel();
                Type type = typeof(GH_Model);
                // The Karamba model is read through the public Value property by reflection. If
                // that property does not hold a Karamba Model, tModel is null.
                PropertyInfo pi = type.GetProperty("Value");
                Karamba.Models.Model tModel = pi.GetValue(karamba) as Karamba.Models.Model;
                Dictionary<Guid, IfcMaterial> materials = new Dictionary<Guid, IfcMaterial>();
                // Each gravity load sets the self-weight vector of the case named after it. A
                // second gravity with the same case name overwrites the first.
                foreach (GravityLoad load in tModel.gravities.Values)
                {
                    IfcStructuralLoadCase lc = identifyLoadCase(model, load);
                    lc.SelfWeightVector = new Vector3d(load.force.X, load.force.Y, load.force.Z);
                }
                // One IFC material is created per Karamba material and stored by guid, so elements
                // later find their material through their cross section's material guid.
                foreach (FemMaterial fmm in tModel.materials)
                {
                    IfcMaterial mat = new IfcMaterial(dBase, fmm.name);
                    mat.Category = fmm.family;
                    double E = 0.3, E0 = fmm.E(0), E1 = fmm.G3(0), gamma = fmm.gamma(), alpha = fmm.alphaT(0), yieldPoint = 0;
                    // Density is unit weight (kN/m³) ·1000 / g = 9.806, in kg/m³ as the import
                    // (ρ·g/1000) reads it; for imperial units it is gamma·1000/32.2 instead.
                    double density = gamma * 1000 / 9.806;
                    if (isString)
                    {
                        // In the imperial branch both moduli and the yield point are multiplied by
                        // a fixed factor, and α is converted as noted.
                        E0 *= 0.00694444;
                        E1 *= 0.00694444;
                        alpha *= 0.5555555555555556;// deg F per deg C
                        density = gamma * 1000 / 32.2;
                        yieldPoint *= 0.00694444;
                    }
                    else
                    {
                        // Metric moduli are multiplied by 1000, the inverse of the import's
                        // division. For example, 21000000 is written as 2.1e10 and read back as
                        // 21000000.
                        E0 *= 1000; E1 *= 1000;
                        yieldPoint *= 1000;
                    }
                    // The steel properties including the yield point are used only when the yield
                    // point exceeds the tolerance; otherwise only the mechanical properties are
                    // set.
                    if (Math.Abs(yieldPoint) > tol)
                    {
                        mat.SetSteel(0, E0, E1, E, alpha, density, yieldPoint, 0, 0, 0, 0, 0, new List<int>());
                    }
                    else
                    {
                        mat.SetMechanical(0, E0, E1, E, alpha, density, new List<int>());
                    }
                    materials[fmm.guid] = mat;
                }
                // Profiles and spring property sets are keyed by cross-section guid for the
                // element loop. Shell sections are only recorded by name, because shells carry
                // their thickness in a material layer instead.
                Dictionary<Guid, IfcProfileDef> profiles = new Dictionary<Guid, IfcProfileDef>();
                Dictionary<Guid, IfcPropertySet> springs = new Dictionary<Guid, IfcPropertySet>();
                Dictionary<Guid, string> shells = new Dictionary<Guid, string>();
                // Karamba's section sizes are in centimetres (areas cm², inertias cm⁴), as the import
                // reads them back; sconv turns centimetres into the file's length unit.
                double sconv = 0.01 / dBase.ScaleSI;
                foreach (CroSec crosec in tModel.crosecs)
                {
                    IfcProfileDef profile = null;
                    string name = crosec.name;
                    CroSec_I I = crosec as CroSec_I;
                    if (I != null)
                    {
                        // The box test is made only after the I-section cast has succeeded, so box
                        // and trapezoid sections reach it only when they also convert to CroSec_I.
                        // A non-trapezoid box becomes a hollow rectangle; when unnamed it is
                        // called, for example, "RHS40x20x1" from height, width and wall thickness.
                        CroSec_Box R = crosec as CroSec_Box;
                        if (R != null)
                        {
                            CroSec_Trapezoid R2 = crosec as CroSec_Trapezoid;
                            if (R2 != null)
                            {
                                // A trapezoid whose two flange widths match within tolerance is
                                // written as a plain rectangle using the lower width. When unnamed
                                // it is called, for example, "40x20" from height and upper width.
                                if (Math.Abs(R2.lf_width - R2.uf_width) < tol)
                                    profile = new IfcRectangleProfileDef(dBase, string.IsNullOrEmpty(name) ? (R2._height + "x" + R2.uf_width) : name, R2.lf_width * sconv, R2._height * sconv);
                                else
                                {
                                    if (string.IsNullOrEmpty(name))
                                        name = "TRAP" + R2._height + "x" + R2.uf_width + "-" + R2.lf_width;
                                    // IFC2x3 has no trapezium profile, so there only a named
                                    // profile without dimensions is written; IFC4 gets the full
                                    // trapezium with both widths and the height.
                                    if (dBase.Release <= ReleaseVersion.IFC2x3)
                                        profile = new IfcProfileDef(dBase, name);
                                    else
                                        profile = new IfcTrapeziumProfileDef(dBase, name, R2.lf_width * sconv, R2.uf_width * sconv, R2._height * sconv, 0);
                                }
                            }
                            else
                                profile = new IfcRectangleHollowProfileDef(dBase, string.IsNullOrEmpty(name) ? ("RHS" + R._height + "x" + R.uf_width + "x" + R.uf_thick) : name, R.uf_width * sconv, R._height * sconv, R.uf_thick * sconv);
                        }
                        else
                        {
                            // When unnamed, an I-section is called "I" followed by height, flange
                            // width, web thickness and flange thickness. The fillet radius is
                            // converted with the same factor as the other dimensions.
                            profile = new IfcIShapeProfileDef(dBase, string.IsNullOrEmpty(name) ? ("I" + I._height + "x" + I.uf_width + "x" + I.w_thick + "x" + I.uf_thick) : name, I.uf_width * sconv, I._height * sconv, I.w_thick * sconv, I.uf_thick * sconv) { FilletRadius = I.fillet_r * sconv };
                        }
                    }
                    else
                    {
                        CroSec_Circle C = crosec as CroSec_Circle;
                        if (C != null)
                        {
                            // The height is the diameter. With metres, sconv is 0.01, so a 30 cm
                            // circle gets a radius of 0.15. A thickness at or below the tolerance
                            // gives a solid circle, and anything thicker gives a hollow one.
                            double dia = C.getHeight() * sconv;
                            double t = C.getThickness() * sconv;
                            if (t <= dBase.Tolerance)
                                profile = new IfcCircleProfileDef(dBase, string.IsNullOrEmpty(name) ? ("CIRC" + dia) : name, dia / 2);
                            else
                                profile = new IfcCircleHollowProfileDef(dBase, string.IsNullOrEmpty(name) ? ("CHS" + dia + "x" + t) : name, dia / 2, t);
                        }
                        else
                        {
                            CroSec_Shell shell = crosec as CroSec_Shell;
                            if (shell != null)
                                shells[shell.guid] = shell.name;
                            else
                            {
                                // A spring section becomes a property set holding its name and
                                // each of the six stiffnesses that is not null, written unscaled.
                                // It is later attached to spring elements by guid.
                                CroSec_Spring spring = crosec as CroSec_Spring;
                                if (spring != null)
                                {
                                    List<IfcProperty> sets = new List<IfcProperty>();
                                    sets.Add(new IfcPropertySingleValue(dBase, "Name", new IfcLabel(crosec.name)));
                                    if (spring.props != null)
                                    {
                                        double?[] lists = spring.props;
                                        if (lists[0] != null)
                                            sets.Add(new IfcPropertySingleValue(dBase, "StiffnessX", new IfcLinearStiffnessMeasure(lists[0].Value)));
                                        if (lists[1] != null)
                                            sets.Add(new IfcPropertySingleValue(dBase, "StiffnessY", new IfcLinearStiffnessMeasure(lists[1].Value)));
                                        if (lists[2] != null)
                                            sets.Add(new IfcPropertySingleValue(dBase, "StiffnessZ", new IfcLinearStiffnessMeasure(lists[2].Value)));
                                        if (lists[3] != null)
                                            sets.Add(new IfcPropertySingleValue(dBase, "StiffnessXX", new IfcRotationalStiffnessMeasure(lists[3].Value)));
                                        if (lists[4] != null)
                                            sets.Add(new IfcPropertySingleValue(dBase, "StiffnessYY", new IfcRotationalStiffnessMeasure(lists[4].Value)));
                                        if (lists[5] != null)
                                            sets.Add(new IfcPropertySingleValue(dBase, "StiffnessZZ", new IfcRotationalStiffnessMeasure(lists[5].Value)));
                                    }
                                    springs[spring.guid] = new IfcPropertySet("SpringProperties", sets);
                                }
                            }
                        }
                    }
                    // Only sections that produced a profile are kept for members. When properties
                    // exist, slots 1, 2, 3, 4, 9 and 13 give area, the two shear areas, both
                    // inertias and torsion. Areas scale by sconv², so 100 cm² becomes 0.01 m², and
                    // inertias by sconv⁴.
                    if (profile != null)
                    {
                        profiles[crosec.guid] = profile;
                        if (crosec.props != null)
                        {
                            Pset_ProfileMechanical info = new Pset_ProfileMechanical(profile);
                            info.CrossSectionArea = (crosec.props[1]).Value * sconv * sconv;
                            info.ShearAreaY = (crosec.props[2]).Value * sconv * sconv;
                            info.ShearAreaZ = (crosec.props[3]).Value * sconv * sconv;
                            info.MomentOfInertiaY = (crosec.props[4]).Value * Math.Pow(sconv, 4);
                            info.MomentOfInertiaZ = (crosec.props[9]).Value * Math.Pow(sconv, 4);
                            info.TorsionalConstantX = (crosec.props[13]).Value * Math.Pow(sconv, 4);
                        }
                    }
                }
                // Node positions are kept by node index + 1 in the export's length unit.
                // Connections are cached under the same 1-based id and created only when a load,
                // support or element needs them.
                Dictionary<int, Point3d> dictPoints = new Dictionary<int, Point3d>();
                StructureArray<IfcStructuralPointConnection> points = new StructureArray<IfcStructuralPointConnection>(null, 1);
                foreach (Node pi2 in tModel.nodes)
                {
                    if (pi2 != null)
                        dictPoints[pi2.ind + 1] = new Point3d(pi2.pos.X * conv, pi2.pos.Y * conv, pi2.pos.Z * conv);
                }
                foreach (PointLoad pp in tModel.ploads)
                {
                    // Point loads with a force shorter than 1e-6 are skipped and create no
                    // connection; moments are not exported, even on loads that are kept.
                    if (pp.force.Length < 1.0E-6)
                        continue;
                    int id = pp.node_ind + 1;
                    IfcStructuralPointConnection pc = points[id];
                    if (pc == null)
                        points[id] = pc = model.FindOrCreatePoint(dictPoints[id], null, tol, id);
                    if (pc != null)
                    {
                        // Metric forces are multiplied by 1000, the inverse of the import, so
                        // (0,0,-10) is written as (0,0,-10000). Imperial forces are written
                        // unscaled, since the unit assignment uses kips.
                        IfcStructuralLoadSingleForce loadf = new IfcStructuralLoadSingleForce(dBase) { Force = new Vector3d(pp.force.X, pp.force.Y, pp.force.Z) * (isString ? 1 : 1000) };
                        IfcStructuralPointAction loadAction = new IfcStructuralPointAction(identifyLoadCase(model, pp), pc, loadf, true);
                    }
                }
                // Each support gets a connection on its node and a boundary condition with six
                // components, reused by the factory when an identical condition already exists.
                foreach (Karamba.Supports.Support support in tModel.supports)
                {
                    int id = support.node_ind + 1;
                    IfcStructuralPointConnection pc = points[id];
                    if (pc == null)
                        points[id] = pc = model.FindOrCreatePoint(dictPoints[id], null, dBase.Tolerance, id);
                    if (pc != null)
                    {
                        // A fixed degree of freedom is rigid. A free one with a prescribed
                        // displacement larger than the tolerance gets a stiffness select built
                        // from that displacement value, and any other free one is non-rigid.
                        IfcTranslationalStiffnessSelect tt1 = new IfcTranslationalStiffnessSelect(support.Condition[0]);
                        IfcTranslationalStiffnessSelect tt2 = new IfcTranslationalStiffnessSelect(support.Condition[1]);
                        IfcTranslationalStiffnessSelect tt3 = new IfcTranslationalStiffnessSelect(support.Condition[2]);
                        if (!support.Condition[0] && Math.Abs(support._displacement[0]) > tol)
                            tt1 = new IfcTranslationalStiffnessSelect(support._displacement[0]);
                        if (!support.Condition[1] && Math.Abs(support._displacement[1]) > tol)
                            tt2 = new IfcTranslationalStiffnessSelect(support._displacement[1]);
                        if (!support.Condition[2] && Math.Abs(support._displacement[2]) > tol)
                            tt3 = new IfcTranslationalStiffnessSelect(support._displacement[2]);
                        IfcRotationalStiffnessSelect tr1 = new IfcRotationalStiffnessSelect(support.Condition[3]);
                        IfcRotationalStiffnessSelect tr2 = new IfcRotationalStiffnessSelect(support.Condition[4]);
                        IfcRotationalStiffnessSelect tr3 = new IfcRotationalStiffnessSelect(support.Condition[5]);
                        if (!support.Condition[3] && Math.Abs(support._displacement[3]) > tol)
                            tr1 = new IfcRotationalStiffnessSelect(support._displacement[3]);
                        if (!support.Condition[4] && Math.Abs(support._displacement[4]) > tol)
                            tr2 = new IfcRotationalStiffnessSelect(support._displacement[4]);
                        if (!support.Condition[5] && Math.Abs(support._displacement[5]) > tol)
                            tr3 = new IfcRotationalStiffnessSelect(support._displacement[5]);
                        // The support plane is converted to a Rhino plane. A coordinate system is
                        // attached only when its X or Y axis is not parallel within the angle
                        // tolerance to the global axis, and IsParallelTo returns 0 only then, so
                        // anti-parallel axes also count as aligned.
                        Karamba.Geometry.Plane3 plane = support.plane();
                        Plane tf = new Plane(new Point3d(plane.Origin.X, plane.Origin.Y, plane.Origin.Z), new Vector3d(plane.XAxis.X, plane.XAxis.Y, plane.XAxis.Z), new Vector3d(plane.YAxis.X, plane.YAxis.Y, plane.YAxis.Z));
                        pc.AppliedCondition = dBase.Factory.FindOrCreateBoundaryNodeCondition(true, new Triple<IfcTranslationalStiffnessSelect>(tt1, tt2, tt3), new Triple<IfcRotationalStiffnessSelect>(tr1, tr2, tr3));
                        if (tf.IsValid && (tf.XAxis.IsParallelTo(Vector3d.XAxis, angTol) == 0 || tf.YAxis.IsParallelTo(Vector3d.YAxis, angTol) == 0))
                            pc.ConditionCoordinateSystem = new IfcAxis2Placement3D(dBase, tf);
                    }
                }
                // Material layers, column types and beam types are reused per pair of material
                // guid and section guid. declared tracks layer names already used, and
                // dictElements maps each Karamba element id to its curve members for the beam-set
                // groups.
                Dictionary<Tuple<Guid, Guid>, IfcMaterialLayer> matRefs = new Dictionary<Tuple<Guid, Guid>, IfcMaterialLayer>();
                Dictionary<Tuple<Guid, Guid>, IfcColumnType> columnTypes = new Dictionary<Tuple<Guid, Guid>, IfcColumnType>();
                Dictionary<Tuple<Guid, Guid>, IfcBeamType> beamTypes = new Dictionary<Tuple<Guid, Guid>, IfcBeamType>();
                HashSet<string> declared = new HashSet<string>();
                Dictionary<string, List<IfcStructuralCurveMember>> dictElements = new Dictionary<string, List<IfcStructuralCurveMember>>();

                foreach (ModelElement elem in tModel.elems)
                {
                    // Inactive elements are skipped entirely, together with their loads.
                    if (elem.IsActive)
                    {
                        string elemCrosecName = "";
                        string elemMatName = "";
                        Guid guidMat = Guid.Empty;
                        Guid guidCrosec = Guid.Empty;
                        // Elements without a cross section keep Guid.Empty for both keys and empty
                        // names.
                        if (elem.crosec != null)
                        {
                            elemCrosecName = elem.crosec.name;
                            if (elem.crosec.material != null)
                            {
                                guidMat = elem.crosec.material.guid;
                                elemMatName = elem.crosec.material.name;
                            }
                            guidCrosec = elem.crosec.guid;
                        }
                        Tuple<Guid, Guid> key = new Tuple<Guid, Guid>(guidMat, guidCrosec);
                        ModelShell shell = elem as ModelShell;
                        if (shell != null)
                        {
                            // Shells are exported only when finite elements are included;
                            // otherwise they are skipped without a message.
                            if (mExportOptions.IncludeFiniteElements == false)
                                continue;
                            IfcMaterialLayer matRef = null;
                            double thck = shell.crosec.getHeight();
                            if (!matRefs.TryGetValue(key, out matRef))
                            {
                                // An unnamed section gets material name, "_" and thickness. A
                                // named section gets its name, prefixed by the material name and a
                                // space when that name was already declared. So a second material
                                // using "Slab" produces "Concrete Slab".
                                string layerName = string.IsNullOrEmpty(elemCrosecName) ? (shell.crosec.material.name + "_" + thck) : (((declared.Contains(elemCrosecName) ? (shell.crosec.material.name + " ") : "") + elemCrosecName));
                                declared.Add(layerName);
                                matRef = new IfcMaterialLayer(materials[guidMat], thck, layerName);
                                matRefs[key] = matRef;
                            }
                            // The shell's triangles come from the finite element model by the
                            // element's fe_id, not from the design geometry.
                            feb.ShellMesh mm = tModel.febmodel.triMesh(elem.fe_id);
                            IfcMaterial material = materials[guidMat];
                            // In compliant mode every triangle becomes its own surface member
                            // built on shared point connections. Otherwise each shell becomes one
                            // member with a triangulated face set holding its own point list.
                            if (mExportOptions.Compliant)
                            {
                                int numFaces = mm.numberOfElems();
                                for (int i = 0; i < numFaces; i++)
                                {
                                    feb.TriMembrane3D elem0 = mm.elem(i);
                                    feb.Node n0 = elem0.node(0), n1 = elem0.node(1), n2 = elem0.node(2);
                                    // Finite element node indices are shifted by one like model
                                    // nodes, so they share the same 1-based key space in the
                                    // connection cache.
                                    int id0 = n0.ind() + 1, id1 = n1.ind() + 1, id2 = n2.ind() + 1;
                                    IfcStructuralPointConnection p0 = points[id0];
                                    if (p0 == null)
                                    {
                                        double x = n0.x() * conv; double y = n0.y() * conv; double z = n0.z() * conv;
                                        Point3d p = new Point3d(x, y, z);
                                        points[id0] = p0 = model.FindOrCreatePoint(p, null, dBase.Tolerance, id0);
                                    }
                                    IfcStructuralPointConnection p1 = points[id1];
                                    if (p1 == null)
                                    {
                                        double x = n1.x() * conv; double y = n1.y() * conv; double z = n1.z() * conv;
                                        Point3d p = new Point3d(x, y, z);
                                        points[id1] = p1 = model.FindOrCreatePoint(p, null, dBase.Tolerance, id1);
                                    }
                                    IfcStructuralPointConnection p2 = points[id2];
                                    if (p2 == null)
                                    {
                                        double x = n2.x() * conv; double y = n2.y() * conv; double z = n2.z() * conv;
                                        Point3d p = new Point3d(x, y, z);
                                        points[id2] = p2 = model.FindOrCreatePoint(p, null, dBase.Tolerance, id2);
                                    }
                                    // Two corners can land on one connection when points merge
                                    // within tolerance. Such a triangle is reported and skipped.
                                    if (p0.StepId == p1.StepId || p1.StepId == p2.StepId || p2.StepId == p0.StepId)
                                    { ggBasic.printMessage("XXX Shell with coincident nodes! " + elem.fe_id + " " + i); continue; }
                                    List<IfcCartesianPoint> pts = new List<IfcCartesianPoint>();
                                    pts.Add(p0.Vertex.VertexGeometry as IfcCartesianPoint);
                                    pts.Add(p1.Vertex.VertexGeometry as IfcCartesianPoint);
                                    pts.Add(p2.Vertex.VertexGeometry as IfcCartesianPoint);
                                    IfcFaceOuterBound outer = new IfcFaceOuterBound(new IfcPolyLoop(pts), true);
                                    IfcFace tri = new IfcFace(outer);
                                    // Every triangle of one shell carries the shell's index + 1,
                                    // so all its surface members share that number.
                                    IfcStructuralSurfaceMember plate = new IfcStructuralSurfaceMember(model, model.SharedPlacement, tri, IfcStructuralSurfaceMemberTypeEnum.SHELL, matRef, shell.ind + 1);
                                }
                            }
                            else
                            {
                                // pts holds this shell's vertices. dictPts maps a finite element
                                // node index to its 1-based position in pts, which is what
                                // IfcTriangulatedFaceSet indices expect; the first new node is
                                // stored as 1.
                                List<Point3d> pts = new List<Point3d>();
                                Dictionary<int, int> dictPts = new Dictionary<int, int>();
                                List<Tuple<int, int, int>> tris = new List<Tuple<int, int, int>>();
                                int numFaces = mm.numberOfElems();
                                for (int i = 0; i < numFaces; i++)
                                {
                                    feb.TriMembrane3D elem0 = mm.elem(i);
                                    feb.Node n0 = elem0.node(0), n1 = elem0.node(1), n2 = elem0.node(2);
                                    int id0 = n0.ind(), id1 = n1.ind(), id2 = n2.ind();
                                    // Triangles that repeat a node index are reported and left
                                    // out, while their other nodes are still added when they
                                    // appear in later triangles.
                                    if (id0 == id1 || id1 == id2 || id0 == id2)
                                    { ggBasic.printMessage("XXX Shell with coincident nodes! " + elem.fe_id + " " + i); continue; }
                                    int key2 = n0.ind();
                                    int k0, k1, k2;
                                    if (dictPts.ContainsKey(key2))
                                        k0 = dictPts[key2];
                                    else
                                    {
                                        double x = n0.x() * conv; double y = n0.y() * conv; double z = n0.z() * conv;
                                        pts.Add(new Point3d(x, y, z));
                                        dictPts.Add(key2, pts.Count);
                                        k0 = pts.Count;
                                    }
                                    key2 = n1.ind();
                                    if (dictPts.ContainsKey(key2))
                                        k1 = dictPts[key2];
                                    else
                                    {
                                        double x = n1.x() * conv; double y = n1.y() * conv; double z = n1.z() * conv;
                                        pts.Add(new Point3d(x, y, z));
                                        dictPts.Add(key2, pts.Count);
                                        k1 = pts.Count;
                                    }
                                    key2 = n2.ind();
                                    if (dictPts.ContainsKey(key2))
                                        k2 = dictPts[key2];
                                    else
                                    {
                                        double x = n2.x() * conv; double y = n2.y() * conv; double z = n2.z() * conv;
                                        pts.Add(new Point3d(x, y, z));
                                        dictPts.Add(key2, pts.Count);
                                        k2 = pts.Count;
                                    }
                                    tris.Add(new Tuple<int, int, int>(k0, k1, k2));
                                }
                                IfcTriangulatedFaceSet tri = new IfcTriangulatedFaceSet(new IfcCartesianPointList3D(dBase, pts), tris);
                                IfcStructuralSurfaceMember plate = new IfcStructuralSurfaceMember(model, tri, IfcStructuralSurfaceMemberTypeEnum.SHELL, matRef, shell.ind + 1);
                            }
                        }
                        else
                        {
                            // Only two-node elements become curve members; any other node count is
                            // skipped without a message.
                            if (elem.node_inds.Count != 2)
                                continue;
                            int id0 = elem.node_inds[0] + 1;
                            int id1 = elem.node_inds[1] + 1;
                            IfcStructuralPointConnection p0 = points[id0];
                            IfcStructuralPointConnection p1 = points[id1];
                            // A missing connection is created from the stored node position. If
                            // the node index has no position, the element is reported and skipped
                            // together with its loads.
                            if (p0 == null)
                            {
                                Point3d pp = Point3d.Unset;
                                if(dictPoints.TryGetValue(id0, out pp))
                                {
                                    points[id0] = p0 = model.FindOrCreatePoint(pp, null, dBase.Tolerance, id0);
                                }
                                else
                                {
                                    ggBasic.printMessage("XXX Failed node in Element " + elem.id + "! A :" + id0);
                                    continue;
                                }
                            }
                            if (p1 == null)
                            {
                                Point3d pp = Point3d.Unset;
                                if (dictPoints.TryGetValue(id1, out pp))
                                {
                                    points[id1] = p1 = model.FindOrCreatePoint(pp, null, dBase.Tolerance, id1);
                                }
                                else
                                {
                                    ggBasic.printMessage("XXX Failed node in Element " + elem.id + "! B :" + id1);
                                    continue;
                                }
                            }
                            IfcStructuralCurveMember.ExtremityAttributes ec1 = new IfcStructuralCurveMember.ExtremityAttributes();
                            IfcStructuralCurveMember.ExtremityAttributes ec2 = new IfcStructuralCurveMember.ExtremityAttributes();
                            IfcStructuralCurveMember member = null;
                            IfcStructuralCurveMemberTypeEnum ifcType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
                            Vector3d ecc = Vector3d.Zero;
                            // Eccentricity is exported only when the local eccentricity is
                            // negligible and the global one is not. The global offset is scaled by
                            // conv, set on both ends, and also shifts the axis line used for the
                            // physical element and for load distances.
                            if (elem.ecce_loc.IsTiny(1.0E-12))
                            {
                                if (!elem.ecce_glo.IsTiny(1.0E-12))
                                {
                                    ecc = new Vector3d(elem.ecce_glo.X, elem.ecce_glo.Y, elem.ecce_glo.Z) * conv;
                                    ec1.Eccentricity = ec2.Eccentricity = new Tuple<double, double, double>(ecc.X, ecc.Y, ecc.Z);
                                }
                            }
                            Line axis = new Line(p0.Coordinates + ecc, p1.Coordinates + ecc);
                            Karamba.Geometry.Point3 pp2 = elem.referencePointOnZAxis(tModel);
                            // The orientation vector runs from the axis start to Karamba's
                            // reference point on the element's Z axis. For example, start (0,0,0)
                            // and reference point (0,1,0) give (0,1,0).
                            Vector3d normal = new Point3d(pp2.X, pp2.Y, pp2.Z) * conv - axis.From;
                            ModelBeam mbeam = elem as ModelBeam;
                            if (mbeam != null)
                            {
                                // Joint conditions are read per end, with 0 for the start and 1
                                // for the end. An end with all six values null gets no condition.
                                // Otherwise null becomes rigid, a magnitude below 1e-6 becomes
                                // non-rigid, and any other value becomes a stiffness. This mirrors
                                // the import, where rigid comes back as null and a non-rigid
                                // component without stiffness comes back as 0.
                                Karamba.Joints.Joint joint = mbeam.joint;
                                if (joint != null)
                                {
                                    double tt = 0.000001;
                                    for (int i = 0; i < 2; i++)
                                    {
                                        List<double?> list = joint.c_condition(i);
                                        double? dx = list[0], dy = list[1], dz = list[2], rx = list[3], ry = list[4], rz = list[5];
                                        if (dx == null && dy == null && dz == null && rx == null && ry == null && rz == null)
                                            continue;
                                        IfcTranslationalStiffnessSelect tt1 = dx == null ? new IfcTranslationalStiffnessSelect(true) : Math.Abs(dx.Value) < tt ? new IfcTranslationalStiffnessSelect(false) : new IfcTranslationalStiffnessSelect(dx.Value);
                                        IfcTranslationalStiffnessSelect tt2 = dy == null ? new IfcTranslationalStiffnessSelect(true) : Math.Abs(dy.Value) < tt ? new IfcTranslationalStiffnessSelect(false) : new IfcTranslationalStiffnessSelect(dy.Value);
                                        IfcTranslationalStiffnessSelect tt3 = dz == null ? new IfcTranslationalStiffnessSelect(true) : Math.Abs(dz.Value) < tt ? new IfcTranslationalStiffnessSelect(false) : new IfcTranslationalStiffnessSelect(dz.Value);
                                        IfcRotationalStiffnessSelect tr1 = rx == null ? new IfcRotationalStiffnessSelect(true) : Math.Abs(rx.Value) < tt ? new IfcRotationalStiffnessSelect(false) : new IfcRotationalStiffnessSelect(rx.Value);
                                        IfcRotationalStiffnessSelect tr2 = ry == null ? new IfcRotationalStiffnessSelect(true) : Math.Abs(ry.Value) < tt ? new IfcRotationalStiffnessSelect(false) : new IfcRotationalStiffnessSelect(ry.Value);
                                        IfcRotationalStiffnessSelect tr3 = rz == null ? new IfcRotationalStiffnessSelect(true) : Math.Abs(rz.Value) < tt ? new IfcRotationalStiffnessSelect(false) : new IfcRotationalStiffnessSelect(rz.Value);
                                        IfcBoundaryNodeCondition condition = dBase.Factory.FindOrCreateBoundaryNodeCondition(false, new Triple<IfcTranslationalStiffnessSelect>(tt1, tt2, tt3), new Triple<IfcRotationalStiffnessSelect>(tr1, tr2, tr3));
                                        if (i == 0)
                                            ec1.BoundaryCondition = condition;
                                        else
                                            ec2.BoundaryCondition = condition;
                                    }
                                }
                            }
                            else
                            {
                                ModelTruss truss = elem as ModelTruss;
                                if (truss != null)
                                {
                                    // Truss elements become pin-joined members, and both ends
                                    // share one condition built from the seven flags given here.
                                    ifcType = IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER;
                                    ec1.BoundaryCondition = ec2.BoundaryCondition = dBase.Factory.FindOrCreateBoundaryNodeCondition(false, true, true, true, false, false, false);
                                }
                                else
                                {
                                    ModelSpring spring = elem as ModelSpring;
                                    if(spring != null)
                                    {
                                        // Springs become user-defined members typed "SPRING"
                                        // without a profile or physical element. Their stiffness
                                        // property set is attached, and continue skips both the
                                        // member bookkeeping and the element loads.
                                        ifcType = IfcStructuralCurveMemberTypeEnum.USERDEFINED;
                                        member = new IfcStructuralCurveMember(model, p0, p1, new IfcDirection(dBase, normal), elem.ind + 1) { PredefinedType = ifcType };
                                        member.ObjectType = "SPRING";
                                        IfcPropertySet ps = springs[key.Item2];
                                        if (ps != null)
                                            ps.RelateObjectDefinition(member);
                                        continue;
                                    }
                                }
                            }
                            IfcMaterialProfile profile = null;
                            // With the option set, an axis parallel or anti-parallel to global Z
                            // within one degree becomes a column. For example, (0,0,3) gives a
                            // column and (3,0,0) a beam. Types are reused per material and section
                            // pair and declared on the project once.
                            if (mExportOptions.GenerateVerticalColumns && Vector3d.ZAxis.IsParallelTo(axis.To - axis.From, Math.PI / 180) != 0)
                            {
                                IfcColumnType t = null;
                                if (!columnTypes.TryGetValue(key, out t))
                                {
                                    profile = new IfcMaterialProfile(elemCrosecName, materials[guidMat], profiles[guidCrosec]);
                                    t = columnTypes[key] = new IfcColumnType(elemCrosecName, profile, IfcColumnTypeEnum.COLUMN);
                                    project.AddDeclared(t);
                                }
                                else
                                    profile = t.getMaterialProfileSet().MaterialProfiles[0];
                                // The physical column follows the axis and orientation, and the
                                // structural member is attached to it. Beams below are handled the
                                // same way.
                                IfcColumn c = new IfcColumn(building, t, axis, normal);
                                member = new IfcStructuralCurveMember(model, p0, ec1, p1, ec2, profile, normal, elem.ind + 1) { PredefinedType = ifcType };
                                c.AddMember(member);
                            }
                            else
                            {
                                IfcBeamType t = null;
                                if (!beamTypes.TryGetValue(key, out t))
                                {
                                    profile = new IfcMaterialProfile(elemCrosecName, materials[guidMat], profiles[guidCrosec]);
                                    t = beamTypes[key] = new IfcBeamType(elemCrosecName, profile, IfcBeamTypeEnum.BEAM);
                                    project.AddDeclared(t);
                                }
                                else
                                    profile = t.getMaterialProfileSet().MaterialProfiles[0];
                                IfcBeam b = new IfcBeam(building, t, axis, normal);
                                member = new IfcStructuralCurveMember(model, p0, ec1, p1, ec2, profile, normal, elem.ind + 1) { PredefinedType = ifcType };
                                b.AddMember(member);
                            }

                            string idd = elem.id;
                            if (member != null)
                            {
                                // Members are collected under their Karamba element id, so beam
                                // sets can group them. Elements without an id are not grouped, and
                                // several elements sharing an id fall into one list.
                                if (!string.IsNullOrEmpty(idd))
                                {
                                    List<IfcStructuralCurveMember> members;
                                    if(!dictElements.TryGetValue(idd, out members))
                                    {
                                        members = new List<IfcStructuralCurveMember>();
                                        dictElements[idd] = members;
                                    }
                                    members.Add(member);
                                }
                            }
                            // Loads are read from a snapshot list of the element's loads. Every
                            // load gets its case by name before its type is checked.
                            List<ElementLoad> eloads = elem.Elem_loads.ToList();
                            foreach (Karamba.Loads.ElementLoad eload in eloads)
                            {
                                IfcStructuralLoadCase lc = identifyLoadCase(model,  eload);
                                if (lc == null)
                                    continue;
                                DistributedLoad dload = eload as DistributedLoad;
                                if (dload != null)
                                {
                                    DistributedForce df = eload as DistributedForce;
                                    if (df != null)
                                    {
                                        List<double> pp = new List<double>();
                                        List<double> vv = new List<double>();
                                        for (int i = 0; i < df.Positions.Count; i++)
                                        {
                                            double ppp = df.Positions[i];
                                            double vvv = df.Values[i];
                                            pp.Add(ppp);
                                            vv.Add(vvv);
                                        }
                                        // Going backwards down to the third point, a point is
                                        // dropped when it sits at the same position as the one
                                        // before it and its value is either about zero or equal to
                                        // the previous value. For example, positions 0, 1, 1 with
                                        // values 2, 2, 0 reduce to 0, 1 with 2, 2.
                                        if (pp.Count > 2)
                                        {
                                            for (int i = pp.Count - 1; i > 1; i--)
                                            {
                                                double pos1 = pp[i], p2 = pp[i - 1];
                                                if (Math.Abs(pos1 - p2) < tol)
                                                {
                                                    double v1 = vv[i];
                                                    if (Math.Abs(v1) < valueTol)
                                                    {
                                                        pp.RemoveAt(i);
                                                        vv.RemoveAt(i);
                                                        continue;
                                                    }
                                                    double v2 = vv[i - 1];
                                                    if (Math.Abs(v1 - v2) < valueTol)
                                                    {
                                                        pp.RemoveAt(i);
                                                        vv.RemoveAt(i);
                                                    }
                                                }
                                            }
                                        }
                                        // Exactly two remaining points are required; the positions
                                        // and values used are the first two entries stored on the
                                        // Karamba load.
                                        if (pp.Count == 2)
                                        {
                                            double pos1 = df.Positions[0], p2 = df.Positions[1];
                                            double v1 = df.Values[0], v2 = df.Values[1];
                                            Karamba.Geometry.Vector3 dir = df.Direction;
                                            // A load running from 0 to 1 with equal values is
                                            // written as a constant curve action, which is the
                                            // form the import turns back into a full-length
                                            // distributed force. For example, direction (0,0,-1)
                                            // with value 2 becomes (0,0,-2000) in metric.
                                            if (Math.Abs(pos1) < valueTol && Math.Abs(p2 - 1) < valueTol && vv.Count == 2 && Math.Abs(v1 - v2) < valueTol)
                                            {
                                                IfcStructuralLoadLinearForce loadff = new IfcStructuralLoadLinearForce(dBase) { LinearForce = new Vector3d(dir.X, dir.Y, dir.Z) * (isString ? 1 : 1000) * v1 };
                                                IfcStructuralCurveAction loadAction = new IfcStructuralCurveAction(lc, member, loadff, df.LoadOrientation == Karamba.Loads.LoadOrientation.global, df.LoadOrientation == Karamba.Loads.LoadOrientation.proj, IfcStructuralCurveActivityTypeEnum.CONST);
                                            }
                                            else
                                            {
                                                IfcStructuralLoadLinearForce loadff1 = new IfcStructuralLoadLinearForce(dBase) { LinearForce = new Vector3d(dir.X, dir.Y, dir.Z) * (isString ? 1 : 1000) * v1 };
                                                IfcStructuralLoadLinearForce loadff2 = new IfcStructuralLoadLinearForce(dBase) { LinearForce = new Vector3d(dir.X, dir.Y, dir.Z) * (isString ? 1 : 1000) * v2 };
                                                // A varying load becomes a configuration of two
                                                // forces at distances along the axis. Positions 0.25
                                                // and 0.75 on a 4 m axis give 1 and 3, and the
                                                // action is marked LINEAR.
                                                IfcStructuralLoadConfiguration loadff = new IfcStructuralLoadConfiguration(loadff1, pos1 * axis.Length, loadff2, p2 * axis.Length);
                                                IfcStructuralCurveAction loadAction = new IfcStructuralCurveAction(lc, member, loadff, df.LoadOrientation == Karamba.Loads.LoadOrientation.global, df.LoadOrientation == Karamba.Loads.LoadOrientation.proj, IfcStructuralCurveActivityTypeEnum.LINEAR);
                                            }
                                        }
                                        else
                                        {
                                            // Loads that still have more or fewer than two points
                                            // after pruning are reported and not exported.
                                            ggBasic.printMessage("XX Error in load");
                                        }
                                    }
                                    // Every distributed load ends here, including those of other
                                    // distributed types, which are not exported.
                                    continue;
                                }
                                else
                                {
                                    ConcentratedForce cforce = eload as ConcentratedForce;
                                    if (cforce != null)
                                    {
                                        // Concentrated forces shorter than 1e-6 are skipped.
                                        // Others are placed at their relative position times the
                                        // axis length, so 0.5 on a 6 m member gives 3, which the
                                        // import divides back to 0.5.
                                        if (cforce.Values.Length < 1.0E-6)
                                            continue;
                                        Vector3d force = new Vector3d(cforce.Values.X, cforce.Values.Y, cforce.Values.Z) * (isString ? 1 : 1000);
                                        IfcStructuralLoadSingleForce loadff = new IfcStructuralLoadSingleForce(dBase) { Force = force };
                                        IfcStructuralCurveAction loadAction = new IfcStructuralCurveAction(lc, member, loadff, cforce.Position * axis.Length, true);
                                    }
                                }
                            }
                        }
                    }
                }
                // Each beam set becomes an IfcGroup named after the set, holding the curve members
                // of its element ids. Unknown ids are ignored, and sets with no matching members
                // create no group.
                foreach (Karamba.Elements.ElemSet set in tModel.beamsets)
                {
                    List<string> elementNames = set.elem_ids;
                    List<IfcStructuralCurveMember> all = new List<IfcStructuralCurveMember>();
                    foreach (string name in elementNames)
                    {
                        List<IfcStructuralCurveMember> curveMembers;
                        if (dictElements.TryGetValue(name, out curveMembers))
                        {
                            all.AddRange(curveMembers);
                        }
                    }
                    if (all.Count > 0)
                    {
                        IfcGroup group = new IfcGroup(all) { Name = set.id };
                        model.AddRelated(group);
                    }
                }
                // The database is written before it is returned, so the caller gets a database
                // whose file output is already done.
                dBase.WriteFile();
                return dBase;
            }
        }
        public ggKaramba() { }
    }
}
