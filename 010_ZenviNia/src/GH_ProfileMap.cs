/*
 * Wraps a ProfileMap as Grasshopper data so it can pass between components; ToString shows the
 * name and the profile joined by " : ".
 */
using ifc = ZenviNia.Ifc;

using System.Security;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.GH;

namespace ZenviNia
{
  public class GH_ProfileMap:GH_Goo<ProfileMap>
  {
    public GH_ProfileMap() : base(new ProfileMap())
    { }
    public GH_ProfileMap(ProfileMap a):base(a)
    { }
    public GH_ProfileMap(GH_ProfileMap a)
    : base(a.Value)
    {}

    /// <summary>
    /// Refuses every cast: target is reset to its default and false is returned.
    /// </summary>
    public override bool CastTo<T>(ref T target)
    {
      target = default(T);
      return false;
    }

    public override string ToString()
    {
      return Value.Name+" : "+Value.Profile;
    }
    public override IGH_Goo Duplicate() { return new GH_ProfileMap(this); }
    public override bool IsValid { get {return true; } }
    public override string TypeDescription { get { return "Profile Map"; } }
    public override string TypeName { get { return "ProfileMap"; } }
    /// <summary>
    /// Read reports failure and Write reports success without writing anything, so no ProfileMap
    /// content is stored by these two methods.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader) { return false; }
    public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return true; }
  }
}
