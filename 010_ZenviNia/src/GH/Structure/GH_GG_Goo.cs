/*
 * Supplies a generic Grasshopper wrapper base for plain values. Casts to other types report
 * failure with a default target, the text form is the wrapped value's own ToString, and validity
 * is always true. Write reports success without writing anything, while Read reports false.
 */
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public abstract class GH_GG_Goo<T> : GH_Goo<T>
    {
        public GH_GG_Goo()
            : base() { }
        public GH_GG_Goo(T a) : base(a) { }
        /// <summary>
        /// Clears the target before returning false, so callers never receive a stale value.
        /// </summary>
        public override bool CastTo<Q>(ref Q target)
        {
            target = default(Q);
            return false;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        public override bool IsValid
        {
            get { return true; }
        }

        public override bool Read(GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IWriter writer)
        {
            return true;
        }
    }
}
