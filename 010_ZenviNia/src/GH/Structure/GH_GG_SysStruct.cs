/*
 * Wraps the standard-material and material-type enums from the structural model as Grasshopper
 * values. The standard material wrapper round-trips through the Grasshopper file: Write stores the
 * enum name under the StructMaterial key of a ReferenceData chunk, and Read parses it back. A name
 * that fails to parse becomes Unset, as does a fresh wrapper.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using ZenviNia.Structure;


namespace ZenviNia.GH.Structure
{
	public class GH_StructStandardMaterial : GH_Goo<StructMaterial.StandardMaterials>  
    {
        public GH_StructStandardMaterial()
        {
            Value = StructMaterial.StandardMaterials.Unset;
        }
        internal GH_StructStandardMaterial(StructMaterial.StandardMaterials r)
        {
            Value = r;
        }
        internal GH_StructStandardMaterial(GH_StructStandardMaterial restr)
        {
            Value = restr.Value;
        }
        /// <summary>
        /// Enum.Parse throws on null or unknown names, and any such exception yields Unset; numeric
        /// text such as "3" parses to the enum value 3 even when no member has it.
        /// </summary>
        internal StructMaterial.StandardMaterials Parse(string str)
        {
            try
            {
                return (StructMaterial.StandardMaterials)Enum.Parse(typeof(StructMaterial.StandardMaterials), str);
            }
            catch (Exception)
            {
            }
            return StructMaterial.StandardMaterials.Unset;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_StructStandardMaterial(this);
        }
        public override bool IsValid
        {
            get { return true; }
        }

        public override String TypeDescription { get => "Standard Structural Material"; }

        public override string TypeName { get => "StrMat"; }

        public override bool Read(GH_IReader reader)
        {
            GH_IReader chunk = reader.FindChunk("ReferenceData");
            if (chunk != null)
            {
                string str = chunk.GetString("StructMaterial");
                // A missing key or a bad name still counts as a successful read, with Value set to
                // Unset.
                Value = Parse(str);
                return true;
            }
            // Reports failure only when the ReferenceData chunk is absent, leaving Value
            // unchanged.
            return false;
        }

        public override bool Write(GH_IWriter writer)
        {
            GH_IWriter chunk = writer.CreateChunk("ReferenceData");
            chunk.SetString("StructMaterial", Value.ToString());
            return true;
        }
    }

    /// <summary>
    /// The parameterless form starts at OTHER, so a new wrapper always holds a material type.
    /// </summary>
    public class GH_StructMaterialType : GH_BRASATECEnum<StructMaterial.MaterialTypes>
    {
        public GH_StructMaterialType()
            : base(ZenviNia.Structure.StructMaterial.MaterialTypes.OTHER) { }
        public GH_StructMaterialType(StructMaterial.MaterialTypes a)
            : base(a) { }
    }
}
