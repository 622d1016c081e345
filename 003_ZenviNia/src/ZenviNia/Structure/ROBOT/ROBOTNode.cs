/*
 * Reads ROBOT node definitions from text token lists, writes a node back to text, and turns a
 * node's restraint and spring data into a PointSupportType. Parse splits the text with
 * TextParser.cbs and passes it to ParseFromList, which calls ParseScaled with unit factors, so all
 * three parse paths end in ParseScaled. In SupportSchema, rigid restraints are set first; spring
 * values then fill only the directions that are not already fixed.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Rhino.Geometry;
using Autodesk.SMX.Core.Schema;
namespace ZenviNia.Structure.ROBOT
{
  /// <summary>
  /// Every constructor sets cro to DefaultLabel after the base constructor runs, including the copy
  /// constructor, so a copied node does not keep the source's cro value.
  /// </summary>
  public class ROBOTNode : StructNode
  {
    public ROBOTNode() : base() { cro = DefaultLabel; }
    public ROBOTNode(ROBOTNode node) : base(node) { cro = DefaultLabel; }
    internal ROBOTNode(IStructNode d) : base(d) { cro = DefaultLabel; }
    internal ROBOTNode(StructNode d) : base(d) { cro = DefaultLabel; }
    public ROBOTNode(int nodeID, Point3d pt) : base(nodeID, pt) { cro = DefaultLabel; }
    internal static ROBOTNode Parse(StructureAnalysisModel mb, string strDef)
    {
      return ParseFromList(mb, TextParser.cbs(strDef));
    }
    internal static ROBOTNode ParseFromList(StructureAnalysisModel mb, List<string> code)
    {
      return ParseScaled(mb, code, 1, 1);
    }
    /// <summary>
    /// Returns null when there are fewer than two tokens or the first token does not match the
    /// keyword; the match ignores case. The id must be an integer, or int.Parse throws. Missing
    /// coordinates stay 0, and only the coordinates are multiplied by lengthFac. For example,
    /// tokens [keyword, "5", "1.5", "2"] with lengthFac 1000 give node 5 at (1500, 2000, 0).
    /// </summary>
    internal static ROBOTNode ParseScaled(StructureAnalysisModel mb, List<string> code, double lengthFac, double forceFac)
    {
      if (code.Count < 2)
        return null;
      if (String.Compare(code[0], StringTable.qtp(9167), true) != 0)
        return null;
      int id = int.Parse(code[1]);
      double x = 0, y = 0, z = 0;
      int count = code.Count;
      // The checks go in order, so z can only be read when x and y are present; tokens after the
      // fifth are ignored.
      if (count > 2)
        x = lengthFac * double.Parse(code[2], ggBasic.ni);
      if (count > 3)
        y = lengthFac * double.Parse(code[3], ggBasic.ni);
      if (count > 4)
        z = lengthFac * double.Parse(code[4], ggBasic.ni);

      return new ROBOTNode(id, new Point3d(x, y, z));
    }
    public override string ToString()
    {
      // Writes the ID and the three coordinates of ModelPoint, with the same separator string
      // between each pair of values.
      Point3d pt = ModelPoint;
      return ID.ToString() + StringTable.qtp(9186) + pt.X.ToString() + StringTable.qtp(9186) + pt.Y.ToString() + StringTable.qtp(9186) + pt.Z.ToString();
    }
    /// <summary>
    /// Builds a new object on each read, and returns null only when both RestraintData and
    /// SupportData are null.
    /// </summary>
    internal PointSupportType SupportSchema
    {
      get
      {
        PointSupportType pointSupport = new PointSupportType();
        // Each restraint flag maps to Yes or No, so when RestraintData exists, all six directions
        // are set before any spring is considered.
        if (RestraintData != null)
        {
          pointSupport.UX = (RestraintData.X ? BoundaryConditionsDegreesOfFreedom.Yes : BoundaryConditionsDegreesOfFreedom.No);
          pointSupport.UY = (RestraintData.Y ? BoundaryConditionsDegreesOfFreedom.Yes : BoundaryConditionsDegreesOfFreedom.No);
          pointSupport.UZ = (RestraintData.Z ? BoundaryConditionsDegreesOfFreedom.Yes : BoundaryConditionsDegreesOfFreedom.No);
          pointSupport.RX = (RestraintData.XX ? BoundaryConditionsDegreesOfFreedom.Yes : BoundaryConditionsDegreesOfFreedom.No);
          pointSupport.RY = (RestraintData.YY ? BoundaryConditionsDegreesOfFreedom.Yes : BoundaryConditionsDegreesOfFreedom.No);
          pointSupport.RZ = (RestraintData.ZZ ? BoundaryConditionsDegreesOfFreedom.Yes : BoundaryConditionsDegreesOfFreedom.No);
        }
        else if (SupportData == null)
          return null;
        // A direction becomes Spring only if it is not already Yes and its stiffness is larger
        // than eps in absolute size. For example, restraint Z = true with support Z = 1e6 keeps UZ
        // as Yes and drops the spring. Support Z = 0.000005 with no Z restraint leaves UZ
        // unchanged.
        if (SupportData != null)
        {
          double eps = 0.00001;
          if (pointSupport.UX != BoundaryConditionsDegreesOfFreedom.Yes && Math.Abs(SupportData.X) > eps)
          {
            pointSupport.UX = BoundaryConditionsDegreesOfFreedom.Spring;
            pointSupport.UXSpring = SupportData.X;
          }
          if (pointSupport.UY != BoundaryConditionsDegreesOfFreedom.Yes && Math.Abs(SupportData.Y) > eps)
          {
            pointSupport.UY = BoundaryConditionsDegreesOfFreedom.Spring;
            pointSupport.UYSpring = SupportData.Y;
          }
          if (pointSupport.UZ != BoundaryConditionsDegreesOfFreedom.Yes && Math.Abs(SupportData.Z) > eps)
          {
            pointSupport.UZ = BoundaryConditionsDegreesOfFreedom.Spring;
            pointSupport.UZSpring = SupportData.Z;
          }
          if (pointSupport.RX != BoundaryConditionsDegreesOfFreedom.Yes && Math.Abs(SupportData.XX) > eps)
          {
            pointSupport.RX = BoundaryConditionsDegreesOfFreedom.Spring;
            pointSupport.RXSpring = SupportData.XX;
          }
          if (pointSupport.RY != BoundaryConditionsDegreesOfFreedom.Yes && Math.Abs(SupportData.YY) > eps)
          {
            pointSupport.RY = BoundaryConditionsDegreesOfFreedom.Spring;
            pointSupport.RYSpring = SupportData.YY;
          }
          if (pointSupport.RZ != BoundaryConditionsDegreesOfFreedom.Yes && Math.Abs(SupportData.ZZ) > eps)
          {
            pointSupport.RZ = BoundaryConditionsDegreesOfFreedom.Spring;
            pointSupport.RZSpring = SupportData.ZZ;
          }
        }
        return pointSupport;
      }
    }
    /// <summary>
    /// Static initializers run before any instance constructor, so DefaultLabel is already set when
    /// the constructors assign it to cro.
    /// </summary>
    internal static string DefaultLabel = StringTable.qtp(9188);
    internal static string DefaultDescription = StringTable.qtp(9195);
  }
}
