/*
 * Grasshopper component that unpacks a bar-force result set into separate outputs. The element IDs
 * go out as a list, and the case, result name and unit each go out as a one-item text list. The
 * position series and the six force and moment series go out as data trees. Each tree gets one
 * branch per entry of the set, made by appending the entry index to that output's target path. So
 * branch i of Pos, Fx, Fy, Fz, Mxx, Myy and Mzz all come from entry i of the set.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.ROBOT;
using Rhino.UI;
using System.Windows.Forms;
using ggRhinoRobot.Helpers;
using Rhino;
using Grasshopper.Kernel.Data;
using System.Drawing;
using ZenviNia.Structure.Limits;
using ZenviNia.Structure.FEM;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.Runtime.InteropWrappers;

namespace ZenviNia.GH.Structure
{
    public class ggResult1dForcesDecompose : GH_Component
    {
        public ggResult1dForcesDecompose()
          : base(ggGH.mPref + "DecomposeResultSetBarForces", "ggRDBFSet", "Decomposes Bar Forces (1d Forces) Result Set", ggGH.mGHCat, ggGH.mGHSubCat+"Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Results Set", "R", "Beam Forces Result Set", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Element IDs", "I", "Element IDs", GH_ParamAccess.list);
            pManager.AddTextParameter("Case", "C", "Case", GH_ParamAccess.list);
            pManager.AddTextParameter("Result", "R", "Result", GH_ParamAccess.list);
            pManager.AddTextParameter("Unit", "U", "Unit", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Pos", "P", "Position, Start and End node", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Fx", "Fx", "Fx", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Fy", "Fy", "Fy", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Fz", "Fz", "Fz", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Mxx", "Mxx", "Mxx", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Myy", "Myy", "Myy", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Mzz", "Mzz", "Mzz", GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ResultSet1dElementForces gh_set = null;
            if (DA.GetData(0, ref gh_set))
            {
                ResultSet1dElementForces set = gh_set.Value;
                DA.SetDataList(0, set.mIDs);
                // The single strings are wrapped in one-item lists because these outputs are
                // registered with list access.
                DA.SetDataList(1, new List<GH_String>() { new GH_String(set.mCase) });
                DA.SetDataList(2, new List<GH_String>() { new GH_String(set.mResult) });
                DA.SetDataList(3, new List<GH_String>() { new GH_String(set.mUnit) });
                GH_Structure<GH_Integer> ghtree = new GH_Structure<GH_Integer>();
                // ParameterTargetPath gives the path this output uses for the current iteration,
                // and appending i adds one level: with target {0}, entry 2 lands on {0;2}.
                GH_Path path = DA.ParameterTargetPath(4);
                for (int i = 0; i < set.mPos.Count; i++)
                {
                    List<double> posPath = set.mPos[i];
                    // Positions are stored as doubles and cast to int, which truncates toward
                    // zero, so 0.0 stays 0 and 1.7 becomes 1.
                    List<GH_Integer> values = posPath.ConvertAll(x => new GH_Integer((int)x));
                    ghtree.AppendRange(values, path.AppendElement(i));
                }
                DA.SetDataTree(4, ghtree);
                GH_Structure<GH_Number> fx = new GH_Structure<GH_Number>();
                GH_Structure<GH_Number> fy = new GH_Structure<GH_Number>();
                GH_Structure<GH_Number> fz = new GH_Structure<GH_Number>();
                GH_Structure<GH_Number> mxx = new GH_Structure<GH_Number>();
                GH_Structure<GH_Number> myy = new GH_Structure<GH_Number>();
                GH_Structure<GH_Number> mzz = new GH_Structure<GH_Number>();
                // Only mResultFx sets the loop count, but Fy through Mzz are read with the same
                // index. Each of those lists must therefore hold at least n entries, or the
                // indexer throws ArgumentOutOfRangeException.
                int n = set.mResultFx.Count;
                for (int i = 0; i < n; i++)
                {
                    List<GH_Number> fxi = set.mResultFx[i].ConvertAll(x => new GH_Number(x));
                    List<GH_Number> fyi = set.mResultFy[i].ConvertAll(x => new GH_Number(x));
                    List<GH_Number> fzi = set.mResultFz[i].ConvertAll(x => new GH_Number(x));
                    List<GH_Number> mxxi = set.mResultMxx[i].ConvertAll(x => new GH_Number(x));
                    List<GH_Number> myyi = set.mResultMyy[i].ConvertAll(x => new GH_Number(x));
                    List<GH_Number> mzzi = set.mResultMzz[i].ConvertAll(x => new GH_Number(x));
                    // Each force tree takes the target path of its own output index and then the
                    // entry index, just as the Pos tree is built above.
                    fx.AppendRange(fxi, DA.ParameterTargetPath(5).AppendElement(i));
                    fy.AppendRange(fyi, DA.ParameterTargetPath(6).AppendElement(i));
                    fz.AppendRange(fzi, DA.ParameterTargetPath(7).AppendElement(i));
                    mxx.AppendRange(mxxi, DA.ParameterTargetPath(8).AppendElement(i));
                    myy.AppendRange(myyi, DA.ParameterTargetPath(9).AppendElement(i));
                    mzz.AppendRange(mzzi, DA.ParameterTargetPath(10).AppendElement(i));
                }
                // The trees are set only after the loop has filled them, so an empty mResultFx
                // yields six empty trees.
                DA.SetDataTree(5, fx);
                DA.SetDataTree(6, fy);
                DA.SetDataTree(7, fz);
                DA.SetDataTree(8, mxx);
                DA.SetDataTree(9, myy);
                DA.SetDataTree(10, mzz);
            }
        }
        public override bool Write(GH_IWriter writer)
        {
            return base.Write(writer);
        }
        public override Guid ComponentGuid { get { return new Guid("{69CEE913-9A70-479D-BE0C-200008DF3F50}"); } }
        protected override System.Drawing.Bitmap Icon { get { return (ZenviNia.Properties.Resources.BeamAttribute); } }
    }
}
