/*
 * Hidden Grasshopper component that creates a Robot cable section property from a name, a steel
 * material, an area with a unit, an assembly type and an assembly value. The area unit and
 * assembly type use their own parameter types with persistent defaults, so those inputs resolve
 * even when nothing is wired to them. SolveInstance reads the inputs in nested order and builds
 * the property only when the material, area, unit, assembly and value inputs all arrive. Each
 * property is registered with ggGHUtil.addSection, and its ID is kept in mExistData so ClearData
 * can release it before the next solution.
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
using Robot = ZenviNia.Structure.ROBOT;

namespace ZenviNia.GH.Structure
{
    public class ggCreateCableSection_OBSOLETE : ggGHCompStructureAttributes
    {
        public ggCreateCableSection_OBSOLETE()
            : base(ggGH.mPref + "Create Cable Section Property", "ggRCSP", "Create Cable Section Property")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override void ClearData()
        {
            // Releases each section this component registered, then empties the list before the
            // base cleanup.
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseSectionProperty(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name for Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Property Material", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Area", "A", "Area", GH_ParamAccess.item);

            var paramArea = new ParameterAreaUnit();
            // The default area unit is LENGTH_UNITS_NONE, stored as its integer value.
            paramArea.SetPersistentData(new GH_Integer((int)Units.Area.LENGTH_UNITS_NONE));
            pManager.AddParameter(paramArea, "Area Units", "U", "Area Units", GH_ParamAccess.item);

            var paramAssemble = new ParamCableAssemType();
            // The default assembly is FORCE_FO, held as the enum value itself rather than as an
            // index.
            paramAssemble.SetPersistentData(new GH_CableAssemType(Robot.RobotCableAssembling.FORCE_FO));
            pManager.AddParameter(paramAssemble, "Cable Assembly", "C", "Cable Assembly", GH_ParamAccess.item);
            pManager.AddNumberParameter("Assembly Value", "V", "Assembly Value, Stress (Sigma) Pa, Force (Fo) N, Length (L) m, Elongation dl m", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Cable Property ", "P", "Cable Section Property", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Starts as an empty GH_String, so the property name falls back to empty text when no
            // name is read.
            GH_String ghName = new GH_String("");
            DA.GetData(0, ref ghName);
            IGH_Goo ghMat = null;
            if (DA.GetData(1, ref ghMat))
            {
                string level = "";
                StructMaterial mat = null;
                if (ghMat is GH_StructMaterial)
                {
                    GH_StructMaterial gm = ghMat as GH_StructMaterial;
                    // A steel check gates the solve; any other material type gives a warning and
                    // returns before anything is allocated.
                    if (gm.Value.mMaterialType != StructMaterial.MaterialTypes.STEEL)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Material must be Steel!");
                        return;
                    }
                    mat = gm.Value;
                }
                else
                {
                    // Goo that is not a material becomes a new material named by its string form.
                    level = ghMat.ToString();
                    if (level == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid Material");
                        return;
                    }
                    mat = new StructMaterial(0, level);
                }
                GH_Number ghArea = null, ghValue = null;
                if (DA.GetData(2, ref ghArea))
                {
                    GH_Integer unit = new GH_Integer(0);
                    if (DA.GetData(3, ref unit))
                    {
                        double areaFactor = 1;
                        // A unit value of 0 keeps the factor at 1; any other value is cast to
                        // Units.Area and its factor is looked up.
                        if (unit.Value != 0)
                            areaFactor = Units.getAreaUnitFactor((Units.Area)unit.Value);

                        GH_CableAssemType ghAssem = null;
                        if (DA.GetData(4, ref ghAssem))
                        {
                            if (DA.GetData(5, ref ghValue))
                            {
                                // The area is divided by the factor, and the assembly enum is
                                // passed as received, with no index shift.
                                Robot.RobotCableProperty nr = new Robot.RobotCableProperty(0, ghName.Value, mat, ghArea.Value / areaFactor, ghAssem.Value, ghValue.Value);
                                ggGHUtil.addSection(nr);
                                // The ID is kept so that ClearData can release this section.
                                mExistData.Add(nr.ID);

                                DA.SetData(0, new GH_StructPropSec(nr));

                            }
                        }
                    }
                }
            }
        }
        public override Guid ComponentGuid => new Guid("{1C580584-9C05-4715-942C-191DA031A332}");
        protected override System.Drawing.Bitmap Icon => ZenviNia.Properties.Resources.props;

    }

}
