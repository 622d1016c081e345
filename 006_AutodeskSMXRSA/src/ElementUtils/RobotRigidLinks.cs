using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using RobotOM;

namespace Autodesk.SMX.RSA.ElementUtils
{
    internal class RobotRigidLinks : RobotBaseUtil
    {
        const string _revitDefaultRigidLinkName = "RevitRigidLink";
        const int NULL_NODE_ID = -1;


        public RobotRigidLinks(SMXStrategy strategy) : base(strategy)
        {
        }

        internal void ImportRigidLinksFromSmx()
        {
            var smx = Import.SmxInput.Data;
            var sessionData = Import.SessionData;

            var rigidLinks = Import.Structure.Nodes.RigidLinks;
            var components = RigidLink.FindRigidLinkedComponents(smx.RigidLinks);
            string rigidLinkLabel = "";
            if (components.Count() > 0)
            {
                rigidLinkLabel = EnsureRigidLinkLabel();
            }

            var supportedNodes = new HashSet<int>();
            foreach (var support in smx.PointSupports)
            {
                supportedNodes.Add(support.Node);
            }

            MessageStartElementsProcess(typeof(RigidLink), components.Count());
            foreach (var nodesSet in components)
            {
                MessageProcessElement(typeof(RigidLink), nodesSet.Aggregate("", (acc, s) => { return acc + " " + s.ToString(); }).Trim());
                InsertRigidLinkComponent(smx, sessionData, rigidLinks, rigidLinkLabel, supportedNodes, nodesSet);
            }
            MessageEndElementsProcess(typeof(RigidLink));
        }

        private void InsertRigidLinkComponent(SMXModel smx, SessionData sessionData, RobotNodeRigidLinkServer rl, string rigidLinkLabel, HashSet<int> supportedNodes, HashSet<int> nodesSet)
        {
            var fixedNodes = nodesSet.Where(n => supportedNodes.Contains(n)).ToList();
            if (fixedNodes.Count > 1)
            {
                Import.Observer.Message(new ModelMessage() { Type = Message.MessageType.Warning, ModelMessageContent = ModelMessage.ModelMessageType.ModelSelfConsistency });
            }
            if (fixedNodes.Count > 1) // Keep only one fixed node as the Master of the RigidLink Group
            {
                var fixedNode = fixedNodes.Min(); // Keep the node with the lowest BaseId as the fixed node
                foreach (var n in fixedNodes)
                {
                    if (n != fixedNode)
                    {
                        nodesSet.Remove(n);
                    }
                }
                fixedNodes = new List<int> { fixedNode }; // Update fixedNodes
            }

            if (nodesSet.Count >= 2)
            {
                var unsupported = new List<int>(nodesSet.Where(n => !supportedNodes.Contains(n)));

                int masterId = NULL_NODE_ID;
                if (fixedNodes.Count > 0)
                {
                    masterId = fixedNodes[0]; // Here, fixedNodes.Count == 1
                }
                else
                {
                    masterId = unsupported.Min(); // Keep the node with the lowest BaseId as the master
                    unsupported.Remove(masterId);
                }

                var slaveIds = string.Join(" ", unsupported.Select(n => sessionData.NodesIdMap.BySmxId[n].NativeId).OrderBy(n => n));

                var masterNation = sessionData.NodesIdMap.BySmxId[masterId].NativeId;

                foreach (var rigLink in smx.RigidLinks)
                {
                    var baseNode1Id = sessionData.NodesIdMap.BySmxId[rigLink.StartNode].NativeId;
                    var baseNode2Id = sessionData.NodesIdMap.BySmxId[rigLink.EndNode].NativeId;
                    var rigLinkRobotId = GenerateRobotId(baseNode1Id, baseNode2Id);

                    ExternalSmxParams.SetSmxRobotId(rigLink, rigLinkRobotId);
                }

                rl.Set(masterNation, slaveIds, rigidLinkLabel);
            }
        }

        private static string GenerateRobotId(int rsaNode1Number, int rsaNode2Number)
        {
            return string.Format("rl:{0}:{1}", Math.Min(rsaNode1Number, rsaNode2Number), Math.Max(rsaNode1Number, rsaNode2Number));
        }

        private string EnsureRigidLinkLabel()
        {
            var labels = Import.Structure.Labels;
            // It exists - do nothing
            if (labels.IsAvailable(IRobotLabelType.I_LT_RIGIDLINK, _revitDefaultRigidLinkName))
            {
                return _revitDefaultRigidLinkName;
            }

            var new_label = labels.Create(IRobotLabelType.I_LT_RIGIDLINK, _revitDefaultRigidLinkName);
            if (new_label != null)
            {
                labels.Store(new_label);
                return new_label.Name;
            }
            return null;
        }

        internal void ExportRigidLinksToSmx()
        {
            var rl = Export.Structure.Nodes.RigidLinks;
            for (int l = 1; l <= rl.Count; l++)
            {
                var lab = rl.Get(l);
                Int32 master = lab.Master;
                var slaves = new List<int>();

                var parts = lab.Slaves.Split(' ').Where(s => s.Trim().Length > 0);
                foreach (var j in parts)
                {
                    if (j.Contains("to"))
                    {
                        var toStr = j.Replace("to", " ");
                        var by = 1;
                        var byDetected = false;
                        if (toStr.Contains("By"))
                        {
                            var byStr = toStr.Replace("By", " ");
                            byDetected = true;
                            toStr = byStr;
                        }

                        var rangeParts = toStr.Split(' ').Where(s => s.Trim().Length > 0).Select(s => int.Parse(s)).ToList();

                        if (byDetected)
                        {
                            by = rangeParts.ElementAt(rangeParts.Count() - 1);
                            rangeParts.RemoveAt(rangeParts.Count() - 1);
                        }

                        int start = 0;
                        int stop = -1;

                        if (rangeParts.Count() >= 1)
                        {
                            start = stop = rangeParts.ElementAt(0);
                        }
                        if (rangeParts.Count() >= 2)
                        {
                            stop = rangeParts.ElementAt(1);
                        }

                        for (int i = start; i <= stop; i += by)
                        {
                            slaves.Add(i);
                        }
                    }
                    else
                    {
                        slaves.Add(int.Parse(j));
                    }
                }

                foreach (int s in slaves)
                {
                    var rigLink = new RigidLink();
                    var masterNodeSmx = _strategy.Nodes.EnsureSmxNode(Export.SmxOutput.Data, (RobotNode)_strategy.Structure.Nodes.Get(master));
                    var slaveNodeSmx = _strategy.Nodes.EnsureSmxNode(Export.SmxOutput.Data, (RobotNode)_strategy.Structure.Nodes.Get(s));
                    rigLink.StartNode = masterNodeSmx.Id;
                    rigLink.EndNode = slaveNodeSmx.Id;

                    ExternalSmxParams.SetSmxRobotId(rigLink, GenerateRobotId(master, s));

                    Export.SmxOutput.Data.AddRigidLink(rigLink, false);
                }
            }
        }

        internal void ImportRigidLinksFromSmxActions(TransferPlan plan)
        {
            MessageStartElementsProcess(typeof(RigidLink), 0);



            var baseComponents = RigidLink.FindRigidLinkedComponents(plan.BaseModel.Data.RigidLinks);
            var incomingComponents = RigidLink.FindRigidLinkedComponents(plan.IncomingModel.Data.RigidLinks);


            var basenode2components = new Dictionary<int, HashSet<int>>();
            foreach (var component in baseComponents)
            {
                foreach (var n in component)
                {
                    basenode2components.Add(n, component);
                }
            }

            var incomingNode2basenode = plan.Actions.Where(a => a.AffectedTable == ETable.Node && a.Kind == TransferAction.ActionKind.ByUniqueId && a.BaseSmxIds.Count == 1 && a.IncomingSmxIds.Count == 1).ToDictionary(a => a.BaseSmxIds.Single(), a => a.IncomingSmxIds.Single()).ToDictionary(kv => kv.Value, kv => kv.Key);

            string rigidLinkLabel = "";
            if (incomingComponents.Count() > 0)
            {
                rigidLinkLabel = EnsureRigidLinkLabel();
            }

            var supportedNodes = new HashSet<int>();
            foreach (var support in plan.IncomingModel.Data.PointSupports)
            {
                supportedNodes.Add(support.Node);
            }

            var componentsToChange = new List<HashSet<int>>();
            var supportedBaseNodeIds = new HashSet<int>();
            foreach (var incomingComponent in incomingComponents)
            {
                var hashets = new HashSet<HashSet<int>>(new Comp());
                foreach (var incomingNode in incomingComponent)
                {
                    if (incomingNode2basenode.TryGetValue(incomingNode, out int basenode))
                    {
                        if (basenode2components.TryGetValue(basenode, out HashSet<int> comp))
                        {
                            hashets.Add(comp);
                        }
                        else
                        {
                            hashets.Add(null);
                        }
                    }
                    else
                    {
                        hashets.Add(null);
                    }
                }
                if (hashets.Count == 1)
                {
                    if (hashets.Single() == null)
                    {
                        componentsToChange.Add(incomingComponent);
                    }
                    else
                    {
                        if (incomingComponent.Count == hashets.Single().Count)
                        {
                            supportedBaseNodeIds.UnionWith(hashets.Single().Select(n => Import.SessionData.NodesIdMap.BySmxId[n].NativeId));
                        }
                        else
                        {
                            componentsToChange.Add(incomingComponent);
                        }
                    }
                }
                else if (hashets.Count > 1)
                {
                    componentsToChange.Add(incomingComponent);
                }
            }

            var rigidLinks = Import.Structure.Nodes.RigidLinks;
            for (int i = rigidLinks.Count; i >= 1; i--)
            {
                var rl = rigidLinks.Get(i);
                var m = rl.Master;
                if (supportedBaseNodeIds.Contains(m))
                {
                    continue; // This link will not change
                }

                rigidLinks.Remove(i);
            }

            foreach (var component in componentsToChange)
            {
                InsertRigidLinkComponent(plan.IncomingModel.Data, Import.SessionData, Import.Structure.Nodes.RigidLinks, rigidLinkLabel, supportedNodes, component);
            }

            MessageEndElementsProcess(typeof(RigidLink));
        }

        private class Comp : IEqualityComparer<HashSet<int>>
        {
            public bool Equals(HashSet<int> x, HashSet<int> y)
            {
                return x == y;
            }

            public int GetHashCode(HashSet<int> obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
