/*
 * Turns a target size and two integer enum choices into a Coons meshing parameter object for Robot
 * panels. RegisterInputParams builds the Division and Ratio inputs from the RobotMeshing enum
 * names. SolveInstance reads those inputs back and shifts each index by one to get the enum value.
 * It then scales the size by GGRhino.mScaleFromCAD and wraps the resulting RobotMeshing in
 * GH_MeshingParameters on its single output.
 */
using System;
using System.Runtime.InteropServices;
using Drawing = System.Drawing;
using Grasshopper.Kernel;
using ZenviNia.GGRhino;
using Rhino.Geometry;
using ROBOT = ZenviNia.Structure.ROBOT;
namespace ZenviNia.GH.Structure
{
    public class ggCreateCoonsMeshing : ggGHCompStructureAttributes 
    {
        
        public ggCreateCoonsMeshing() : base(ggGH.mPref + "CreateCoonsMeshing", "ggCoons", "Create Coons Meshing Parameters") { }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Size", "S", "Target Size", GH_ParamAccess.item, 0);
            // The input description and its value list come from the enum names, so adding a
            // member to RobotMeshPanelDivision changes what the component offers; the default 1
            // becomes enum value 2 in SolveInstance.
            string[] divisions = Enum.GetNames(typeof(ROBOT.RobotMeshing.RobotMeshPanelDivision));
            pManager.AddIntegerParameter("Division", "D", "Division" + ggGHBasic.summarizeEnum(divisions), GH_ParamAccess.item, 1);
            ggGHBasic.setIntParameterWithEnum(pManager[1] as Grasshopper.Kernel.Parameters.Param_Integer, divisions);
            string[] ratios = Enum.GetNames(typeof(ROBOT.RobotMeshing.RobotMeshForcingRatio));
            pManager.AddIntegerParameter("Ratio", "R", "Forcing Ratio" + ggGHBasic.summarizeEnum(ratios), GH_ParamAccess.item, 3);
            ggGHBasic.setIntParameterWithEnum(pManager[2] as Grasshopper.Kernel.Parameters.Param_Integer, ratios);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("CoonsMeshParams", "M", "Coons Meshing", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double size = 0;
            if (DA.GetData(0, ref size))
            {
                // Fallbacks used only when an integer input cannot be read; they equal the
                // registered defaults after the +1 shift (division 1 → 2, ratio 3 → 4).
                ROBOT.RobotMeshing.RobotMeshPanelDivision division = (ROBOT.RobotMeshing.RobotMeshPanelDivision)2;
                ROBOT.RobotMeshing.RobotMeshForcingRatio ratio = (ROBOT.RobotMeshing.RobotMeshForcingRatio)4;
                int index = 0;
                if (DA.GetData(1, ref index))
                {
                    try
                    {
                        // Inputs are zero-based indexes while the enum values start one higher,
                        // e.g. index 0 becomes value 1.
                        division = (ROBOT.RobotMeshing.RobotMeshPanelDivision)(index + 1);
                    }
                    catch (Exception) { }
                }
                if (DA.GetData(2, ref index))
                {
                    try
                    {
                        ratio = (ROBOT.RobotMeshing.RobotMeshForcingRatio)(index + 1);
                    }
                    catch (Exception) { }
                }
                // Nothing is output when Size cannot be read; only the size is rescaled, while
                // division and ratio pass through unchanged.
                DA.SetData(0, new GH_MeshingParameters(new ROBOT.RobotMeshing(size*GGRhino.GGRhino.mScaleFromCAD, division, ratio)));
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{74B122AA-8BA6-412B-B5BD-2068C37933E6}"); }
        }
        protected override Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.robotClad;
            }
        }
    }
}
