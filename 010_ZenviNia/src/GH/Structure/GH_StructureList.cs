/*
 * Turns a flat list of structure objects into named ID groups, one group per kind of object.
 * SolveInstance sorts the incoming objects by type into ID collections. It then emits a GH_List
 * for nodes, beams, finite-element meshes and panels, in that fixed order, and skips any kind that
 * has no IDs. The ID of every created list is recorded in mExistData so that ClearData can hand it
 * to ggGHUtil.releaseList. The name-suffix counter mSuffix lives across SolveInstance calls and is
 * reset only in ClearData, so numbering continues through one solution. The hidden older component
 * follows the same path but keeps string IDs, sorts them as text and sets no colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.Loading;

using GH_IO.Serialization;
#pragma warning disable 1591

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Input 0 is flattened, so one call handles every object reaching it. Duplicate IDs collapse
    /// because they are gathered in hash sets.
    /// </summary>
    public class ggCreateList : ggGHCompStructureElement
    {
        /// <summary>
        /// Next suffix number to append, or -1 while none has been read from input 3. All
        /// SolveInstance calls share it until ClearData resets it.
        /// </summary>
        protected int mSuffix = -1;
        public ggCreateList(string sName, string sAbbreviation, string sDescription)
          : base(sName, sAbbreviation, sDescription)
        { }

        public ggCreateList()
          : this(ggGH.mPref + "CreateGroup", "ggGroup", "Create Group")
        { }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Group", "G", "Structure Group", GH_ParamAccess.list);
        }

        /// <summary>
        /// Places the component in the seventh section of its toolbar tab.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("StructObj", "S", "Structure Objects", GH_ParamAccess.list);
            // Flatten mapping merges all branches of input 0 into one list, so a single
            // SolveInstance call sees every object.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            // Read into iStart and passed to every group created in the call; iStart stays 1 when
            // nothing is supplied.
            pManager.AddIntegerParameter("List ID", "I", "List lowest acceptable ID", GH_ParamAccess.item);
            pManager[2].Optional = true;
            // The default of -1 means suffixing is off unless a non-negative start is given.
            pManager.AddIntegerParameter("Increment Suffix Start", "S", "Append list incremental number to list name, ignored if negative", GH_ParamAccess.item, -1);
            pManager[3].Optional = true;
            // Defaults to Color.Empty and is applied to every group created in the call.
            pManager.AddColourParameter("Color", "C", "Color", GH_ParamAccess.item, System.Drawing.Color.Empty);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Gathers node IDs as they are read, so the error messages in the catch block show
            // which nodes were processed before a failure.
            string msg = "";
            try
            {
                GH_String name = new GH_String("");
                List<IGH_Goo> objs = new List<IGH_Goo>();
                DA.GetDataList(0, objs);
                DA.GetData(1, ref name);
                // Hash sets drop repeated IDs, so an object passed twice appears once in its
                // group.
                HashSet<int> nodes = new HashSet<int>(), beams = new HashSet<int>(), panels = new HashSet<int>(), eFemesh = new HashSet<int>();
                List<string> slabs = new List<string>();
                for (int i = 0; i < objs.Count; i++)
                {
                    IGH_Goo obj = objs[i];
                    // Objects of any other type are ignored without a message.
                    if (obj is GH_Node)
                    {
                        nodes.Add(((GH_Node)obj).Value.ID);
                        msg += ((GH_Node)obj).Value.ID.ToString() + " ";
                    }
                    else if (obj is GH_Beam)
                    {
                        // Beams that fail IsValid are left out of the beam group.
                        if (((GH_Beam)obj).IsValid)
                            beams.Add(((GH_Beam)obj).Value.ID);
                    }
                    else if (obj is GH_FiniteElem)
                        eFemesh.Add(((GH_FiniteElem)obj).Value.ID);
                    else if (obj is GH_RobotPanel)
                        panels.Add(((GH_RobotPanel)obj).Value.ID);
                }
                int iStart = 1;
                DA.GetData(2, ref iStart);
                GH_Colour c = new GH_Colour(System.Drawing.Color.Empty);
                DA.GetData(4, ref c);
                bool inc = true;
                // Input 3 is read only while no counter is running; once mSuffix is non-negative,
                // later calls keep counting from it. Example: start 3 with nodes and beams gives
                // the names "Name 3" and "Name 4", and the next call begins at 5.
                if(mSuffix<0)
                {
                    int start = -1;
                    if (DA.GetData(3, ref start) && start >= 0)
                        mSuffix = start;
                    else
                        inc = false;
                }
                List<GH_List> groups = new List<GH_List>();
                // Without suffixing every group keeps the plain name, so several groups from one
                // call share it.
                string sName = name.Value;
                if (nodes.Count > 0)
                {
                    msg += "\r\n";
                    GH_List group = new GH_List(StructListType.Node);
                    if (inc)
                    {
                        sName = name.Value + " " + mSuffix.ToString();
                        ++mSuffix;
                    }
                    // Sorting as integers before converting to text keeps numeric order, e.g. 2,
                    // 9, 10 rather than 10, 2, 9.
                    List<int> lst = nodes.OrderBy(x => x).ToList();
                    group.setList(sName, iStart, lst.ConvertAll(x => x.ToString()), c.Value);
                    groups.Add(group);
                    // Recording the ID lets ClearData release this list later.
                    mExistData.Add(group.Value.ID);
                }
                // The beam group is built from slabs, which receives the sorted beam IDs through
                // AddRange before it is passed to setList.
                if (slabs.Count > 0 || beams.Count > 0)
                {
                    GH_List group = new GH_List(StructListType.BeamIDs);
                    if (inc)
                    {
                        sName = name.Value + " " + mSuffix.ToString();
                        ++mSuffix;
                    }
                    List<int> lstBeam = beams.OrderBy(x => x).ToList();
                    slabs.AddRange(lstBeam.ConvertAll(x => x.ToString()));
                    group.setList(sName, iStart, slabs, c.Value);
                    mExistData.Add(group.Value.ID);
                    groups.Add(group);
                }
                if (eFemesh.Count > 0)
                {
                    GH_List group = new GH_List(StructListType.FEMeshIDs);
                    if (inc)
                    {
                        sName = name.Value + " " + mSuffix.ToString();
                        ++mSuffix;
                    }
                    List<int> lst = eFemesh.OrderBy(x => x).ToList();
                    group.setList(sName, iStart, lst.Select(x => x.ToString()).ToList(), c.Value);
                    mExistData.Add(group.Value.ID);
                    groups.Add(group);
                }
                if(panels.Count>0)
                {
                    GH_List group = new GH_List(StructListType.GuidPanel);
                    if (inc)
                    {
                        sName = name.Value + " " + mSuffix.ToString();
                        ++mSuffix;
                    }
                    List<int> lst = panels.OrderBy(x => x).ToList();
                    group.setList(sName, iStart, lst.Select(x => x.ToString()).ToList(), c.Value);
                    mExistData.Add(group.Value.ID);
                    groups.Add(group);
                }
                // When no recognised object arrives, output 0 is left unset.
                if (groups.Count > 0)
                    DA.SetDataList(0, groups);
            }
            catch (Exception e) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg); AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message); AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.StackTrace); } 
        }
        /// <summary>
        /// Each recorded list ID goes to ggGHUtil.releaseList. The record and the suffix counter
        /// are then reset, so numbering restarts from input 3.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseList(mExistData[i]);
            mExistData.Clear();
            mSuffix = -1;
            base.ClearData();
        }
        /// <summary>
        /// Adds nothing to the base serialisation, so mSuffix is not stored with the document.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            return base.Write(writer);
        }
        /// <summary>
        /// Saved documents find this component by its GUID, so changing it stops existing
        /// definitions from loading it.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{EE9DC05F-7340-4FD8-8088-8FCBF95B9F38}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mCreateList; } }
    }
    /// <summary>
    /// Hidden from the toolbar. Unlike ggCreateList, it keeps IDs as strings without removing
    /// repeats, sorts them as text and uses an empty colour.
    /// </summary>
    public class ggCreateListRobotSS_OBSOLETE : ggGHCompStructureAttributes
    {
        protected int mSuffix = -1;
        public ggCreateListRobotSS_OBSOLETE(string sName, string sAbbreviation, string sDescription)
          : base(sName, sAbbreviation, sDescription)
        { }

        public ggCreateListRobotSS_OBSOLETE()
          : base(ggGH.mPref + "CreateGroup", "ggGroup", "Create Group")
        { }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Group", "G", "Structure Group", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("StructObj", "S", "Structure Objects", GH_ParamAccess.list);
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddIntegerParameter("List ID", "I", "List lowest acceptable ID", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager.AddIntegerParameter("Increment Suffix Start", "S", "Append list incremental number to list name, ignored if negative", GH_ParamAccess.item, -1);
            pManager[3].Optional = true;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_String name = new GH_String("");
            List<IGH_Goo> objs = new List<IGH_Goo>();
            DA.GetDataList(0, objs);
            DA.GetData(1, ref name);
            // These are lists, not sets, so a repeated object adds its ID twice.
            List<string> IDs = new List<string>(),
                IDsBeams = new List<string>(),
                IDs2D = new List<string>(),
                IDsPanel = new List<string>(),
                IDsSolid = new List<string>();
            for (int i = 0; i < objs.Count; i++)
            {
                IGH_Goo obj = objs[i];
                if (obj is GH_Node)
                    IDs.Add(((GH_Node)obj).Value.ID.ToString());
                else if (obj is GH_Beam)
                {
                    if (((GH_Beam)obj).IsValid)
                        IDsBeams.Add(((GH_Beam)obj).Value.ID.ToString());
                }
                else if (obj is GH_FiniteElem)
                    IDsSolid.Add(((GH_FiniteElem)obj).Value.ID.ToString());
                else if (obj is GH_RobotPanel)
                    IDsPanel.Add(((GH_RobotPanel)obj).Value.ID.ToString());
            } 
            // Stays 1 when input 2 is empty; its Value is passed to every group.
            GH_Integer iStart = new GH_Integer(1);
            DA.GetData(2, ref iStart);
            bool inc = true;
            if(mSuffix<0)
            {
                // start stays null if GetData fails, which turns suffixing off; input 3
                // has a default of -1.
                GH_Integer start = null;
                DA.GetData(3, ref start);
                if (start != null && start.Value >= 0)
                    mSuffix = start.Value;
                else
                    inc = false;
            }
            List<GH_List> groups = new List<GH_List>();
            string sName = name.Value;
            if (IDs.Count > 0)
            {
                GH_List group = new GH_List(StructListType.Node);
                if (inc)
                {
                    sName = name.Value + " " + mSuffix.ToString();
                    ++mSuffix;
                }
                // Text sort: the IDs 2, 9, 10 come out as 10, 2, 9.
                IDs.Sort();
                group.setList(sName, iStart.Value, IDs, System.Drawing.Color.Empty);
                groups.Add(group);
                mExistData.Add(group.Value.ID);
            }
            if (IDsBeams.Count > 0)
            {
                GH_List group = new GH_List(StructListType.BeamIDs);
                if (inc)
                {
                    sName = name.Value + " " + mSuffix.ToString();
                    ++mSuffix;
                }
                IDsBeams.Sort();
                group.setList(sName, iStart.Value, IDsBeams, System.Drawing.Color.Empty);
                mExistData.Add(group.Value.ID);
                groups.Add(group);
            }
            if(IDsSolid.Count>0)
            {
                GH_List group = new GH_List(StructListType.FEMeshIDs);
                if (inc)
                {
                    sName = name.Value + " " + mSuffix.ToString();
                    ++mSuffix;
                }
                IDsSolid.Sort();
                group.setList(sName, iStart.Value, IDsSolid, System.Drawing.Color.Empty);
                mExistData.Add(group.Value.ID);
                groups.Add(group);
            }
            if (IDsPanel.Count > 0)
            {
                GH_List group = new GH_List(StructListType.GuidPanel);
                if (inc)
                {
                    sName = name.Value + " " + mSuffix.ToString();
                    ++mSuffix;
                }
                IDsPanel.Sort();
                group.setList(sName, iStart.Value, IDsPanel, System.Drawing.Color.Empty);
                mExistData.Add(group.Value.ID);
                groups.Add(group);
            }
            if (groups.Count > 0)
                DA.SetDataList(0, groups);
        }
        /// <summary>
        /// Same release and reset sequence as in ggCreateList.ClearData.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseList(mExistData[i]);
            mExistData.Clear();
            mSuffix = -1;
            base.ClearData();
        }
        public override bool Write(GH_IWriter writer)
        {
            return base.Write(writer);
        }
        public override Guid ComponentGuid { get { return new Guid("{4a8c4eb6-725c-461b-8013-e17ea179215d}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mCreateList; } }
    }
}
