/*
 * Adds point and line supports to a model wherever a selected bar or panel touches an unselected
 * one, treating the unselected element as the boundary. DetectSupports stores the model, then
 * checks every selected bar and afterwards every selected panel against the bars and panels whose
 * boxes intersect its own. Each pair is routed by geometry (crossing points, shared edges,
 * coplanar overlap) into points or segments. AddEdgesSupport and the Add*Support helpers turn
 * these into new nodes and supports marked selected.
 */
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Autodesk.SMX.Tools.BoundaryCondition
{
   internal class BoundaryConditionDetector
    {
        SMXModel _Model;
        /// <summary>
        /// Cache of PanelGeometry keyed by panel id, filled by GetPanelGeometry. Entries are never
        /// refreshed, so a reused detector sees each panel as it was when first analysed.
        /// </summary>
        Dictionary<int, PanelGeometry> _Panels;
        public BoundaryConditionDetector()
        {
            _Panels = new Dictionary<int, PanelGeometry>();
        }

        /// <summary>
        /// Every private helper reads _Model, which is set only here. Bars are analysed before
        /// panels, so supports created for bars already exist when panels are checked.
        /// </summary>
        public void DetectSupports(SMXModel model)
        {
            _Model = model;
            AnalyzeBars();
            AnalyzePanels();
        }
        private void RemoveUnselectedElements()
        {
            IEnumerable<int> barIDsToRemove = _Model.Bars.Where(o => !o.Selected).Select(o => o.Id).ToList();
            _Model.RemoveBars(barIDsToRemove);

            IEnumerable<int> panelIDsToRemove = _Model.Panels.Where(o => !o.Selected).Select(o => o.Id).ToList();
            _Model.RemovePanels(panelIDsToRemove);
        }

        private void AnalyzeBars()
        {
            foreach (var bar in _Model.Bars)
            {
                if (bar.Selected)
                { 
                    AnalyzeBarSupports(bar);
                }
            }
        }

        private void AnalyzeBarSupports(Bar bar)
        {
            var bbox = bar.GetBox3D(_Model);
            
            var neightborBars = _Model.GetElementsIntersectBox<Bar>(bar.GetBox3D(_Model));
            foreach (var neightborBar in neightborBars)
            {
                // Selected neighbours are skipped because only elements outside the selection can
                // act as supports; this also excludes the bar itself, which is selected.
                if (neightborBar.Selected)
                    continue;

                AnalyzeBarSupportedByBar(bar, neightborBar);
            }
            var neightborPanels = _Model.GetElementsIntersectBox<Panel>(bar.GetBox3D(_Model));
            foreach (var neightborPanel in neightborPanels)
            {
                if (neightborPanel.Selected)
                    continue;

                AnalyzeBarSupportedByPanel(bar, neightborPanel);
            }
        }

        private void AnalyzePanels()
        {
            foreach (var panel in _Model.Panels)
            {
                if (panel.Selected)
                {
                    AnalyzePanelSupports(panel);
                }
            }
        }
        private void AnalyzePanelSupports(Panel panel)
        {
            var neightborPanels = _Model.GetElementsIntersectBox<Panel>(panel.GetBox3D(_Model));
            foreach (var neightborPanel in neightborPanels)
            {
                if (neightborPanel.Selected)
                    continue;

                AnalyzePanelSupportedByPanel(panel, neightborPanel);
            }

            var neightborBars = _Model.GetElementsIntersectBox<Bar>(panel.GetBox3D(_Model));
            foreach (var neightborBar in neightborBars)
            {
                if (neightborBar.Selected)
                    continue;

                AnalyzePanelSupportedByBar(panel, neightborBar);
            }
        }

        /// <summary>
        /// Returns the cached geometry, or builds and stores it, so a panel met both as a supported
        /// element and as a boundary is built once.
        /// </summary>
        private PanelGeometry GetPanelGeometry(Panel panel)
        {
            if (_Panels.ContainsKey(panel.Id))
                return _Panels[panel.Id];

            var pg = new PanelGeometry(panel, _Model);
            _Panels.Add(panel.Id, pg);

            return pg;
        }

        /// <summary>
        /// Snaps the position to an existing or new node via EnsureNode, then adds a point support
        /// with id -1 and origin FromSelfWeight. Marking it selected lets ReduceModelToSelection
        /// keep it. The boundary element's external data is copied when one is given.
        /// </summary>
        private void AddPointSupport(double[] node, Element elem)
        {
            //get or create a node near given position
            var n = _Model.EnsureNode(new Point3D(node.X(), node.Y(), node.Z()));

            var supp = _Model.AddPointSupport(-1, n.Id, BoundaryConditionOrigin.FromSelfWeight);
            supp.Selected = true;
            if (elem != null)
                supp.CopyExternalDataFrom(elem, false);
        }

        private void AddLineSupport(double[] node1, double[] node2, Element elem)
        {
            //get or create a node near given position
            var n1 = _Model.EnsureNode(new Point3D(node1.X(), node1.Y(), node1.Z()));
            var n2 = _Model.EnsureNode(new Point3D(node2.X(), node2.Y(), node2.Z()));
            
            // Same as AddPointSupport, but for a two-node line support between the snapped end
            // nodes.
            var supp = _Model.AddLineSupport(-1, new List<int> { n1.Id, n2.Id }, BoundaryConditionOrigin.FromSelfWeight);
            supp.Selected = true;
            if (elem != null)
                supp.CopyExternalDataFrom(elem, false);
        }

        /// <summary>
        /// Crossing points become point supports, skipping any point that IsPointOnList finds
        /// already recorded for this pair. Shared edges are looked for only when the two bars do
        /// not cross, and degenerate edges may then also become point supports.
        /// </summary>
        private void AnalyzeBarSupportedByBar(Bar bar, Bar boundaryCandidate)
        {
            var intersects = Geometry.GetIntersectionsWithContour3D(bar.GetAllNodesWithTessallation(),
                boundaryCandidate.GetAllNodesWithTessallation(), false, false, _Model);
            if (intersects.Count > 0)
            {
                List<double[]> foundSupportedPoints = new List<double[]>();
                foreach (var pt in intersects)
                {
                    if (!GeometryModelSMX.IsPointOnList(pt, foundSupportedPoints))
                    {
                        AddPointSupport(pt, boundaryCandidate);
                        foundSupportedPoints.Add(pt);    
                    }
                }
            }
            else  //if no intersections, see if any edge of bar is on edge of boundaryCandidate
            {
                var barContour = Geometry.GetDoubleArray(bar.GetAllNodesWithTessallation().ToList(), _Model);
                var boundaryContour = Geometry.GetDoubleArray(boundaryCandidate.GetAllNodesWithTessallation().ToList(), _Model);
                var edges = GeometryModelSMX.GetCommonEdges(barContour, boundaryContour, false, false);
                if (edges.Count > 0)
                {
                    AddEdgesSupport(edges, true, boundaryCandidate);
                }
            }
        }

        /// <summary>
        /// Three cases. A bar lying in the panel's plane gets the in-plane overlap segments. A bar
        /// off the plane of a flat panel gets point supports where it crosses the panel's outer
        /// edge. For a panel that is not flat, only shared edges count, and zero-length ones are
        /// dropped.
        /// </summary>
        private void AnalyzeBarSupportedByPanel(Bar bar, Panel boundaryCandidate)
        {
            var boundaryCandidatePg = GetPanelGeometry(boundaryCandidate);
            var arrBar = Geometry.GetDoubleArray(bar.GetAllNodesWithTessallation().ToList(), _Model);

            if (boundaryCandidatePg.IsContourOnPlane(arrBar))
            {
                var intersections = boundaryCandidatePg.GetIntersectionWithContourInSamePlane(arrBar, false);
                AddEdgesSupport(intersections, true, boundaryCandidate);
            }
            else
            {
                if (boundaryCandidatePg.IsFlat)
                {
                    boundaryCandidatePg.GetIntersectionWithExternalEdge(arrBar).ForEach(pt => AddPointSupport(pt, boundaryCandidate));
                }
                else //not flat but can have intersections
                {
                    var intersections = boundaryCandidatePg.GetCommonEdges(arrBar, false);
                    AddEdgesSupport(intersections, false, boundaryCandidate);
                }
            }
        }       

        /// <summary>
        /// Delegates to the bar-by-panel check, passing the unselected bar as the bar and this
        /// selected panel as the boundary. The same geometric cases apply, and new supports copy
        /// external data from this panel.
        /// </summary>
        private void AnalyzePanelSupportedByBar(Panel panel, Bar boundaryCandidate)
        {
            AnalyzeBarSupportedByPanel(boundaryCandidate, panel);
        }

        /// <summary>
        /// Only a flat boundary panel is considered; a non-flat one yields no supports. Parallel
        /// panels produce supports only when coplanar, from their in-plane overlap. A non-parallel
        /// flat panel gives intersection segments whose degenerate pieces may become points;
        /// otherwise shared edges are used.
        /// </summary>
        private void AnalyzePanelSupportedByPanel(Panel panel, Panel boundaryCandidate)
        {
            var supportedPanelGeometry = GetPanelGeometry(panel);
            var boundaryCandidatePg = GetPanelGeometry(boundaryCandidate);
                                    
            if (boundaryCandidatePg.IsFlat)
            {
                if (supportedPanelGeometry.IsPanelParallel(boundaryCandidatePg))
                {
                    if (supportedPanelGeometry.IsPanelCoplanar(boundaryCandidatePg))
                    {
                        var edges = supportedPanelGeometry.GetIntersectionWithPanelInSamePlane(boundaryCandidatePg);
                        AddEdgesSupport(edges, false, boundaryCandidate);
                    }
                }
                else
                {
                    if (supportedPanelGeometry.IsFlat)
                    {
                        var edges = boundaryCandidatePg.GetIntersectionWithPanel(supportedPanelGeometry);
                        AddEdgesSupport(edges, true, boundaryCandidate);
                    }
                    else
                    {
                        var edges = supportedPanelGeometry.GetCommonEdges(boundaryCandidatePg);
                        AddEdgesSupport(edges, false, boundaryCandidate);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only two-point segments and ignores any other point count. A segment with
        /// distinct ends becomes a line support. One whose ends are almost equal becomes a point
        /// support only when pointSupports is true. Example: [(0,0,0),(2,0,0)] gives a line
        /// support; [(1,1,0),(1,1,0)] gives a point support or nothing.
        /// </summary>
        private void AddEdgesSupport(List<List<double[]>> lines, bool pointSupports, Element elem)
        {
            if (lines.Count > 0)
            {
                foreach (var item in lines)
                {
                    if (item.Count == 2)
                    {
                        if (!REXGeometry.PointsAreAlmostEqual(item[0], item[1]))
                        {
                            AddLineSupport(item[0], item[1], elem);
                        }
                        else
                        {
                            if(pointSupports)
                                AddPointSupport(item[0], elem);
                        }
                    }
                }
            }
        }
    }   
}
