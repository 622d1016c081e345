/*
 * Base for Grasshopper data items that hold an enum value, saved and loaded by member name in a
 * chunk named after the enum type.
 */
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using System;

namespace ZenviNia.GH
{
    public abstract class GH_BRASATECEnum<T> : GH_Goo<T>
    {
        protected string mName = "unknown";
        /// <summary>
        /// The type name set here keys both the chunk and the item that Write creates and Read
        /// looks up.
        /// </summary>
        public GH_BRASATECEnum(T t) : base(t)
        {
            mName = typeof(T).Name;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        /// <summary>
        /// Returns the same instance, so a duplicate shares its value with the source.
        /// </summary>
        public override IGH_Goo Duplicate()
        {
            return this;
        }
        public override bool IsValid { get { return true; } }
        public override string TypeDescription { get { return mName; } }
        public override string TypeName { get { return mName; } }
        /// <summary>
        /// A missing chunk or an unparsable name leaves Value unchanged, and success is still
        /// reported.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            GH_IReader chunk = reader.FindChunk(mName);
            try
            {
                if (chunk != null)
                    Value = (T)Enum.Parse(typeof(T), chunk.GetString(mName));
            }
            catch (Exception) { }
            return true;
        }
        public override bool Write(GH_IWriter writer)
        {
            GH_IWriter chunk = writer.CreateChunk(mName);
            chunk.SetString(mName, Value.ToString());
            return true;
        }
    }
}
