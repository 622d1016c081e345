/*
 * Grasshopper components that build structural attribute objects from their inputs: section
 * properties, thickness (2D) properties, bar end releases and linear releases. Each wraps its
 * result in a Goo type for downstream components. The section and thickness components register
 * what they allocate through ggGHUtil and record the returned IDs in the base class's mExistData,
 * so ClearData can release them before the next solution allocates again. The linear release
 * component does the same with names in its own mReleases list. Both section components share
 * ggCreateSectionProperty.allocateSection, which picks the allocation path from the profile's
 * type.
 */
using System;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.GGRhino;
using Rhino.Runtime;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Elements;
using System.Windows.Forms;
using System.Linq;
using ZenviNia.Structure.Props;
using static ZenviNia.Structure.ROBOT.RobotSupport;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component to nominate Section Property
    /// </summary>
    public class ggNominateSectionProperty : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Component to nominate Section Property
        /// </summary>
        public ggNominateSectionProperty()
          : base(ggGH.mPref + "NominateSectionProp", "ggNSP",
              "Nominate Section Property (existing in Robot model nominated as template)")
        { }

        /// <summary>
        /// Component to nominate Section Property
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="sAbbreviation"></param>
        /// <param name="sDescription"></param>
        public ggNominateSectionProperty(string sName, string sAbbreviation, string sDescription)
            : base(sName, sAbbreviation, sDescription)
        { }

        /// <summary>
        /// Sets exposure of the component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Delete any buffered data
        /// </summary>
        public override void ClearData()
        {
            // Releases every section this component allocated in earlier solutions. Emptying the
            // list afterwards means a second ClearData call releases nothing twice.
            foreach (int id in mExistData)
                ggGHUtil.releaseSectionProperty(id);
            mExistData.Clear();
            base.ClearData();
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input order matters: SolveInstance reads the name at index 0 and the profile at
            // index 1.
            pManager.AddTextParameter("Name", "N", "Name of Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Profile", "P", "Profile for preview", GH_ParamAccess.item);
            // Only the profile is optional, so the component solves with a name alone.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Section Property ", "P", "Section Property", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a name nothing is looked up or allocated, and the output stays empty.
            string str = "";
            if (DA.GetData(0, ref str))
            {
                // A section of this name already in the model is given as it is; it is not this
                // component's to release.
                RobotSect sect = ggGHUtil.findSection(str);
                if (sect == null)
                {
                    // Default parameters are used, because this component has no input for the
                    // lowest property ID.
                    StructPropSec.Parameters prms = new StructPropSec.Parameters();
                    IGH_Goo iprofgoo = null;
                    // The profile only shapes the preview. Without one, the section carries its
                    // name alone, and the template model supplies the rest.
                    if (DA.GetData(1, ref iprofgoo))
                        sect = ggCreateSectionProperty.allocateSection(iprofgoo, str, null, prms);
                    else
                        sect = ggGHUtil.allocateSection("", str, null, prms);
                    // Allocation failed, so a warning is raised and the solution returns with no
                    // output and nothing recorded for release.
                    if (sect == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Profile not recognized");
                        return;
                    }
                    // Only a newly allocated section is flagged Existing and added to mExistData.
                    // A section found by name stays out of the list, so ClearData never releases
                    // it.
                    sect.Status = StructObj.STATUS.Existing;
                    mExistData.Add(sect.ID);
                }
                DA.SetData(0, new GH_StructPropSec(sect));
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release
        /// </summary>
        public override Guid ComponentGuid => new Guid("7c04d1db-39e6-4ee7-ad38-386ae436f32d");

        /// <summary>
        /// Gets the Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.props;
    }

    /// <summary>
    /// Builds a section property from a profile, an optional name, a material and a lowest property
    /// ID. It allocates a new section on every solution and releases them all in ClearData.
    /// </summary>
    public class ggCreateSectionProperty : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Component to create Section Property
        /// </summary>
        public ggCreateSectionProperty()
          : base(ggGH.mPref + "CreateSectionProp", "ggSP",
              "Create Section Property")
        { }
        /// <summary>
        /// Component to create Section Property
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="sAbbreviation"></param>
        /// <param name="sDescription"></param>
        public ggCreateSectionProperty(string sName, string sAbbreviation, string sDescription)
            : base(sName, sAbbreviation, sDescription)
        { }


        /// <summary>
        /// Sets exposure of the component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Delete any buffered data
        /// </summary>
        public override void ClearData()
        {
            foreach (int id in mExistData)
                ggGHUtil.releaseSectionProperty(id);
            mExistData.Clear();
            base.ClearData();
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The profile may be a profile shape, planar Rhino geometry or text; allocateSection
            // tries these in that order.
            pManager.AddGenericParameter("Profile", "P", "String, planar curve or surface defining property", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name for Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Property Material", GH_ParamAccess.item);
            // The default of 1 means this input always yields a value, even when nothing is wired
            // to it.
            pManager.AddIntegerParameter("Low Prop ID", "PID", "Generated property id lowest number", GH_ParamAccess.item, 1);
            // Only the name is optional. If it is missing, the name stays an empty string and is
            // passed on as is.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Section Property ", "P", "Section Property", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo iprofgoo = null;
            string name = "";
            if (DA.GetData(0, ref iprofgoo))
            {
                // The return value is ignored on purpose: a missing name leaves name as "" and
                // allocation goes ahead.
                DA.GetData(1, ref name);
                IGH_Goo m = null;
                // Material is required. If it has no value, the solution ends silently without
                // output.
                if (DA.GetData(2, ref m))
                {
                    StructMaterial material = null;
                    // A GH_StructMaterial is used as it is. Any other value is turned into text
                    // and becomes a new material with ID 0 named by that text; for example, a text
                    // input "C30" gives StructMaterial(0, "C30").
                    GH_StructMaterial goo = m as GH_StructMaterial;
                    if (goo != null)
                        material = goo.Value;
                    else
                    {
                        string mat = m.ToString();
                        // Empty text cannot name a material, so the solution stops with an error
                        // instead of allocating.
                        if (string.IsNullOrEmpty(mat))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Material");
                            return;
                        }
                        material = new StructMaterial(0, mat);
                    }
                    StructPropSec.Parameters prms = new StructPropSec.Parameters();
                    // The lowest property ID goes into prms.dfs and is handed to the allocator
                    // with the other parameters.
                    DA.GetData(3, ref prms.dfs);
                    RobotSect sect = allocateSection(iprofgoo, name, material, prms);
                    // A null result means none of the profile paths in allocateSection produced a
                    // section.
                    if (sect == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Profile not recognized");
                        return;
                    }
                    // The ID is recorded so that ClearData can release the section on the next
                    // solution.
                    mExistData.Add(sect.ID);
                    DA.SetData(0, new GH_StructPropSec(sect));
                }
            }
        }

        /// <summary>
        /// Allocates a section from a profile shape, a planar curve or surface, or a profile text.
        /// </summary>
        internal static RobotSect allocateSection(IGH_Goo profile, string name, StructMaterial material, StructPropSec.Parameters prms)
        {
            // The most specific type is checked first, so a profile shape never reaches the
            // geometry or text paths.
            GH_StructProfileShape shape = profile as GH_StructProfileShape;
            if (shape != null)
                return ggGHUtil.allocateSection(shape.Value, name, material, prms);
            // ScriptVariable unwraps Goo to its plain value, so a wrapped curve or surface takes
            // the geometry path. A text input does not yield a GeometryBase and falls through.
            GeometryBase geo = profile.ScriptVariable() as GeometryBase;
            if (geo != null)
                return ggGHUtil.allocateSection(geo, name, material, prms);
            // As a last resort, the profile's text form is treated as a section description for
            // ggGHUtil to parse. The caller must pass a non-null profile, because it is
            // dereferenced here.
            return ggGHUtil.allocateSection(profile.ToString(), name, material, prms);
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release
        /// </summary>
        public override Guid ComponentGuid => new Guid("{444a71b4-7503-4e3e-a598-234e45b86aa6}");

        /// <summary>
        /// Gets the Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.props;
    }

    /// <summary>
    /// Creates a thickness property that carries only a name, flags it Existing, and allocates it
    /// on every solution. Unlike the section nominator, it does not look up an existing property
    /// first.
    /// </summary>
    public class ggNominateThicknessProperty : ggGHCompStructureAttributes
    {
        public ggNominateThicknessProperty()
          : base(ggGH.mPref + "NominateThicknessProp", "ggNTP",
              "Nominate Thickness Property (existing in robot model nominated as template)")
        { }

        public ggNominateThicknessProperty(string sName, string sAbbreviation, string sDescription)
            : base(sName, sAbbreviation, sDescription)
        { }

        /// <summary>
        /// Quinary exposure puts the thickness components in a different toolbar group from the
        /// quarternary section components.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Delete any buffered data
        /// </summary>
        public override void ClearData()
        {
            // Releases every 2D property allocated in earlier solutions, then empties the list so
            // the IDs are not released again.
            foreach (int id in mExistData)
                ggGHUtil.release2dProp(id);
            mExistData.Clear();
            base.ClearData();
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The name is the only input and is required.
            pManager.AddTextParameter("Name", "N", "Name of Property", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Thickness Property ", "P", "Thickness Property", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo geoOut = null;
            string str = "";
            if (DA.GetData(0, ref str))
            {
                // A fixed lowest property ID of 1 is passed to the allocator.
                int idProp = 1;
                // The property is built with ID 0, no material and zero thickness; only the name
                // comes from the input.
                Struct2DProp prop = new Struct2DProp(0, str, (string)null, 0);
                prop.Status = StructObj.STATUS.Existing;
                // allocate2dProp returns the ID that ClearData later passes to release2dProp.
                mExistData.Add(ggGHUtil.allocate2dProp(prop, idProp));
                GH_Struct2dProp ghProp = new GH_Struct2dProp(prop);
                DA.SetData(0, ghProp);
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release
        /// </summary>
        public override Guid ComponentGuid => new Guid("a71331f1-f749-4eff-a896-bcb9d79788f3");

        /// <summary>
        /// Gets the Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.props;
    }
    /// <summary>
    /// ggROBOTCreateProp2d is GH compononent for defining Robot Thickness Property based on user input
    /// </summary>
    public class ggROBOTCreateProp2d : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Initializes a new instance of the ggROBOTCreateProp2d class.
        /// </summary>
        public ggROBOTCreateProp2d()
          : base(ggGH.mPref + "CreateThicknessProp", "ggTP",
              "Create Thickness Property for panels and finite elments")
        { }

        /// <summary>
        /// Quinary exposure keeps this component beside the thickness nominator in the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of 2D Property", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "t", "Thickness of 2D Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Material", GH_ParamAccess.item);
            pManager.AddGenericParameter("Foundation Support Params", "FP", "Parameters of Foundation elasticity. Input RobotSupportDirectionParams", GH_ParamAccess.item);
            // Only the foundation parameters are optional; name, thickness and material must all
            // be present for any output.
            pManager[3].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Thickness Prop", "P", "Thickness Property", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Any exception during solving is caught and reported as an error that includes the
            // stack trace, and the output is left empty.
            try
            {
                // iPos advances after each read, so inputs are read in registration order: name,
                // thickness, material, foundation parameters. Reordering RegisterInputParams would
                // shift every read.
                int iPos = 0;
                string str = "";
                if (DA.GetData(iPos++, ref str))
                {
                    int idProp = 1, thickSwitch = 0;
                    double thickness = 0;
                    // A missing thickness ends the solution before anything is allocated.
                    if (DA.GetData(iPos++, ref thickness) == false)
                        return;

                    StructMaterial mat = null;
                    IGH_Goo geoOut = null;
                    // Without a material there is no output and nothing is allocated.
                    if (DA.GetData(iPos++, ref geoOut))
                    {
                        string material = "";
                        // Only the material's name goes into the property. It comes from a
                        // GH_StructMaterial directly, or else from any input that casts to text.
                        GH_StructMaterial sm = geoOut as GH_StructMaterial;
                        if (sm != null)
                            material = sm.Value.Name;
                        else if (geoOut.CastTo(out material) == false)
                        {
                            // An input that is neither a structural material nor castable to text
                            // stops the solution with a warning.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unrecognized Material");
                            return;
                        }
                        else
                            mat = new StructMaterial(0, material);
                        // The thickness is multiplied by GGRhino.mScaleFromCAD, so it is entered
                        // in document units; with a factor of 0.001, for example, 250 becomes
                        // 0.25.
                        Struct2DProp prop = new Struct2DProp(0, str, material, thickness * GGRhino.GGRhino.mScaleFromCAD);
                        GH_RobotSupportDirParams rsdp = null;
                        // Multiplier applied to the foundation's elastic stiffness after the
                        // parameters are taken from the input.
                        double UKpMnDestination = 1000d;
                        // Foundation parameters are optional. When absent, the property keeps
                        // whatever mFoundationSupportParms the constructor gave it.
                        if (DA.GetData(iPos++, ref rsdp))
                        {
                            // A new RobotSupportDirParams is built from the input value, and its
                            // stiffness is then scaled by 1000; for example, 5 becomes 5000.
                            prop.mFoundationSupportParms = new RobotSupportDirParams(rsdp.Value);
                            prop.mFoundationSupportParms.mElasticStiffness *= UKpMnDestination;
                        }

                        // The allocated ID is recorded so that ClearData releases this property
                        // before the next solution.
                        mExistData.Add(ggGHUtil.allocate2dProp(prop, idProp));
                        GH_Struct2dProp gh = new GH_Struct2dProp(prop);
                        DA.SetData(0, gh);
                    }
                }
            }
            catch (Exception Exc)
            {
                // Message and stack trace are joined with a space into a single runtime message.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Exc.Message + " " + Exc.StackTrace);
            }
        }

        /// <summary>
        /// Delete any buffered data
        /// </summary>
        public override void ClearData()
        {
            // Releases every 2D property allocated by earlier solutions, then clears the list so
            // no ID is released twice.
            foreach (int id in mExistData)
                ggGHUtil.release2dProp(id);
            mExistData.Clear();
            base.ClearData();
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release
        /// </summary>
        public override Guid ComponentGuid => new Guid("{A9DC73BD-6904-4623-826A-57ED14411A91}");

        /// <summary>
        /// Gets the Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => ggGH.mAddFE;
    }

    /// <summary>
    /// Hidden variant with the same name and nickname as ggROBOTCreateProp2d but without the
    /// foundation input. Its hidden exposure keeps it off the toolbar, while existing documents
    /// that hold it by its GUID can still load it.
    /// </summary>
    public class ggROBOTCreateProp2dSS_OBSOLETE : ggGHCompStructureAttributes
    {
        public ggROBOTCreateProp2dSS_OBSOLETE()
          : base(ggGH.mPref + "CreateThicknessProp", "ggTP",
              "Create Thickness Property for panels and finite elments")
        { }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Delete any buffered data
        /// </summary>
        public override void ClearData()
        {
            // Walks the recorded IDs by index with the same effect as a foreach, releasing each
            // allocated 2D property.
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.release2dProp(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of 2D Property", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "t", "Thickness of 2D Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Material", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Structure Finite Element Property", "P", "Structure Finite Element Property", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                // Inputs are read in registration order through iPos: name, thickness, material.
                int iPos = 0;
                string str = "";
                if (DA.GetData(iPos++, ref str))
                {
                    int idProp = 1, thickSwitch = 0;
                    double thickness = 0;
                    // A missing thickness ends the solution before allocation.
                    if (DA.GetData(iPos++, ref thickness) == false)
                        return;

                    StructMaterial mat = null;
                    IGH_Goo geoOut = null;
                    if (DA.GetData(iPos++, ref geoOut))
                    {
                        string material = "";
                        // The material name comes from a GH_StructMaterial or from any input that
                        // casts to text; otherwise a warning is raised and the solution stops.
                        GH_StructMaterial sm = geoOut as GH_StructMaterial;
                        if (sm != null)
                            material = sm.Value.Name;
                        else if (geoOut.CastTo(out material) == false)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unrecognized Material");
                            return;
                        }
                        else
                            mat = new StructMaterial(0, material);
                        // The thickness is scaled from document units by GGRhino.mScaleFromCAD, as
                        // in ggROBOTCreateProp2d.
                        Struct2DProp prop = new Struct2DProp(0, str, material, thickness * GGRhino.GGRhino.mScaleFromCAD);
                        // The ID is recorded for release in ClearData.
                        mExistData.Add(ggGHUtil.allocate2dProp(prop, idProp));
                        GH_Struct2dProp gh = new GH_Struct2dProp(prop);
                        DA.SetData(0, gh);
                    }
                }
            }
            catch (Exception Exc)
            {
                // Any exception is reported as an error with its stack trace, leaving no output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Exc.Message + " " + Exc.StackTrace);
            }
        }

        public override Guid ComponentGuid => new Guid("{bf81d670-9ebd-4f49-91af-e0ef898e402d}");

        protected override System.Drawing.Bitmap Icon => ggGH.mAddFE;
    }

    /// <summary>
    /// Builds a named bar end release from up to twelve flags: six for the beginning of the bar and
    /// six for the end. It allocates nothing, so there is no ClearData override.
    /// </summary>
    public class ggBarRelease : ggGHCompStructureAttributeCurve
    {
        public ggBarRelease()
          : base(ggGH.mPref + ggGH.mLabelBeam + "Release", "R",
              ggGH.mLabelBeam + " Release")
        { }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Unique Release Name", GH_ParamAccess.item);
            // The flags are generic parameters, so each value must convert to bool when read in
            // SolveInstance.
            pManager.AddGenericParameter("BUx", "Bx", "Beginning Release x Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("BUy", "By", "Beginning Release y Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("BUz", "Bz", "Beginning Release z Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("BUxx", "Bxx", "Beginning Release xx Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("BUyy", "Byy", "Beginning Release yy Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("BUzz", "Bzz", "Beginning Release zz Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("EUx", "Ex", "End Release x Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("EUy", "Ey", "End Release y Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("EUz", "Ez", "End Release z Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("EUxx", "Exx", "End Release xx Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("EUyy", "Eyy", "End Release yy Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("EUzz", "Ezz", "End Release zz Direction", GH_ParamAccess.item);
            // Each pass marks one beginning flag (i) and its matching end flag (i + 6) as
            // optional. The loop runs i = 1 to 6, so it covers inputs 1 to 12 and leaves only the
            // name required.
            for (int i = 1; i < 7; i++)
                pManager[i].Optional = pManager[i + 6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Release", "R", ggGH.mLabelBeam + "Element Release", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sName = "";
            if (DA.GetData(0, ref sName))
            {
                RobotElementRelease rel = new RobotElementRelease(sName);
                // A single scratch bool is reused. A flag is assigned only when its input yields a
                // bool, so unwired inputs, or inputs that do not convert, keep the defaults from
                // RobotElementRelease.
                bool b = false;
                if (DA.GetData(1, ref b))
                    rel.x = b;
                if (DA.GetData(2, ref b))
                    rel.y = b;
                if (DA.GetData(3, ref b))
                    rel.z = b;
                if (DA.GetData(4, ref b))
                    rel.xx = b;
                if (DA.GetData(5, ref b))
                    rel.yy = b;
                if (DA.GetData(6, ref b))
                    rel.zz = b;
                // Inputs 7 to 12 set the end-side flags, named with the suffix 2.
                if (DA.GetData(7, ref b))
                    rel.x2 = b;
                if (DA.GetData(8, ref b))
                    rel.y2 = b;
                if (DA.GetData(9, ref b))
                    rel.z2 = b;
                if (DA.GetData(10, ref b))
                    rel.xx2 = b;
                if (DA.GetData(11, ref b))
                    rel.yy2 = b;
                if (DA.GetData(12, ref b))
                    rel.zz2 = b;
                GH_ElemRelease ghRelease = new GH_ElemRelease(rel);
                // The release is wrapped in GH_ElemRelease for downstream components.
                DA.SetData(0, ghRelease);
            }
        }

        /// <summary>
        /// Not bakeable, because the output is a release definition rather than geometry.
        /// </summary>
        public override bool IsBakeCapable => false;

        public override Guid ComponentGuid => new Guid("9ee7ec05-e43f-4829-af10-a4254c1656ff");

        protected override System.Drawing.Bitmap Icon => ggGH.mBeamRel;
    }

    /// <summary>
    /// Hidden six-flag release with the same name as ggBarRelease. It builds a StructElementRelease
    /// with no name and no beginning/end split.
    /// </summary>
    public class ggBeamRelease_OBSOLETE : ggGHCompStructureAttributeCurve
    {
        public ggBeamRelease_OBSOLETE()
          : base(ggGH.mPref + ggGH.mLabelBeam + "Release", "R",
              ggGH.mLabelBeam + " Release")
        { }

        /// <summary>
        /// Hidden exposure removes it from the toolbar while its GUID still resolves for existing
        /// documents.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Release x", "x", "Release x Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Release y", "y", "Release y Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Release z", "z", "Release z Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Release xx", "xx", "Release xx Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Release yy", "yy", "Release yy Direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Release zz", "zz", "Release zz Direction", GH_ParamAccess.item, false);

            // All six flags are optional and default to false, so an unwired component yields a
            // release with every flag false.
            pManager[0].Optional = pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Release", "R", ggGH.mLabelBeam + "Element Release", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Flags start false, so a failed read leaves a direction unreleased.
            bool x = false, y = false, z = false, xx = false, yy = false, zz = false;
            DA.GetData(0, ref x);
            DA.GetData(1, ref y);
            DA.GetData(2, ref z);
            DA.GetData(3, ref xx);
            DA.GetData(4, ref yy);
            DA.GetData(5, ref zz);

            // The Value is assigned after construction instead of being passed to the constructor.
            GH_ElemRelease ghRelease = new GH_ElemRelease();
            ghRelease.Value = new StructElementRelease(x, y, z, xx, yy, zz);
            DA.SetData(0, ghRelease);
        }

        public override bool IsBakeCapable => false;

        public override Guid ComponentGuid => new Guid("{7e0f9ed4-b601-4d35-aa75-3120b0b13874}");

        protected override System.Drawing.Bitmap Icon => ggGH.mBeamRel;
    }

    /// <summary>
    /// Creates a named linear release. Each translation or rotation flag can be set directly or
    /// switched on by supplying an elastic coefficient. Created names are tracked and released in
    /// ClearData.
    /// </summary>
    public class ggRobotCreateLinearRelease : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Names of the linear releases this component created and has not yet released.
        /// </summary>
        List<string> mReleases = new List<string>();
        public ggRobotCreateLinearRelease()
          : base(ggGH.mPref + "Create Linear Release", "ggLR",
              "Create Linear Release")
        { }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of Surface Property", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Ux", "Ux", "Translation in X", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Kx", "Kx", "Elastic coefficient Kx (kN/m) /m", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Uy", "Uy", "Translation in Y", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Ky", "Ky", "Elastic coefficient Ky (kN/m) /m", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Uz", "Uz", "Translation in Z", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Kz", "Kz", "Elastic coefficient Kz (kN/m) /m", GH_ParamAccess.item);
            // Unlike the other three flags, Rx defaults to true, so xx is set unless Rx is
            // explicitly false.
            pManager.AddBooleanParameter("Rx", "Rx", "Rotation about XX", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Hx", "Hx", "Elastic coefficient Kz (kN*m/rad) /m", GH_ParamAccess.item);
            // Only the four coefficients are optional. The boolean inputs have defaults and always
            // yield a value.
            pManager[2].Optional = pManager[4].Optional = pManager[6].Optional = pManager[8].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Release", "R", "Linear Release", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sName = "";
            if (DA.GetData(0, ref sName))
            {
                // createLinearRelease returns null when the name already exists. In that case a
                // warning is raised, no output is set, and the name is not recorded, so ClearData
                // will not release a release created elsewhere.
                RobotLinearRelease rel = ggGHUtil.createLinearRelease(sName);
                if (rel == null)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Existing linear release with name " + sName);
                else
                {
                    // The name is recorded as soon as creation succeeds, before any flag is read.
                    mReleases.Add(sName);
                    bool b = false;
                    double d = 0;
                    if (DA.GetData(1, ref b))
                        rel.x = b;
                    // A coefficient overrides its flag: with Ux false and Kx 200, x ends up true
                    // and Sx is 200.
                    if (DA.GetData(2, ref d))
                    {
                        rel.x = true;
                        rel.Sx = d;
                    }

                    if (DA.GetData(3, ref b))
                        rel.y = b;
                    // Same rule for Y: supplying Ky forces y true and stores the coefficient in
                    // Sy.
                    if (DA.GetData(4, ref d))
                    {
                        rel.y = true;
                        rel.Sy = d;
                    }

                    if (DA.GetData(5, ref b))
                        rel.z = b;
                    // Same rule for Z: supplying Kz forces z true and stores the coefficient in
                    // Sz.
                    if (DA.GetData(6, ref d))
                    {
                        (rel).z = true;
                        rel.Sz = d;
                    }

                    if (DA.GetData(7, ref b))
                        rel.xx = b;
                    // Supplying Hx forces xx true and stores the coefficient in Sxx, whatever Rx
                    // says.
                    if (DA.GetData(8, ref d))
                    {
                        rel.xx = true;
                        rel.Sxx = d;
                    }
                    GH_LinearRelease gh = new GH_LinearRelease(rel);
                    DA.SetData(0, gh);
                }
            }
        }

        public override void ClearData()
        {
            // Base data is cleared first; then each recorded name is released and the list
            // emptied, so each name is released once.
            base.ClearData();
            foreach (string re in mReleases)
            {
                ggGHUtil.releaseLinearRelease(re);
            }
            mReleases.Clear();
        }


        public override Guid ComponentGuid => new Guid("2051a6b2-08cd-44d8-8321-306304229fd0");

        protected override System.Drawing.Bitmap Icon => ggGH.mNodeSupport;
    }
}
