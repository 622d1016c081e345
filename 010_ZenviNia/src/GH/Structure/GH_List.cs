/*
 * Wraps a structural list as Grasshopper goo. The list kind is fixed when the wrapper is built and
 * is then used when setList allocates the list through ggGHUtil.
 */
using System;
using System.Collections.Generic;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Structure;
using System.Drawing;
using StructLists = ZenviNia.Structure.StructLists;

namespace ZenviNia.GH.Structure
{
    public class GH_List : GH_StructObj
    {
        /// <summary>
        /// Kind handed to ggGHUtil.allocateList; it stays MISC unless the type constructor sets it.
        /// </summary>
        internal StructLists.StructListType mType = StructLists.StructListType.MISC;
        public GH_List()
        {}
        public GH_List(StructLists.StructListType type)
        {
            mType = type;
        }
        internal GH_List(StructLists.StructList list) : base(list) {}
        /// <summary>
        /// Releases the list held so far, by its ID, before allocating a replacement from the given
        /// name, ID, member ids and colour. With no list held, it only allocates.
        /// </summary>
        internal void setList(String name, int loID, List<String> ids, Color col)
        {
            if (!(Value is null))
                ggGHUtil.releaseList(Value.ID);
            Value = ggGHUtil.allocateList(mType, loID, name, ids, col);
        }

        public override string ToString()
        {
            if (!(Value is null))
                return Value.ToString();
            return "";
        }
        public override IGH_Goo Duplicate()
        { return this; }
        public override bool IsValid
        { get { return true; } }
        public override string TypeDescription
        { get { return "Structural List"; } }
        public override string TypeName
        { get { return "StrList"; } }
    }
}
