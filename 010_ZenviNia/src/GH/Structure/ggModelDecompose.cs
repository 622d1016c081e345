/*
 * Extracts the current structural model into Grasshopper outputs when the boolean input is true.
 * Empty lists for nodes, beams, area elements, materials, section and 2D properties, lists, load
 * cases and combinations are handed to ggGHUtil.ModelDecompose, which fills them and returns a
 * summary as lists of strings. The summary becomes a text tree with one branch per string list,
 * and each filled list is wrapped item by item in its Grasshopper goo type and written to the
 * matching list output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using GH_IO.Serialization;


using ZenviNia.GGRhino;

using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using StructLoads = ZenviNia.Structure.StructLoads;
using StructLists = ZenviNia.Structure.StructLists;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Class providing Grasshopper Component functionality for ggModelDecompose
    /// </summary>
    public class ggModelDecompose  : ggGHCompProject, ggGHStaged
    {
        /// <summary>Default Constructor</summary>
        public ggModelDecompose()
          : base(ggGH.mPref + "Model Decompose", "ggMD", "Decompose Existing Model, WARNING WORK IN PROGRESS NOT ALL FIELDS BEING POPULATED") { }
        /// <summary>Exposure level of this component</summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return Grasshopper.Kernel.GH_Exposure.primary; } }
        /// <summary>Registers all the input parameters for this component. for code clarity</summary>
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // Defaults to true, so the model is decomposed on every solve unless the toggle is set
            // to false.
            pManager.AddBooleanParameter("Active Toggle", "A", "Active Toggle", Grasshopper.Kernel.GH_ParamAccess.item, true); 
        }

        /// <summary>Registers all the output parameters for this component. for code clarity</summary>
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        { 
            pManager.AddTextParameter("Model Summary", "S", "Model Summary", Grasshopper.Kernel.GH_ParamAccess.tree);
            pManager.AddGeometryParameter("Nodes", "N", "Structural Model Nodes", Grasshopper.Kernel.GH_ParamAccess.list);
            // Nickname is the first character of the beam label.
            pManager.AddGeometryParameter(ggGH.mLabelBeam + "Elements", ggGH.mLabelBeam.Substring(0, 1), ggGH.mLabelBeam + "Elements", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGeometryParameter("Area Elements", "A", "Area Elements", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGenericParameter("Materials", "M", "Materials", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGenericParameter("Section Properties", "P", "Section Properties", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGenericParameter("Area Properties", "A", "Area Properties", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGenericParameter("Load Cases", "L", "Load Cases", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGenericParameter("Constraints", "C", "Constraints NOT IMPLEMENTED YET", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGenericParameter("Lists/Groups", "L", "Lists/Groups", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddGeometryParameter("Axis", "Axis", "Axis NOT IMPLEMENTED YET", Grasshopper.Kernel.GH_ParamAccess.list);
        }


        /// <summary>Function body for this component</summary>
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            bool save = false;

            // A failed read or a false toggle skips the whole body, leaving every output empty for
            // this solve.
            if ((DA.GetData(0, ref save)) && save)
            {
                // These lists start empty and are filled in place by ModelDecompose; the call
                // passes cases before combos, the reverse of their declaration order.
                List<ZenviNia.Structure.StructNode> nodes = new List<ZenviNia.Structure.StructNode>();
                List<IStructBeam> beams = new List<IStructBeam>();
                List<IStructFiniteElement> area = new List<IStructFiniteElement>();
                List<StructMaterial> materials = new List<StructMaterial>();
                List<StructPropSec> props = new List<StructPropSec>();
                List<Struct2DProp> props2D = new List<Struct2DProp>();
                List<StructLists.StructList> lists = new List<StructLists.StructList>();
                List<StructLoads.StructLoadCaseCombination> combos = new List<StructLoads.StructLoadCaseCombination>();
                List<StructLoads.StructLoadCase> cases = new List<StructLoads.StructLoadCase>();
                // Besides filling the lists by reference, the call returns the summary as a list
                // of string lists that becomes the tree output.
                List<List<string>> summary = ZenviNia.ggGHUtil.ModelDecompose(nodes, beams, area, materials, props, props2D, lists, cases, combos);

                GH_Structure<Grasshopper.Kernel.Types.GH_String> outSummary = new GH_Structure<Grasshopper.Kernel.Types.GH_String>();
                // Each inner list j becomes branch {j}: a summary [[a, b], [c]] gives branch {0}
                // holding a and b and branch {1} holding c.
                for (int j = 0; j < summary.Count; j++)
                {
                    List<string> lst = summary[j];
                    // Pre-sized to the inner list's count since every string is wrapped exactly
                    // once.
                    List<Grasshopper.Kernel.Types.GH_String> tmp = new List<Grasshopper.Kernel.Types.GH_String>(lst.Count);
                    for (int i = 0; i < lst.Count; i++)
                        tmp.Add(new Grasshopper.Kernel.Types.GH_String(lst[i]));
                    outSummary.AppendRange(tmp, new GH_Path(j));
                }
                DA.SetDataTree(0, outSummary);
                // Each model object is wrapped one-to-one in its goo type, keeping the order in
                // which ModelDecompose filled the list.
                List<GH_Node> outNodes = new List<GH_Node>(nodes.Count);
                for (int i = 0; i < nodes.Count; i++)
                    outNodes.Add(new GH_Node(nodes[i]));
                List<GH_Beam> outBeams = new List<GH_Beam>(beams.Count);
                for (int i = 0; i < beams.Count; i++)
                    outBeams.Add(new GH_Beam(beams[i]));
                List<GH_FiniteElem> outArea = new List<GH_FiniteElem>(area.Count);
                for (int i = 0; i < area.Count; i++)
                    outArea.Add(new GH_FiniteElem(area[i]));
                List<GH_StructMaterial> outMats = new List<GH_StructMaterial>(materials.Count);
                for (int i = 0; i < materials.Count; i++)
                    outMats.Add(new GH_StructMaterial(materials[i]));
                List<GH_StructPropSec> outSecs = new List<GH_StructPropSec>(props.Count);
                for (int i = 0; i < props.Count; i++)
                    outSecs.Add(new GH_StructPropSec(props[i]));
                List<GH_Struct2dProp> out2D = new List<GH_Struct2dProp>(props2D.Count);
                for (int i = 0; i < props2D.Count; i++)
                    out2D.Add(new GH_Struct2dProp(props2D[i]));
                List<GH_LoadCase> outLoads = new List<GH_LoadCase>(cases.Count);
                for (int i = 0; i < cases.Count; i++)
                    outLoads.Add(new GH_LoadCase(cases[i]));
                List<GH_List> outLists = new List<GH_List>(lists.Count);
                for (int i = 0; i < lists.Count; i++)
                    outLists.Add(new GH_List(lists[i]));

                // Output indices follow registration order: 1 nodes, 2 beams, 3 area elements, 4
                // materials, 5 section properties, 6 area properties, 7 load cases and 9
                // lists/groups.
                DA.SetDataList(1, outNodes);
                DA.SetDataList(2, outBeams);
                DA.SetDataList(3, outArea);
                DA.SetDataList(4, outMats);
                DA.SetDataList(5, outSecs);
                DA.SetDataList(6, out2D);
                DA.SetDataList(7, outLoads);
                DA.SetDataList(9, outLists);
            }
        }

        /// <summary>
        /// Serialisation adds nothing beyond the base class.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            return base.Write(writer);
        }
        /// <summary>Unique identifier for the component.</summary>
        public override Guid ComponentGuid { get { return new Guid("{8fccb584-2a8c-4033-a272-009088d52529}"); } }
        /// <summary>Provides an Icon for the component.</summary>
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.GWAExtract; } }
    }
}
