/*
 * Grasshopper component, hidden from the ribbon, that declares inputs for a design group (name,
 * material, element list, family and profiles) and a DesignGroup output. Its solve only posts a
 * "Not Implemented yet!" warning and sets no output.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Display;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public class ggCreateDesignGroup : ggGHCompStructureAttributes
    {
        public ggCreateDesignGroup() : base(ggGH.mPref + "CreateDesignGroup", "ggDG", "Create Design Group")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Material", GH_ParamAccess.item);
            // Elements uses list access, unlike the item inputs around it.
            pManager.AddGenericParameter("Elements", "E", "Robot Elements", GH_ParamAccess.list);
            pManager.AddTextParameter("Family", "F", "Family Name", GH_ParamAccess.item);
            pManager.AddTextParameter("Profiles", "P", "Profiles", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DesignGroup", "G", "DesignGroup", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // No input is read, so the output stays empty whatever is wired in.
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Not Implemented yet!");
        }
        /// <summary>
        /// Releases any IDs in mExistData as storeys and then empties the list; SolveInstance in
        /// this component never adds to it.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseStorey(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid => new Guid("{73806679-C7C4-4F0E-B09D-199B481BE1B2}");

        protected override System.Drawing.Bitmap Icon => ZenviNia.Properties.Resources.ListCreate;

    }

}
