/*
 * Combines two existing section properties into one non-prismatic bar section. SolveInstance reads
 * a required name, an optional material given as a GH_StructMaterial or as text, optional section
 * parameters, and the start and end sections. It passes all of them to
 * ggGHUtil.allocateTaperedSection. Each returned section's ID is stored in mExistData, and
 * ClearData releases every stored ID through ggGHUtil.releaseSectionProperty whenever the
 * component's data is cleared.
 */
using System;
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
    /// <para>Component to Generate a Non-Prismatic Bar Property</para>
    /// </summary>
   public class ggCreateSectionPropNonPrismatic : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Public Constructor
        /// </summary>
        public ggCreateSectionPropNonPrismatic()
          : base(ggGH.mPref + "CreateBarPropNonPrismatic", "ggNPBP", "Create Non Prismatic Bar Section Property")
        { }

        /// <summary>
        /// Exposure
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Releases each section allocated by earlier solves and then empties the list. The list
        /// must be cleared after the loop, so that later calls do not release the same IDs again.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseSectionProperty(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {           
            pManager.AddTextParameter("Name", "N", "Name for Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Property Material", GH_ParamAccess.item);

            pManager.AddGenericParameter("Bar Start Prop", "S", "Bar Element Start Section Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Bar End Prop", "E", "Bar Element End Section Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Bar Property Params", "P", "Bar Section Property Parameters", GH_ParamAccess.item);

            // Material and parameters may be left unconnected; the name and both end sections
            // remain required.
            pManager[1].Optional = pManager[4].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Frame Property", "P", "Frame Element Non-Prismatic Section Property", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            if (DA.GetData(0, ref name))
            {
                // With no material input, material stays null and is passed to
                // allocateTaperedSection unchanged. No material type is checked in this component.
                StructMaterial material = null;
                IGH_Goo m = null;
                if (DA.GetData(1, ref m))
                {
                    string mat = "";
                    GH_StructMaterial goo = m as GH_StructMaterial;
                    if (goo != null)
                        material = goo.Value;
                    else
                    {
                        mat = m.ToString();
                        if (string.IsNullOrEmpty(mat))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Material");
                            return;
                        }
                        material = new StructMaterial(0, mat);
                    }
                }                
                // Defaults to a new StructPropSec.Parameters, so the allocation still receives
                // parameters when input 4 is empty.
                GH_StructPropSecParams leSectionParam = new GH_StructPropSecParams(new StructPropSec.Parameters());
                DA.GetData(4, ref leSectionParam);

                GH_StructPropSec startSection = null;
                GH_StructPropSec endSection = null;
                // The && short-circuits, so the end section is read only after a start section has
                // been found; both are needed for any output.
                if (DA.GetData(2, ref startSection) && DA.GetData(3, ref endSection))                
                {
                    // Both sections are cast to RobotSect with as, so a section of any other type
                    // arrives at the allocator as null.
                    StructPropSec nonprismatic = ggGHUtil.allocateTaperedSection(name, material, startSection.Value as RobotSect, endSection.Value as RobotSect, leSectionParam.Value);
                    // A null allocation result leaves the output empty and raises no message.
                    if (nonprismatic != null)
                    {
                        mExistData.Add(nonprismatic.ID);
                        DA.SetData(0, new GH_StructPropSec(nonprismatic));
                    }
                }                
            }
        }

        /// <summary>
        /// Unique identifier for component
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{94C673B5-8CDB-4BEF-BCEC-04B339BEB6A7}"); }
        }
        /// <summary>
        /// Display Image
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.props;
    }
}
