/*
 * Grasshopper component that builds a Robot cable section property from a name, a steel material,
 * an area with its unit, an assembly mode and an assembly value. SolveInstance reads the inputs in
 * a nested chain, so a property is created only when the material, area, area unit, assembly and
 * value inputs all arrive; otherwise the output stays empty. Each created property is registered
 * through ggGHUtil.addSection and its ID is kept in mExistData. ClearData releases those IDs
 * before the next solution, so the section store holds only this component's latest results.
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
    public class ggCreateCableSection : ggGHCompStructureAttributes
    {
        public ggCreateCableSection()
            : base(ggGH.mPref + "Create Cable Section Property", "ggRCSP", "Create Cable Section Property")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        /// <summary>
        /// Releases every section registered by earlier solutions and empties the ID list before
        /// the base clear, so repeated solves do not pile up sections.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseSectionProperty(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name for Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Property Material", GH_ParamAccess.item);
            // Although this input is marked optional, SolveInstance produces nothing without a
            // material, because every later read sits inside the material check.
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Area", "A", "Area", GH_ParamAccess.item);
            string[] names = Enum.GetNames(typeof(Units.Area));
            pManager.AddIntegerParameter("AreaUnits", "U", "Area Units " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, 0);
            // The integer input is bound to the Units.Area names and defaults to 0; the chosen
            // integer is later cast straight to Units.Area.
            ggGHBasic.setIntParameterWithEnum(pManager[3] as Param_Integer, names);
            names = Enum.GetNames(typeof(Robot.RobotCableAssembling));
            // The assembly dropdown uses zero-based enum names, while the value read back is
            // shifted by one when it is solved, so the default is the position of FORCE_FO.
            pManager.AddIntegerParameter("CableAssembly", "C", "Cable Assembly " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)Robot.RobotCableAssembling.FORCE_FO - 1);
            ggGHBasic.setIntParameterWithEnum(pManager[4] as Param_Integer, names);
            // The meaning of this value follows the chosen assembly mode, and it is passed to the
            // property without scaling.
            pManager.AddNumberParameter("Assembly Value", "V", "Assembly Value, Stress (Sigma) Pa, Force (Fo) N, Length (L) m, Elongation dl m", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Cable Property ", "P", "Cable Section Property", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            DA.GetData(0, ref name);
            IGH_Goo ghMat = null;
            if (DA.GetData(1, ref ghMat))
            {
                string level = "";
                StructMaterial mat = null;
                if (ghMat is GH_StructMaterial)
                {
                    GH_StructMaterial gm = ghMat as GH_StructMaterial;
                    // A non-steel material stops the solve with a warning before any section is
                    // allocated, so there is nothing to release.
                    if (gm.Value.mMaterialType != StructMaterial.MaterialTypes.STEEL)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Material must be Steel!");
                        return;
                    }
                    mat = gm.Value;
                }
                else
                {
                    // Any other goo, such as plain text, becomes a new material named by the goo's
                    // string form.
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
                    int unitInt = 0;
                    Units.Area areaUnit = Units.Area.LENGTH_UNITS_NONE;
                    double areaFactor = 1;
                    // The area unit, assembly and value are read one after another; if any read
                    // fails, the output is left unset.
                    if (DA.GetData(3, ref unitInt))
                    {
                        try
                        {
                            areaUnit = (Units.Area)unitInt;
                        }
                        catch (Exception) { }
                        // With LENGTH_UNITS_NONE the factor stays 1, so the area passes through
                        // unchanged.
                        if (areaUnit != Units.Area.LENGTH_UNITS_NONE)
                            areaFactor = Units.getAreaUnitFactor(areaUnit);
                        if (DA.GetData(4, ref unitInt))
                        {
                            Robot.RobotCableAssembling assemblag = Robot.RobotCableAssembling.FORCE_FO;
                            try
                            {
                                assemblag = (Robot.RobotCableAssembling)(unitInt + 1);
                            }
                            catch (Exception) { }
                            if (DA.GetData(5, ref ghValue))
                            {
                                
                                // The input area is divided by the unit factor before it is
                                // stored; the property is built with 0 as its first argument, and
                                // its ID is read back only after registration.
                                Robot.RobotCableProperty nr = new Robot.RobotCableProperty(0, name, mat, ghArea.Value / areaFactor, assemblag, ghValue.Value);
                                ggGHUtil.addSection(nr);
                                // Recording the ID lets ClearData release this section when the
                                // component is recomputed.
                                mExistData.Add(nr.ID);

                                DA.SetData(0, new GH_StructPropSec(nr));

                            }
                        }
                    }
                }
            }
        }
        public override Guid ComponentGuid => new Guid("{185EDB15-A5D2-4D94-A7BF-E35D365CD60B}");
        protected override System.Drawing.Bitmap Icon => ZenviNia.Properties.Resources.props;

    }

}
