using System;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Rhino.Collections;
using Rhino.Geometry;

using ZenviNia.Structure;

using ggr=ZenviNia.GGRhino.GGRhino;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// <para>Component to Generate an RC Beam Section</para>
    /// </summary>
   public class ggCreateRCBEAMSection : ggCreateSectionProperty
    {
        /// <summary>
        /// Public Constructor
        /// </summary>
        public ggCreateRCBEAMSection()
          : base(ggGH.mPref + "Create RC Beam Section Property", "ggRCBP", "Create RC Beam Section Property")
        { }

        /// <summary>
        /// Places the component in the fourth group of its panel, next to the other section
        /// components in this document.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The input is generic so any goo can be connected; the shape is recognised only
            // later, by GH_StructProfileShape.convert and the type tests in SolveInstance.
            pManager.AddGenericParameter("Profile", "P", "StructBaseProperty", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name for Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Property Material", GH_ParamAccess.item);

            // Material is required; the body below only produces output when a material is
            // supplied.
            pManager[2].Optional = false;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("RC Beam Section Property ", "P", "RC Beam Section Property", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo iprofgoo = null;
            // The name starts as an empty GH_String, so name.Value can still be read if input 1
            // gives nothing, because that GetData result is not checked.
            GH_String name = new GH_String("");
            // Nothing is produced, and no message is raised, unless the profile input yields an
            // item.
            if (DA.GetData(0, ref iprofgoo))
            {
                DA.GetData(1, ref name);                
                IGH_Goo m = null;
                if (DA.GetData(2, ref m))
                {
                    string mat = "";
                    // A material wrapper is used as it is once its type passes the check; any
                    // other goo is treated as a material name.
                    GH_StructMaterial goo = m as GH_StructMaterial;
                    StructMaterial material = null;
                    if (goo != null)
                    {                        
                        // Only CONCRETE or OTHER materials pass. A STEEL material, for example,
                        // stops the solve here with an error and no output.
                        if (goo.Value.mMaterialType != (StructMaterial.MaterialTypes.CONCRETE) && goo.Value.mMaterialType != StructMaterial.MaterialTypes.OTHER)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Material must be Concrete!");
                            return;
                        }
                        material = goo.Value;
                    }
                    else
                    {
                        // The goo's text form becomes the material name, and empty text is
                        // rejected just below.
                        mat = m.ToString();
                        if (string.IsNullOrEmpty(mat))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Material");
                            return;
                        }
                        // Builds a new material from the text alone, with 0 as its first
                        // constructor argument.
                        material = new StructMaterial(0, mat);
                    }

                    // A null result means the input is not a recognised profile shape, and the
                    // final else branch reports it.
                    StructBaseProperties profile = GH_StructProfileShape.convert(iprofgoo);
                    if (profile != null)
                    {
                        // The I-profile test runs before the rectangle test, so any
                        // StructIProperties profile becomes a RobotRCBeamI.
                        StructIProperties profileI = profile as StructIProperties;
                        if (profileI != null)
                        {
                            ZenviNia.Structure.ROBOT.RobotRCBeamI nprop = new RobotRCBeamI(name.Value, material, profileI);
                            // The section is registered through ggGHUtil before its ID is recorded
                            // and the wrapper is output. Every solve allocates a new section
                            // object.
                            ggGHUtil.addSection(nprop);
                            mExistData.Add(nprop.ID);
                            DA.SetData(0, new GH_StructPropSec(nprop));
                            return;
                        }
                        StructRectProperties profileRect = profile as StructRectProperties;
                        if (profileRect != null) 
                        {
                            if (profileRect != null)
                            {
                                ZenviNia.Structure.ROBOT.RobotRCBeamRect nprop = new RobotRCBeamRect(name.Value, material, profileRect);
                                ggGHUtil.addSection(nprop);
                                mExistData.Add(nprop.ID);
                                DA.SetData(0, new GH_StructPropSec(nprop));
                                return;
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "RC Beam Profile not recognized, please contact Alex!");
                            return;
                        }
                    }
                    else
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Profile identification from string to be implemented!");
                }
            }
        }

        /// <summary>
        /// Unique identifier for component
        /// </summary>
        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved Grasshopper definitions, so changing it
            // stops existing files from finding it.
            get { return new Guid("{CB552C5F-D82F-4c86-81E2-C2D84232909C}"); }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.props;
    }
}
