/*
 * Shrinks a structural model in place to its selected elements and whatever they still reference.
 * ReduceModelToSelection can first add supports where selected bars and panels meet unselected
 * ones. It then deletes unselected bars, panels, loads and supports, and drops rigid links, nodes,
 * sections, panel sections, support types and materials that nothing left points to. Last, it
 * clears every Selected flag. Each pruning step reads the collections already trimmed by the steps
 * before it, so the call order inside ReduceModelToSelection carries the logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using Autodesk.SMX.Tools.BoundaryCondition;

namespace Autodesk.SMX.Tools.Analyzer
{
    public class ModelAnalyzer
    {
        public static void ReduceModelToSelection(SMXModel model, bool detectSupports)
        {
            // Detection must run before anything is deleted. It needs the unselected neighbours as
            // boundaries, and it marks the supports it creates as selected so the next step keeps
            // them.
            if(detectSupports)
            {
                var boundaryConditionDetector = new BoundaryConditionDetector();
                boundaryConditionDetector.DetectSupports(model);
            }

            // Order matters from here on. Nodes count as used only after the elements and rigid
            // links referring to them are gone. Materials are pruned after panel sections, so a
            // material used only by a dropped panel section is also removed.
            RemoveUnSelectedElements(model);
            RemoveNotUsedRigidLinks(model);
            RemoveNotUsedNodes(model);
            RemoveNotUsedTypes(model);
            RemoveNotUsedMaterials(model);
            // Runs last so that no element leaves this method still flagged as selected, including
            // supports just created by detection.
            ClearSelectedFlag(model);
        }
        
        private static void RemoveUnSelectedElements(SMXModel model)
        {
            // Ids are materialised with ToList before each Remove call, so the collection being
            // filtered is not enumerated while it changes.
            model.RemoveBars(model.Bars.Where(o => !o.Selected).Select(o => o.Id).ToList());
            model.RemovePanels(model.Panels.Where(o => !o.Selected).Select(o => o.Id).ToList());

            model.RemoveLoads(model.Loads.Where(o => !o.Selected).Select(o => o.Id).ToList());

            model.RemovePointSupports(model.PointSupports.Where(o => !o.Selected).Select(o => o.Id).ToList());
            model.RemoveLineSupports(model.LineSupports.Where(o => !o.Selected).Select(o => o.Id).ToList());
            model.RemoveAreaSupports(model.AreaSupports.Where(o => !o.Selected).Select(o => o.Id).ToList());
        }

        private static void RemoveNotUsedRigidLinks(SMXModel model)
        {
            var rigidLinksToRemove = new List<int>();
            foreach (var rl in model.RigidLinks)
            {
                // A link with no Hosts attribute (null) is always kept. A link whose list is
                // empty, or whose ids match no remaining bar, is removed. Example: Hosts [5, 9]
                // with only bar 9 left keeps the link; with neither left it goes.
                var hostPositions = rl.GetSmxAttributeListInt("Hosts");
                if(hostPositions != null)
                {
                    bool hostExists = false;
                    foreach(var hostPos in hostPositions)
                    {
                        if(model.BarsById.ContainsKey(hostPos))
                        {
                            hostExists = true;
                            break;
                        }
                    }

                    if(!hostExists)
                    {
                        rigidLinksToRemove.Add(rl.Id);
                    }
                }
            }
            
            // Ids are collected first and removed after the loop, because model.RigidLinks is
            // being enumerated.
            model.RemoveRigidLinks(rigidLinksToRemove);
        }

        private static void RemoveNotUsedNodes(SMXModel model)
        {
            // The used set is rebuilt from the trimmed model, so any node reached only through a
            // deleted bar, panel, load, support or rigid link drops out.
            var nodesInUse = GetUsedNodes(model);
                       
            var nodesToRemove = new List<int>();
            foreach (var node in model.Nodes)
            {
                if (!nodesInUse.Contains(node.Id))
                    nodesToRemove.Add(node.Id);
            }
            model.RemoveNodes(nodesToRemove);
        }

        /// <summary>
        /// Unions every node id referenced by the remaining bars, panels, loads, supports and rigid
        /// links; the HashSet absorbs ids shared between elements.
        /// </summary>
        private static HashSet<int> GetUsedNodes(SMXModel model)
        {
            var nodesInUse = new HashSet<int>();

            GetUsedNodesBars(model, nodesInUse);
            GetUsedNodesPanels(model, nodesInUse);
            GetUsedNodesLoads(model, nodesInUse);
            GetUsedNodesSupports(model, nodesInUse);
            GetUsedNodesRigidLinks(model, nodesInUse);

            return nodesInUse;
        }

        private static void GetUsedNodesRigidLinks(SMXModel model, HashSet<int> nodesInUse)
        {
            foreach(var rl in model.RigidLinks)
            {
                nodesInUse.Add(rl.StartNode);
                nodesInUse.Add(rl.EndNode);
            }
        }

        private static void GetUsedNodesSupports(SMXModel model, HashSet<int> nodesInUse)
        {
            foreach (var supp in model.PointSupports)
            {
                nodesInUse.Add(supp.Node);
            }

            foreach (var supp in model.LineSupports)
            {
                foreach (var n in supp.Nodes)
                {
                    nodesInUse.Add(n);
                }
            }

            foreach (var supp in model.AreaSupports)
            {
                // Area supports are tracked through their contour with tessellation, the same form
                // used below for area loads and panel holes.
                foreach (var n in supp.Contour.GetNodesWithTessellation())
                {
                    nodesInUse.Add(n);
                }
            }
        }

        private static void GetUsedNodesLoads(SMXModel model, HashSet<int> nodesInUse)
        {
            foreach (var load in model.Loads)
            {
                // Only PointLoad, LineLoad and AreaLoad contribute nodes; a load of any other type
                // keeps none of its nodes alive.
                if (load is PointLoad)
                {
                    var pointLoad = load as PointLoad;
                    nodesInUse.Add(pointLoad.Node);
                }
                else if (load is LineLoad)
                {
                    var lineLoad = load as LineLoad;
                    foreach (var n in lineLoad.Nodes)
                    {
                        nodesInUse.Add(n);
                    }
                }
                else if (load is AreaLoad)
                {
                    var areaLoad = load as AreaLoad;
                    foreach (var n in areaLoad.Contour.GetNodesWithTessellation())
                    {
                        nodesInUse.Add(n);
                    }

                    // Besides its contour, an area load keeps its three separate node ids, so
                    // these survive even if no contour uses them.
                    nodesInUse.Add(areaLoad.Node1Id);
                    nodesInUse.Add(areaLoad.Node2Id);
                    nodesInUse.Add(areaLoad.Node3Id);
                }
            }
        }

        private static void GetUsedNodesPanels(SMXModel model, HashSet<int> nodesInUse)
        {
            foreach (var panel in model.Panels)
            {
                // The face nodes are copied into a list so each hole's nodes can be appended
                // before the whole set is merged.
                var nodes = panel.GetAllFacesNodesWithTessallation().ToList();

                foreach (var hole in panel.Holes)
                {
                    nodes.AddRange(hole.GetNodesWithTessellation().ToList());
                }

                nodes.ForEach(o => nodesInUse.Add(o));
            }
        }

        private static void GetUsedNodesBars(SMXModel model, HashSet<int> nodesInUse)
        {
            foreach (var bar in model.Bars)
            {
                bar.GetAllNodesWithTessallation().ToList().ForEach(o => nodesInUse.Add(o));

                // Neutral node ids of zero or below are treated as unset and are not added.
                if (bar.StartNeutralNode > 0)
                    nodesInUse.Add(bar.StartNeutralNode);
                if (bar.EndNeutralNode > 0)
                    nodesInUse.Add(bar.EndNeutralNode);
            }
        }

        /// <summary>
        /// Sections and support types are pruned only by the elements that reference them;
        /// materials are handled separately afterwards.
        /// </summary>
        private static void RemoveNotUsedTypes(SMXModel model)
        {
            RemoveNotUsedSections(model);
            RemoveNotUsedPanelSections(model);

            RemoveNotUsedPointSupportTypes(model);
            RemoveNotUsedLineSupportTypes(model);
            RemoveNotUsedAreaSupportTypes(model);
        }

        /// <summary>
        /// Returns the ids in elements that are absent from usedIds. Each item is cast to Element
        /// to read its Id, so T must derive from Element. Example: usedIds {1, 3} over sections 1,
        /// 2, 3 returns {2}.
        /// </summary>
        private static HashSet<int> GetNotUsedIds<T>(HashSet<int> usedIds, System.Collections.ObjectModel.ObservableCollection<T> elements)
        {
            var idsToBeDeleted = new HashSet<int>();
            foreach (var e in elements)
            {
                var elem = e as Element;

                if (!usedIds.Contains(elem.Id))
                    idsToBeDeleted.Add(elem.Id);
            }
            return idsToBeDeleted;
        }

        private static void RemoveNotUsedSections(SMXModel model)
        {
            HashSet<int> usedIds = new HashSet<int>();
            foreach (var bar in model.Bars)
                usedIds.Add(bar.SectionId);

            var idsToBeDeleted = GetNotUsedIds<Section>(usedIds, model.Sections);
            model.RemoveSections(idsToBeDeleted);
        }

        private static void RemoveNotUsedPanelSections(SMXModel model)
        {
            HashSet<int> usedIds = new HashSet<int>();
            foreach (var panel in model.Panels)
                usedIds.Add(panel.PanelSectionId);

            var idsToBeDeleted = GetNotUsedIds<PanelSection>(usedIds, model.PanelSections);
            model.RemovePanelSections(idsToBeDeleted);
        }

        private static void RemoveNotUsedMaterials(SMXModel model)
        {
            // Material ids come from the bars and from the panel sections still present after
            // RemoveNotUsedTypes, not from panels directly.
            HashSet<int> usedIds = new HashSet<int>();
            foreach (var bar in model.Bars)
                usedIds.Add(bar.MaterialId);

            foreach (var section in model.PanelSections)
                usedIds.Add(section.MaterialId);

            var idsToBeDeleted = GetNotUsedIds<Material>(usedIds, model.Materials);
            model.RemoveMaterials(idsToBeDeleted);
        }

        private static void RemoveNotUsedPointSupportTypes(SMXModel model)
        {
            HashSet<int> usedIds = new HashSet<int>();
            foreach (var elem in model.PointSupports)
                usedIds.Add(elem.PointSupportTypeId);

            var idsToBeDeleted = GetNotUsedIds<PointSupportType>(usedIds, model.PointSupportTypes);
            model.RemovePointSupportTypes(idsToBeDeleted);
        }

        private static void RemoveNotUsedLineSupportTypes(SMXModel model)
        {
            HashSet<int> usedIds = new HashSet<int>();
            foreach (var elem in model.LineSupports)
                usedIds.Add(elem.LineSupportTypeId);

            var idsToBeDeleted = GetNotUsedIds<LineSupportType>(usedIds, model.LineSupportTypes);
            model.RemoveLineSupportTypes(idsToBeDeleted);
        }

        private static void RemoveNotUsedAreaSupportTypes(SMXModel model)
        {
            HashSet<int> usedIds = new HashSet<int>();
            foreach (var elem in model.AreaSupports)
                usedIds.Add(elem.AreaSupportTypeId);

            var idsToBeDeleted = GetNotUsedIds<AreaSupportType>(usedIds, model.AreaSupportTypes);
            model.RemoveAreaSupportTypes(idsToBeDeleted);
        }

        private static void ClearSelectedFlag(SMXModel model)
        {
            foreach (var item in model.Bars)
                item.Selected = false;
            foreach (var item in model.Panels)
                item.Selected = false;

            foreach (var item in model.Loads)
                item.Selected = false;

            foreach (var item in model.PointSupports)
                item.Selected = false;
            foreach (var item in model.LineSupports)
                item.Selected = false;
            foreach (var item in model.AreaSupports)
                item.Selected = false;
        }
    }
}
