/*
 * Represents forces and moments applied to a node list under a load case and exports them to three
 * targets: an IFC load case, a structural model's point loads and a Robot case record. The public
 * constructor cleans both vectors once. Each export then reads Load, Moment, ListExpression and
 * LoadCaseId.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Ifc ;
using ZenviNia.Structure.StructLists;
using Rhino.Geometry;

namespace ZenviNia.Structure
{
    namespace StructLoads
    {
        [Serializable]
        public class StructLoadNode : StructLoad, IStructPointLoad, IStructLoadDirected
        { 
            internal int AxisId;

            internal Vector3d Load;
            internal Vector3d Moment;
            /// <summary>
            /// Turns a single node number into its text form so that it reaches the base as a list
            /// expression.
            /// </summary>
            public StructLoadNode(int node, int caseID, int axisID, Vector3d load, Vector3d moment) : this(node.ToString(), caseID, axisID, load, moment)
            { }
            public StructLoadNode(string list, int caseID, int axisID, Vector3d load, Vector3d moment) : base(list, caseID)
            {
                double delt = 1e-6;
                // Components smaller than 1e-6 in magnitude become exactly 0, and an invalid
                // vector becomes zero: (1e-7, 5, -2e-8) is stored as (0, 5, 0).
                Load = load.IsValid ? new Vector3d(Math.Abs(load.X) < delt ? 0 : load.X, Math.Abs(load.Y) < delt ? 0 : load.Y, Math.Abs(load.Z) < delt ? 0 : load.Z) : Vector3d.Zero;
                Moment = moment.IsValid ? new Vector3d(Math.Abs(moment.X) < delt ? 0 : moment.X, Math.Abs(moment.Y) < delt ? 0 : moment.Y, Math.Abs(moment.Z) < delt ? 0 : moment.Z) : Vector3d.Zero;
                AxisId = axisID;
            }
            internal override void AssignToIfc(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
            {
                // Only a force or moment longer than 1e-6 reaches the IFC case, so an all-zero
                // load adds nothing.
                if (Load.Length > 1e-6 || Moment.Length > 1e-6)
                    loadCase.iwp(Name, GetPointConnections(), new IfcStructuralLoadSingleForce(model.ehg) { Force = Load, Moment = Moment }, true, new List<int>());
            }
            /// <summary>
            /// Leaves Load, Moment and AxisId at their defaults, which for the vectors is the zero
            /// vector.
            /// </summary>
            protected StructLoadNode(string list, int caseID) : base(list, caseID)
            { }
            internal static new StructLoadNode Parse(string str, StructureModel.ScaleFactors scale)
            {
                return ParseNode(getFields(str), scale);
            }
            internal static StructLoadNode ParseNode(List<string> fields, StructureModel.ScaleFactors scale)
            {
                if (fields == null)
                    return null;
                string typ = TextParser.cbl(fields[0]);
                return null;
            }
            /// <summary>
            /// Reports the list expression as a list of nodes.
            /// </summary>
            internal override StructListType GetListType()
            {
                return StructListType.NODE;
            }
            internal override int AddToSmxModel(Autodesk.SMX.Core.Schema.SMXModel model)
            {
                int loadsWritten = 0;
                // The list expression is expanded against the model's lists into node ids, and one
                // point load is written for each id: three ids add three loads and return 3.
                foreach (int i in new StructList(0, "", StructListType.NODE, ListExpression).ExpandIds(ModelContext.Data.Lists))
                {
                    Autodesk.SMX.Core.Schema.PointLoad loadCase = new Autodesk.SMX.Core.Schema.PointLoad();
                    loadCase.LoadCaseId = LoadCaseId;
                    loadCase.HostId = i;
                    // Components of an invalid vector stay unset on the point load.
                    if (Load.IsValid)
                    {
                        loadCase.Fx = Load.X;
                        loadCase.Fy = Load.Y;
                        loadCase.Fz = Load.Z;
                    }
                    if (Moment.IsValid)
                    {
                        loadCase.Mx = Moment.X;
                        loadCase.My = Moment.Y;
                        loadCase.Mz = Moment.Z;
                    }

                    ++loadsWritten;
                    model.Loads.Add(loadCase);
                }
                return loadsWritten;
            }
            internal override bool CanBakeRobot(RobotOM.IRobotSimpleCase caze)
            {
                // Values 0 to 2 take the force and values 3 to 5 the moment. The record's objects
                // come from the list text as given, not from expanded ids.
                int i = caze.Records.New(RobotOM.IRobotLoadRecordType.I_LRT_NODE_FORCE);
                RobotOM.IRobotLoadRecord lr = caze.Records.Get(i);
                lr.Objects.FromText(ListExpression);
                if (Load.IsValid)
                {
                    lr.SetValue(0, Load.X);
                    lr.SetValue(1, Load.Y);
                    lr.SetValue(2, Load.Z);
                }
                if (Moment.IsValid)
                {
                    lr.SetValue(3, Moment.X);
                    lr.SetValue(4, Moment.Y);
                    lr.SetValue(5, Moment.Z);
                }
                return true;
            }
        }
    }
}
