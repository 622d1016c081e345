/*
 * Carries supports between an SMX model and a Robot structure through Robot support labels. Export
 * reads each Robot node with a support label, passing the selection filter. It makes one SMX point
 * support type per label name and one point support per node. Import and insert/update resolve
 * every point, line or area support to Robot node numbers: first from the robot id stored on the
 * SMX node, then from the session id map. They set a label built from the support's type on those
 * nodes. Delete removes labels only from nodes that no incoming support still covers.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using RobotOM;

namespace Autodesk.SMX.RSA.ElementUtils
{
    /// <summary>
    /// Supports: an SMX support type becomes a Robot support label, set on the Robot nodes of the support (a line or
    /// area support labels every node of its line or contour). Robot node supports come back as point supports.
    /// </summary>
    internal class RobotSupports : RobotBaseUtil
    {
        public RobotSupports(SMXStrategy strategy) : base(strategy) { }

        internal void ExportSupportsToSmx()
        {
            var smx = Export.SmxOutput.Data;
            var types = new Dictionary<string, PointSupportType>();
            // HasLabel returns an int, so a nonzero value means the node carries a support label;
            // with ExportAll the selection list is not consulted.
            var nodes = RobotCollection2Enumerable<RobotNode>(Export.Structure.Nodes.GetAll())
                .Where(n => n.HasLabel(IRobotLabelType.I_LT_SUPPORT) != 0
                    && (Export.Settings.SelectionMode == ExportSettings.ExportSelectionMode.ExportAll || Export.Settings.NodesSelection.Contains(n.Number)))
                .ToList();
            MessageStartElementsProcess(typeof(PointSupport), nodes.Count);
            foreach (var rsaNode in nodes)
            {
                MessageProcessElement(typeof(PointSupport), rsaNode.Number);
                IRobotLabel label = rsaNode.GetLabel(IRobotLabelType.I_LT_SUPPORT);
                PointSupportType type;
                // Types are keyed by label name, so ten nodes labelled "Pinned" give one
                // PointSupportType, added once, and ten PointSupports that all reference it.
                if (!types.TryGetValue(label.Name, out type))
                {
                    types[label.Name] = type = CreateSmxSupportType(label);
                    smx.PointSupportTypes.Add(type);
                }
                var support = new PointSupport { Node = Export.Nodes.EnsureSmxNode(smx, rsaNode).Id, PointSupportTypeId = type.Id };
                smx.PointSupports.Add(support);
                // The robot id encodes the node number; the delete path decodes it again with
                // DecodeNodeNumberFormRobotId.
                ExternalSmxParams.SetSmxRobotId(support, RobotNodes.GenerateNodeRobotId(rsaNode.Number));
            }
            MessageEndElementsProcess(typeof(PointSupport));
        }

        /// <summary>
        /// Every direction's stiffness is copied whatever its state; only Dof decides whether that
        /// direction counts as fixed, spring or free.
        /// </summary>
        static PointSupportType CreateSmxSupportType(IRobotLabel label)
        {
            var data = (IRobotNodeSupportData)label.Data;
            return new PointSupportType
            {
                Name = label.Name,
                UX = Dof(data.UX, data.KX), UY = Dof(data.UY, data.KY), UZ = Dof(data.UZ, data.KZ),
                RX = Dof(data.RX, data.HX), RY = Dof(data.RY, data.HY), RZ = Dof(data.RZ, data.HZ),
                UXSpring = data.KX, UYSpring = data.KY, UZSpring = data.KZ, RXSpring = data.HX, RYSpring = data.HY, RZSpring = data.HZ
            };
        }

        /// <summary>
        /// The fixed flag wins over a stiffness: UX=1, KX=5000 gives Yes; UX=0, KX=5000 gives
        /// Spring; UX=0, KX=0 gives No.
        /// </summary>
        static BoundaryConditionsDegreesOfFreedom Dof(int isFixed, double spring)
        {
            if (isFixed != 0) return BoundaryConditionsDegreesOfFreedom.Yes;
            return spring != 0 ? BoundaryConditionsDegreesOfFreedom.Spring : BoundaryConditionsDegreesOfFreedom.No;
        }

        internal void ImportSupportsFromSmx()
        {
            var smx = Import.SmxInput.Data;
            MessageStartElementsProcess(typeof(PointSupport), smx.PointSupports.Count + smx.LineSupports.Count + smx.AreaSupports.Count);
            // Cast<Element> lets the three support lists run as one sequence, in the order points,
            // lines, areas; all are reported under the PointSupport type.
            foreach (var support in smx.PointSupports.Cast<Element>().Concat(smx.LineSupports).Concat(smx.AreaSupports))
            {
                MessageProcessElement(typeof(PointSupport), support.Id);
                ApplySupport(support);
            }
            MessageEndElementsProcess(typeof(PointSupport));
        }

        internal void InsertSupportsFromSmxActions(TransferPlan plan) { ApplySupportActions(plan, TransferAction.ActionKind.Insert); }
        internal void UpdateSupportsFromSmxActions(TransferPlan plan) { ApplySupportActions(plan, TransferAction.ActionKind.Update); }

        static bool IsSupportTable(ETable t) { return t == ETable.PointSupport || t == ETable.LineSupport || t == ETable.AreaSupport; }

        void ApplySupportActions(TransferPlan plan, TransferAction.ActionKind kind)
        {
            // Only actions of the requested kind on the three support tables are taken; each
            // action gets its own try so a failure goes to HandleImportException and the rest
            // still run.
            var actions = plan.Actions.Where(a => IsSupportTable(a.AffectedTable) && a.Kind == kind).ToList();
            MessageStartElementsProcess(typeof(PointSupport), actions.Count);
            foreach (var action in actions)
            {
                try
                {
                    // The progress message shows the action's first incoming id, or the default
                    // value when it has none.
                    MessageProcessElement(typeof(PointSupport), action.IncomingSmxIds.FirstOrDefault());
                    foreach (var support in plan.getIncomingEntities<Element>(action)) ApplySupport(support);
                }
                catch (System.Exception ex)
                {
                    Import.HandleImportException(plan, action, ex);
                }
            }
            MessageEndElementsProcess(typeof(PointSupport));
        }

        /// <summary>Removes the support label from the Robot nodes of deleted supports, except from nodes an incoming support still holds.</summary>
        internal void DeleteSupportsFromSmxActions(TransferPlan plan)
        {
            var smx = Import.SmxInput.Data;
            // The kept set is built from every incoming support before anything is removed. For
            // example, if a deleted line support covered nodes 3 and 4 and a point support still
            // sits on 4, only node 3 loses its label.
            var kept = new HashSet<int>(smx.PointSupports.Cast<Element>().Concat(smx.LineSupports).Concat(smx.AreaSupports)
                .SelectMany(s => SupportNodes(s, smx)).Select(RsaNodeNumber).Where(n => n.HasValue).Select(n => n.Value));
            var actions = plan.Actions.Where(a => IsSupportTable(a.AffectedTable) && a.Kind == TransferAction.ActionKind.Delete).ToList();
            foreach (var action in actions)
            {
                try
                {
                    // The native ids are the space-joined robot ids written by ApplySupport or by
                    // export; ids that do not decode to a number are skipped.
                    foreach (var robotId in plan.getBaseEntitiesNativeIds(action))
                    {
                        var number = RobotNodes.DecodeNodeNumberFormRobotId(robotId);
                        if (number.HasValue && !kept.Contains(number.Value))
                            ((IRobotNode)Import.Structure.Nodes.Get(number.Value)).RemoveLabel(IRobotLabelType.I_LT_SUPPORT);
                    }
                }
                catch (System.Exception ex)
                {
                    Import.HandleImportException(plan, action, ex);
                }
            }
        }

        /// <summary>
        /// Node ids missing from NodesById are dropped without notice; any support that is neither
        /// point nor line is cast to AreaSupport and read from its contour with tessellation.
        /// </summary>
        static IEnumerable<Node> SupportNodes(Element support, SMXModel smx)
        {
            IEnumerable<int> ids;
            if (support is PointSupport) ids = new[] { ((PointSupport)support).Node };
            else if (support is LineSupport) ids = ((LineSupport)support).Nodes;
            else ids = ((AreaSupport)support).Contour.GetNodesWithTessellation();
            return ids.Where(smx.NodesById.ContainsKey).Select(id => smx.NodesById[id]);
        }

        /// <summary>
        /// The robot id stored on the SMX node takes precedence; the session map is only consulted
        /// when that id does not decode, and null means the node has no Robot number.
        /// </summary>
        int? RsaNodeNumber(Node smxNode)
        {
            var number = RobotNodes.DecodeNodeNumberFormRobotId(ExternalSmxParams.GetSmxRobotId(smxNode));
            if (number.HasValue) return number;
            var map = Import.SessionData.NodesIdMap.BySmxId[smxNode.Id];
            return map == null ? (int?)null : map.NativeId;
        }

        void ApplySupport(Element support)
        {
            var smx = Import.SmxInput.Data;
            // The label is made or found before any node is touched, so SetLabel always names an
            // existing label.
            var labelName = EnsureSupportLabel(support, smx);
            var numbers = new List<int>();
            foreach (var node in SupportNodes(support, smx))
            {
                var number = RsaNodeNumber(node);
                // Nodes without a Robot number are skipped, so a support can end up on fewer nodes
                // than it lists.
                if (!number.HasValue) continue;
                ((IRobotNode)Import.Structure.Nodes.Get(number.Value)).SetLabel(IRobotLabelType.I_LT_SUPPORT, labelName);
                numbers.Add(number.Value);
            }
            // Repeated nodes are collapsed before joining, so nodes 5, 6, 5 store the ids of 5 and
            // 6 only.
            ExternalSmxParams.SetSmxRobotId(support, string.Join(" ", numbers.Distinct().Select(RobotNodes.GenerateNodeRobotId)));
        }

        /// <summary>The support label of the support's type (a missing type counts as fully fixed).</summary>
        string EnsureSupportLabel(Element support, SMXModel smx)
        {
            SupportType type = null;
            // The type is looked up by id in the list matching the support's kind; the final
            // branch treats any other element as an AreaSupport.
            if (support is PointSupport) type = smx.PointSupportTypes.FirstOrDefault(t => t.Id == ((PointSupport)support).PointSupportTypeId);
            else if (support is LineSupport) type = smx.LineSupportTypes.FirstOrDefault(t => t.Id == ((LineSupport)support).LineSupportTypeId);
            else type = smx.AreaSupportTypes.FirstOrDefault(t => t.Id == ((AreaSupport)support).AreaSupportTypeId);
            if (type == null)
                type = new PointSupportType { Name = "SMX Fixed", UX = Yes, UY = Yes, UZ = Yes, RX = Yes, RY = Yes, RZ = Yes };
            // A nameless type with Id 7 gets the label "SMX Support 7".
            var name = string.IsNullOrEmpty(type.Name) ? "SMX Support " + type.Id : type.Name;
            var labels = Import.Structure.Labels;
            // A label is created and stored only when IsAvailable returns false for this name;
            // otherwise the name is returned and that label's data is left as it is.
            if (!labels.IsAvailable(IRobotLabelType.I_LT_SUPPORT, name))
            {
                IRobotLabel label = labels.Create(IRobotLabelType.I_LT_SUPPORT, name);
                var data = (IRobotNodeSupportData)label.Data;
                SetDof(data, IRobotNodeSupportFixingDirection.I_NSFD_UX, type.UX);
                SetDof(data, IRobotNodeSupportFixingDirection.I_NSFD_UY, type.UY);
                SetDof(data, IRobotNodeSupportFixingDirection.I_NSFD_UZ, type.UZ);
                SetDof(data, IRobotNodeSupportFixingDirection.I_NSFD_RX, type.RX);
                SetDof(data, IRobotNodeSupportFixingDirection.I_NSFD_RY, type.RY);
                SetDof(data, IRobotNodeSupportFixingDirection.I_NSFD_RZ, type.RZ);
                // Stiffness is written only for Spring directions, because SetDof leaves both
                // Spring and No unfixed.
                if (type.UX == Spring) data.KX = type.UXSpring;
                if (type.UY == Spring) data.KY = type.UYSpring;
                if (type.UZ == Spring) data.KZ = type.UZSpring;
                if (type.RX == Spring) data.HX = type.RXSpring;
                if (type.RY == Spring) data.HY = type.RYSpring;
                if (type.RZ == Spring) data.HZ = type.RZSpring;
                labels.Store(label);
            }
            return name;
        }

        const BoundaryConditionsDegreesOfFreedom Yes = BoundaryConditionsDegreesOfFreedom.Yes, Spring = BoundaryConditionsDegreesOfFreedom.Spring;

        static void SetDof(IRobotNodeSupportData data, IRobotNodeSupportFixingDirection direction, BoundaryConditionsDegreesOfFreedom dof)
        {
            // Only Yes becomes fixed (1); Spring and No both give 0.
            data.SetFixed(direction, dof == Yes ? 1 : 0);
        }
    }
}
