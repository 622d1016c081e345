/*
 * Moves structural panels between an SMX model and Robot objects, in both directions. On import,
 * each SMX panel becomes one Robot contour object per face and per hole. Holes are attached as
 * hosted objects to the panel's first face that was created. Thickness, name, structural-type
 * labels and local axes are then applied to the created faces. Update actions rewrite the geometry
 * of an existing Robot object by comparing bounding boxes of base and incoming contours; delete
 * actions remove objects through one selection. Export turns every meshed contour object into an
 * SMX panel, with holes found through each object's host number.
 */
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using RobotOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Autodesk.SMX.RSA.ElementUtils
{
  internal partial class RobotPanels : RobotBaseUtil
  {
    private const string _curtainWallCalcModelLabelName = @"Curtain wall";

    public RobotPanels(SMXStrategy strategy) : base(strategy) { }

    /// <summary>
    /// Imports every panel of the SMX input in order, then sets the surface mesh element size from
    /// the model's bounding-box diagonal.
    /// </summary>
    internal void ImportPanelsFromSmx(IdMap1ToN userBarsId, IdMap1ToN userObjsId)
    {
      try
      {
        MessageStartElementsProcess(typeof(Panel), Import.SmxInput.Data.Panels.Count);
        foreach (Panel panel in Import.SmxInput.Data.Panels)
        {
          MessageProcessElement(typeof(Panel), panel.Id);
          List<RobotObjObject> panels = new List<RobotObjObject>();
          // Holes are built before faces so that their Robot ids are already known when the first
          // face exists and can host them.
          List<int> holes = new List<int>();
          bool first = true;
          foreach (Contour contour in panel.Holes)
          {
            // The callback records each contour node against its 1-based edge index and the Robot
            // object number, in both session maps; CreateRobotContour calls it twice per edge, so
            // a node gets one entry for each edge it ends.
            int rsoId = CreateRobotContour(contour, panel.Id, userBarsId, userObjsId, (nodeId, edgeIndex, objNumber) =>
            {
              Import.SessionData.SmxNodesOnRsaEdgesIdMap.AddMap(nodeId, new EdgeInfo { EdgeIndexFrom1 = edgeIndex, ObjectRsaId = objNumber });
              Import.SessionData.SmxNodesOnRsaObjectsIdMap.AddMap(nodeId, objNumber);
            });
            // A result of 0 means the contour was rejected (too few non-collinear points or fewer
            // than two parts), so nothing is recorded for it.
            if(rsoId > 0)
              holes.Add(rsoId);
          }


          foreach (Contour contour in panel.Faces)
          {
            int rsoId = CreateRobotContour(contour, panel.Id, userBarsId, userObjsId, (nodeId, edgeIndex, objNumber) =>
            {
              Import.SessionData.SmxNodesOnRsaEdgesIdMap.AddMap(nodeId, new EdgeInfo { EdgeIndexFrom1 = edgeIndex, ObjectRsaId = objNumber });
              Import.SessionData.SmxNodesOnRsaObjectsIdMap.AddMap(nodeId, objNumber);
            });

            if (rsoId > 0)
            {
              // A panel with several faces maps its one SMX id to several Robot ids, one AddMap
              // call per created face.
              Import.SessionData.ObjectsIdMap.AddMap(panel.Id, rsoId);
              ExternalSmxParams.SetSmxRobotIds(panel, new int[] { rsoId });
              panels.Add(AttribPanel(rsoId, panel.PanelSectionId, panel.Name));

              // Only the first face that was actually created hosts the holes; later faces get
              // none, and if no face is created the holes stay without a host.
              if (first)
              {
                foreach(int h in holes)
                {
                  SetRSAHost(h, rsoId);
                }
                first = false;
              }
            }
          }
          // Labels and directions are applied only to faces that were created, never to holes.
          SetRsaPanelsReinfLabels(panel, panels);
          SetRsaPanelsLocalDirectionXandDirZ(panel, panels);
        }

        MessageEndElementsProcess(typeof(Panel));

        // A mesh size of 0 means the diagonal falls outside the table in
        // GetMeshElemSizeForModelDiameter, and the existing mesh generation settings are left
        // unchanged.
        var meshSize = GetMeshElemSizeForModelDiameter(Import.SmxInput.Data.GetBoundingBox().Diagonal);
        if (meshSize > 0)
        {
          Import.RobotAccess.ProjectPreferences.MeshParams.SurfaceParams.Generation.Type = IRobotMeshGenerationType.I_MGT_ELEMENT_SIZE;
          Import.RobotAccess.ProjectPreferences.MeshParams.SurfaceParams.Generation.ElementSize = meshSize;
        }
      }
      finally
      {
        // Runs even when an exception escapes the loop, so the structure's automatic hole
        // recalculation is switched on in every case.
        Import.Structure.Objects.AutoRecalcHoles = true;
      }
    }

    /// <summary>
    /// Same flow as ImportPanelsFromSmx, but driven by the plan's panel Insert actions instead of
    /// the whole input panel list.
    /// </summary>
    internal void InsertPanelsFromSmxActions(TransferPlan plan, IdMap1ToN userBarsId, IdMap1ToN userObjsId)
    {
      try
      {
        List<TransferAction> actions = plan.Actions.Where(a => a.AffectedTable == ETable.Panel && a.Kind == TransferAction.ActionKind.Insert).ToList();

        MessageStartElementsProcess(typeof(Panel), actions.Count);

        foreach (TransferAction action in actions)
        {
          // Each action has its own try block, so one failing panel is passed to
          // HandleImportException and the remaining actions still run.
          try
          {
            InsertPanelFromSmxAction(plan, userBarsId, userObjsId, action);
          }
          catch(Exception ex)
          {
            Import.HandleImportException(plan, action, ex);
          }
        }

        MessageEndElementsProcess(typeof(Panel));

        var meshSize = GetMeshElemSizeForModelDiameter(Import.SmxInput.Data.GetBoundingBox().Diagonal);
        if (meshSize > 0)
        {
          Import.RobotAccess.ProjectPreferences.MeshParams.SurfaceParams.Generation.Type = IRobotMeshGenerationType.I_MGT_ELEMENT_SIZE;
          Import.RobotAccess.ProjectPreferences.MeshParams.SurfaceParams.Generation.ElementSize = meshSize;
        }
      }
      finally
      {
        Import.Structure.Objects.AutoRecalcHoles = true;
      }
    }

    /// <summary>
    /// Builds one incoming panel: holes first, then faces, the first created face hosting all
    /// holes, then labels and local axes, with the same rules as the import loop.
    /// </summary>
    private void InsertPanelFromSmxAction(TransferPlan plan, IdMap1ToN userBarsId, IdMap1ToN userObjsId, TransferAction panelAction)
    {
      Panel panel = (Panel)plan.getIncomingEntity(panelAction);

      MessageProcessElement(typeof(Panel), panel.Id);
      List<RobotObjObject> panels = new List<RobotObjObject>();
      List<int> holes = new List<int>();
      bool first = true;
      foreach (Contour contour in panel.Holes)
      {
        int rsoId = CreateRobotContour(contour, panel.Id, userBarsId, userObjsId, (nodeId, edgeIndex, objNumber) =>
        {
          Import.SessionData.SmxNodesOnRsaEdgesIdMap.AddMap(nodeId, new EdgeInfo { EdgeIndexFrom1 = edgeIndex, ObjectRsaId = objNumber });
          Import.SessionData.SmxNodesOnRsaObjectsIdMap.AddMap(nodeId, objNumber);
        });
        if(rsoId > 0) holes.Add(rsoId);
      }

      foreach (Contour contour in panel.Faces)
      {
        int rsoId = CreateRobotContour(contour, panel.Id, userBarsId, userObjsId, (nodeId, edgeIndex, objNumber) =>
        {
          Import.SessionData.SmxNodesOnRsaEdgesIdMap.AddMap(nodeId, new EdgeInfo { EdgeIndexFrom1 = edgeIndex, ObjectRsaId = objNumber });
          Import.SessionData.SmxNodesOnRsaObjectsIdMap.AddMap(nodeId, objNumber);
        });

        if (rsoId > 0)
        {
          Import.SessionData.ObjectsIdMap.AddMap(panel.Id, rsoId);
          ExternalSmxParams.SetSmxRobotIds(panel, new int[] { rsoId });
          panels.Add(AttribPanel(rsoId, panel.PanelSectionId, panel.Name));
          if (first)
          {
            foreach (int h in holes)
            {
              SetRSAHost(h, rsoId);
            }
            first = false;
          }
        }
      }
      SetRsaPanelsReinfLabels(panel, panels);
      SetRsaPanelsLocalDirectionXandDirZ(panel, panels);
    }

    /// <summary>
    /// Applies panel Update actions; an action is processed only if the plan reports at least one
    /// native id for its base entity.
    /// </summary>
    internal void UpdatePanelsFromSmxActions(TransferPlan plan, IdMap1ToN userBarsId, IdMap1ToN userObjsId)
    {
      var actions = plan.Actions.Where(a => a.AffectedTable == ETable.Panel && a.Kind == TransferAction.ActionKind.Update).ToList();
      MessageStartElementsProcess(typeof(Panel), actions.Count);

      foreach (TransferAction act in actions)
      {
        Panel panelIncoming = (Panel)plan.getIncomingEntity(act);

        var baseIds = plan.getBaseEntitiesNativeIds(act);
        if (baseIds != null && baseIds.Count > 0)
        {
          MessageProcessElement(typeof(Panel), baseIds.First());

          Panel panelBase = (Panel)plan.getBaseEntity(act);
          // Geometry is updated from base to incoming; the incoming entity is then tagged with the
          // first base Robot id, so it keeps pointing at the same Robot object.
          UpdatePanelGeometry(panelBase, panelIncoming, userBarsId, userObjsId, plan);

          ExternalSmxParams.SetSmxRobotId(panelIncoming, baseIds.First());
        }
      }

      MessageEndElementsProcess(typeof(Panel));
    }

    /// <summary>
    /// Rewrites the Robot object named by the base panel's RobotId attribute when its faces
    /// changed, and adds incoming holes that have no overlapping base hole. Faces and holes are
    /// compared only through axis-aligned bounding boxes of their node coordinates.
    /// </summary>
    private void UpdatePanelGeometry(Panel basePanel, Panel incomingPanel, IdMap1ToN userBarsId, IdMap1ToN userObjsId, TransferPlan plan)
    {
      int RobotId = -1;
      // if there is no Robot Id for current panel, the panel won't be updated
      var smxRobotId = ExternalParameters.GetSmxAttribute(basePanel, "RobotId");
      if (smxRobotId == null)
        return;
      // A non-numeric attribute leaves RobotId at 0 after TryParse, so the next check returns as
      // well.
      int.TryParse(smxRobotId, out RobotId);
      if (RobotId <= 0)
        return;

      // if there is mismatch in number of faces, keep the panel as is
      if (basePanel.Faces.Count != incomingPanel.Faces.Count)
        return;


      // Node ids missing from the node dictionary are skipped, so a box is built only from the
      // nodes that resolve; incoming nodes come from the SMX input and base nodes from the plan's
      // base model.
      var incomingFacesAsBoxes = new Dictionary<Contour, Box3D>();
      var baseFacesAsBoxes = new Dictionary<Contour, Box3D>();
      foreach (var incFace in incomingPanel.Faces)
      {
        var incFacePoints = new List<Point3D>();
        foreach(var node in incFace.Nodes)
        {
          if (Import.SmxInput.Data.NodesById.ContainsKey(node))
            incFacePoints.Add( SMXModel.Node2Point3D(Import.SmxInput.Data.NodesById[node]) );
        }
        var incFaceBox = new Box3D(incFacePoints);
        incomingFacesAsBoxes.Add(incFace, incFaceBox);
      }
      foreach (var baseFace in basePanel.Faces)
      {
        var incFacePoints = new List<Point3D>();
        foreach (var node in baseFace.Nodes)
        {
          if (plan.BaseModel.Data.NodesById.ContainsKey(node))
            incFacePoints.Add( SMXModel.Node2Point3D(plan.BaseModel.Data.NodesById[node]) );
        }
        var incFaceBox = new Box3D(incFacePoints);
        baseFacesAsBoxes.Add(baseFace, incFaceBox);
      }

      // for each incoming face check whether the same one exists in base
      foreach (var baseFace in incomingFacesAsBoxes)
      {
        // The state stays NotFound only if there are no base faces; otherwise it ends as Identical
        // at the first mutual match, or as Modified after the last base face fails to match.
        eHoleState baseFaceState = eHoleState.NotFound;
        foreach (var incFace in baseFacesAsBoxes)
        {
          // Two boxes count as identical only when each contains the other within 1e-06. Each
          // incoming face is compared with every base face until one is identical.
          var a = baseFace.Value.Contains(incFace.Value, 1e-06);
          var b = incFace.Value.Contains(baseFace.Value, 1e-06);
          if (a && b)
          {
            baseFaceState = eHoleState.Identical;
            break;
          }
          else 
          {
            baseFaceState = eHoleState.Modified;
          }
        }

        if (baseFaceState == eHoleState.Modified)
        {
          // Passing RobotId as the last argument makes CreateRobotContour clear and refill that
          // existing object instead of making a new one, so each incoming face in turn is written
          // into the same Robot object.
          foreach (var contour in incomingPanel.Faces)
          {
            // rewrite the Faces from the scratch
            int rsoId = CreateRobotContour(contour, incomingPanel.Id, userBarsId, userObjsId, (nodeId, edgeIndex, objNumber) =>
            {
              Import.SessionData.SmxNodesOnRsaEdgesIdMap.AddMap(nodeId, new EdgeInfo { EdgeIndexFrom1 = edgeIndex, ObjectRsaId = objNumber });
              Import.SessionData.SmxNodesOnRsaObjectsIdMap.AddMap(nodeId, objNumber);
            }, RobotId);
          }
        }
      }

      // incoming holes that don't exist in the base panel
      List<Contour> basePanelDeletedHoles = new List<Contour>();
      // base holes that don't exist in the incoming panel
      List<Contour> basePanelAddedHoles = new List<Contour>();

      // Holes get the same bounding-box treatment as faces, with incoming nodes looked up in the
      // SMX input and base nodes in the base model.
      var incomingHolesAsBoxes = new Dictionary<Contour, Box3D>();
      var baseHolesAsBoxes = new Dictionary<Contour, Box3D>();
      foreach (var incHole in incomingPanel.Holes)
      {
        var incHolePoints = new List<Point3D>();
        foreach (var node in incHole.Nodes)
        {
          if (Import.SmxInput.Data.NodesById.ContainsKey(node))
            incHolePoints.Add(SMXModel.Node2Point3D(Import.SmxInput.Data.NodesById[node]));
        }
        var incHoleBox = new Box3D(incHolePoints);
        incomingHolesAsBoxes.Add(incHole, incHoleBox);
      }
      foreach (var baseHole in basePanel.Holes)
      {
        var incHolePoints = new List<Point3D>();
        foreach (var node in baseHole.Nodes)
        {
          if (plan.BaseModel.Data.NodesById.ContainsKey(node))
            incHolePoints.Add(SMXModel.Node2Point3D(plan.BaseModel.Data.NodesById[node]));
        }
        var incHoleBox = new Box3D(incHolePoints);
        baseHolesAsBoxes.Add(baseHole, incHoleBox);
      }

      // for each incoming hole check whether the same one exists in base
      foreach (var baseHole in incomingHolesAsBoxes)
      {
        // Identical means each box contains the other; Modified means only one contains the other;
        // NotFound means neither holds for any base hole. The loop stops at the first base hole
        // that is Identical or Modified.
        eHoleState baseHoleState = eHoleState.NotFound;
        foreach (var incHole in baseHolesAsBoxes)
        {
          var a = baseHole.Value.Contains(incHole.Value, 1e-06);
          var b = incHole.Value.Contains(baseHole.Value, 1e-06);
          if (a && b)
          {
            baseHoleState = eHoleState.Identical;
            break;
          }
          else if (a && !b)
          {
            baseHoleState = eHoleState.Modified;
            break;
          }
          else if (!a && b)
          {
            baseHoleState = eHoleState.Modified;
            break;
          }
        }

        // Only incoming holes with no containing or contained base hole are queued for creation;
        // Modified holes are neither recreated nor removed.
        if (baseHoleState == eHoleState.NotFound)
        {
          basePanelDeletedHoles.Add(baseHole.Key);
        }
      }



      // check if base holes are present in incoming holes
      foreach (var baseHole in baseHolesAsBoxes)
      {
        // Mirror of the loop above: a base hole with no incoming hole that contains it or lies
        // inside it is put in basePanelAddedHoles.
        eHoleState baseHoleState = eHoleState.NotFound;
        foreach (var incHole in incomingHolesAsBoxes)
        {
          var a = baseHole.Value.Contains(incHole.Value, 1e-06);
          var b = incHole.Value.Contains(baseHole.Value, 1e-06);
          if (a && b)
          {
            baseHoleState = eHoleState.Identical;
            break;
          }
          else if (a && !b)
          {
            baseHoleState = eHoleState.Modified;
            break;
          }
          else if (!a && b)
          {
            baseHoleState = eHoleState.Modified;
            break;
          }
        }

        if (baseHoleState == eHoleState.NotFound)
        {
          basePanelAddedHoles.Add(baseHole.Key);
        }
      }

      // add holes that don't exist in the base panel
      foreach(var contour in basePanelDeletedHoles)
      {
        // New holes get fresh Robot ids (no RobotId argument) and are then hosted on the panel's
        // existing Robot object.
        int result = CreateRobotContour(contour, incomingPanel.Id, userBarsId, userObjsId, (nodeId, edgeIndex, objNumber) =>
        {
          Import.SessionData.SmxNodesOnRsaEdgesIdMap.AddMap(nodeId, new EdgeInfo { EdgeIndexFrom1 = edgeIndex, ObjectRsaId = objNumber });
          Import.SessionData.SmxNodesOnRsaObjectsIdMap.AddMap(nodeId, objNumber);
        });

        if(result > 0)
        {
          SetRSAHost(result, RobotId);
        }
        
      }
    }

    /// <summary>
    /// Reads the host's current hosted selection, adds one object and writes it back, so objects
    /// hosted earlier are kept; if the host is not a RobotObjObject nothing happens.
    /// </summary>
    private void SetRSAHost(int hosted, int host)
    {
      RobotObjObject hog = _strategy.Structure.Objects.Get(host) as RobotObjObject;
      if (hog != null)
      {
        RobotSelection sel = hog.GetHostedObjects();
        sel.AddOne(hosted);
        hog.SetHostedObjects(sel);
      }
    }

    /// <summary>
    /// Applies the SMX local X direction and normal flip to every Robot face of one panel.
    /// </summary>
    private void SetRsaPanelsLocalDirectionXandDirZ(Panel panel, IEnumerable<RobotObjObject> rsaPanels)
    {
      // LocalDirectionX must be non-null and hold exactly three numbers separated by single
      // spaces, parsed with the invariant culture. For example "1 0 0" sets the vector (1, 0, 0),
      // while "1,0,0" splits into one item and is ignored.
      string[] localDirectionX = panel.LocalDirectionX.Split(' ');
      if (localDirectionX.Count() == 3)
      {
        double x = 0, y = 0, z = 0;
        if (double.TryParse(localDirectionX[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x) &&
          double.TryParse(localDirectionX[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y) &&
          double.TryParse(localDirectionX[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out z))
        {
          // A zero vector is treated as "no direction given" and leaves the Robot default in
          // place.
          if (x != 0 || y != 0 || z != 0)
          {
            foreach (var rsaPanel in rsaPanels)
            {
              rsaPanel.Main.Attribs.SetDirX(IRobotObjLocalXDirDefinitionType.I_OLXDT_VECTOR, x, y, z);
              rsaPanel.Update();
            }
          }
        }
      }

      // When NormalReversed is false, DirZ is not written, so the Robot value stays as it was.
      if(panel.NormalReversed)
      {
        foreach (var rsaPanel in rsaPanels)
        {
          rsaPanel.Main.Attribs.DirZ = 1;
          rsaPanel.Update();
        }
      }
    }


    /// <summary>
    /// Maps the SMX structural type to a Robot structural type and to labels for every face of the
    /// panel.
    /// </summary>
    private void SetRsaPanelsReinfLabels(Panel panel, IEnumerable<RobotObjObject> rsaPanels)
    {
      switch (panel.StructuralType)
      {
        case PanelStructuralType.Slab:
          foreach (var rsaPanel in rsaPanels)
          {
            rsaPanel.StructuralType = IRobotObjectStructuralType.I_OST_PLATE_SHELL;
            rsaPanel.SetLabel(IRobotLabelType.I_LT_PANEL_CALC_MODEL, Import.Structure.Labels.GetPredefinedName(IRobotPredefinedLabel.I_PL_PANEL_CALC_MODEL_SHELL));
            rsaPanel.SetLabel(IRobotLabelType.I_LT_PANEL_REINFORCEMENT, Import.Structure.Labels.GetPredefinedName(IRobotPredefinedLabel.I_PL_PANEL_REINFORCEMENT_SLAB));
          }
          break;
        case PanelStructuralType.Wall:
          foreach (var rsaPanel in rsaPanels)
          {
            rsaPanel.StructuralType = IRobotObjectStructuralType.I_OST_WALL;
            rsaPanel.SetLabel(IRobotLabelType.I_LT_PANEL_CALC_MODEL, Import.Structure.Labels.GetPredefinedName(IRobotPredefinedLabel.I_PL_PANEL_CALC_MODEL_SHELL));
            rsaPanel.SetLabel(IRobotLabelType.I_LT_PANEL_REINFORCEMENT, Import.Structure.Labels.GetPredefinedName(IRobotPredefinedLabel.I_PL_PANEL_REINFORCEMENT_WALL));
          }
          break;
        // Curtain walls are Robot walls with a dedicated calculation-model label and get no
        // reinforcement label.
        case PanelStructuralType.CurtainWall:
          foreach (var rsaPanel in rsaPanels)
          {
            rsaPanel.StructuralType = IRobotObjectStructuralType.I_OST_WALL;
            rsaPanel.SetLabel(IRobotLabelType.I_LT_PANEL_CALC_MODEL, EnsureCurtainWallCalcModelLabel());
          }
          break;
        case PanelStructuralType.Undefined:
        default:
          // set everything as default
          foreach (var rsaPanel in rsaPanels)
          {
            // Undefined and unknown types become inactive objects and receive no labels.
            rsaPanel.StructuralType = IRobotObjectStructuralType.I_OST_INACTIVE;
          }
          break;
      }
    }

    /// <summary>
    /// Divides the model diagonal by 40 and snaps the result down to a step of a fixed size table.
    /// For example, a diagonal of 30 gives 0.75, which returns 0.5, and a diagonal of 100 gives
    /// 2.5, which returns 2.0. Diagonals below 2 or at least 3400 return 0, which callers read as
    /// "leave mesh settings alone".
    /// </summary>
    private double GetMeshElemSizeForModelDiameter(double diameter)
    {
      var meshSize = diameter / 40.0;
      if (meshSize < 0.05)
      {
        return 0.0;
      }
      else if (meshSize < 0.15)
      {
        return 0.1;
      }
      else if (meshSize < 0.4)
      {
        return 0.2;
      }
      else if (meshSize < 0.85)
      {
        return 0.5;
      }
      else if (meshSize < 1.50)
      {
        return 1.0;
      }
      else if (meshSize < 4.00)
      {
        return 2.0;
      }
      else if (meshSize < 8.50)
      {
        return 5.0;
      }
      else if (meshSize < 15.00)
      {
        return 10.0;
      }
      else if (meshSize < 40.00)
      {
        return 20.0;
      }
      else if (meshSize < 85.00)
      {
        return 50.0;
      }
      else
      {
        return 0.0;
      }
    }

    /// <summary>
    /// Marks the Robot object as meshed, which together with its contour geometry makes
    /// IsObjectAPanel true. Thickness label and name template are set only when the section id
    /// exists in the input; a null or empty name falls back to "%s_%n".
    /// </summary>
    private RobotObjObject AttribPanel(int iObj, int panelSectionId, string panelName)
    {
      var obj = (RobotObjObject)_strategy.Structure.Objects.Get(iObj);

      obj.Main.Attribs.Meshed = 1;
      if (Import.SmxInput.Data.PanelSectionsById.ContainsKey(panelSectionId))
      {
        obj.SetLabel(IRobotLabelType.I_LT_PANEL_THICKNESS, Import.Labels.EnsureThicknessLabel(panelSectionId));
        if (panelName != null)
        {
          if (panelName != "")
          {
            obj.NameTemplate = panelName;
          }
          else
          {
            obj.NameTemplate = "%s_%n";
          }
        }
        else
        {
          obj.NameTemplate = "%s_%n";
        }
      }
      // Update commits the attribute, label and name changes to the Robot object.
      obj.Update();
      return obj;
    }

    /// <summary>
    /// Builds one Robot contour object from an SMX contour and returns its Robot number, or 0 if
    /// the contour is rejected. A non-zero rsaContourId means "rewrite that existing object"
    /// instead of creating a new one. The reactor is called for both end nodes of every edge or
    /// arc, with the 1-based part index and the Robot number.
    /// </summary>
    private int CreateRobotContour(Autodesk.SMX.Core.Schema.Contour contour, int Id, IdMap1ToN userBarsId, IdMap1ToN userObjsId, Action<int, int, int> reactor, int rsaContourId = 0)
    {
      var contourPointsIds = contour.GetNodesWithTessellation().ToList();

      var recreateContour = rsaContourId != 0;


      if(!recreateContour)
      { 
        // For a new object, an id already mapped to the SMX id is reused. Otherwise the search
        // starts at FreeNumber and skips ids reserved in the user bar or object maps. For example,
        // FreeNumber 10 with 10 reserved for a bar and 11 for an object gives 12.
        if ((userBarsId != null) && (userObjsId != null))
        {
          if (userObjsId.BySmxId.ContainsKey(Id))
            rsaContourId = userObjsId.BySmxId[Id].First().NativeId;
          if (rsaContourId == 0)
          {
            rsaContourId = Import.Structure.Objects.FreeNumber;
            while (userBarsId.ByNativeId.ContainsKey(rsaContourId) || userObjsId.ByNativeId.ContainsKey(rsaContourId))
              rsaContourId++;
          }
        }
        else
        {
          rsaContourId = Import.Structure.Objects.FreeNumber;
        }
        // The chosen number is then moved past ids that already exist in the structure, skipping
        // reserved ids again after each step.
        while (Import.Structure.Objects.Exist(rsaContourId) != 0)
        {
          rsaContourId++;
          while (userBarsId.ByNativeId.ContainsKey(rsaContourId) || userObjsId.ByNativeId.ContainsKey(rsaContourId))
            rsaContourId++;
        }
      }



      // Arcs are keyed by their start node; two arcs with the same start node make ToDictionary
      // throw.
      var arces = contour.Curves.Where(c => c is CurveArc).Select(c => (CurveArc)c).ToDictionary(c => c.StartNode);

      // Rewriting an existing object always goes through the segment branch below, even for a
      // contour with only straight edges.
      if (arces.Count == 0 && !recreateContour)
      {
        // Edge i + 1 reports its start node and the next node, wrapping at the end. For example,
        // with 4 nodes, edge 4 reports nodes 4 and 1. The reactor runs before IsContourOK, so the
        // maps are filled even for a rejected contour.
        for (int i = 0; i < contourPointsIds.Count; i++)
        {
          reactor(contourPointsIds[i], i + 1, rsaContourId);
          reactor(contourPointsIds[(i + 1) % (contourPointsIds.Count)], i + 1, rsaContourId);
        }

        List<Point3D> points = contourPointsIds.Select(n => SMXModel.Node2Point3D(Import.SmxInput.Data.NodesById[n])).ToList();

        if (IsContourOK(points))
        {
          CreateRobotContourWithoutArces(rsaContourId, points);
        }
        else
          rsaContourId = 0;
      }
      else
      {
        var parts = new List<object>();
        int i = 0;
        // Splits the tessellated node list into parts: an arc where a node starts an arc,
        // otherwise a straight segment to the next node (wrapping to the first). The part's count
        // becomes the edge index passed to the reactor.
        while (i < contourPointsIds.Count)
        {
          if (arces.ContainsKey(contourPointsIds[i]))
          {
            CurveArc arc = arces[contourPointsIds[i]];

            parts.Add(arc);

            reactor(arc.StartNode, parts.Count, rsaContourId);
            reactor(arc.EndNode, parts.Count, rsaContourId);

            // Removing the arc means a later visit of the same start node is treated as a straight
            // segment.
            arces.Remove(contourPointsIds[i]);

            // Jumps over the arc's tessellation points so they are not turned into line segments.
            // For example, at i = 2 with 5 tessellation points, i becomes 6.
            i = i + arc.Tessellation.Count - 1;
          }
          else
          {
            // Only segment[0] is used when the Robot geometry is built; each Robot line segment is
            // given by its start point, and the next part's start closes it.
            int[] segment = new int[2] { contourPointsIds[i], contourPointsIds[(i + 1) % contourPointsIds.Count] };

            parts.Add(segment);

            reactor(segment[0], parts.Count, rsaContourId);
            reactor(segment[1], parts.Count, rsaContourId);
            ++i;
          }
        }

        // One part alone cannot form a contour, so the result is 0.
        if (parts.Count() > 1)
        {
          IRobotObjObject obj;
          IRobotGeoContour aArray;

          if (recreateContour)
          {
            // The existing object's geometry is cleared and re-initialized, then refilled with the
            // new parts in place.
            obj = Import.RobotAccess.Structure.Objects.Get(rsaContourId) as IRobotObjObject;
            aArray = (IRobotGeoContour)obj.Main.Geometry;
            aArray.Clear();
            aArray.Initialize();
          }
          else
          {
            aArray = (IRobotGeoContour)Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_CONTOUR);
          }
       
          foreach (var part in parts)
          {
            if (part is CurveArc)
            {
              CurveArc arc = (CurveArc)part;
              IRobotGeoSegmentArc aArc = (IRobotGeoSegmentArc)Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_SEGMENT_ARC);
              // P1 is the arc start with the model offset applied; P2 is taken from the arc's
              // third node and written without OffsetWithVector.
              Point3D startCoord = Geometry.GetCooridinates(arc.StartNode, Import.SmxInput.Data);
              Point3D centerCoord = Geometry.GetCooridinates(arc.Arc3rdNode, Import.SmxInput.Data);
              double[] xyz = { startCoord.X, startCoord.Y, startCoord.Z };
              OffsetWithVector(startCoord, Import.OffsetVector, ref xyz);
              aArc.P1.Set(xyz[0], xyz[1], xyz[2]);
              xyz = new double[] { centerCoord.X, centerCoord.Y, centerCoord.Z };
              aArc.P2.Set(xyz[0], xyz[1], xyz[2]);
              aArc.Div.IsAnalytical = true;
              aArray.Add((RobotGeoSegment)aArc);
            }
            else if (part is int[])
            {
              int[] segment = (int[])part;
              IRobotGeoSegmentLine aSeg = (IRobotGeoSegmentLine)Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_SEGMENT_LINE);
              Point3D coord = Geometry.GetCooridinates(segment[0], Import.SmxInput.Data);
              double[] xyz = { coord.X, coord.Y, coord.Z };
              OffsetWithVector(coord, Import.OffsetVector, ref xyz);
              aSeg.P1.Set(xyz[0], xyz[1], xyz[2]);
              aArray.Add((RobotGeoSegment)aSeg);
            }
          }

          // The contour must be initialized after all segments are added and before it is assigned
          // to an object.
          aArray.Initialize();

          if (!recreateContour)
          {
            obj = Import.Structure.Objects.Create(rsaContourId);
          }
          else
          {
            obj = Import.RobotAccess.Structure.Objects.Get(rsaContourId) as IRobotObjObject;
          }

          

          obj.Main.Geometry = (RobotGeoObject)aArray;
          obj.Initialize();
        }
        else
          rsaContourId = 0;
      }
      return rsaContourId;
    }

    /// <summary>
    /// Returns true once a third point is found that is not collinear with the first two points.
    /// For example, (0,0,0), (1,0,0), (2,0,0) gives no such point, so the contour is rejected.
    /// </summary>
    private bool IsContourOK(IEnumerable<Point3D> contour)
    {
      bool result = true;
      List<Point3D> arr = new List<Point3D>();
      

      Vector3D CurValidNormal = new Vector3D(0, 0, 1);
      foreach (var pt in contour)
      {
        if(arr.Count < 2)
        {
          arr.Add(pt);
        }
        else
        {
          // Both vectors start at the second point; a cross product longer than Geometry.Eps after
          // normalizing means the angle between them is not close to 0 or 180 degrees.
          var pt01 = arr[0] - arr[1];
          var pt05 = pt - arr[1];
          pt01.Normalize();
          pt05.Normalize();
          if (Vector3D.CrossProduct(pt01, pt05).Length > Geometry.Eps)
          {
            arr.Add(pt);
            CurValidNormal = Vector3D.CrossProduct(pt01, pt05); ;
            CurValidNormal.Normalize();
            break;
          }
        }
      }

      if(arr.Count != 3)
        result = false;
      return result;
    }
    /// <summary>
    /// Fills a Robot points array, which is indexed from 1, with the offset coordinates, and
    /// creates a straight-edged contour object with number iObj.
    /// </summary>
    private void CreateRobotContourWithoutArces(int iObj, IEnumerable<Point3D> contour)
    {
      RobotPointsArray aArray = (RobotPointsArray) Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_POINTS_ARRAY);
      aArray.SetSize(contour.Count());
      int i = 0;
      foreach (Point3D point in contour)
      {
        double[] xyz = { point.X, point.Y, point.Z };
        OffsetWithVector(point, Import.OffsetVector, ref xyz);
        aArray.Set(++i, xyz[0], xyz[1], xyz[2]);
      }

      Import.Structure.Objects.CreateContour(iObj, aArray);
    }

    /// <summary>
    /// Creates an unmeshed polyline object at the structure's next free number and returns that
    /// number; with Meshed set to 0, IsObjectAPanel is false for it.
    /// </summary>
    internal int CreateRobotPolyline(Point3D[] point3D)
    {
      RobotGeoPolyline aArray = (RobotGeoPolyline)Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_POLYLINE);
      for (int i = 0; i < point3D.Count(); i++)
      {
        RobotGeoSegmentLine aSeg = (RobotGeoSegmentLine)Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_SEGMENT_LINE);
        double[] xyz = { point3D[i].X, point3D[i].Y, point3D[i].Z };
        OffsetWithVector(point3D[i], Import.OffsetVector, ref xyz);
        aSeg.P1.Set(xyz[0], xyz[1], xyz[2]);
        aArray.Add((RobotGeoSegment)aSeg);
      }
      aArray.Initialize();
      int iObj = Import.Structure.Objects.FreeNumber;
      IRobotObjObject obj = Import.Structure.Objects.Create(iObj);
      obj.Main.Geometry = (RobotGeoObject)aArray;
      obj.Main.Attribs.Meshed = 0;
      obj.Initialize();

      return obj.Number;
    }

    public bool IsObjectAPanel(int objNum)
    {
      return IsObjectAPanel((IRobotObjObject)Import.Structure.Objects.Get(objNum));
    }

    /// <summary>
    /// A Robot object counts as a panel only when its geometry is a contour and its Meshed
    /// attribute is non-zero.
    /// </summary>
    public static bool IsObjectAPanel(IRobotObjObject obj)
    {
      return obj.Main.Geometry.Type == IRobotGeoObjectType.I_GOT_CONTOUR && (obj.Main.Attribs.Meshed != 0);
    }

    /// <summary>
    /// Same parts-building as the new-object path of CreateRobotContour, but it always picks a free
    /// id and always creates a new object.
    /// </summary>
    private int UpdateRobotContour(Autodesk.SMX.Core.Schema.Contour contour, int Id, IdMap1ToN userBarsId, IdMap1ToN userObjsId, Action<int, int, int> reactor)
    {
      var contourPointsIds = contour.GetNodesWithTessellation().ToList();

      var iObj = 0;
      if ((userBarsId != null) && (userObjsId != null))
      {
        if (userObjsId.BySmxId.ContainsKey(Id))
          iObj = userObjsId.BySmxId[Id].First().NativeId;
        if (iObj == 0)
        {
          iObj = Import.Structure.Objects.FreeNumber;
          while (userBarsId.ByNativeId.ContainsKey(iObj) || userObjsId.ByNativeId.ContainsKey(iObj))
            iObj++;
        }
      }
      else
      {
        iObj = Import.Structure.Objects.FreeNumber;
      }
      while (Import.Structure.Objects.Exist(iObj) != 0)
      {
        iObj++;
        while (userBarsId.ByNativeId.ContainsKey(iObj) || userObjsId.ByNativeId.ContainsKey(iObj))
          iObj++;
      }

      var arces = contour.Curves.Where(c => c is CurveArc).Select(c => (CurveArc)c).ToDictionary(c => c.StartNode);

      if (arces.Count == 0)
      {
        for (int i = 0; i < contourPointsIds.Count; i++)
        {
          reactor(contourPointsIds[i], i + 1, iObj);
          reactor(contourPointsIds[(i + 1) % (contourPointsIds.Count)], i + 1, iObj);
        }

        List<Point3D> points = contourPointsIds.Select(n => SMXModel.Node2Point3D(Import.SmxInput.Data.NodesById[n])).ToList();

        if (IsContourOK(points))
        {
          CreateRobotContourWithoutArces(iObj, points);
        }
        else
          iObj = 0;
      }
      else
      {
        var parts = new List<object>();
        int i = 0;
        while (i < contourPointsIds.Count)
        {
          if (arces.ContainsKey(contourPointsIds[i]))
          {
            CurveArc arc = arces[contourPointsIds[i]];

            parts.Add(arc);

            reactor(arc.StartNode, parts.Count, iObj);
            reactor(arc.EndNode, parts.Count, iObj);

            arces.Remove(contourPointsIds[i]);

            i = i + arc.Tessellation.Count - 1;
          }
          else
          {
            int[] segment = new int[2] { contourPointsIds[i], contourPointsIds[(i + 1) % contourPointsIds.Count] };

            parts.Add(segment);

            reactor(segment[0], parts.Count, iObj);
            reactor(segment[1], parts.Count, iObj);
            ++i;
          }
        }

        if (parts.Count() > 1)
        {
          IRobotGeoContour aArray = (IRobotGeoContour)Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_CONTOUR);
          foreach (var part in parts)
          {
            if (part is CurveArc)
            {
              CurveArc arc = (CurveArc)part;
              IRobotGeoSegmentArc aArc = (IRobotGeoSegmentArc)Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_SEGMENT_ARC);
              Point3D startCoord = Geometry.GetCooridinates(arc.StartNode, Import.SmxInput.Data);
              Point3D centerCoord = Geometry.GetCooridinates(arc.Arc3rdNode, Import.SmxInput.Data);
              double[] xyz = { startCoord.X, startCoord.Y, startCoord.Z };
              OffsetWithVector(startCoord, Import.OffsetVector, ref xyz);
              aArc.P1.Set(xyz[0], xyz[1], xyz[2]);
              xyz = new double[] { centerCoord.X, centerCoord.Y, centerCoord.Z };
              aArc.P2.Set(xyz[0], xyz[1], xyz[2]);
              aArc.Div.IsAnalytical = true;
              aArray.Add((RobotGeoSegment)aArc);
            }
            else if (part is int[])
            {
              int[] segment = (int[])part;
              IRobotGeoSegmentLine aSeg = (IRobotGeoSegmentLine)Import.RobotAccess.CmpntFactory.Create(IRobotComponentType.I_CT_GEO_SEGMENT_LINE);
              Point3D coord = Geometry.GetCooridinates(segment[0], Import.SmxInput.Data);
              double[] xyz = { coord.X, coord.Y, coord.Z };
              OffsetWithVector(coord, Import.OffsetVector, ref xyz);
              aSeg.P1.Set(xyz[0], xyz[1], xyz[2]);
              aArray.Add((RobotGeoSegment)aSeg);
            }
          }
          aArray.Initialize();
          IRobotObjObject obj = Import.Structure.Objects.Create(iObj);
          obj.Main.Geometry = (RobotGeoObject)aArray;
          obj.Initialize();
        }
        else
          iObj = 0;
      }
      return iObj;
    }

    internal void RemoveObject(int rsaId)
    {
      Import.Structure.Objects.Delete(rsaId);
    }

    /// <summary>
    /// Exports Robot panels into the SMX output model. Every non-panel object goes into the hole
    /// candidate set, and a candidate becomes a hole only if its host is a panel.
    /// </summary>
    internal void ExportPanelsToSmx()
    {
      Model smxModel = Export.SmxOutput;

      var objects = RobotCollection2Enumerable<RobotObjObject>(Export.Structure.Objects.GetAll());

      var rsaPanels = objects.Where(o => IsObjectAPanel(o)).ToDictionary(o => o.Number);
      var rsaPanelsIds = new HashSet<int>( rsaPanels.Keys );
      var rsaHoles = objects.Where(o => !rsaPanelsIds.Contains(o.Number)).ToDictionary(o => o.Number);

      MessageStartElementsProcess(typeof(Panel), rsaPanels.Count);

      // Grouping by the negated Robot number puts one object in each group, and its key is the SMX
      // panel id. For example, Robot object 7 becomes SMX panel -7.
      var exportedRsaPanels = rsaPanels
        .Values
        .Where(panelRsa => Export.Settings.SelectionMode == ExportSettings.ExportSelectionMode.ExportAll
          || Export.Settings.ObjectsSelection.Contains(panelRsa.Number))
        .GroupBy(panelRsa => -panelRsa.Number);


      // find holes for each panel
      var panel2holesRsaIds = FindRsaHolesForPanels(rsaPanels, rsaHoles);

      foreach (var panelsRsa in exportedRsaPanels)
      {
        int panelId = panelsRsa.Key;

        var rsaPanelsHoles = new List<RobotObjObject>();
        foreach (var panelRsaId in panelsRsa.Select(p => p.Number))
        {
          if (panel2holesRsaIds.ContainsKey(panelRsaId))
          {
            rsaPanelsHoles.AddRange(panel2holesRsaIds[panelRsaId].Select(n => (RobotObjObject) Export.Structure.Objects.Get(n)));
          }
        }

        Panel panelSmx;
        // An SMX panel that already has that id is removed and replaced by a clone carrying the
        // new geometry and attributes, so only one panel per id remains.
        if (smxModel.Data.PanelsById.TryGetValue(panelId, out panelSmx))
        {
          smxModel.Data.Panels.Remove(panelSmx);
          panelSmx = (Panel)panelSmx.Clone();
        }
        else
          panelSmx = new Panel();

        ExportPanelGeomtetry(panelsRsa, rsaPanelsHoles, panelSmx);
        ExportPanelAttribs(panelsRsa, panelSmx);

        // Stores the Robot numbers on the SMX panel.
        ExternalSmxParams.SetSmxRobotIds(panelSmx, panelsRsa.Select(o => o.Number));

        smxModel.Data.Panels.Add(panelSmx);
      }
      MessageEndElementsProcess(typeof(Panel));
    }

    /// <summary>
    /// Groups hole candidates by their host's Robot number; holes hosted on an object that is not a
    /// panel are left out.
    /// </summary>
    private Dictionary<int, List<int>> FindRsaHolesForPanels(Dictionary<int, RobotObjObject> rsaPanels, Dictionary<int, RobotObjObject> rsaHoles)
    {
      Dictionary<int, List<int>> panel2holesRsaIds = new Dictionary<int, List<int>>();
      foreach (var hole in rsaHoles.Values)
      {
        RobotObjObject panel;
        if (rsaPanels.TryGetValue(hole.Host, out panel))
        {
          if (!panel2holesRsaIds.ContainsKey(panel.Number))
          {
            panel2holesRsaIds.Add(panel.Number, new List<int>());
          }
          panel2holesRsaIds[panel.Number].Add(hole.Number);
        }
      }
      return panel2holesRsaIds;
    }

    /// <summary>
    /// Faces and holes are rebuilt only from objects whose geometry is a Robot contour; other
    /// geometry types are skipped.
    /// </summary>
    private void ExportPanelGeomtetry(IEnumerable<RobotObjObject> rsaPanels, IEnumerable<RobotObjObject> rsaHoles, Panel panel)
    {
      panel.Faces = new System.Collections.ObjectModel.ObservableCollection<Contour>(rsaPanels
        .Where(p => p.Main.Geometry is RobotGeoContour)
        .Select(p => RsaContour2SmxContour((RobotGeoContour)p.Main.Geometry)));
      panel.Holes = new System.Collections.ObjectModel.ObservableCollection<Contour>(rsaHoles
        .Where(h => h.Main.Geometry is RobotGeoContour)
        .Select(h => RsaContour2SmxContour((RobotGeoContour)h.Main.Geometry)));
    }

    /// <summary>
    /// Converts a Robot contour into SMX nodes and arcs: each segment's P1 becomes a node through
    /// EnsureNode, which may create it in the output model. Straight segments need no curve entry
    /// because consecutive nodes already define them.
    /// </summary>
    public Contour RsaContour2SmxContour(RobotGeoContour rsaGeom)
    {
      Contour result = new Contour();
      for (int i = 0; i < rsaGeom.Segments.Count; i++)
      {
        IRobotGeoSegment curSegment = (IRobotGeoSegment)rsaGeom.Segments.Get(i + 1);
        int nodeId = Export.SmxOutput.Data.EnsureNode(RobotGeoPoint3D2Point3D(curSegment.P1)).Id;
        result.Nodes.Add(nodeId);

        IRobotGeoSegmentArc asArc = curSegment as IRobotGeoSegmentArc;
        if (asArc != null)
        {
          // An arc ends at the next segment's start, with wrap-around. For example, with 4
          // segments, the arc at i = 3 ends at segment (4 % 4) + 1 = 1.
          IRobotGeoSegment nextSegment = (IRobotGeoSegment)rsaGeom.Segments.Get((i + 1) % rsaGeom.Segments.Count + 1);
          int toNodeId = Export.SmxOutput.Data.EnsureNode(RobotGeoPoint3D2Point3D(nextSegment.P1)).Id;
          int midNodeId = Export.SmxOutput.Data.EnsureNode(RobotGeoPoint3D2Point3D(asArc.P2)).Id;

          CurveArc curve = new CurveArc()
          {
            StartNode = nodeId,
            EndNode = toNodeId,
            Arc3rdNode = midNodeId,
            Tessellation = null
          };
          result.Curves.Add(curve);
        }
      }
      return result;
    }

    /// <summary>
    /// Collects the base Robot id of every panel Delete action into one panel selection and deletes
    /// them in one call; int.Parse throws on a non-numeric id, before anything is deleted.
    /// </summary>
    internal void DeletePanelsFromSmxActions(TransferPlan plan)
    {
      var deleteActions = plan.Actions.Where(a => a.AffectedTable == ETable.Panel && a.Kind == TransferAction.ActionKind.Delete).ToList();

      MessageStartElementsProcess(typeof(Panel), deleteActions.Count);

      var sel = Import.Structure.Selections.Create(IRobotObjectType.I_OT_PANEL);
      foreach (TransferAction action in deleteActions)
      {
        int rsaId = int.Parse(plan.getBaseEntityNativeId(action));
        sel.AddOne(rsaId);
      }
      Import.Structure.Objects.DeleteMany(sel);

      MessageEndElementsProcess(typeof(Panel));
    }

    /// <summary>
    /// Result of comparing two contour bounding boxes; UpdatePanelGeometry uses it for faces as
    /// well as holes.
    /// </summary>
    private enum eHoleState
    {
      Identical,
      Modified,
      NotFound
    }
  }
}
