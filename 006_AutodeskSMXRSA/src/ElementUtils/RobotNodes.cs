/*
 * Creates Robot nodes for the SMX nodes used by supports, rigid links and bars during import, and
 * writes Robot nodes into an SMX model during export. Every import path goes through
 * EnsureRsaNode, which applies the import offset and either places the node at a user-requested
 * Robot number or lets the structure cache reuse or create a node at those coordinates. It then
 * records the number in CacheNumbers and the session NodesIdMap, and tags the SMX node with an
 * "n:<number>" Robot id. ImportRobotNodesFromSmx walks the whole input model, while
 * EnsureRobotNodesFromSmxActions walks only the transfer plan's actions and isolates failures per
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using RobotOM;

namespace Autodesk.SMX.RSA.ElementUtils
{
    internal class RobotNodes : RobotBaseUtil
    {
        /// <summary>
        /// Receives every number returned by EnsureRsaNode, including repeats when the same node is
        /// ensured by several elements; nothing in this class clears it.
        /// </summary>
        public List<Int32> CacheNumbers { get; set; }
        
        public RobotNodes(SMXStrategy strategy) : base(strategy) 
        {
            CacheNumbers = new List<Int32>();
        }

        /// <summary>
        /// Progress is counted per support or link rather than per node, so a line support with
        /// many nodes advances the counter once. A node shared by several elements is ensured each
        /// time it appears.
        /// </summary>
        internal void ImportRobotNodesFromSmx(RobotStructureCache cache, Dictionary<Int32, Int32> userNodesId)
        {
            SMXModel smx = Import.SmxInput.Data;

            MessageStartElementsProcess(typeof(Node), smx.PointSupports.Count + smx.LineSupports.Count+smx.RigidLinks.Count);

            foreach (PointSupport point in smx.PointSupports)
            {
                MessageProcessElement(typeof(Node), "");
                EnsureRsaNode(cache, point.Node, userNodesId);
            }

            foreach (LineSupport line in smx.LineSupports)
            {
                MessageProcessElement(typeof(Node), "");
                foreach (var node in line.Nodes)
                {
                    EnsureRsaNode(cache, node, userNodesId);
                }
            }
            
            foreach (RigidLink link in smx.RigidLinks)
            {
                MessageProcessElement(typeof(Node), "");
                EnsureRsaNode(cache, link.StartNode, userNodesId);
                EnsureRsaNode(cache, link.EndNode, userNodesId);
            }

            MessageEndElementsProcess(typeof(Node));
        }

        /// <summary>
        /// Delete actions are excluded, so supports and rigid links are handled for every other
        /// action kind, while bars are taken only from Insert actions. Area supports are handled
        /// here, but ImportRobotNodesFromSmx has no area-support case.
        /// </summary>
        internal void EnsureRobotNodesFromSmxActions(TransferPlan plan, RobotStructureCache cache, Dictionary<Int32, Int32> userNodesId)
        { //similar elements processing afterwards, all should have been imported
            SMXModel smx = Import.SmxInput.Data;

            IEnumerable<TransferAction> actions = plan.Actions.Where(a => a.Kind != TransferAction.ActionKind.Delete);

            var ptsActions = actions.Where(a => a.AffectedTable == ETable.PointSupport).ToList();
            var linesActions = actions.Where(a => a.AffectedTable == ETable.LineSupport).ToList();
            var areasActions = actions.Where(a => a.AffectedTable == ETable.AreaSupport).ToList();
            var rigidLinksActions = actions.Where(a => a.AffectedTable == ETable.RigidLink).ToList();
            var barsActions = plan.Actions.Where(a => a.AffectedTable == ETable.Bar && a.Kind == TransferAction.ActionKind.Insert).ToList();

            //What do we have to work with, RSA cache will throw all exceptions
            {
                MessageStartElementsProcess(typeof(Node), ptsActions.Count + linesActions.Count + areasActions.Count + rigidLinksActions.Count + barsActions.Count);

                //Out of plan, all incoming are new
                foreach (TransferAction ptsAction in ptsActions)
                {
                    // Each action has its own try block: an exception is passed to
                    // HandleImportException and the loop continues with the next action, while
                    // nodes already created for the failing action remain in the cache.
                    try
                    {
                        MessageProcessElement(typeof(Node), "");
                        foreach (PointSupport point in plan.getIncomingEntities<PointSupport>(ptsAction))
                        {
                            EnsureRsaNode(cache, point.Node, userNodesId);
                        }
                    }
                    catch (Exception ex)
                    {// currently there is no way to see detailed description in SMX end    
                        Import.HandleImportException(plan, ptsAction, ex);
                    }
                }

                //Out of plan, all incoming are new
                foreach (TransferAction linesAction in linesActions)
                {
                    try
                    {
                        MessageProcessElement(typeof(Node), "");
                        foreach (LineSupport line in plan.getIncomingEntities<LineSupport>(linesAction))
                        {
                            foreach (var node in line.Nodes)
                            {
                                EnsureRsaNode(cache, node, userNodesId);
                            }
                        }
                    }
                    catch (Exception ex)
                    {// currently there is no way to see detailed description in SMX end    
                        Import.HandleImportException(plan, linesAction, ex);
                    }
                }

                //Out of plan, all incoming are new
                foreach (TransferAction areasAction in areasActions)
                {
                    try
                    {
                        MessageProcessElement(typeof(Node), "");
                        foreach (AreaSupport area in plan.getIncomingEntities<AreaSupport>(areasAction))
                        {
                            foreach (var node in area.Contour.Nodes)
                            {
                                EnsureRsaNode(cache, node, userNodesId);
                            }
                        }
                    }
                    catch (Exception ex)
                    {// currently there is no way to see detailed description in SMX end    
                        Import.HandleImportException(plan, areasAction, ex);
                    }
                }

                //Out of plan, all incoming are new
                foreach (TransferAction rigidLinksAction in rigidLinksActions)
                {
                    try
                    {
                        MessageProcessElement(typeof(Node), "");
                        foreach (RigidLink link in plan.getIncomingEntities<RigidLink>(rigidLinksAction))
                        {
                            EnsureRsaNode(cache, link.StartNode, userNodesId);
                            EnsureRsaNode(cache, link.EndNode, userNodesId);
                        }
                    }
                    catch (Exception ex)
                    {// currently there is no way to see detailed description in SMX end    
                        Import.HandleImportException(plan, rigidLinksAction, ex);
                    }
                }

                //Out of plan, all incoming are new
                foreach (TransferAction barsAction in barsActions)
                {
                    try
                    {
                        MessageProcessElement(typeof(Node), "");
                        foreach (Bar bar in plan.getIncomingEntities<Bar>(barsAction))
                        {
                            Import.Nodes.EnsureRsaNode(cache, bar.StartNode, userNodesId);
                            Import.Nodes.EnsureRsaNode(cache, bar.EndNode, userNodesId);
                        }
                    }
                    catch (Exception ex)
                    {// currently there is no way to see detailed description in SMX end    
                        Import.HandleImportException(plan, barsAction, ex);
                    }
                }

                MessageEndElementsProcess(typeof(Node));
            }
        }
        
        /// <summary>
        /// Returns the Robot node number for an SMX node id; a missing id in NodesById throws.
        /// userNodesId maps SMX node ids to requested Robot numbers, and an absent entry becomes 0,
        /// which means no request.
        /// </summary>
        internal int EnsureRsaNode(RobotStructureCache cache, Int32 smxNodeId, Dictionary<Int32, Int32> userNodesId)
        {
            Node smxNode = Import.SmxInput.Data.NodesById[smxNodeId];

            {
                int rsaNumber;
                if (!userNodesId.TryGetValue(smxNode.Id, out rsaNumber))
                {
                    rsaNumber = 0;
                }

                double[] point3DXYZ = new double[] { smxNode.X, smxNode.Y, smxNode.Z };

                // The offset is applied to the coordinate array passed by reference, and the cache
                // receives those offset coordinates.
                OffsetWithVector(smxNode, Import.OffsetVector, ref point3DXYZ);

                int nodeObjectNumber;
                // A requested number is used only when it is positive and not yet mapped. For
                // example, if SMX nodes 12 and 13 both request number 5, node 12 is added as 5 and
                // mapped, so node 13 falls through to EnsureNodeExist at its own coordinates.
                if (rsaNumber > 0 && !Import.SessionData.NodesIdMap.ByNativeId.ContainsKey(rsaNumber))
                {
                    nodeObjectNumber = rsaNumber;
                    cache.AddNode(rsaNumber, point3DXYZ[0], point3DXYZ[1], point3DXYZ[2]);
                    CacheNumbers.Add(nodeObjectNumber);
                }
                else
                {
                    nodeObjectNumber = cache.EnsureNodeExist(point3DXYZ[0], point3DXYZ[1], point3DXYZ[2]);
                    CacheNumbers.Add(nodeObjectNumber);
                }

                // Only the first SMX node that lands on a given Robot number is mapped; later SMX
                // nodes resolving to the same Robot node still get the Robot id tag below but no
                // map entry.
                if (!Import.SessionData.NodesIdMap.ByNativeId.ContainsKey(nodeObjectNumber))
                {
                    Import.SessionData.NodesIdMap.AddMap(smxNodeId, nodeObjectNumber);
                }

                ExternalSmxParams.SetSmxRobotId(smxNode, GenerateNodeRobotId(nodeObjectNumber));
                return nodeObjectNumber;
            }
        }
        /// <summary>
        /// Encodes a node number as "n:" followed by the number, for example 17 becomes "n:17".
        /// </summary>
        public static string GenerateNodeRobotId(int rsaNodeNumber)
        {
            return "n:" + rsaNodeNumber;
        }
        /// <summary>
        /// Returns null for null input, for anything that does not split on ':' into exactly two
        /// parts, or when the second part is not an integer. The prefix is not checked, so "n:17"
        /// and "x:17" both give 17, while "n:1:2" and "n:abc" give null.
        /// </summary>
        public static int? DecodeNodeNumberFormRobotId(string robotId)
        {
            if (robotId == null)
                return null;
            string[] robotIds = robotId.Split(':');
            int decodedNodeNumber;
            if (robotIds.Length == 2 &&
                int.TryParse(robotIds[1], out decodedNodeNumber))
                return decodedNodeNumber;
            return null;
        }
        /// <summary>
        /// The SMX node is found or created by the Robot node's coordinates and then tagged with
        /// that node's number.
        /// </summary>
        internal Node EnsureSmxNode(SMXModel smxModel, RobotNode rsaNode)
        {
            Node smxNode = smxModel.EnsureNode(Node2Point3D(rsaNode));
            ExternalSmxParams.SetSmxRobotId(smxNode, GenerateNodeRobotId(rsaNode.Number));
            return smxNode;
        }
        internal void ExportNodesToSmx()
        {
            SessionData sessionData = Export.SessionData;
            Model smxModel = Export.SmxOutput;

            // Nodes are kept when the export mode is ExportAll or when their number appears in
            // NodesSelection.
            List<RobotNode> rsaNodes = RobotCollection2Enumerable<RobotOM.RobotNode>(Export.Structure.Nodes.GetAll()).Where(nodeRsa =>
                (Export.Settings.SelectionMode == ExportSettings.ExportSelectionMode.ExportAll || Export.Settings.NodesSelection.Contains(nodeRsa.Number))
            ).ToList();
            MessageStartElementsProcess(typeof(Node), rsaNodes.Count);

            foreach (RobotNode rsaNode in rsaNodes)
            {
                // Performs the same steps as EnsureSmxNode inline; no per-node progress message is
                // sent, only the start and end messages.
                ExternalSmxParams.SetSmxRobotId(smxModel.Data.EnsureNode(Node2Point3D(rsaNode)), GenerateNodeRobotId(rsaNode.Number));
            }
            MessageEndElementsProcess(typeof(Node));
        }
    }
}
