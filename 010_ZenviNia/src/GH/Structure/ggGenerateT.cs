/*
 * Builds a tee profile shape from depth, flange breadth, web thickness and flange thickness,
 * multiplying each by ggr.mScaleFromCAD. The result is a StructTapTeeProperties wrapped as
 * GH_StructProfileShape, the type whose convert the section components in this document call on
 * their Profile input. No section is registered with ggGHUtil or recorded in mExistData here.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

using Rhino.Collections;
using Rhino.Geometry;

using ZenviNia.Structure;

using ggr=ZenviNia.GGRhino.GGRhino;
using ZenviNia.Structure.Props;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// <para>Component to Generate a Tee Section</para>
    /// </summary>
    public class ggGenerateT : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Public Constructor
        /// </summary>
        public ggGenerateT()
          : base(ggGH.mPref + "GenerateT", "ggT", "Generates a Tee Section")
        { }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Registers Input Parameters
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Depth", "D", "Depth", GH_ParamAccess.item);
            pManager.AddNumberParameter("Breadth", "B", "Flange Breadth", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness Web", "W", "Thickness Web", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness Flange", "F", "Thickness Flange", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers Output parameters
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("T Profile", "T", "T Profile", GH_ParamAccess.item);
        }

        /// <summary>
        /// Solves instance
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double dpth = 0, bt = 0, tw = 0, tf = 0;
            if (DA.GetData(0, ref dpth))
            {
                // Depth must be positive; 0 or a negative value ends the solve with no output and
                // no message.
                if (dpth <= 0) return;
                // The breadth's GetData result is ignored, but a missing breadth leaves bt at 0,
                // which the next check rejects.
                DA.GetData(1, ref bt);
                if (bt <= 0) return;
                // Both thicknesses must be present before any profile is built.
                if (DA.GetData(2, ref tw))
                {
                    if (DA.GetData(3, ref tf))
                    {
                        double scale = ggr.mScaleFromCAD;
                        // The web thickness is passed in two consecutive argument positions, and
                        // the profile is given an empty name.
                        StructTapTeeProperties ib = new StructTapTeeProperties("", dpth * scale, bt * scale, tw * scale, tw * scale, tf * scale);
                        if (ib != null)
                            DA.SetData(0, new GH_StructProfileShape(ib));
                    }
                }
            }
        }

        /// <summary>
        /// Component Icon Guid
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{BA2DE706-199F-4A86-BC74-CDEE4F65353D}"); }
        }
        /// <summary>
        /// Component Display Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.profRHS;
    }
}
