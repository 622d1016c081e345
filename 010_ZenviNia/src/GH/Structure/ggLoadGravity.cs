/*
 * Creates a gravity load for a load case, scaled by X, Y and Z factors and applied to elements
 * chosen by a selection string. The string defaults to "ALL". An element StructList supplies its
 * quoted name, and any other input is used as text if it is or casts to a string.
 * ggGHUtil.allocateLoadGravity makes the load, its ID is kept in mExistData, and ClearData passes
 * all kept IDs to ggGHUtil.clearLoads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLists;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace ZenviNia.GH.Structure
{
    public class ggLoadGravity : ggGHComp
    {
        public ggLoadGravity() : base(ggGH.mPref + "LoadGravity", "ggGL", "Create Gravity Load", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "C", "Load case or load case ID", GH_ParamAccess.item);
            pManager.AddGenericParameter("Structural Element List", "E", "Structural Element List, All by Default", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("X Gravity Factor", "X", "X  Gravity Factor", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Y Gravity Factor", "Y", "Y  Gravity Factor", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Z Gravity Factor", "Z", "Z  Gravity Factor", GH_ParamAccess.item, -1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Gravity Load", "G", "Gravity Loads", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase lc = null;
            if(DA.GetData(0, ref lc))
            { 
                double x = 0, y = 0, z = 0;
                // Used when the element input is empty, so the load applies to every element.
                string str = "ALL";
                IGH_Goo list = null;
                if (DA.GetData(1, ref list))
                {
                    GH_List gl = list as GH_List;
                    // The list name is wrapped in double quotes; a list named Beams gives the
                    // string "Beams", quotes included.
                    if (gl!=null && gl.Value is ZenviNia.Structure.StructLists.StructList sl)
                    {
                        if (sl.Type != StructListType.Element)
                        {
                            // A list of any other kind stops the solve with a warning and no
                            // output.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "List type must be of Elements!");
                            return;
                        }
                        else
                            str = "\"" + sl.Name + "\"";
                    }
                    else
                    {
                        if (list is GH_String gh_str)
                            str = gh_str.Value;
                        else ///Check if it gets cast to Text
                        {
                            // Input that is neither an element list nor castable to text ends the
                            // solve silently with no output.
                            if (list.CastTo(out gh_str))
                                str = gh_str.Value;
                            else
                                return;
                        }
                    }
                }
                // Unconnected factors keep their registered defaults, so nothing connected gives
                // the vector (0, 0, -1).
                DA.GetData(2, ref x);
                DA.GetData(3, ref y);
                DA.GetData(4, ref z);
                // The load case is passed through an as-cast, and a null result from
                // allocateLoadGravity means nothing is output or recorded.
                ZenviNia.Structure.StructLoads.StructLoad slg = ggGHUtil.allocateLoadGravity(str, lc.Value as ZenviNia.Structure.StructLoads.StructLoadCase, new Vector3d(x, y, z));
                if (slg != null)
                {
                    mExistData.Add(slg.ID);
                    DA.SetData(0, new GH_StructLoad(slg));
                }
            }
        }
        /// <summary>
        /// Recorded loads are handed to clearLoads in one call, not released one by one.
        /// </summary>
        public override void ClearData()
        {
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid => new Guid("{384af25f-b998-4b9f-99c4-dbcef55d4cf3}");
        protected override Bitmap Icon => ZenviNia.Properties.Resources.TributoryLoad;
    }
}
