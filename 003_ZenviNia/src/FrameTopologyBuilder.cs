/*
 * Builds a graph of nodes and edges from a structural model's nodes and bars. It then walks the
 * closed loops of that graph to produce planar faces, meshes, outline curves, edge surfaces and
 * tributary nodal loads. BuildTopology fills TopologyNodes, indexed by node index, and sets
 * IsTopologyBuilt; the loop-collecting methods build the graph on demand, call ResetNodeStates,
 * and mark each edge entry's cqo state as Found while walking so that a loop already walked is not
 * started again. CreatePlanarFaces fills BoundaryNodes, marks rejected loops with NodeState.Remove
 * and stores face centroids in cqq. ComputeNodeWeights needs that boundary list, and
 * CalculateTributaryLoads runs CreatePlanarFaces itself and leaves in cqk the direction that
 * GetNodeOffsetPoints reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Elements;
using G=ZenviNia.Geometry;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.Models;

/// <summary>
/// Holds the graph, the options that steer loop walking and the results left on the nodes; callers
/// and PromptOptions read and set the fields directly.
/// </summary>
internal class FrameTopologyBuilder
{ internal Polyline Outline=null;
  /// <summary>
  /// Optional curve picked in PromptOptions; when present, CalculateTributaryLoads moves the
  /// boundary points of each tributary polygon to their closest points on it.
  /// </summary>
  internal Curve GuideCurve=null;
  /// <summary>
  /// Indexed by node index, so entries for missing indices stay null and every loop below checks
  /// for null; BuildTopology and BuildNodePlanes each replace it with a new array.
  /// </summary>
  internal StructureArray<AnalysisNode> TopologyNodes = new StructureArray<AnalysisNode>(null, 0);
  /// <summary>
  /// Filled by CreatePlanarFaces with the nodes of the loops it rejects; it is appended to there
  /// and not cleared, and ComputeNodeWeights measures distances to these nodes.
  /// </summary>
  internal List<AnalysisNode> BoundaryNodes = new List<AnalysisNode>();
  internal AnalysisNode AnchorNode = null;
  internal int BaseIndex = 0;
  internal StructureAnalysisModel Model;
  /// <summary>
  /// When false, BuildTopology skips every bar whose crp flag is set.
  /// </summary>
  internal bool IncludeAllBars = false;
  internal Plane WorkPlane;
  /// <summary>
  /// Set only at the end of BuildTopology; the collecting methods test it so the graph is built the
  /// first time it is needed.
  /// </summary>
  internal bool IsTopologyBuilt = false;

  /// <summary>
  /// When set, PromptOptions asks the user to pick two node points.
  /// </summary>
  internal bool UseNodePick;
  internal bool UseCurveGuide = false;
  /// <summary>
  /// When set, BuildTopology joins the ends of open chains before its final pass.
  /// </summary>
  internal bool EnableMerge;
  /// <summary>
  /// Largest number of edges a walked loop may have to be emitted; the constructors set it from an
  /// int, and CloseOpenChain also uses it to cap its chain walk.
  /// </summary>
  internal double MaxLoopLength;
  /// <summary>
  /// Starts from the shared CAD scale factor and can be changed by the user in PromptOptions.
  /// </summary>
  internal double ScaleToCad = 1.0*ZenviNia.GGRhino.GGRhino.mScaleToCAD;
  /// <summary>
  /// Works on the given model directly; e sets IncludeAllBars, f builds the graph at once, g sets
  /// EnableMerge and h becomes MaxLoopLength.
  /// </summary>
  internal FrameTopologyBuilder(StructureAnalysisModel d, bool e, bool f, bool g, int h)
  { Model = d;
    IncludeAllBars = e;
    EnableMerge = g;
    MaxLoopLength = h;
    if (f)
      BuildTopology();
  }
  /// <summary>
  /// Builds a separate model holding only the listed beams: each beam's bar is looked up by ID in
  /// the source model and a new RobotBar is made from it, and the nodes at its first two node
  /// indices are added from the source when this model has none at that index.
  /// </summary>
  internal FrameTopologyBuilder(List<IStructBeam> a, StructureAnalysisModel b, bool e, bool f, bool g, int h)
  { Model = new StructureAnalysisModel(b.Data.PointTolerance);
    IncludeAllBars = e;
    MaxLoopLength = h;
    EnableMerge = g;
    for(int i =0; i < a.Count; i++)
    { RobotBar r = b.Data.Bars[a[i].ID];
      r = new RobotBar(r);
      int index = r.NodeIndices[0];
      if (Model.Data.RobotNodes[index] == null)
      { ROBOTNode bb = new ROBOTNode(b.Data.RobotNodes[index]);
        Model.Data.RobotNodes.Add(bb);
      }
      index = r.NodeIndices[1];
      if (Model.Data.RobotNodes[index] == null)
      { ROBOTNode bb = new ROBOTNode(b.Data.RobotNodes[index]);
        Model.Data.RobotNodes.Add(bb);
      }
      Model.Data.Bars.Add(r);
    }
    if (f)
      BuildTopology();
  }
  /// <summary>
  /// Asks for the CAD scale and two toggles, then optionally a guide curve and two picked nodes,
  /// and on every path ends by rebuilding the graph.
  /// </summary>
  internal void PromptOptions()
  { OptionDouble ab = new OptionDouble(ScaleToCad);
    GetOption go = new GetOption();
    int optOffset = go.AddOptionDouble(StringTable.qtp(21047), ref ab);

    OptionToggle optCurve = new OptionToggle(UseCurveGuide, StringTable.qtp(21226), StringTable.qtp(21237));
    OptionToggle optPt = new OptionToggle(UseNodePick, StringTable.qtp(21169), StringTable.qtp(21175));
    int optCurveIndex = go.AddOptionToggle(StringTable.qtp(21183), ref optCurve);
    int optPtIndex = go.AddOptionToggle(StringTable.qtp(21169), ref optPt);
    // Each option click returns GetResult.Option and the prompt is shown again; any other result,
    // cancel included, ends the loop and the option values are read as they stand.
    GetResult rc = go.Get();
    while(rc == GetResult.Option)
      rc = go.Get();
    UseCurveGuide = optCurve.CurrentValue;
    UseNodePick = optPt.CurrentValue;
    ScaleToCad = ab.CurrentValue;
    if(UseCurveGuide)
    { GetObject go1 = new GetObject();
      go1.DisablePreSelect();
      go1.SetCommandPrompt(StringTable.qtp(20809));
      go1.GeometryFilter = ObjectType.Curve;
      go1.Get();
      // If the curve pick fails or is cancelled, GuideCurve keeps its previous value.
      if(go1.CommandResult() == Rhino.Commands.Result.Success)
        GuideCurve = go1.Object(0).Curve();
    }

    List<int> ider = new List<int>();
    if(UseNodePick)
    { GetObject go1 = new GetObject();
      go1.SetCommandPrompt(StringTable.qtp(20842));
      go1.GeometryFilter = ObjectType.Point;
      if (go1.Get() != GetResult.Object)
      { BuildTopology();
        return;
      }
      // Assumes the picked point carries the element key; a cancelled pick builds the topology
      // without node picks.
      string id = go1.Object(0).Object().Attributes.GetUserString(StructureAnalysisModel.ElementKey);
      ROBOTNode n = ROBOTNode.Parse(Model, id);
      ider.Add(n.ID);

      // Preselection is turned off only before the second pick, so the first pick can use a point
      // that is already selected.
      go1.DisablePreSelect();
      go1.SetCommandPrompt(StringTable.qtp(20745));
      if (go1.Get() != GetResult.Object)
      { BuildTopology();
        return;
      }
      id = go1.Object(0).Object().Attributes.GetUserString(StructureAnalysisModel.ElementKey);
      n = ROBOTNode.Parse(Model, id);
      ider.Add(n.ID);
    }
    BuildTopology();
  }
  /// <summary>
  /// Rebuilds the graph from scratch: one AnalysisNode per existing model node, then a two-way cqx
  /// link for each accepted bar, then optional closing of open chains and a spread over connected
  /// groups through cqy.
  /// </summary>
  private bool BuildTopology()
  { int nVert = Model.Data.RobotNodes.Last;

    // Sized to the highest node index plus one, so a node index can be used directly as the array
    // index.
    TopologyNodes = new StructureArray<AnalysisNode>(null, nVert + 1);
    for(int i = 0; i <= nVert; i++)
    { StructNode bb = Model.Data.RobotNodes[i];
      if (bb != null)
        TopologyNodes[i] = new AnalysisNode(bb.ID, bb.ModelPoint);
    }

    int nBeam = Model.Data.Bars.Last;
    // Bars are read from index 1, while nodes were read from index 0.
    for(int i = 1; i <= nBeam; i++)
    { StructElem bar = Model.Data.Bars[i];
      if(bar != null)
      { if((!bar.crp) || (IncludeAllBars))
        { int j;
          // For a straight bar j is 1, so only NodeIndices[0] and NodeIndices[1] are linked below.
          if (!bar.IsCurve())
          { j = 1;
          }
          else
          { for (j = 0; j < bar.NodeIndices.Length - 1; j++)
            { AnalysisNode n0 = TopologyNodes[bar.NodeIndices[j]];
              AnalysisNode n1 = TopologyNodes[bar.NodeIndices[j + 1]];
              if (n0 != null && n1 != null)
              { n0.cqx(n1, bar.ID);
                n1.cqx(n0, bar.ID);
              }
            }
          }
          AnalysisNode from = TopologyNodes[bar.NodeIndices[0]];
          AnalysisNode to = TopologyNodes[bar.NodeIndices[j]];
          // A link is skipped when either end has no node, so a bar that refers to a missing node
          // adds no edge.
          if (from != null && to != null)
          { from.cqx(to, bar.ID);
            to.cqx(from, bar.ID);
          }
        }
      }
    }

    nVert = TopologyNodes.Last;

    List<int> err = new List<int>();
    List<int> fromMem = null;
    string m = "";
    // Merging first spreads from each node not flagged cqi through the index lists returned by
    // cqy, growing err until no new index appears, and then closes open chains.
    if (EnableMerge)
    { for (int i = 0; i <= nVert; i++)
      { AnalysisNode ant = TopologyNodes[i];
        if (ant != null && !ant.cqi)
        { fromMem = ant.cqy();
          if (fromMem != null)
          { err.AddRange(fromMem);
            // err is read while it grows, so this loop also visits indices added during it; the
            // Contains test keeps each index in the list once.
            for (int j = 0; j < err.Count; j++)
            { ant = TopologyNodes[err[j]];
              if (ant != null && !ant.cqi)
              { fromMem = ant.cqy();
                if (fromMem != null)
                { for (int k = 0; k < fromMem.Count; k++)
                  { if (!err.Contains(fromMem[k]))
                      err.Add(fromMem[k]);
                  }
                }
              }
            }
          }
        }
      }
      m = "";
      for(int i = 0; i <= nVert; i++)
      { AnalysisNode ant = TopologyNodes[i];
        if(ant != null)
        { if (ant.cqh.Count == 1)
            m += CloseOpenChain(ant, 0);
          ant.cqi = false;
        }
      }
      m += StringTable.qtp(20972);
    }

    // The same spread runs again on the graph as it stands after any chain closing, and keeps
    // adding to the same err list.
    for (int i = 0; i <= nVert; i++)
    { AnalysisNode ant = TopologyNodes[i];
      if (ant != null && !ant.cqi)
      { fromMem = ant.cqy();
        if (fromMem != null)
        { err.AddRange(fromMem);
          for (int j = 0; j < err.Count; j++)
          { ant = TopologyNodes[err[j]];
            if (ant != null && !ant.cqi)
            { fromMem = ant.cqy();
              if (fromMem != null)
              { for (int k = 0; k < fromMem.Count; k++)
                { if (!err.Contains(fromMem[k]))
                    err.Add(fromMem[k]);
                }
              }
            }
          }
        }
      }
    }
    IsTopologyBuilt = true;
    return true;
  }
  /// <summary>
  /// Walks from a chain end along its only edge entry, taking at each node the entry that cra gives
  /// for the node just left, until it reaches a node with at most one entry or the step count
  /// passes MaxLoopLength.
  /// </summary>
  private string CloseOpenChain(AnalysisNode start, int indexPrev) // recursive function
  { string s ="";
    // i is the entry chosen at the first neighbour for the start node's crk, and next is the node
    // that entry leads to.
    int i = start.cqh[0].cre.cra(start.crk);
    int found = 1;
    AnalysisNode next = start.cqh[0].cre.cqh[i].cre;
    AnalysisNode mem = start.cqh[0].cre;

    while (next.cqh.Count > 1 && found <= MaxLoopLength)
    { found++;
      i = next.cra(mem.crk);
      mem = next;
      next = next.cqh[i].cre;
    }
    // Only a far end that differs from the start and was reached within the limit is joined.
    // Before that, the far end's own chain is closed first unless it is indexPrev; a positive
    // indexPrev is passed down unchanged, otherwise the start's crk is passed.
    if(next.crk != start.crk && found <= MaxLoopLength)
    { if (next.crk != indexPrev)
      { if(indexPrev > 0)
          s = CloseOpenChain(next, indexPrev);
        else
          s = CloseOpenChain(next, start.crk);
      }
      // The closing link carries bar ID 0 in both directions.
      start.cqx(next, 0);
      next.cqx(start, 0);
    }
    // cqj is set on every chain end passed in, whether or not a link was added; the returned text
    // lists the crk of each end visited, the innermost first.
    start.cqj = true;
    return s + start.crk.ToString() + StringTable.qtp(24186);
  }
  /// <summary>
  /// Turns every Found edge state back to Normal so a new walk can use each loop again; Remove
  /// states set by CreatePlanarFaces are kept, so rejected loops stay excluded. Index 0 is not
  /// visited.
  /// </summary>
  internal bool ResetNodeStates()
  { for(int i = 1; i <TopologyNodes.Last + 1; i++)
    { AnalysisNode e = TopologyNodes[i];
      if(e != null)
      { int nc = e.cqh.Count;
        for(int j = 0; j < nc; j++)
        { if (e.cqo[j] == NodeState.Found)
            e.cqo[j] = NodeState.Normal;
        }
      }
    }
    return true;
  }
  /// <summary>
  /// Linear scan for the node closest to pt, starting from the first non-null entry; on equal
  /// distances the lower index wins, and null is returned when no node exists.
  /// </summary>
  private AnalysisNode FindNearestNode(Point3d pt)
  { int num = TopologyNodes.Last + 1;
    int i = 0;
    while (i < num && TopologyNodes[i] == null)
      i++;
    if (i >= num)
      return null;
    AnalysisNode f = TopologyNodes[i];
    double d0 = pt.DistanceTo(f.ModelPoint);
    for(; i < num; i++)
    { AnalysisNode e1 = TopologyNodes[i];
      if(e1 != null)
      { double d = pt.DistanceTo(e1.ModelPoint);
        if(d < d0)
        { f = e1;
          d0 = d;
        }
      }
    }
    return f;
  }
  /// <summary>
  /// The same scan as FindNearestNode, run over BoundaryNodes; it returns null when that list is
  /// empty or holds only nulls.
  /// </summary>
  private AnalysisNode FindNearestBoundaryNode(Point3d pt)
  { int num = BoundaryNodes.Count;
    int i = 0;
    while (i < num && BoundaryNodes[i] == null)
      i++;
    if (i >= num)
      return null;
    AnalysisNode f = BoundaryNodes[i];
    double d0 = pt.DistanceTo(f.ModelPoint);
    for (; i < num; i++)
    { AnalysisNode e1 = BoundaryNodes[i];
      if(e1 != null)
      { double d = pt.DistanceTo(e1.ModelPoint);
        if(d < d0)
        { f = e1;
          d0 = d;
        }
      }
    }
    return f;
  }
        /// <summary>
        /// Walks every loop once and turns each loop of 2 up to MaxLoopLength edges into a planar
        /// Brep; the other loops are marked Remove and their nodes are recorded as boundary nodes.
        /// </summary>
        internal List<Brep> CreatePlanarFaces(double tol)
        { if (!IsTopologyBuilt)
                BuildTopology();
            List<Brep> v = new List<Brep>();
            ResetNodeStates();
            int num = TopologyNodes.Last + 1;
            for (int iNode = 1; iNode < num; iNode++)
            {
                AnalysisNode aNode = TopologyNodes[iNode];
                if (aNode != null)
                {
                    int num1 = aNode.cqh.Count, jMem;
                    // Nodes with a single edge entry are not used as loop starts, though a loop
                    // started elsewhere may pass through them.
                    if (num1 == 1)
                        continue;
                    for (int i = 0; i < num1; i++)
                    {
                        // Each edge entry starts at most one loop; entries already Found or Remove
                        // are skipped.
                        if (aNode.cqo[i] == NodeState.Normal)
                        {
                            List<AnalysisNode> nodes = new List<AnalysisNode>();
                            List<int> index = new List<int>();
                            List<Point3d> pts = new List<Point3d>();
                            AnalysisNode prev = aNode;
                            pts.Add(aNode.ModelPoint);
                            AnalysisNode next = aNode.cqh[i].cre;
                            aNode.cqo[i] = NodeState.Found;
                            int nNum = 1;
                            nodes.Add(aNode);
                            index.Add(i);
                            // The walk has no step limit and ends only when it returns to aNode;
                            // at each node cqz picks the next entry from the crk of the node just
                            // left. For a square of four nodes, nNum ends at 4.
                            while (next.crk != aNode.crk)
                            {
                                pts.Add(next.ModelPoint);
                                jMem = next.cqz(prev.crk);
                                next.cqo[jMem] = NodeState.Found;
                                nodes.Add(next);
                                index.Add(jMem);
                                prev = next;
                                next = next.cqh[jMem].cre;
                                nNum++;
                            }
                            // For a rejected loop, each visited entry becomes Remove, its node
                            // gets cqj set, and cqp[0] and cqp[1] receive the node's cyclic
                            // predecessor and successor in the loop, so the first node's
                            // predecessor is the last node.
                            if (nNum > MaxLoopLength || nNum < 2)
                            {
                                for (int j = 0; j < nodes.Count; j++)
                                { AnalysisNode e = nodes[j];
                                    e.cqo[index[j]] = NodeState.Remove;
                                    e.cqj = true;
                                    BoundaryNodes.Add(e);
                                    if (j > 0)
                                        e.cqp[0] = nodes[j - 1];
                                    else
                                        e.cqp[0] = nodes[nodes.Count - 1];
                                    if (j + 1 < nodes.Count)
                                        e.cqp[1] = nodes[j + 1];
                                    else
                                        e.cqp[1] = nodes[0];
                                }
                            }
                            else
                            {
                                // The start point is added again to close the polyline, and every
                                // point is then projected onto the best-fit plane so
                                // CreatePlanarBreps can accept a warped loop.
                                pts.Add(aNode.ModelPoint);
                                Plane bf = new Plane();
                                Plane.FitPlaneToPoints((IEnumerable<Point3d>)pts, out bf);
                                for (int k = 0; k < pts.Count; k++)
                                    pts[k] = bf.ClosestPoint(pts[k]);
                                Polyline pline = new Polyline(pts);
                                Brep[] breps = Brep.CreatePlanarBreps(new Rhino.Collections.CurveList(new Curve[] { new PolylineCurve(pline) }), tol);
                                // Only the first Brep is kept; its area centroid is stored in cqq
                                // at the entry each node used, and CalculateTributaryLoads later
                                // reads it as a corner of that node's tributary polygon.
                                if (breps != null)
                                {
                                    v.Add(breps[0]);
                                    AreaMassProperties mp = AreaMassProperties.Compute(breps[0]);
                                    Point3d cen = mp.Centroid;
                                    for (int j = 0; j < nodes.Count; j++)
                                        nodes[j].cqq[index[j]] = cen;
                                }
                            }
                        }
                    }
                }
            }
            return v;
        }
        /// <summary>
        /// Gives each node not flagged cqj its distance to the nearest boundary node, divides all
        /// values by the largest distance and squares the result; cqu then becomes the largest cqt
        /// among a node's neighbours. Distances of 3 and 6 give 0.25 and 1.
        /// </summary>
        internal bool ComputeNodeWeights()
  { int num = TopologyNodes.Last + 1;
    double d0 = 0.0;
    for(int i = 0; i < num; i++)
    { AnalysisNode e0 = TopologyNodes[i];
      if ((e0 != null) && (!e0.cqj))
      { Point3d pt0 = e0.ModelPoint;
        AnalysisNode e1 = FindNearestBoundaryNode(pt0);
        // With no boundary nodes there is nothing to measure against, so the method returns false.
        if (e1 == null)
          return false;
        Point3d pt1 = e1.ModelPoint;
        double d = pt1.DistanceTo(pt0);
        e0.cqt = d;
        if (d > d0)
          d0 = d;
      }
    }
    // If every distance is zero, the division below would be by zero, so that case also returns
    // false.
    if (d0 == 0d)
      return false;
    // The scaling covers every non-null node, including those flagged cqj, whose cqt was not set
    // in the first pass.
    for (int i = 0; i < num; i++)
    { AnalysisNode e0 = TopologyNodes[i];
      if (e0 != null)
      { e0.cqt = e0.cqt / d0;
        e0.cqt = e0.cqt * e0.cqt;
      }
    }
    for (int i = 0; i < num; i++)
    { AnalysisNode e0 = TopologyNodes[i];
      if(e0 != null)
      { int num1 = e0.cqh.Count;
        // cqu starts at 0, so a node with no neighbours keeps 0.
        e0.cqu = 0.0;
        for (int j = 0; j < num1; j++)
        { double d = e0.cqh[j].cre.cqt;
          if (d > e0.cqu)
            e0.cqu = d;
        }
      }
    }
    return true;
  }
  internal List<Curve> GetOutlineCurves(double tol)
  { return CollectLoopPolyCurves(tol);
  }
  /// <summary>
  /// Builds a mesh with one vertex per node and one or two faces per loop of 3 to 6 edges; loops of
  /// other lengths give no face, and MaxLoopLength is not applied here.
  /// </summary>
  internal Mesh BuildMesh(double tol)
  { Mesh msh = new Mesh();
    if (!IsTopologyBuilt)
      BuildTopology();
    ResetNodeStates();
    int num = TopologyNodes.Last + 1;
    // Maps each node index to its mesh vertex index, because null nodes leave gaps in the
    // numbering.
    int[] idOfNode = new int[num];
    for (int i = 1; i < num; i++)
    { AnalysisNode aNode = TopologyNodes[i];
      if (aNode != null)
      { idOfNode[i] = msh.Vertices.Count;
        msh.Vertices.Add(aNode.ModelPoint);
      }
    }
    double dist, dist0;
    Vector3d v0, v1;
    for (int i = 1; i < num; i++)
    { AnalysisNode aNode = TopologyNodes[i];
      if (aNode != null)
      { int num1 = aNode.cqh.Count;
        for (int eID = 0; eID < num1; eID++)
        { List<int> vtx = new List<int>();
          if (aNode.cqo[eID] == NodeState.Normal)
          { AnalysisNode prev = aNode;
            AnalysisEdge et0 = aNode.cqh[eID];
            AnalysisNode next = et0.cre;
            aNode.cqo[eID] = NodeState.Found;
            int num2 = 1;
            List<Point3d> pts = new List<Point3d>();
            pts.Add(aNode.ModelPoint);
            vtx.Add(idOfNode[aNode.crk]);
            // The same loop walk as in CreatePlanarFaces, but using cra; vtx and pts hold the
            // loop's vertices in walk order without repeating the start.
            while (next.crk != aNode.crk)
            { int jMem = next.cra(prev.crk);
              next.cqo[jMem] = NodeState.Found;
              vtx.Add(idOfNode[next.crk]);
              pts.Add(next.ModelPoint);
              prev = next;
              next = next.cqh[jMem].cre;
              num2++;
            }
            // A loop of three or four edges becomes one face, with its vertices in walk order.
            if (num2 == 4)
              msh.Faces.AddFace(vtx[0], vtx[1], vtx[2], vtx[3]);
            else if (num2 == 3)
              msh.Faces.AddFace(vtx[0], vtx[1], vtx[2]);
            else if (num2 == 5)
            { dist0 = pts[0].DistanceTo(pts[pts.Count - 1]);
              int minDist = 0;
              for (int i0 = 1; i0 < pts.Count; i0++)
              { dist = pts[i0].DistanceTo(pts[i0 - 1]);
                if (dist < dist0)
                { dist0 = dist;
                  minDist = i0;
                }
              }
              // The triangle always contains the shortest side and one vertex next to it: of the
              // two vertices beside that side, the one where the side subtends the larger angle is
              // used. For the side pts[4]-pts[0], a larger angle at pts[3] gives the triangle
              // 0-3-4, otherwise 0-1-4.
              if (minDist == 0)
              { v0 = pts[4] - pts[1];
                v1 = pts[0] - pts[1];
                dist = G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1);
                v0 = pts[4] - pts[3];
                v1 = pts[0] - pts[3];

                if (G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1) > dist)
                { msh.Faces.AddFace(vtx[0], vtx[3], vtx[4]);
                  msh.Faces.AddFace(vtx[0], vtx[1], vtx[2], vtx[3]);
                }
                else
                { msh.Faces.AddFace(vtx[0], vtx[1], vtx[4]);
                  msh.Faces.AddFace(vtx[1], vtx[2], vtx[3], vtx[4]);
                }
              }
              else if (minDist == 1)
              { v0 = pts[0] - pts[2];
                v1 = pts[1] - pts[2];
                dist = G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1);
                v0 = pts[0] - pts[4];
                v1 = pts[1] - pts[4];
                if (G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1) > dist)
                { msh.Faces.AddFace(vtx[1], vtx[4], vtx[0]);
                  msh.Faces.AddFace(vtx[1], vtx[2], vtx[3], vtx[4]);
                }
                else
                { msh.Faces.AddFace(vtx[1], vtx[2], vtx[3]);
                  msh.Faces.AddFace(vtx[3], vtx[4], vtx[0], vtx[1]);
                }
              }
              else if (minDist == 2)
              { v0 = pts[1] - pts[3];
                v1 = pts[2] - pts[3];
                dist = G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1);
                v0 = pts[1] - pts[0];
                v1 = pts[2] - pts[0];
                if (G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1) > dist)
                { msh.Faces.AddFace(vtx[2], vtx[0], vtx[1]);
                  msh.Faces.AddFace(vtx[2], vtx[3], vtx[4], vtx[0]);
                }
                else
                { msh.Faces.AddFace(vtx[2], vtx[3], vtx[4]);
                  msh.Faces.AddFace(vtx[4], vtx[0], vtx[1], vtx[2]);
                }
              }
              else if (minDist == 3)
              { v0 = pts[2] - pts[4];
                v1 = pts[3] - pts[4];
                dist = G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1);
                v0 = pts[2] - pts[1];
                v1 = pts[3] - pts[1];
                if (G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1) > dist)
                { msh.Faces.AddFace(vtx[3], vtx[1], vtx[2]);
                  msh.Faces.AddFace(vtx[3], vtx[4], vtx[0], vtx[1]);
                }
                else
                {
                  msh.Faces.AddFace(vtx[3], vtx[4], vtx[0]);
                  msh.Faces.AddFace(vtx[0], vtx[1], vtx[2], vtx[3]);
                }
              }
              else
              { v0 = pts[3] - pts[0];
                v1 = pts[4] - pts[0];
                dist = G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1);
                v0 = pts[3] - pts[2];
                v1 = pts[4] - pts[2];
                if (G.BasicOpenNurbs.calcAngleBetweenVectors(v0, v1) > dist)
                { msh.Faces.AddFace(vtx[4], vtx[2], vtx[3]);
                  msh.Faces.AddFace(vtx[4], vtx[0], vtx[1], vtx[2]);
                }
                else
                { msh.Faces.AddFace(vtx[4], vtx[0], vtx[1]);
                  msh.Faces.AddFace(vtx[1], vtx[2], vtx[3], vtx[4]);
                }
              }
            }
            else if (num2 == 6)
            { pts.Add(pts[0]);
              PolylineCurve pl = new PolylineCurve(pts);
              if (!pl.IsPlanar())
              { Plane pln = Plane.WorldXY;
                if (Plane.FitPlaneToPoints(pts, out pln) != PlaneFitResult.Failure)
                { for (int i0 = 0; i0 < pts.Count; i0++)
                    pts[i0] = pln.ClosestPoint(pts[i0]);
                }
                pl = new PolylineCurve(pts);
              }
              var bs = Brep.CreatePlanarBreps(new Rhino.Collections.CurveList(new Curve[] { pl }));
              if (bs != null && bs.Length > 0)
              { AreaMassProperties mp = AreaMassProperties.Compute(bs[0]);
                if (mp != null)
                { var c = mp.Centroid;
                  // Each candidate diagonal is intersected with a crossing one: 0-3 with 2-4, 1-4
                  // with 3-5, and 2-5 with 4-0. The diagonal whose crossing point lies nearest the
                  // centroid is used, a failed intersection cannot win, and 0-3 is used when no
                  // other diagonal wins.
                  var l0 = new Line(pts[0], pts[3]);
                  var l1 = new Line(pts[2], pts[4]);
                  dist0 = double.MaxValue;
                  double param0, param1;
                  int iDgn = 0;
                  if (Rhino.Geometry.Intersect.Intersection.LineLine(l0, l1, out param0, out param1) == true)
                    dist0 = l0.PointAt(param0).DistanceTo(c);
                  l0 = new Line(pts[1], pts[4]);
                  l1 = new Line(pts[3], pts[5]);
                  if (Rhino.Geometry.Intersect.Intersection.LineLine(l0, l1, out param0, out param1))
                  { dist = l0.PointAt(param0).DistanceTo(c);
                    if (dist < dist0)
                    { dist0 = dist;
                      iDgn = 1;
                    }
                  }
                  l0 = new Line(pts[2], pts[5]);
                  l1 = new Line(pts[4], pts[0]);
                  if (Rhino.Geometry.Intersect.Intersection.LineLine(l0, l1, out param0, out param1))
                  { dist = l0.PointAt(param0).DistanceTo(c);
                    if (dist < dist0)
                      iDgn = 2;
                  }
                  // iDgn selects the pair of opposite vertices that the two quads share.
                  if (iDgn == 0)
                  { msh.Faces.AddFace(vtx[0], vtx[1], vtx[2], vtx[3]);
                    msh.Faces.AddFace(vtx[3], vtx[4], vtx[5], vtx[0]);
                  }
                  else if (iDgn == 1)
                  { msh.Faces.AddFace(vtx[1], vtx[2], vtx[3], vtx[4]);
                    msh.Faces.AddFace(vtx[4], vtx[5], vtx[0], vtx[1]);
                  }
                  else if (iDgn == 2)
                  { msh.Faces.AddFace(vtx[2], vtx[3], vtx[4], vtx[5]);
                    msh.Faces.AddFace(vtx[5], vtx[0], vtx[1], vtx[2]);
                  }
                }
              }
            }
          }
        }
      }
    }
    return msh;
  }
  internal List<Brep> CreateSurfaces(double a, double b, double c, double d, double e, double f)
  { List<Brep> brps = CreateSurfacesInternal(a, b, c, d, e, f);
    return brps;
  }
  internal List<Curve> CreateCurves(double a, double b, double c, double d, double e)
  { List<Curve> crvs = CreateCurvesInternal(a, b, c, d, e);
    return crvs;
  }
  internal List<GeometryBase> CreateGeometry(bool a, int b, bool c, double d)
  { List<GeometryBase> geos = CreateGeometryInternal(a, b, c, d);
    return geos;
  }
  private List<GeometryBase> CreateGeometryInternal(bool a, int b, bool c, double d)
  { List<GeometryBase> geos = CollectLoopGeometry(a, b, c, d);
    return geos;
  }
  /// <summary>
  /// Collects each loop's bar curves and asks the factory's bft for one curve per loop, dropping
  /// null results. The argument order changes: d goes to CollectLoopCurves and is the third
  /// argument to bft, and c comes fourth.
  /// </summary>
  private List<Curve> CreateCurvesInternal(double a, double b, double c, double d, double e)
  { List<Curve> crvs = new List<Curve>();
    List<List<Curve>> mems = CollectLoopCurves(a, b, d);
    foreach (List<Curve> crv in mems)
    { Curve antCrv = CurveApproximation.CurveSurfaceFactory.bft(crv, a, b, d, c, e);
      if (antCrv != null)
        crvs.Add(antCrv);
    }
    return crvs;
  }
  /// <summary>
  /// Collects each loop's bar curves and asks the factory's bfv for one Brep per loop, dropping
  /// null results; e goes to CollectLoopCurves and is the third argument to bfv, followed by c, d
  /// and f.
  /// </summary>
  private List<Brep> CreateSurfacesInternal(double a, double b, double c, double d, double e, double f)
  { List<Brep> brps = new List<Brep>();
    List<List<Curve>> mems = CollectLoopCurves(a, b, e);
    foreach(List<Curve> crv in mems)
    { Brep antBrp = CurveApproximation.CurveSurfaceFactory.bfv(crv, a, b, e, c, d, f);
      if(antBrp != null)
        brps.Add(antBrp);
    }
    return brps;
  }
  /// <summary>
  /// Returns, for each loop of at most MaxLoopLength edges, the NodeCurve of each bar along it in
  /// walk order, without reorienting the curves.
  /// </summary>
  private List<List<Curve>> CollectLoopCurves(double a, double b, double c)
  { if(!IsTopologyBuilt)
      BuildTopology();
    ResetNodeStates();
    List<List<Curve>> mems = new List<List<Curve>>();
    int num = TopologyNodes.Last + 1;
    for (int iTri = 1; iTri < num; iTri++)
    {
      AnalysisNode aNode = TopologyNodes[iTri];
      if (aNode == null)
        continue;
      int tnum2 = aNode.cqh.Count;
      for (int k = 0; k < tnum2; k++)
      {
        if (aNode.cqo[k] == NodeState.Normal)
        {
          List<Curve> crvs = new List<Curve>();
          AnalysisNode prev = aNode;
          AnalysisEdge et = aNode.cqh[k];
          AnalysisNode next = et.cre;
          aNode.cqo[k] = NodeState.Found;
          // The edge's crg is used as the bar index when fetching its curve.
          Curve crv = Model.Data.Bars[et.crg].NodeCurve;
          int nNum = 1;
          crvs.Add(crv);
          while (next.crk != aNode.crk)
          {
            int it0 = next.cra(prev.crk);
            next.cqo[it0] = NodeState.Found;
            crv = Model.Data.Bars[next.cqh[it0].crg].NodeCurve;
            crvs.Add(crv);
            prev = next;
            next = next.cqh[it0].cre;
            nNum++;
          }
          if (nNum <= MaxLoopLength)
            mems.Add(crvs);
        }
      }
    }
    return mems;
  }
  /// <summary>
  /// Like CollectLoopCurves, but joins each loop into one PolyCurve; each bar curve is duplicated
  /// and reversed when its end lies nearer the current node than its start, so the pieces run head
  /// to tail along the walk.
  /// </summary>
  private List<Curve> CollectLoopPolyCurves(double a)
  { if (!IsTopologyBuilt)
      BuildTopology();
    ResetNodeStates();
    List<Curve> mems = new List<Curve>();

    int num = TopologyNodes.Last + 1;
    for (int iTri = 1; iTri < num; iTri++)
    {
      AnalysisNode aNode = TopologyNodes[iTri];
      if (aNode == null)
        continue;
      int tnum2 = aNode.cqh.Count;
      for (int k = 0; k < tnum2; k++)
      {
        if (aNode.cqo[k] == NodeState.Normal)
        {
          PolyCurve crv = new PolyCurve();
          AnalysisNode prev = aNode;
          AnalysisEdge et = aNode.cqh[k];
          AnalysisNode next = et.cre;
          aNode.cqo[k] = NodeState.Found;
          var c = Model.Data.Bars[et.crg].NodeCurve.DuplicateCurve();
          int nNum = 1;
          if (c.PointAtStart.DistanceTo(aNode.ModelPoint) > c.PointAtEnd.DistanceTo(aNode.ModelPoint))
            c.Reverse();
          crv.Append(c);
          while (next.crk != aNode.crk)
          {
            int it0 = next.cra(prev.crk);
            next.cqo[it0] = NodeState.Found;
            c = Model.Data.Bars[next.cqh[it0].crg].NodeCurve.DuplicateCurve();
            if (c.PointAtStart.DistanceTo(next.ModelPoint) > c.PointAtEnd.DistanceTo(next.ModelPoint))
              c.Reverse();
            crv.Append(c);
            prev = next;
            next = next.cqh[it0].cre;
            nNum++;
          }
          if (nNum <= MaxLoopLength)
            mems.Add(crv);
        }
      }
    }
    return mems;
  }
  /// <summary>
  /// Starts TraceLoop at entry 0 of every node, with a as the starting flag and c choosing edge
  /// surfaces over joined curves.
  /// </summary>
  private List<GeometryBase> CollectLoopGeometry(bool a, int b, bool c, double d)
  { if (!IsTopologyBuilt)
      BuildTopology();
    ResetNodeStates();
    List<GeometryBase> geoms = new List<GeometryBase>();
    int num = TopologyNodes.Last + 1;
    for (int iTri = 1; iTri < num; iTri++)
    { AnalysisNode aNode = TopologyNodes[iTri];
      if (aNode == null)
        continue;
      TraceLoop(aNode, 0, a, b, ref geoms, c);
    }
    return geoms;
  }
  /// <summary>
  /// Walks loops recursively with a flag: a loop walked with a true yields geometry, and one walked
  /// with a false yields none. From each node passed, and then from the next entry of aNode, it
  /// recurses with the opposite flag, so loops reached across a shared node alternate between
  /// emitted and skipped. Recursion stops at entries that are already Found or Remove.
  /// </summary>
  private void TraceLoop(AnalysisNode aNode, int rM, bool a, int rF, ref List<GeometryBase> geoms, bool edgeSrf)
  { if (aNode.cqo[rM] != NodeState.Normal)
      return;
    AnalysisNode prev = aNode;
    AnalysisEdge et = aNode.cqh[rM];
    AnalysisNode next = et.cre;
    aNode.cqo[rM] = NodeState.Found;

    List<AnalysisNode> nodes = new List<AnalysisNode>();
    List<int> membs = new List<int>();
    if (a)
    { int nNum = 1;
      List<Curve> crvs = new List<Curve>();
      var c = Model.Data.Bars[et.crg].NodeCurve;
      crvs.Add(c);
      while (next.crk != aNode.crk)
      { int it0 = next.cra(prev.crk);
        nodes.Add(next);
        // membs records, for each node passed, the entry after the one used, wrapping from the
        // last entry to 0; the recursion continues from that entry.
        if (it0 == next.cqh.Count - 1)
          membs.Add(0);
        else
          membs.Add(it0 + 1);
        next.cqo[it0] = NodeState.Found;
        c = Model.Data.Bars[next.cqh[it0].crg].NodeCurve;
        crvs.Add(c);
        prev = next;
        next = next.cqh[it0].cre;
        nNum++;
      }
      // Loops longer than MaxLoopLength are still walked and marked, but produce nothing.
      if (nNum <= MaxLoopLength)
      { if (edgeSrf)
        { if (nNum >= 5)
          { int divisor = 0, excess = Math.DivRem(nNum, 4, out divisor), jCrv = 0;
            List<Curve> cb = new List<Curve>();
            for (int i = 0; i < 4; i++)
            { int excess2 = excess;
              if (i < divisor)
                excess2++;
              if (excess2 < 2)
                cb.Add(crvs[jCrv++]);
              else
              { List<Curve> ca = new List<Curve>();
                for (int j = 0; j < excess2; j++)
                  ca.Add(crvs[jCrv++]);
                // Only the first curve returned by the join is used for the side.
                cb.Add(Curve.JoinCurves(ca)[0]);
              }
            }
            Brep brp = Brep.CreateEdgeSurface(cb);
            if (brp != null)
              geoms.Add(brp);
          }
          else
          { Brep brp = Brep.CreateEdgeSurface(crvs);
            if (brp != null)
              geoms.Add(brp);
          }
        }
        else
          geoms.Add(Curve.JoinCurves(crvs)[0]);
      }
      for (int k = 0; k < nodes.Count; k++)
        TraceLoop(nodes[k], membs[k], false, rF, ref geoms, edgeSrf);
    }
    else
    { while (next.crk != aNode.crk)
      { int it0 = next.cra(prev.crk);
        nodes.Add(next);
        if (it0 == next.cqh.Count - 1)
          membs.Add(0);
        else
          membs.Add(it0 + 1);
        next.cqo[it0] = NodeState.Found;
        prev = next;
        next = next.cqh[it0].cre;
      }
      for (int k = 0; k < nodes.Count; k++)
        TraceLoop(nodes[k], membs[k], true, rF, ref geoms, edgeSrf);
    }
    // Last, the next entry of aNode, wrapping to 0, is tried with the flag flipped.
    if (rM == aNode.cqh.Count - 1)
      TraceLoop(aNode, 0, !a, rF, ref geoms, edgeSrf);
    else
      TraceLoop(aNode, rM + 1, !a, rF, ref geoms, edgeSrf);
  }
   /// <summary>
   /// For each node with exactly four edge entries, adds to doc a line of length a along an
   /// averaged direction. The unit vectors to entries 0 and 2 are averaged, as are those to entries
   /// 1 and 3; each average is turned to non-negative Z, and the two are averaged again. Returns
   /// true even when no line is added.
   /// </summary>
   internal bool AddNormalCurves(double a, RhinoDoc doc)
  { int num = TopologyNodes.Last + 1;
    for(int i = 0; i < num; i++)
    { Point3d origin;
      AnalysisNode aNode = TopologyNodes[i];
      if (aNode == null)
        continue;
      if(aNode.cqh.Count == 4)
      { origin = aNode.ModelPoint;
        Vector3d v0 = aNode.cqh[0].cre.ModelPoint - origin;
        Vector3d v1 = aNode.cqh[2].cre.ModelPoint - origin;
        Vector3d v2 = aNode.cqh[1].cre.ModelPoint - origin;
        Vector3d v3 = aNode.cqh[3].cre.ModelPoint - origin;
        v0.Unitize();
        v1.Unitize();
        v2.Unitize();
        v3.Unitize();
        Vector3d v4 = (v0 + v1) / 2;
        Vector3d v5 = (v2 + v3) / 2;
        v4.Unitize();
        v5.Unitize();
        if(v4.Z < 0)
          v4.Reverse();
        if(v5.Z < 0)
          v5.Reverse();

        Vector3d v6 = (v4 + v5) / 2;
        v6.Unitize();
        if(v6.Z < 0)
          v6.Reverse();
        doc.Objects.AddCurve(new LineCurve(origin, origin + v6 * a));
      }
    }
    return true;
  }

  /// <summary>
  /// Builds the graph another way: links come from each bar's adjacent nodes, and each node gets in
  /// cqs a plane fitted through itself and its neighbours, with the normal turned toward the centre
  /// of the nodes' bounding box. Expects at least one non-null node, since bb is used after the
  /// first search.
  /// </summary>
  private void BuildNodePlanes(double tol)
  { int num1 = Model.Data.RobotNodes.Last;
    TopologyNodes = new StructureArray<AnalysisNode>(null, num1 + 1);
    int num2 = 0;
    ROBOTNode bb = null;
    for (; num2 <= num1; num2++)
    { bb = Model.Data.RobotNodes[num2];
      if (bb != null)
        break;
    }
    Point3d origin = ((StructNode)bb).ModelPoint;
    double xmin = origin.X, xmax = origin.X, ymin = origin.Y, ymax = origin.Y, zmin = origin.Z, zmax = origin.Z;
    // The bounds start from the first existing node. Because the minimum never exceeds the
    // maximum, a value below the minimum cannot also lie above the maximum, which is why else-if
    // is enough.
    for (num2 = num2 + 1; num2 <= num1; num2++)
    { bb = Model.Data.RobotNodes[num2];
      if (bb != null)
      { origin = ((StructNode)bb).ModelPoint;
        if (origin.X < xmin)
          xmin = origin.X;
        else if (origin.X > xmax)
          xmax = origin.X;
        if (origin.Y < ymin)
          ymin = origin.Y;
        else if (origin.Y > ymax)
          ymax = origin.Y;
        if (origin.Z < zmin)
          zmin = origin.Z;
        else if (origin.Z > zmax)
          zmax = origin.Z;
      }
    }
    // This is the centre of the bounding box, not the average of the points.
    Point3d centroid = new Point3d((xmin + xmax) / 2, (ymin + ymax) / 2, (zmin + zmax) / 2);
    List <int>[] connectedModels = new List<int>[num1 + 1];
    List<int>[] connectedBarIds = new List<int>[num1 + 1];
    for (num2 = 0; num2 <= num1; num2++)
    { bb = Model.Data.RobotNodes[num2];
      if (bb != null)
      { Point3d temp = ((StructNode)bb).ModelPoint;
        int temp2 = bb.BarIds.Count;
        List<int> conn = new List<int>(), conn2 = new List<int>();
        // A neighbour reached by several bars is kept once, with the ID of the first bar that
        // reached it, so conn and conn2 stay aligned index by index.
        for (int j = 0; j < temp2; j++)
        { RobotBar bar = Model.Data.Bars[bb.BarIds[j]];
          if(bar != null)
          { List<int> res = bar.GetAdjacentNodes(num2);
            int numRes = res.Count;
            for(int k = 0; k < numRes; k++)
            { if(!conn.Contains(res[k]))
              { conn.Add(res[k]);
                conn2.Add(bar.ID);
              }
            }
          }
        }
        connectedModels[num2] = conn;
        connectedBarIds[num2] = conn2;

        List<Point3d> pts = new List<Point3d>();
        int num = conn.Count;
        for (int j = 0; j < num; j++)
        { bb = Model.Data.RobotNodes[conn[j]];
          if (bb != null)
          { origin = ((StructNode)bb).ModelPoint;
            if (origin != Point3d.Unset)
              pts.Add(origin);
          }
        }
        // The node's own point is added to its neighbours' points for the fit; neighbour points
        // equal to Point3d.Unset are left out.
        pts.Add(temp);
        Plane plane = Plane.Unset;
        Plane.FitPlaneToPoints(pts, out plane);
        // If stepping along +Z moves away from the box centre, the plane is flipped, so the Z axis
        // ends up pointing toward the centre, or stays as fitted on a tie.
        if (centroid.DistanceTo(temp + plane.ZAxis) > centroid.DistanceTo(temp - plane.ZAxis))
          plane.Flip();
        plane.Origin = temp;
        AnalysisNode aNode = new AnalysisNode(num2, temp);
        aNode.cqs = plane;
        TopologyNodes[num2] = aNode;
      }
    }
    // Links are added only after every node exists, because cqw needs the neighbour's
    // AnalysisNode.
    for (num2 = 0; num2 <= num1; num2++)
    { bb = Model.Data.RobotNodes[num2];
      AnalysisNode aNode = TopologyNodes[num2];
      if (bb != null)
      { List<int> conn = connectedModels[num2];
        List<int> conn2 = connectedBarIds[num2];
        int num = conn.Count;
        for (int i = 0; i < num; i++)
        { AnalysisNode bNode = TopologyNodes[conn[i]];
          aNode.cqw(bNode, conn2[i]);
        }
      }
    }

    num1 = TopologyNodes.Last;
    for (num2 = 0; num2 <= num1; num2++)
    { if (TopologyNodes[num2] == null)
        continue;
      // Each cqo array is sized one more than the node's entry count, so graphs built here start
      // with fresh state arrays.
      TopologyNodes[num2].cqo = new NodeState[TopologyNodes[num2].cqh.Count + 1];
    }
  }
  /// <summary>
  /// Builds each node's tributary polygon from the face centroids around it, finds its area, and
  /// turns every nonzero slab load into a nodal force. Fills plines and areas with one entry each
  /// for every node that gets that far, and leaves an upward normal in cqk.
  /// </summary>
  internal List<StructLoadNode> CalculateTributaryLoads(List<TribLoadDefinition> tribDefs, List<StructLoadCase> lcs, Vector3d upVector, bool calcPlane, double SlabDepth, List<Curve> plines, List<double> areas, double tol)
  { List<Brep> breps = CreatePlanarFaces(tol);
    Vector3d a = upVector;
    if (a.IsValid)
      a.Unitize();
    int num1 = TopologyNodes.Last;
    List<StructLoadNode> nldLds = new List<StructLoadNode>();
    // plines is cleared here, while areas is only appended to.
    plines.Clear();
    for (int i = 0; i <= num1; i++)
    { AnalysisNode aNode = TopologyNodes[i];
      if (aNode == null || aNode.cqh.Count < 1)
        continue;
      List<Point3d> pts = new List<Point3d>();
      Point3d origin = aNode.ModelPoint;
      int ccount = aNode.cqh.Count;
      // Going round the node, an edge inside a face adds that face's centroid. A Remove edge
      // borders no face, so it adds the midpoint of that edge, the node itself and the midpoint of
      // the following edge, wrapping to entry 0; with a guide curve, each of these is replaced by
      // its closest point on the curve.
      for (int j = 0; j < ccount; j++)
      { if (aNode.cqo[j] == NodeState.Remove)
        { Point3d temp = aNode.cqh[j].cre.ModelPoint;
          Point3d temp2 = G.BasicOpenNurbs.calcMidPoint(origin, temp);
          if (GuideCurve == null)
          { pts.Add(temp2);
            pts.Add(origin);
          }
          else
          { double param;
            GuideCurve.ClosestPoint(temp2, out param);
            pts.Add(GuideCurve.PointAt(param));
            GuideCurve.ClosestPoint(origin, out param);
            pts.Add(GuideCurve.PointAt(param));
          }
          if (j == ccount - 1)
            temp = aNode.cqh[0].cre.ModelPoint;
          else
            temp = aNode.cqh[j + 1].cre.ModelPoint;
          temp2 = G.BasicOpenNurbs.calcMidPoint(origin, temp);
          if (GuideCurve == null)
            pts.Add(temp2);
          else
          { double param;
            GuideCurve.ClosestPoint(temp2, out param);
            pts.Add(GuideCurve.PointAt(param));
          }
        }
        else
          pts.Add(aNode.cqq[j]);
      }
      // The polygon is closed and projected onto its best-fit plane; if no plane fits, the node is
      // skipped with no area and no load.
      pts.Add(pts[0]);
      Plane plOrig = Plane.Unset;
      if (Plane.FitPlaneToPoints(pts, out plOrig) == PlaneFitResult.Failure)
        continue;
      Polyline ply = new Polyline(pts.Count);
      for (int j = 0; j < pts.Count; j++)
        ply.Add(plOrig.ClosestPoint(pts[j]));
      PolylineCurve pl = new PolylineCurve(ply);
      double area = 0;
      // Without calcPlane, the area is the polygon's area in its own plane, and a failed area
      // computation skips the node.
      if (!calcPlane)
      { AreaMassProperties amp = AreaMassProperties.Compute(pl);
        if (amp == null)
          continue;
        area = amp.Area;
      }

      Plane plane = Plane.Unset;
      // If the polyline yields no plane, one is made through the first, second and middle points.
      if(!pl.TryGetPlane(out plane))
        plane = new Plane(pts[0], pts[1], pts[pts.Count / 2]);
      else
      { Plane plot = new Plane(pts[0], pts[1], pts[pts.Count / 2]);
        if (G.BasicOpenNurbs.calcAngleBetweenVectors(plot.ZAxis, plane.ZAxis) > Math.PI)
          plane = new Plane(plane.Origin, plane.XAxis, -plane.YAxis);
      }

      Vector3d b = plane.ZAxis;
      b.Unitize();
      // With calcPlane and a valid upVector, the polygon is projected onto the plane normal to
      // upVector and the projected area is used instead. A polygon of area 4 tilted 60 degrees
      // from that plane projects to an area of 2.
      if (calcPlane && upVector.IsValid)
      { plane = new Plane(plane.Origin, upVector);
        for (int j = 0; j < pts.Count; j++)
          pts[j] = plane.ClosestPoint(pts[j]);
        pl = new PolylineCurve(new Polyline(pts));
        area = Math.Abs(AreaMassProperties.Compute(pl).Area);
      }

      plines.Add(pl);
      areas.Add(area);
      // lcs must hold at least one case. Definition j uses case j, and definitions beyond the end
      // of the case list reuse the last case reached.
      int iLC = lcs[0].ID;
      for (int j = 0; j < tribDefs.Count; j++)
      { if(j < lcs.Count)
          iLC = lcs[j].ID;
        // The force is area times surface load times SlabDepth, along unit upVector or, when
        // upVector is invalid, along the unit polygon normal; both branches need that normal to be
        // nonzero, and loads within 1e-9 of zero add nothing. An area of 2.5, a load of 0.4 and a
        // depth of 10 give a force of magnitude 10.
        double d0 = tribDefs[j].calcSlabSurfaceLoad(origin, tol);
        if (Math.Abs(d0) < 1e-9)
          continue;
        d0 *= SlabDepth;
        if (a.IsValid)
        { if (b.Length > tol)
            nldLds.Add(new StructLoadNode(aNode.crk, iLC, 0, new Vector3d(area * d0 * a.X, area * d0 * a.Y, area * d0 * a.Z), Vector3d.Zero));
        }
        else if (b.Length > tol)
          nldLds.Add(new StructLoadNode(aNode.crk, iLC, 0, new Vector3d(area * d0 * b.X, area * d0 * b.Y, area * d0 * b.Z), Vector3d.Zero));
      }

      // cqk stores the polygon normal turned to non-negative Z, and GetNodeOffsetPoints reads it.
      Vector3d v0 = plane.ZAxis;
      v0.Unitize();
      if (v0.Z < 0)
        v0.Reverse();
      aNode.cqk = v0;
    }
    return nldLds;
  }
  /// <summary>
  /// Like CollectLoopCurves, but returns BarSegments: each holds the bar, a straight line from the
  /// walk's current node to the next node, and IsReversed set when the bar's NodeA is not that
  /// current node.
  /// </summary>
  private List<List<BarSegment>> CollectLoopSegments(double tol)
  { if (!IsTopologyBuilt)
      BuildTopology();
    ResetNodeStates();
    List<List<BarSegment>> mems = new List<List<BarSegment>>();
    int num = TopologyNodes.Last + 1;
    for (int iTri = 1; iTri < num; iTri++)
    {
      AnalysisNode aNode = TopologyNodes[iTri];
      if (aNode == null)
        continue;
      int tnum2 = aNode.cqh.Count;
      for (int k = 0; k < tnum2; k++)
      {
        if (aNode.cqo[k] == NodeState.Normal)
        {
          List<BarSegment> crvs = new List<BarSegment>();
          AnalysisNode prev = aNode;
          AnalysisEdge et = aNode.cqh[k];
          AnalysisNode next = et.cre;
          aNode.cqo[k] = NodeState.Found;
          var c = Model.Data.Bars[et.crg];
          bool s = false;
          if (c.NodeA != aNode.crk)
            s = true;
          crvs.Add(new BarSegment(c, s, new Line(aNode.ModelPoint, et.cre.ModelPoint)));
          int nNum = 1;
          while (next.crk != aNode.crk)
          {
            int it0 = next.cra(prev.crk);
            next.cqo[it0] = NodeState.Found;
            c = Model.Data.Bars[next.cqh[it0].crg];
            s = false;
            if (c.NodeA != next.crk)
              s = true;
            AnalysisEdge tmem = next.cqh[it0];
            crvs.Add(new BarSegment(c, s, new Line(next.ModelPoint, tmem.cre.ModelPoint)));
            prev = next;
            next = tmem.cre;
            nNum++;
          }
          if (nNum <= MaxLoopLength)
            mems.Add(crvs);
        }
      }
    }
    return mems;
  }
  /// <summary>
  /// Returns one point per node index: Point3d.Unset where there is no node, the node moved by
  /// scale along cqk where cqk is valid, and the default (0, 0, 0) otherwise. A cqk with negative Z
  /// is negated first, so a positive scale moves toward +Z; node (1, 2, 3), cqk (0, 0, 1) and scale
  /// 0.5 give (1, 2, 3.5).
  /// </summary>
  internal Point3d[] GetNodeOffsetPoints(double scale)
  { int num = TopologyNodes.Last + 1;
    Point3d[] temp = new Point3d[num];
    for (int i = 0; i < num; i++)
    { AnalysisNode aNode = TopologyNodes[i];
      if (aNode == null)
      { temp[i] = Point3d.Unset;
        continue;
      }
      if (aNode.cqk.IsValid)
      { if (scale > 0)
        { if (aNode.cqk.Z >= 0)
            temp[i] = aNode.ModelPoint + aNode.cqk * scale;
          else
            temp[i] = aNode.ModelPoint - aNode.cqk * scale;
        }
        else
        { if (aNode.cqk.Z >= 0)
            temp[i] = aNode.ModelPoint + aNode.cqk * scale;
          else
            temp[i] = aNode.ModelPoint - aNode.cqk * scale;
        }
      }
    }
    return temp;
  }
  /// <summary>
  /// Pairs a bar with the straight span walked across it and a flag set when the walk does not
  /// start at the bar's NodeA; ToString shows only the bar ID.
  /// </summary>
  internal class BarSegment
  { internal RobotBar Bar;
    internal bool IsReversed;
    internal Line Segment = Line.Unset;
    internal BarSegment(RobotBar t, bool s, Line l)
    { Bar = t;
      IsReversed = s;
      Segment = l;
    }
    public override string ToString()
    { return Bar.ID.ToString();
    }
  }
}
