using System;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Gradient;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.GGRhino;
using GH_IO.Serialization;
using ZenviNia.GH.Structure;
using ZenviNia.Structure.ROB;
#if (ROBOT2025)
using ggRobot2025;
using ZenviNia.Structure.ROBOT2025;
#elif (ROBOT2023)
using ggRobot2023;
using ZenviNia.Structure.ROBOT2023;
#elif (ROBOT2022)
using ggRobot2022;
using ZenviNia.Structure.ROBOT2022;
#elif (ROBOT2021)
using ggRobot2021;
using ZenviNia.Structure.ROBOT2021;
#elif (ROBOT2020)
using ggRobot2020;
using ZenviNia.Structure.ROBOT2020;
#elif (ROBOT2019)
using ggRobot2019;
using ZenviNia.Structure.ROBOT2019;
#elif (ROBOT2018)
using ggRobot2018;
using ZenviNia.Structure.ROBOT2018;
#else 
using ggRobot2017;
using ZenviNia.Structure.ROBOT2017;
#endif

namespace ZenviNia.GH.Structure
{
    public class ggCreateOrFindNodeAttsSS2_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreateOrFindNodeAttsSS2_OBSOLETE() : base(ggGH.mPref + "CreateOrFindNode", "ggNode", "Locate Existing or Create Structural Node")
        {        }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Coordinate of Node", GH_ParamAccess.item);
            ggParamNodeRestraint param = new ggParamNodeRestraint();
            pManager.AddParameter(param, "Restraint", "R", "Node Restraint", GH_ParamAccess.item);
            pManager.AddIntegerParameter("LowNodeID", "I", "Lowest Acceptable Node ID", GH_ParamAccess.item);
            pManager.AddNumberParameter("Tol", "T", "Tolerance for detection of existing nodes, negative denotes use plugin setting from Rhino document", GH_ParamAccess.item, -1);
            pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Node", "N", "Structural Model Node", GH_ParamAccess.item);
        }
        internal static string mType = "Node";

        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseNode(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
      
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Point pt = null;
            if (!DA.GetData<GH_Point>(0, ref pt))
                return;
            if (!pt.IsValid)
                return;
            StructNodeAttributes att = null;
            GH_NodeRestraint ghResta = new GH_NodeRestraint();
            if (DA.GetData<GH_NodeRestraint>(1, ref ghResta))
                att = new StructNodeAttributes() { Restraint = ghResta.Value };
            GH_Integer id = new GH_Integer(1);
            if (!DA.GetData<GH_Integer>(2, ref id))
                if (att != null)
                    id.Value = att.mLowID;
            GH_Number ghTol = null;
            DA.GetData(3, ref ghTol);
            StructNode node = ggGHUtil.allocateNode(pt.Value, att, id.Value, Math.Max(0, ghTol.Value), true);
            GH_Node ghNode = new GH_Node(node);
            mExistData.Add(ghNode.Value.ID);
            DA.SetData(0, ghNode);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{a6c67584-a9a5-477a-87fa-0bfd9121609f}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return ggGH.mAddNode; }
        }
    }
    
    public class ggROBOTSupport : ggGHCompStructureAttributes
    {      
        public ggROBOTSupport() : base(ggGH.mPref + "Support", "ggNS", "Create Support for Nodal, Linear or Planar Element")
        {       }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "S", "Nodal, Linear or Planar Rigid Support", GH_ParamAccess.item);
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Optional Support Label", GH_ParamAccess.item);
            pManager.AddGenericParameter("UX", "UX", "X Direction. Default is Free. Provide True to Fix direction."
                + " Provide Support Direction Parameters Component input for Futher options", GH_ParamAccess.item);
            pManager.AddGenericParameter("UY", "UY", "X Direction. Default is Free. Provide True to Fix direction."
                + " Provide Support Direction Parameters Component input for Futher options", GH_ParamAccess.item);
            pManager.AddGenericParameter("UZ", "UZ", "X Direction. Default is Free. Provide True to Fix direction."
                + " Provide Support Direction Parameters Component input for Futher options", GH_ParamAccess.item);
            pManager.AddGenericParameter("RX", "RX", "X Direction. Default is Free. Provide True to Fix direction."
                + " Provide Support Direction Parameters Component input for Futher options", GH_ParamAccess.item);
            pManager.AddGenericParameter("RY", "RY", "X Direction. Default is Free. Provide True to Fix direction."
                + " Provide Support Direction Parameters Component input for Futher options", GH_ParamAccess.item);
            pManager.AddGenericParameter("RZ", "RZ", "X Direction. Default is Free. Provide True to Fix direction."
                + " Provide Support Direction Parameters Component input for Futher options", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Axis", "A", "Restraint axis orientation", GH_ParamAccess.item);
            pManager[0].Optional = pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = pManager[6].Optional = pManager[7].Optional = true;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            DA.GetData(0, ref name);
            bool boolInput = false;
            IGH_Goo RxGoo = null, RyGoo = null, RzGoo = null, XXGoo = null, YYGoo = null, ZZGoo = null;

            RobotSupport.RobotSupportDirParams RxParams = new RobotSupport.RobotSupportDirParams() { }, 
                RyParams = new RobotSupport.RobotSupportDirParams() { }, 
                RzParams = new RobotSupport.RobotSupportDirParams() { },
                XXparams = new RobotSupport.RobotSupportDirParams() { },
                YYparams = new RobotSupport.RobotSupportDirParams() { },
                ZZparams = new RobotSupport.RobotSupportDirParams() { };

            double stiffLinearUnitScale = 1000;
            double stiffAngUnitScale = 57295.77951308232;
            double cadScale = GGRhino.GGRhino.mScaleFromCAD;
            

            if (DA.GetData(1, ref RxGoo))
            {
                if (RxGoo is GH_RobotSupportDirParams directionParams)
                {
                    RxParams = new RobotSupport.RobotSupportDirParams(directionParams.Value);
                    RxParams.mElasticStiffness *= stiffLinearUnitScale;
                }
                else if (GH_Convert.ToBoolean(RxGoo, out boolInput, GH_Conversion.Both))
                    RxParams.mDirectionFixed = boolInput;
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insert Boolean or DirParams");
            }
            if (DA.GetData(2, ref RyGoo))
            {
                if (RyGoo is GH_RobotSupportDirParams)
                {
                    RyParams = new RobotSupport.RobotSupportDirParams((RyGoo as GH_RobotSupportDirParams).Value);
                    RyParams.mElasticStiffness *= stiffLinearUnitScale;
                }
                else if (GH_Convert.ToBoolean(RyGoo, out boolInput, GH_Conversion.Both))
                    RyParams.mDirectionFixed = boolInput;
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insert Boolean or DirParams");
            }
            if (DA.GetData(3, ref RzGoo))
            {
                if (RzGoo is GH_RobotSupportDirParams)
                {
                    RzParams = new RobotSupport.RobotSupportDirParams((RzGoo as GH_RobotSupportDirParams).Value);
                    RzParams.mElasticStiffness *= stiffLinearUnitScale;
                }
                else if (GH_Convert.ToBoolean(RzGoo, out boolInput, GH_Conversion.Both))
                    RzParams.mDirectionFixed = boolInput;
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insert Boolean or DirParams");
            }
            if (DA.GetData(4, ref XXGoo))
            {
                if (XXGoo is GH_RobotSupportDirParams)
                {
                    XXparams = new RobotSupport.RobotSupportDirParams((XXGoo as GH_RobotSupportDirParams).Value);
                    XXparams.mElasticStiffness *= stiffAngUnitScale;
                }
                else if (GH_Convert.ToBoolean(XXGoo, out boolInput, GH_Conversion.Both))
                    XXparams.mDirectionFixed = boolInput;
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insert Boolean or DirParams");
            }
            if (DA.GetData(5, ref YYGoo))
            {
                if (YYGoo is GH_RobotSupportDirParams)
                {
                    YYparams = new RobotSupport.RobotSupportDirParams((YYGoo as GH_RobotSupportDirParams).Value);
                    YYparams.mElasticStiffness *= stiffAngUnitScale;
                }
                else if (GH_Convert.ToBoolean(YYGoo, out boolInput, GH_Conversion.Both))
                    YYparams.mDirectionFixed = boolInput;
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insert Boolean or DirParams");
            }
            if (DA.GetData(6, ref ZZGoo))
            {
                if (ZZGoo is GH_RobotSupportDirParams)
                {
                    ZZparams = new RobotSupport.RobotSupportDirParams((ZZGoo as GH_RobotSupportDirParams).Value);
                    ZZparams.mElasticStiffness *= stiffAngUnitScale;
                }
                else if (GH_Convert.ToBoolean(ZZGoo, out boolInput, GH_Conversion.Both))
                    ZZparams.mDirectionFixed = boolInput;
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insert Boolean or DirParams");
            }
            Plane axis = Plane.Unset;
            DA.GetData(7, ref axis);

            RobotSupport support = ggGHUtil.allocateSupport(1, name, RxParams, RyParams, RzParams, XXparams, YYparams, ZZparams, axis);
            mExistData.Add(support.ID);
            DA.SetData(0, new GH_Support(support));
        }

        public override void ClearData()
        {
            foreach (int k in mExistData)
                ggGHUtil.releaseSupport(k);
            mExistData.Clear();
            base.ClearData();
        }

        public override bool IsBakeCapable
        {
            get
            {
                return false;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{402021F2-37FF-4B48-B4C9-02A5C2584B37}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return ggGH.mNodeRestraint; }
        }
    }

    public class ggROBOTSupportDirParam: ggGHCompStructureAttributes
    {
        public ggROBOTSupportDirParam() : base(ggGH.mPref + "SupportDirParam", "ggSDP", "Directional and rotational values for a support")
        { }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            var names = Enum.GetNames(typeof(RobotSupport.RIGIDSUPPORTUPLIFT));
            pManager.AddIntegerParameter("Uplift", "U", "Uplift For Given Direction " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)RobotSupport.RIGIDSUPPORTUPLIFT.NONE);
            ggGHBasic.setIntParameterWithEnum(pManager[0] as Param_Integer, names);
            pManager.AddNumberParameter("Stiffness", "Ke", "Effective stiffness for direction or rotation axis." +
                " Used for Linear Analysis Cases", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support Dirc Params", "P", "Support Direction Params", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double stiffness = 0;
            int upliftIndex = (int)RobotSupport.RIGIDSUPPORTUPLIFT.NONE;
            RobotSupport.RIGIDSUPPORTUPLIFT bActive = RobotSupport.RIGIDSUPPORTUPLIFT.NONE;

            DA.GetData(0, ref upliftIndex);
            try
            {
                bActive = (RobotSupport.RIGIDSUPPORTUPLIFT)upliftIndex;
            }
            catch (Exception)
            {
            }
            DA.GetData(1, ref stiffness);

            RobotSupport.RobotSupportDirParams paramResult = new RobotSupport.RobotSupportDirParams(false, stiffness, bActive);
            DA.SetData(0, new GH_RobotSupportDirParams(paramResult));
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{7C6BF2F8-E34F-4B66-A3B0-620A745DE4D1}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.props; }
        }
    }
    public class ggROBOTNodeSupportRigid_OBSOLETE : ggGHCompStructureAttributes
    {      
        public ggROBOTNodeSupportRigid_OBSOLETE() : base(ggGH.mPref + "SupportRigid", "ggNSR", "Create Rigid support for Nodal, Linear or Planar Element")
        {       }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "S", "Nodal, Linear or Planar Rigid Support", GH_ParamAccess.item);
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Optional Support Label", GH_ParamAccess.item);
            pManager.AddGenericParameter("Restraint", "R", "Support Restraint Condition." +
                " Restraint Fixity takes Precedence. Default is all Free", GH_ParamAccess.item);

            var names = Enum.GetNames(typeof(RobotSupport.RIGIDSUPPORTUPLIFT));
            pManager.AddIntegerParameter("Uplift X", "X", "Uplift X Direction " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)RobotSupport.RIGIDSUPPORTUPLIFT.NONE);
            ggGHBasic.setIntParameterWithEnum(pManager[2] as Param_Integer, names);

            pManager.AddIntegerParameter("Uplift Y", "Y", "Uplift Y Direction " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)RobotSupport.RIGIDSUPPORTUPLIFT.NONE);
            ggGHBasic.setIntParameterWithEnum(pManager[3] as Param_Integer, names);

            pManager.AddIntegerParameter("Uplift Z", "Z", "Uplift Z Direction " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)RobotSupport.RIGIDSUPPORTUPLIFT.NONE);
            ggGHBasic.setIntParameterWithEnum(pManager[4] as Param_Integer, names);

            pManager.AddIntegerParameter("Uplift XX", "XX", "Uplift XX Direction " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)RobotSupport.RIGIDSUPPORTUPLIFT.NONE);
            ggGHBasic.setIntParameterWithEnum(pManager[5] as Param_Integer, names);

            pManager.AddIntegerParameter("Uplift YY", "YY", "Uplift YY Direction " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)RobotSupport.RIGIDSUPPORTUPLIFT.NONE);
            ggGHBasic.setIntParameterWithEnum(pManager[6] as Param_Integer, names);

            pManager.AddIntegerParameter("Uplift ZZ", "ZZ", "Uplift ZZ Direction " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)RobotSupport.RIGIDSUPPORTUPLIFT.NONE);
            ggGHBasic.setIntParameterWithEnum(pManager[7] as Param_Integer, names);
            pManager[1].Optional = true;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            GH_NodeRestraint ghResta = new GH_NodeRestraint();
            StructNodeRestraint resta = new StructNodeRestraint(false, false, false, false, false, false);

            DA.GetData(0, ref name);
            if (DA.GetData(1, ref ghResta))
            {
                resta = ghResta.Value;
            }

            RobotSupport.RobotSupportDirParams RxParams = new RobotSupport.RobotSupportDirParams(), RyParams = new RobotSupport.RobotSupportDirParams(), RzParams = new RobotSupport.RobotSupportDirParams(),
                XXparams = new RobotSupport.RobotSupportDirParams(), YYparams = new RobotSupport.RobotSupportDirParams(), ZZparams = new RobotSupport.RobotSupportDirParams();

            RxParams.mDirectionFixed = resta.X;
            RyParams.mDirectionFixed = resta.Y;
            RzParams.mDirectionFixed = resta.Z;
            XXparams.mDirectionFixed = resta.XX;
            YYparams.mDirectionFixed = resta.YY;
            ZZparams.mDirectionFixed = resta.ZZ;

            int index = 0, index1 = 0, index2 = 0, index3 = 0, index4 = 0, index5 = 0;

            RobotSupport.RIGIDSUPPORTUPLIFT upliftX = RobotSupport.RIGIDSUPPORTUPLIFT.NONE;
            DA.GetData(2, ref index);
            try
            {
                upliftX = (RobotSupport.RIGIDSUPPORTUPLIFT)index;
            }
            catch (Exception)
            {
            }
            RxParams.mUpliftCondition = upliftX;

            RobotSupport.RIGIDSUPPORTUPLIFT upliftY = RobotSupport.RIGIDSUPPORTUPLIFT.NONE;
            DA.GetData(3, ref index1);
            try
            {
                upliftY = (RobotSupport.RIGIDSUPPORTUPLIFT)index1;
            }
            catch (Exception)
            {
            }
            RyParams.mUpliftCondition = upliftY;

            RobotSupport.RIGIDSUPPORTUPLIFT upliftZ = RobotSupport.RIGIDSUPPORTUPLIFT.NONE;
            DA.GetData(4, ref index2);
            try
            {
                upliftZ = (RobotSupport.RIGIDSUPPORTUPLIFT)index2;
            }
            catch (Exception)
            {
            }
            RzParams.mUpliftCondition = upliftZ;

            RobotSupport.RIGIDSUPPORTUPLIFT upliftXX = RobotSupport.RIGIDSUPPORTUPLIFT.NONE;
            DA.GetData(5, ref index3);
            try
            {
                upliftXX = (RobotSupport.RIGIDSUPPORTUPLIFT)index3;
            }
            catch (Exception)
            {
            }
            XXparams.mUpliftCondition = upliftXX;

            RobotSupport.RIGIDSUPPORTUPLIFT upliftYY = RobotSupport.RIGIDSUPPORTUPLIFT.NONE;
            DA.GetData(6, ref index4);
            try
            {
                upliftYY = (RobotSupport.RIGIDSUPPORTUPLIFT)index4;
            }
            catch (Exception)
            {
            }
            YYparams.mUpliftCondition = upliftYY;

            RobotSupport.RIGIDSUPPORTUPLIFT upliftZZ = RobotSupport.RIGIDSUPPORTUPLIFT.NONE;
            DA.GetData(7, ref index5);
            try
            {
                upliftZZ = (RobotSupport.RIGIDSUPPORTUPLIFT)index5;
            }
            catch (Exception)
            {
            }
            ZZparams.mUpliftCondition = upliftZZ;

            RobotSupport support = ggGHUtil.allocateSupport(1, name, RxParams, RyParams, RzParams, XXparams, YYparams, ZZparams, Plane.Unset);
            mExistData.Add(support.ID);
            DA.SetData(0, new GH_Support(support));
        }

        public override void ClearData()
        {
            for (int k = 0; k < mExistData.Count; k++)
                ggGHUtil.releaseSupport(mExistData[k]);
            mExistData.Clear();
            base.ClearData();
        }

        public override bool IsBakeCapable
        {
            get
            {
                return false;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{5CDD1451-9F51-403D-81A8-822E00AA9D19}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return ggGH.mNodeRestraint; }
        }
    }
}
