/*
 * Builds a rectangular welded box profile from depth, flange breadth, gap between web plates, web
 * thickness and flange thickness. Every dimension is multiplied by ggr.mScaleFromCAD before being
 * passed to StructWeldedBox. The result is wrapped as GH_StructProfileShape, the same wrapper the
 * RC section components convert from their Profile input. No section is allocated or tracked in
 * mExistData.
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
    /// <para>Component to Generate a Rectangular Welded Box Section</para>
    /// </summary>
    public class ggGenerateWeldedBox : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Public Constructor
        /// </summary>
        public ggGenerateWeldedBox()
          : base(ggGH.mPref + "GenerateWeldedBox", "ggWeldedBox", "Generates a Rectangular Welded Box")
        { }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Registers Input Parameters
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Depth", "D", "Depth", GH_ParamAccess.item);
            pManager.AddNumberParameter("Breadth", "B", "Flange Breadth", GH_ParamAccess.item);
            pManager.AddNumberParameter("Gap", "G", "Gap between web plates", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness Web", "W", "Thickness Web", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness Flange", "F", "Thickness Flange", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers Output parameters
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Welded Box Profile", "P", "Welded Box Profile", GH_ParamAccess.item);
        }

        /// <summary>
        /// Solves instance
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double dpth = 0, bf = 0, gap = 0, tw = 0, tf = 0;
            if (DA.GetData(0, ref dpth))
            {
                // A depth of 0 or less stops the solve silently.
                if (dpth <= 0) return;
                // The breadth is read without checking the result; if nothing arrives, bf stays 0
                // and the next line returns.
                DA.GetData(1, ref bf);
                if (bf <= 0) return;
                // Gap, web thickness and flange thickness must all be present, in that order,
                // before the profile is built.
                if (DA.GetData(2, ref gap))
                {
                    if (DA.GetData(3, ref tw))
                    {
                        if (DA.GetData(4, ref tf))
                        {
                            // The same scale factor is applied to all five dimensions, so their
                            // ratios are unchanged; for example, with a factor of 0.001, a depth
                            // of 400 becomes 0.4.
                            double scale = ggr.mScaleFromCAD;
                            StructWeldedBox rb = new StructWeldedBox("", dpth * scale, bf * scale, gap * scale, tw * scale, tf * scale);
                            if (rb != null)
                                DA.SetData(0, new GH_StructProfileShape(rb));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Component Icon Guid
        /// </summary>
        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved definitions and must stay fixed.
            get { return new Guid("{80ECF966-608A-4770-8188-B4B49405FE73}"); }
        }
        /// <summary>
        /// Component Display Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.profRHS;
    }
}
