/*
 * Stores surface-mesh settings in one of two modes and writes them onto a Robot object's mesh
 * parameters. The simple constructor chooses the Coons method with panel division and forcing
 * ratio. The other constructor chooses Delaunay with its size, quality and level values.
 * ApplyMeshSettings reads IsSimpleMode to decide which group of settings to write, then sets the
 * element-size generation rule.
 */
using RobotOM;
using System;

namespace ZenviNia.Structure.ROBOT
{
  public class RobotMeshing
  {
    /// <summary>
    /// ApplyMeshSettings casts these values straight to IRobotMeshPanelDivType, so each member must
    /// keep its number.
    /// </summary>
    public enum RobotMeshPanelDivision
    {
      TRIANG_IN_TRIANG = 1, // Triangular division (TRIANG_IN_TRIANG)
      TRIANG_AND_SQUARE_IN_TRIANG = 2, // Triangular and square elements in triangular areas (TRIANG_AND_SQUARE_IN_TRIANG)
      TRIANG_AND_TRAPEZ_IN_TRIANG = 3, // Triangular and trapezoid elements in triangular areas (TRIANG_AND_TRAPEZ_IN_TRIANG)
      SQUARE_IN_RECT = 4, // Square and triangular elements in rectangular areas (SQUARE_IN_RECT)
      TRIANG_IN_RECT = 5 // Triangular division (TRIANG_IN_RECT)
    }
    /// <summary>
    /// Cast directly to IRobotMeshForcingRatio, so the numbers must stay as they are.
    /// </summary>
    public enum RobotMeshForcingRatio
    {
      NONE = 1, // No forcing dimensions
      ANY = 2, // Any dimensions
      PROPOSED = 3, // Proposed dimensions (PROPOSED)
      RECOMMENDED = 4, // Recommended dimensions (RECOMMENDED)
      FORCED = 5 // Compulsory dimensions (COMPULSORY)
    }
    /// <summary>
    /// Cast directly to IRobotMeshDelaunayType, so the numbers must stay as they are.
    /// </summary>
    public enum RobotMeshDelaunayType
    {
      DELAUNAY = 1, // DELAUNAY triangulation
      KANG = 2, // KANG triangulation
      DELAUNAY_AND_KANG = 3 // DELAUNAY and KANG triangulation
    }

    
    /// <summary>
    /// The internal parameterless constructor keeps these defaults, which means simple mode with
    /// Coons settings.
    /// </summary>
    internal bool Smoothing = false;
    internal double ElementSize = 1.0;
    internal bool IsSimpleMode = true;
    internal RobotMeshPanelDivision PanelDivision = RobotMeshPanelDivision.TRIANG_AND_SQUARE_IN_TRIANG;
    internal RobotMeshForcingRatio ForcingRatio = RobotMeshForcingRatio.RECOMMENDED;
    internal bool RegularMesh = true;
    internal RobotMeshDelaunayType DelaunayType = RobotMeshDelaunayType.DELAUNAY;
    internal double H0 = 0.3;
    internal double HMax = 1000.0;
    internal double Q = 1.2;
    internal int NumberOfLevels = 1;

    internal RobotMeshing() { }
    /// <summary>
    /// The Delaunay fields stay at their defaults here, because the Coons branch never reads them.
    /// </summary>
    public RobotMeshing(double size, RobotMeshPanelDivision div, RobotMeshForcingRatio ratio)
    {
      IsSimpleMode = true;
      ElementSize = size;
      PanelDivision = div;
      ForcingRatio = ratio;
    }

    /// <summary>
    /// The parameter names hide the fields of the same name, so this. is needed for those
    /// assignments.
    /// </summary>
    public RobotMeshing(double size, bool regular, RobotMeshDelaunayType type, double H0, double HMax, double Q, int levels, bool smoothing)
    {
      IsSimpleMode = false;
      ElementSize = size;
      RegularMesh = regular;
      DelaunayType = type;
      this.H0 = H0;
      this.HMax = HMax;
      this.Q = Q;
      NumberOfLevels = levels;
      Smoothing = smoothing;
    }
    /// <summary>
    /// If Params is null, nothing is written and no error is raised.
    /// </summary>
    internal void ApplyMeshSettings(RobotObjObject pRobotObjObject)
    {
      IRobotObjMesh pMesh = pRobotObjObject.Mesh;
      IRobotMeshParams pMeshParams = pMesh.Params;
      if (pMeshParams != null)
      {
        if (IsSimpleMode == false)
        {
          pMeshParams.SurfaceParams.Method.Method = IRobotMeshMethodType.IRMMT_DELAUNAY;
          IRobotMeshDelaunayParams pDelaunayParams = pMeshParams.SurfaceParams.Delaunay;
          pDelaunayParams.RegularMesh = RegularMesh;
          pDelaunayParams.Type = (IRobotMeshDelaunayType)DelaunayType;
          pDelaunayParams.H0 = H0;
          pDelaunayParams.H_max = HMax;
          pDelaunayParams.Q = Q;
          // Limits the level count to between 1 and 3. For example, 0 becomes 1 and 5 becomes 3.
          pDelaunayParams.NumberOfLevels = Math.Min(3,Math.Max(1,NumberOfLevels));
          pDelaunayParams.EmittersSmoothing = Smoothing;
        }
        else
        {
          pMeshParams.SurfaceParams.Method.Method = IRobotMeshMethodType.IRMMT_COONS;
          IRobotMeshCoonsParams pCoonsParams = pMeshParams.SurfaceParams.Coons;
          pCoonsParams.PanelDivisionType = (IRobotMeshPanelDivType)PanelDivision;
          pCoonsParams.ForcingRatio = (IRobotMeshForcingRatio)ForcingRatio;
        }
        // A size of zero or less falls back to the default generation rule and leaves the existing
        // element size alone. A size of 0.5 sets absolute generation with 0.5.
        if (ElementSize > 0)
        {
          pMeshParams.SurfaceParams.Generation.Type = IRobotMeshGenerationType.IRMGT_Absolute;
          pMeshParams.SurfaceParams.Generation.ElementSize = ElementSize;
        }
        else
          pMeshParams.SurfaceParams.Generation.Type = IRobotMeshGenerationType.IRMGT_Default;
      }
    }
  }
}
