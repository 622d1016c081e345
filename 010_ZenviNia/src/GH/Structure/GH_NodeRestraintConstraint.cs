/*
 * Wraps structural loads, node restraints and constraints as Grasshopper goo. The load wrappers
 * only carry their value, report it as text and duplicate by building a new wrapper from the old
 * one's Value. GH_Constraint reuses GH_NodeRestraint and only renames the type. Node restraints
 * are also saved and restored as text: Write stores ToString, and Read passes the stored text to
 * Parse, which turns six characters into six fixity flags.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using ZenviNia.Structure;
using StructLoads = ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
    public class GH_StructLoad : GH_Goo<StructLoads.StructLoad>
    {
        public GH_StructLoad (){}
        public GH_StructLoad(StructLoads.StructLoad pl) : base(pl)
        {}
        /// <summary>
        /// Builds from the other wrapper's Value; DuplicatePointLoad and Duplicate both go through
        /// here.
        /// </summary>
        public GH_StructLoad(GH_StructLoad pl) : base(pl.Value)
        {}
        public GH_StructLoad DuplicatePointLoad()
        {
            return new GH_StructLoad(this);
        }
        public override IGH_Goo Duplicate()
        { return DuplicatePointLoad(); }
        public override bool IsValid
        { get { return true; } }
        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            return "";
        }
        public override string TypeDescription
        { get { return "Structural Load"; } }
        public override string TypeName
        { get { return "StrLoad"; } }
    }
    /// <summary>
    /// Accepts only beam prestress loads but stores them through the GH_StructLoad base. Duplicate
    /// is inherited, so a copy is a plain GH_StructLoad.
    /// </summary>
    public class GH_StructPrestressLoad : GH_StructLoad
    {
        public GH_StructPrestressLoad() { }
        public GH_StructPrestressLoad(StructLoads.StructLoadBeamPrestress pl)
            : base(pl)
        { }
    }
    public class GH_DistLoad : GH_Goo<StructLoads.IStructDistributedLoad>
    {
        public GH_DistLoad() { }
        public GH_DistLoad(StructLoads.IStructDistributedLoad pl) : base(pl)
        { }
        public GH_DistLoad(GH_DistLoad pl) : base(pl.Value)
        { }
        public GH_DistLoad DuplicatePointLoad()
        {
            return new GH_DistLoad(this);
        }
        public override IGH_Goo Duplicate()
        { return DuplicatePointLoad(); }
        public override bool IsValid
        { get { return true; } }
        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            return "";
        }
        public override string TypeDescription
        { get { return "Structural Line Load"; } }
        public override string TypeName
        { get { return "StrLineLoad"; } }
    }
    /// <summary>
    /// Has no parameterless constructor; each constructor sets Value directly instead of going
    /// through the base.
    /// </summary>
    public class GH_LoadPoint : GH_Goo<StructLoads.IStructPointLoad>
    {
        public GH_LoadPoint(StructLoads.IStructPointLoad pl) 
        {
            Value = pl;
        }
        public GH_LoadPoint(GH_LoadPoint pl)
        {
            Value = pl.Value;
        }
        public GH_LoadPoint DuplicatePointLoad()
        {
            return new GH_LoadPoint(this);
        }
        public override IGH_Goo Duplicate()
        { return DuplicatePointLoad(); }
        public override bool IsValid
        { get { return true; } }
        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            return "";
        }
        public override string TypeDescription
        { get { return "PointLoad"; } }
        public override string TypeName
        { get { return "PointLoad"; } }
    }
    public class GH_LoadFace : GH_Goo<StructLoads.StructLoad2DFace>
    {
        public GH_LoadFace(StructLoads.StructLoad2DFace l)
        {
            Value = l;
        }
        public GH_LoadFace(GH_LoadFace pl)
        {
            Value = pl.Value;
        }
        public GH_LoadFace DuplicateFaceLoad()
        {
            return new GH_LoadFace(this);
        }
        public override IGH_Goo Duplicate()
        { return DuplicateFaceLoad(); }
        public override bool IsValid
        { get { return true; } }
        public override string ToString()
        {
            if (Value != null)
                return Value.ToString();
            return "";
        }
        public override string TypeDescription
        { get { return "FaceLoad"; } }
        public override string TypeName
        { get { return "FaceLoad"; } }
    }
    /// <summary>
    /// Differs from GH_NodeRestraint only in its type name and description, and it starts from a
    /// new StructNodeRestraint just like the base.
    /// </summary>
    public class GH_Constraint : GH_NodeRestraint
    {
        public GH_Constraint()
        {
            Value = new StructNodeRestraint();
        }
        internal GH_Constraint(StructNodeRestraint r) : base(r) { }
        internal GH_Constraint(GH_NodeRestraint restr) : base(restr) { }
        public override string TypeDescription
        { get { return "Structural Constraint"; } }
        public override string TypeName
        { get { return "StructuralConstraint"; } }
    }
    public class GH_NodeRestraint : GH_Goo<StructNodeRestraint>
    {
        public GH_NodeRestraint()
        {
            Value = new StructNodeRestraint();
        }
        internal GH_NodeRestraint(StructNodeRestraint r) : base(r) { }
        internal GH_NodeRestraint(GH_NodeRestraint restr) : base(restr) { }
        /// <summary>
        /// Checks the runtime type so that duplicating a GH_Constraint through this base method
        /// yields a GH_Constraint again, not a plain GH_NodeRestraint.
        /// </summary>
        public GH_NodeRestraint DuplicateNodeRestraint()
        {
            if (this is GH_Constraint)
                return new GH_Constraint(this);
            return new GH_NodeRestraint(this);
        }
        /// <summary>
        /// Characters 0 to 5 stand for X, Y, Z, XX, YY and ZZ. An 'R' sets that flag, and any other
        /// character leaves it as the new restraint has it. For example, 'RRRxxx' sets X, Y and Z
        /// only.
        /// </summary>
        internal StructNodeRestraint Parse(String str)
        {
            // Text longer than six characters is not read at all and yields a fresh restraint.
            if(str.Length > 6)
                return new StructNodeRestraint();
            StructNodeRestraint rv = new StructNodeRestraint();
            if (str[0] == 'R')
                rv.X = true;
            if (str[1] == 'R')
                rv.Y = true;
            if (str[2] == 'R')
                rv.Z = true;
            if (str[3] == 'R')
                rv.XX = true;
            if (str[4] == 'R')
                rv.YY = true;
            if (str[5] == 'R')
                rv.ZZ = true;
            return rv;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        public override IGH_Goo Duplicate()
        { return DuplicateNodeRestraint(); }
        public override bool IsValid
        { get { return true; } }
        public override string TypeDescription
        { get { return "Structural Node Restraint"; } }

        public override string TypeName
        { get { return "StrNodeRstrnt"; } }

        /// <summary>
        /// Returns false when no ReferenceData chunk exists, leaving Value unchanged. Otherwise
        /// Value is rebuilt from the NodeRestraint string.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            GH_IO.Serialization.GH_IReader element = reader.FindChunk("ReferenceData");
            if (element != null)
            {
                string str = element.GetString("NodeRestraint");
                Value = Parse(str);
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Stores Value's text under the same chunk and key that Read looks for.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            GH_IWriter chunk = writer.CreateChunk("ReferenceData");
            chunk.SetString("NodeRestraint", ToString());
            return true;
        }
    }
}
