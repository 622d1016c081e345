/*
 * Grasshopper component that creates a catalogue StructMaterial from a name and an optional
 * material type, and outputs it as GH_StructMaterial. Each solve allocates the material through
 * ggGHUtil.allocateMaterial and records the returned ID, which ClearData releases before the next
 * solution. The type is applied to the same object after allocation, and no material is produced
 * without a name.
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
    /// <summary>
    /// Nominates a catalogue material by name; the type defaults to ALL.
    /// </summary>
    public class ggNominateMaterial : ggGHCompStructureAttributes
    {
        public ggNominateMaterial()
            : base(ggGH.mPref + "NominateMaterial", "ggNominateMaterial", "Nominate a Robot Cataglogue Material by Name")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Releases each allocated material ID and empties the list before the base cleanup.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseMaterial(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name for Property", GH_ParamAccess.item);
            string[] names = Enum.GetNames(typeof(StructMaterial.MaterialTypes));
            // The integer type input is bound to the MaterialTypes names and defaults to ALL.
            pManager.AddIntegerParameter("Type", "T", "Material Type " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)StructMaterial.MaterialTypes.ALL);
            ggGHBasic.setIntParameterWithEnum(pManager[1] as Param_Integer, names);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material", "M", "Catalogue Structural Material", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            if (DA.GetData(0, ref name))
            {
                StructMaterial sm = new StructMaterial(0, name);
                // Flags the material as a catalogue entry before it is allocated.
                sm.IsCatalouge = true;
                // The material is allocated before its type is set. Its ID is recorded so that
                // ClearData can release it before the next solution.
                mExistData.Add(ggGHUtil.allocateMaterial(sm, false));
                int type = 0;
                // The type is set on the instance that is already allocated; if no type arrives,
                // the type left by the constructor stays as it is.
                if (DA.GetData(1, ref type))
                {
                    try
                    {
                        StructMaterial.MaterialTypes t = (StructMaterial.MaterialTypes)type;
                        sm.mMaterialType = t;
                    }
                    catch (Exception) { }
                }
                // The output wraps the same instance that was allocated and then typed.
                DA.SetData(0, new GH_StructMaterial(sm));
            }
        }
    
        public override Guid ComponentGuid => new Guid("{636279B4-C488-41C7-99F6-624E0CA8A023}");

        protected override System.Drawing.Bitmap Icon => ZenviNia.Properties.Resources.rhMaterial;

    }

}
