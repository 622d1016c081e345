/*
 * Creates a master–slave rigid link from a name, a master node, a list of slave nodes and a
 * restraint. It allocates the link through ggGHUtil.allocateConstraint and outputs it as a
 * GH_StructObj. Each allocated ID is recorded so that ClearData can pass the whole set to
 * ggGHUtil.releaseConstraint.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using ZenviNia.Structure;

#pragma warning disable 1591

namespace ZenviNia.GH.Structure
{
    public class ggCreateRigidLink : ggGHCompStructureElement
    {
        public ggCreateRigidLink() : base(ggGH.mPref + "RigidLink", "ggRL", "Create Rigid Link (Master Slave)") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Master", "M", "Master Node", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Slaves", "S", "Slave Nodes", GH_ParamAccess.list);
            ggParamNodeRestraint p = new ggParamNodeRestraint();
            pManager.AddParameter(p, "Constraint", "C", "Constraint", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("RigidLink", "R", "Rigid Link", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If the name read fails, the link is created with an empty name.
            string name = "";
            GH_Node master = null;
            List<GH_Node> slaves = new List<GH_Node>();
            DA.GetData(0, ref name);
            // The reads are nested: if the master, slaves or constraint cannot be read, nothing is
            // allocated or recorded and output 0 stays empty.
            if (DA.GetData(1, ref master))
            {
                if (DA.GetDataList(2, slaves))
                {
                    GH_NodeRestraint constraint = new GH_NodeRestraint();
                    if (DA.GetData(3, ref constraint))
                    {
                        // The slave wrappers are unwrapped to their Value objects before
                        // allocation.
                        StructObj obj = ggGHUtil.allocateConstraint(name, master.Value, slaves.ConvertAll(x => x.Value), constraint.Value);
                        mExistData.Add(obj.ID);
                        DA.SetData(0, new GH_StructObj(obj));
                    }
                }
            }
        }
        public override void ClearData()
        {
            // The whole list of recorded IDs is handed over at once, then cleared so the next
            // solution starts empty.
            ggGHUtil.releaseConstraint(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid { get { return new Guid("{9BF46CAC-848D-4146-9C40-ADBC4C79033F}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.Axis; } }
    }
}
