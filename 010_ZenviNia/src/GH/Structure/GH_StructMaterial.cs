/*
 * Wraps materials and area element types as Grasshopper goo. Standard materials and area types are
 * saved as text under a ReferenceData chunk and restored by parsing that text. When parsing fails,
 * a material becomes null and an area type becomes SLAB. The fabric material wrapper writes no
 * data and reads none back.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public class GH_StructMaterial : GH_Goo<StructMaterial>
    {
        public GH_StructMaterial()
        {
            Value = StructMaterial.Default();
        }
        internal GH_StructMaterial(StructMaterial r) : base(r) { }
        internal GH_StructMaterial(GH_StructMaterial restr) : base(restr) { }

        /// <summary>
        /// Any exception from StructMaterial.Parse is caught and null is returned. Read then stores
        /// that null, which ToString turns into an empty string on the next Write.
        /// </summary>
        internal StructMaterial Parse(String str)
        {
            try
            { return StructMaterial.Parse(str); }
            catch (Exception)
            { }
            return null;
        }
        public override string ToString()
        {
            return Value == null ? string.Empty : Value.ToString();
        }
        public override IGH_Goo Duplicate()
        { return new GH_StructMaterial(this); }
        public override bool IsValid
        { get { return true; } }
        public override string TypeDescription
        { get { return "Standard Structural Material"; } }

        public override string TypeName
        { get { return "StrMat"; } }

        /// <summary>
        /// Returns true whenever the chunk exists, even when the stored text did not parse and
        /// Value became null.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            GH_IO.Serialization.GH_IReader element = reader.FindChunk("ReferenceData");
            if (element != null)
            {
                string str = element.GetString("StructMaterial");
                Value = Parse(str);
                return true;
            }
            else return false;
        }
        public override bool Write(GH_IWriter writer)
        {
            GH_IWriter chunk = writer.CreateChunk("ReferenceData");
            chunk.SetString("StructMaterial", ToString());
            return true;
        }
    }
    public class GH_StructFabricMaterial : GH_Goo<StructMaterialFabric>
    {
        public GH_StructFabricMaterial()
        {
            Value = new StructMaterialFabric();
        }
        internal GH_StructFabricMaterial(StructMaterialFabric r) : base(r) { }
        public override string TypeDescription
        { get { return "Fabric Structural Material"; } }

        public override string TypeName
        { get { return "StrFabMat"; } }
        internal GH_StructFabricMaterial(GH_StructFabricMaterial restr) : base(restr) { }

        /// <summary>
        /// Returns null for any text, and Read below does not call it.
        /// </summary>
        internal StructMaterialFabric Parse(String str)
        {
            return null;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        public override IGH_Goo Duplicate()
        { return new GH_StructFabricMaterial(this); }
        public override bool IsValid
        { get { return true; } }
        /// <summary>
        /// Reports failure without reading anything, leaving Value as it was.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }
        /// <summary>
        /// Creates no chunk but reports success, so nothing of the fabric material is saved.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            return true;
        }
    }
    
    public class GH_AreaPropType : GH_Goo<ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE>
    {
        public GH_AreaPropType()
        {
            Value = ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE.SLAB;
        }
        internal GH_AreaPropType(ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE r) : base(r) { }
        internal GH_AreaPropType(GH_AreaPropType restr) : base(restr.Value) { }

        /// <summary>
        /// Enum.Parse is case-sensitive here and also accepts numeric text. 'SLAB' gives SLAB,
        /// while text matching no member throws and is turned into SLAB.
        /// </summary>
        internal ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE Parse(String str)
        {
            try
            { return (ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE)Enum.Parse(typeof(ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE), str); }
            catch (Exception)
            { }
            return ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE.SLAB;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        public override IGH_Goo Duplicate()
        { return new GH_AreaPropType(this); }
        public override bool IsValid
        { get { return true; } }
        public override string TypeDescription
        { get { return "Struct Area Element Type"; } }

        public override string TypeName
        { get { return "AreaElemType"; } }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            GH_IO.Serialization.GH_IReader element = reader.FindChunk("ReferenceData");
            if (element != null)
            {
                string str = element.GetString("AreaElemType");
                Value = Parse(str);
                return true;
            }
            else return false;
        }
        /// <summary>
        /// ToString gives the enum member name, which Parse reads back unchanged.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            GH_IWriter chunk = writer.CreateChunk("ReferenceData");
            chunk.SetString("AreaElemType", ToString());
            return true;
        }
    }
}
