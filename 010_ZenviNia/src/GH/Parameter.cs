/*
 * Declares Grasshopper parameter and data types for unit enumerations. Each Parameter* class binds
 * the generic enum parameter base to one unit enum and gives it a fixed component GUID. Each GH_*
 * class wraps one unit enum value, and its parameterless constructor supplies the default unit.
 * ParameterPressure and GH_Pressure use the same Units.Stress enum as the stress types.
 */
using System;
using Rhino.DocObjects;
using Grasshopper.Kernel;

namespace ZenviNia.GH
{
  public class ParameterForcePerLength : ggEnumParam<Units.ForcePerLength>
  {
    public ParameterForcePerLength() : base() { }
    /// <summary>
    /// Grasshopper uses this GUID to identify the parameter when documents are saved and loaded, so
    /// it must stay unchanged.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{b61d2785-ba5d-46a7-b9b4-709d328b2bf3}"); } }
  }
  public class ParameterStress : ggEnumParam<Units.Stress>
  {
    public ParameterStress() : base() { }
    public override Guid ComponentGuid { get { return new Guid("{f0ac908d-20fe-4303-adf0-43ce094ad22d}"); } }
  }
  /// <summary>
  /// Offers the same Units.Stress values as ParameterStress, but as a separate parameter with its
  /// own GUID.
  /// </summary>
  public class ParameterPressure : ggEnumParam<Units.Stress>
  {
    public ParameterPressure() : base() { }
    public override Guid ComponentGuid { get { return new Guid("{159b32e4-19ac-4275-acd8-18cb5a84fa01}"); } }
  }
  public class ParameterMass : ggEnumParam<Units.Mass>
  {
    public ParameterMass() : base() { }
    public override Guid ComponentGuid { get { return new Guid("{89895723-d3d8-471f-b316-d6fc0745926f}"); } }
  }
  #region Types
  public class GH_ForcePerLength : GH_BRASATECEnum<Units.ForcePerLength>
  {
    /// <summary>
    /// The parameterless constructor starts at KN_M, while the other constructor wraps a unit
    /// chosen by the caller.
    /// </summary>
    public GH_ForcePerLength() : base(Units.ForcePerLength.KN_M) { }
    public GH_ForcePerLength(Units.ForcePerLength a) : base(a) { }
  }
  public class GH_Stress : GH_BRASATECEnum<Units.Stress>
  {
    public GH_Stress() : base(Units.Stress.mPa) { }
    public GH_Stress(Units.Stress a) : base(a) { }
  }
  public class GH_Pressure : GH_BRASATECEnum<Units.Stress>
  {
    /// <summary>
    /// Defaults to mPa like GH_Stress, because both wrap Units.Stress.
    /// </summary>
    public GH_Pressure() : base(Units.Stress.mPa) { }
    public GH_Pressure(Units.Stress a) : base(a) { }
  }
  public class GH_ForceUnit : GH_BRASATECEnum<Units.Force>
  {
    public GH_ForceUnit() : base(Units.Force.kN) { }
    public GH_ForceUnit(Units.Force a) : base(a) { }
  }
  public class GH_MomentUnit : GH_BRASATECEnum<Units.Moment>
  {
    public GH_MomentUnit() : base(Units.Moment.kN_m) { }
    public GH_MomentUnit(Units.Moment a) : base(a) { }
  }
  public class GH_MassUnit : GH_BRASATECEnum<Units.Mass>
  {
    public GH_MassUnit() : base(Units.Mass.kg) { }
    public GH_MassUnit(Units.Mass a) : base(a) { }
  }
  #endregion
}
