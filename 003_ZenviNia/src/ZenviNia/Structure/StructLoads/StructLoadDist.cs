/*
 * Shared base for distributed loads that carry a direction vector. It holds the axis the vector is
 * measured in, as an AxisReference plus an AxisIndex into the model's axes, and a projected flag.
 * StructAxis turns that reference into an axis object. ParseAxisReference turns a text token into
 * a reference.
 */
using RobotOM;
using System.Reflection.Emit;

using ZenviNia.Ifc;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Analytical;
using ZenviNia.Structure.Models;
using ZenviNia.Structure.StructLists;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    public abstract class StructLoadDist : StructLoad, IStructLoadDirected, IStructDistributedLoad
    {
        /// <summary>
        /// LOCAL and AXIS use a model axis, by AxisIndex; every other reference gets a fresh global
        /// Cartesian axis on world XY.
        /// </summary>
        public StructAxis StructAxis()
        {
            if (mAxisRef == AxisReference.LOCAL || mAxisRef == AxisReference.AXIS)
                return ModelContext.Model.Axes[AxisIndex];
            return new StructAxis(0, StringTable.Get(22283), STRUCTAXISTYPE.CART, Plane.WorldXY);
        }
        public AxisReference mAxisRef;
        internal int AxisIndex;
        internal Vector3d Direction;
        public bool mProjected = false;

        /// <summary>
        /// Case-insensitive match against three table strings. An integer token gives AXIS and
        /// writes the number to axis. Any other token falls back to GLOBAL, and TryParse has then
        /// set axis to 0.
        /// </summary>
        internal static AxisReference ParseAxisReference(string str, ref int axis)
        {
            if (string.Compare(str, StringTable.Get(22378), true) == 0) return AxisReference.GLOBAL;
            else if (string.Compare(str, StringTable.Get(22397), true) == 0) return AxisReference.LOCAL;
            else if (string.Compare(str, StringTable.Get(22275), true) == 0) return AxisReference.ELEMENT;
            else if (int.TryParse(str, out axis)) return AxisReference.AXIS;
            else return AxisReference.GLOBAL;
        }
        public StructLoadDist() { }
        /// <summary>
        /// Copies Direction and mProjected on top of the base fields; mAxisRef and AxisIndex are
        /// not copied here.
        /// </summary>
        protected StructLoadDist(StructLoadDist ld) : base(ld)
        {
            Direction = ld.Direction;
            mProjected = ld.mProjected;
        }

        /// <summary>
        /// The magnitude lives in the load vector, so LoadValue is 0. Only LOCAL or GLOBAL can come
        /// from this constructor, and AxisIndex keeps its default.
        /// </summary>
        protected StructLoadDist(string list, int caseID, bool local, bool projected, Vector3d load) : base(list, caseID, 0.0)
        {
            Direction = load;
            mAxisRef = local ? AxisReference.LOCAL : AxisReference.GLOBAL;
            mProjected = projected;
        }
    }
}
