/*
 * Collects Delaunay meshing settings from eight inputs and outputs them as one RobotMeshing
 * wrapped in GH_MeshingParameters. The Type input lists the RobotMeshDelaunayType names, and its
 * zero-based index is shifted by one into the enum. Size, H0 and HMax are multiplied by
 * GGRhino.mScaleFromCAD on the way in, while Q, Levels and the two flags pass through as given.
 * Size is the only input whose absence suppresses the output.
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
    public class ggCreateDelaunayMeshing : ggGHCompStructureAttributes 
    {
        public ggCreateDelaunayMeshing() : base(ggGH.mPref + "CreateDelMeshing", "ggDel", "Create Delaunay Meshing Parameters") { }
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
            pManager.AddBooleanParameter("Regular", "R", "Regular", GH_ParamAccess.item, true);
            string[] types = Enum.GetNames(typeof(ROBOT.RobotMeshing.RobotMeshDelaunayType));
            pManager.AddIntegerParameter("Type", "T", "Type" + ggGHBasic.summarizeEnum(types), GH_ParamAccess.item, 2);
            ggGHBasic.setIntParameterWithEnum(pManager[2] as Grasshopper.Kernel.Parameters.Param_Integer, types);
            // Defaults for H0 and HMax are expressed through mScaleToCAD, whereas SolveInstance
            // multiplies whatever arrives by mScaleFromCAD before building the meshing object.
            pManager.AddNumberParameter("H0", "H", "The length of the first wave", GH_ParamAccess.item, 0.3*GGRhino.GGRhino.mScaleToCAD);
            pManager.AddNumberParameter("HMax", "M", "Maximum Length", GH_ParamAccess.item, 2 * GGRhino.GGRhino.mScaleToCAD);
            pManager.AddNumberParameter("Q", "Q", "The relationship of the next wave length (H n+1 ) to the previous wave length (H n )", GH_ParamAccess.item, 1.2);
            pManager.AddIntegerParameter("Levels", "L", "Levels 1, 2 or 3", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("Smoothing", "S", "Emitter Smoothing", GH_ParamAccess.item, false);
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
                // advanced holds the Smoothing input (index 7) and is passed as the last
                // RobotMeshing argument.
                bool regular = true, advanced = false;
                DA.GetData(1, ref regular);
                // Fallback used only if the Type input cannot be read; it matches the registered
                // default 2 after the +1 shift.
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
                // These locals keep their values only when the matching GetData call fails; the
                // inputs carry their own defaults.
                double h0 = 0.3;
                double hmax = 2;
                double q = 1.2;
                int levels = 1;
                DA.GetData(3, ref h0);
                DA.GetData(4, ref hmax);
                DA.GetData(5, ref q);
                DA.GetData(6, ref levels);
                DA.GetData(7, ref advanced);
                // Argument order must follow the RobotMeshing constructor: size, regular, type,
                // h0, hmax, q, levels, smoothing.
                DA.SetData(0, new GH_MeshingParameters(new ROBOT.RobotMeshing(size * GGRhino.GGRhino.mScaleFromCAD, regular, type, h0 * GGRhino.GGRhino.mScaleFromCAD, hmax * GGRhino.GGRhino.mScaleFromCAD, q, levels, advanced)));
            }
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("6d4f2875-b85f-4208-88e8-94bd5d59cfaf"); }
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
