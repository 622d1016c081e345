/*
 * Wraps structural objects as Grasshopper values that can be cast to their integer ID. The cast
 * tests target types in a fixed order: Grasshopper integer, then 16-, 32- and 64-bit integers. The
 * text form uses the object's own text, falls back to its name when that text is empty, and
 * replaces each tab with three spaces. Write stores that text under the SectionObj key of a
 * ReferenceData chunk, while Read reports false, and an empty wrapper is the only invalid case.
 */
using System;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.NodeInCode;
using GH_IO.Serialization;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public class GH_StructObj : GH_Goo<StructObj>
    {
        public GH_StructObj()
        {
            Value = null;
        }
        /// <summary>
        /// Internal constructors let only this assembly wrap objects.
        /// </summary>
        internal GH_StructObj(StructObj restr)
        {
            Value = restr;
        }
        internal GH_StructObj(GH_StructObj r)
        {
            Value = r.Value;
        }
        public override bool CastTo<Q>(ref Q target)
        {
            // The Grasshopper integer is tested first, so a broad target such as IGH_Goo or object
            // receives a GH_Integer rather than a raw integer.
            if (typeof(Q).IsAssignableFrom(GH_TypeLib.t_gh_int))
            {
                object obj = new GH_Integer(Value.ID);
                target = (Q)obj;
                return true;
            }
            if (typeof(Q).IsAssignableFrom(GH_TypeLib.t_int16))
            {
                // The ID is converted to a short before boxing, so the cast to Q unboxes the
                // matching type.
                object obj = Convert.ToInt16(Value.ID);
                target = (Q)obj;
                return true;
            }
            if (typeof(Q).IsAssignableFrom(GH_TypeLib.t_int32))
            {
                // Boxes the ID as it is, so unboxing to the target type matches.
                object obj = Value.ID;
                target = (Q)obj;
                return true;
            }
            if (typeof(Q).IsAssignableFrom(GH_TypeLib.t_int64))
            {
                // Widened to long before boxing so the unboxing cast to a 64-bit target succeeds.
                object obj = (long)Value.ID;
                target = (Q)obj;
                return true;
            }
            target = default(Q);
            return false;
        }
        public override string ToString()
        {
            if (Value == null)
                return "";
            string s = Value.ToString(); 
            if (string.IsNullOrEmpty(s))
            {
                // Only empty text with a non-empty name uses the name; otherwise the text below is
                // returned.
                if (!string.IsNullOrEmpty(Value.Name))
                    return Value.Name;
            }
            // Each tab becomes three spaces, e.g. "A\tB" is shown as "A   B".
            return s.Replace("\t", "   ");
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_StructObj(this);
        }
        public override bool IsValid
        {
            get { return Value != null; }
        }

        public override String TypeDescription { get => "Structural Object"; }

        public override string TypeName { get => "StrObj"; }

        public override bool Read(GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IWriter writer)
        {
            GH_IWriter chunk = writer.CreateChunk("ReferenceData");
            chunk.SetString("SectionObj", ToString());
            return true;
        }
    }

    /// <summary>
    /// Adds only constructors, so it shares the object wrapper's cast, text and validity; the
    /// section property wrapper builds on it.
    /// </summary>
    public class GH_StructProp : GH_StructObj
    {
        internal GH_StructProp(StructObj o)
            : base(o) { }
        internal GH_StructProp()
            : base() { }
    }
}
