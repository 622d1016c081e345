/*
 * Describes a support by six direction conditions, each with a fixed flag, an elastic stiffness
 * and an uplift setting, plus an optional axis plane. The plane is turned into Z, Y and X rotation
 * angles. Fixed flags convert to and from StructNodeRestraint, and stiffnesses convert to and from
 * StructNodeSupport, so getRestraint and getSuppport return the data that the restraint and
 * support constructors took in.
 */
using System;
using System.Xml.Serialization;
using Rhino.Geometry;
using RobotOM;

namespace ZenviNia.Structure.ROBOT
{
  public class RobotSupport : StructObj
  {
    public enum RIGIDSUPPORTUPLIFT
    {
      NEGATIVE = 0,
      NONE = 1,
      POSITIVE = 2,
      RESTRAINT = 3
    };
    /// <summary>
    /// Holds the settings for one translation or rotation direction. The copy constructor copies
    /// its three values one by one.
    /// </summary>
    public class RobotSupportDirParams
    {
      public bool mDirectionFixed;
      public double mElasticStiffness;
      public RIGIDSUPPORTUPLIFT mUpliftCondition = RIGIDSUPPORTUPLIFT.NONE;
      public RobotSupportDirParams() { }
      public RobotSupportDirParams(bool dircFixed, double elasticStiffness, RIGIDSUPPORTUPLIFT upliftCondition)
      {
        mDirectionFixed = dircFixed;
        mElasticStiffness = elasticStiffness;
        mUpliftCondition = upliftCondition;
      }
      public RobotSupportDirParams(RobotSupportDirParams dircParams)
      {
        mDirectionFixed = dircParams.mDirectionFixed;
        mElasticStiffness = dircParams.mElasticStiffness;
        mUpliftCondition = dircParams.mUpliftCondition;
      }
    };

    /// <summary>
    /// Each direction gets its own instance, starting as not fixed, with stiffness 0 and uplift
    /// NONE.
    /// </summary>
    public RobotSupportDirParams mUXSupportCondition = new RobotSupportDirParams();
    public RobotSupportDirParams mUYSupportCondition = new RobotSupportDirParams();
    public RobotSupportDirParams mUZSupportCondition = new RobotSupportDirParams();
    public RobotSupportDirParams mRXSupportCondition = new RobotSupportDirParams();
    public RobotSupportDirParams mRYSupportCondition = new RobotSupportDirParams();
    public RobotSupportDirParams mRZSupportCondition = new RobotSupportDirParams();
    private Plane man_axis;
    internal double RotationZ, RotationY, RotationX;
    public RobotSupport() : base () { }
    public RobotSupport(int id, string name) : base(id, name) { }
    /// <summary>
    /// Only stores the plane; RotationX, RotationY and RotationZ stay 0 unless
    /// ComputeRotationAngles is called.
    /// </summary>
    public RobotSupport(int id, string name, Plane plane) : base(id, name) { man_axis = plane; }
    /// <summary>
    /// Stores the given condition objects by reference, so later changes through the caller's
    /// objects show up here; a null argument leaves that direction null. The angles are computed
    /// only when the plane is valid.
    /// </summary>
    public RobotSupport(int id, string name, Plane axisPlane, RobotSupportDirParams UX, RobotSupportDirParams UY, RobotSupportDirParams UZ, 
      RobotSupportDirParams RX, RobotSupportDirParams RY, RobotSupportDirParams RZ):this(id, name, axisPlane)
    {
      mUXSupportCondition = UX;
      mUYSupportCondition = UY;
      mUZSupportCondition = UZ;
      mRXSupportCondition = RX;
      mRYSupportCondition = RY;
      mRZSupportCondition = RZ;
      if (axisPlane.IsValid)
        ComputeRotationAngles(axisPlane);
    }
   
    /// <summary>
    /// When restraint is null, all six directions stay free and Name keeps the value set by the
    /// base constructor.
    /// </summary>
    public RobotSupport(int id, StructNodeRestraint restraint) :base(id)
    {
      if (restraint != null)
      {
        Name = restraint.ToString();
        mUXSupportCondition.mDirectionFixed = restraint.X;
        mUYSupportCondition.mDirectionFixed = restraint.Y;
        mUZSupportCondition.mDirectionFixed = restraint.Z;
        mRXSupportCondition.mDirectionFixed = restraint.XX;
        mRYSupportCondition.mDirectionFixed = restraint.YY;
        mRZSupportCondition.mDirectionFixed = restraint.ZZ;
      }
    }

    /// <summary>
    /// support is read without a null check, so it must not be null. Name replaces the name taken
    /// from restraint.ToString().
    /// </summary>
    public RobotSupport(int id, string name, StructNodeRestraint restraint, StructNodeSupport support) : this(id, restraint)
    {
      Name = name;
      mUXSupportCondition.mElasticStiffness = support.X;
      mUYSupportCondition.mElasticStiffness = support.Y;
      mUZSupportCondition.mElasticStiffness = support.Z;
      mRXSupportCondition.mElasticStiffness = support.XX;
      mRYSupportCondition.mElasticStiffness = support.YY;
      mRZSupportCondition.mElasticStiffness = support.ZZ;
    }
    /// <summary>
    /// Reads the change-of-basis matrix between the plane and WorldXY as Z-Y-X angles in radians,
    /// from the first column and the third row. A plane equal to WorldXY gives the identity matrix
    /// and all three angles 0.
    /// </summary>
    internal void ComputeRotationAngles(Plane value)
    {
      Transform xform = Rhino.Geometry.Transform.ChangeBasis(value, Rhino.Geometry.Plane.WorldXY);
      RotationZ = Math.Atan2(xform[1, 0], xform[0, 0]);
      RotationY = Math.Asin(-xform[2, 0]);
      RotationX = Math.Atan2(xform[2, 1], xform[2, 2]);
    }
    /// <summary>
    /// Builds a new restraint from the six fixed flags in the same UX to RZ order as the
    /// constructor reads them.
    /// </summary>
    public StructNodeRestraint getRestraint()
    {
      return new StructNodeRestraint(mUXSupportCondition.mDirectionFixed, mUYSupportCondition.mDirectionFixed, mUZSupportCondition.mDirectionFixed, 
        mRXSupportCondition.mDirectionFixed, mRYSupportCondition.mDirectionFixed, mRZSupportCondition.mDirectionFixed);
    }
    /// <summary>
    /// Builds a new support from the six stiffness values in the same UX to RZ order; uplift
    /// conditions are not included.
    /// </summary>
    public StructNodeSupport getSuppport()
    {
      return new StructNodeSupport(mUXSupportCondition.mElasticStiffness, mUYSupportCondition.mElasticStiffness, mUZSupportCondition.mElasticStiffness,
        mRXSupportCondition.mElasticStiffness, mRYSupportCondition.mElasticStiffness, mRZSupportCondition.mElasticStiffness);
    }
   
  }
}
