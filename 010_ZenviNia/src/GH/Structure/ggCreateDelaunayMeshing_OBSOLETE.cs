/*
 * A hidden variant of the Delaunay meshing component with its own GUID; Exposure.hidden keeps it
 * off the toolbar. It reads seven inputs: size, regular flag, Delaunay type, H0, HMax, Q and
 * levels. The three lengths are scaled by GGRhino.mScaleFromCAD, and the result is output as one
 * RobotMeshing in GH_MeshingParameters. It has no Smoothing input and passes false for that last
 * constructor argument.
 */
using System;
using ZenviNia.GGRhino;
using Drawing = System.Drawing;
using Grasshopper.Kernel;
using ZenviNia.Structure;
using ZenviNia.GH.Structure;
using ROBOT = ZenviNia.Structure.ROBOT;
namespace ZenviNia.GH.Structure
{
    public class ggCreateDelaunayMeshing_OBSOLETE : ggGHCompStructureAttributes 
    {
        /// <summary>
        /// Shares the name and nickname of ggCreateDelaunayMeshing; only the GUID and the absent
        /// Smoothing input set the two apart.
        /// </summary>
        public ggCreateDelaunayMeshing_OBSOLETE() : base(ggGH.mPref + "CreateDelMeshing", "ggDel", "Create Delaunay Meshing Parameters") { }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Size", "S", "Target Size", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Regular", "R", "Regular", GH_ParamAccess.item, true);
            string[] types = Enum.GetNames(typeof(ROBOT.RobotMeshing.RobotMeshDelaunayType));
            // The default 2 becomes RobotMeshDelaunayType value 3 once SolveInstance adds one to
            // the index.
            pManager.AddIntegerParameter("Type", "T", "Type" + ggGHBasic.summarizeEnum(types), GH_ParamAccess.item, 2);
            ggGHBasic.setIntParameterWithEnum(pManager[2] as Grasshopper.Kernel.Parameters.Param_Integer, types);
            pManager.AddNumberParameter("H0", "H", "The length of the first wave", GH_ParamAccess.item, 0.3*GGRhino.GGRhino.mScaleToCAD);
            pManager.AddNumberParameter("HMax", "M", "Maximum Length", GH_ParamAccess.item, 2*GGRhino.GGRhino.mScaleToCAD);
            pManager.AddNumberParameter("Q", "Q", "The relationship of the next wave length (H n+1 ) to the previous wave length (H n )", GH_ParamAccess.item, 1.2);
            pManager.AddIntegerParameter("Levels", "L", "Levels 1, 2 or 3", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("DelaunayMeshParams", "M", "Delaunay Meshing", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double size = 0;
            if (DA.GetData(0, ref size))
            {
                bool regular = true;
                DA.GetData(1, ref regular);
                // Used when the Type input cannot be read; equals the default input after the
                // shift.
                ROBOT.RobotMeshing.RobotMeshDelaunayType type = (ROBOT.RobotMeshing.RobotMeshDelaunayType)3;
                int index = 0;
                if (DA.GetData(2, ref index))
                {
                    try
                    {
                        type = (ROBOT.RobotMeshing.RobotMeshDelaunayType)(index+1);
                    }
                    catch (Exception) { }
                }
                double h0 = 0.3;
                double hmax = 2;
                double q = 1.2;
                int levels = 1;
                // Each value that is read replaces its local fallback; H0 and HMax are rescaled
                // below together with Size, while Q and Levels are not.
                DA.GetData(3, ref h0);
                DA.GetData(4, ref hmax);
                DA.GetData(5, ref q);
                DA.GetData(6, ref levels);
                // The final false fixes emitter smoothing off for every panel meshed with these
                // parameters.
                DA.SetData(0, new GH_MeshingParameters(new ROBOT.RobotMeshing(size * GGRhino.GGRhino.mScaleFromCAD, regular, type, h0 * GGRhino.GGRhino.mScaleFromCAD, hmax * GGRhino.GGRhino.mScaleFromCAD, q, levels, false)));
            }
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("{299455E5-94D9-4842-8CE5-64705196F2FB}"); }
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
