/*
 * Wraps a structural results object as a Grasshopper value using the shared goo base for casts,
 * text and validity. A new wrapper holds a fresh Result, and duplicating gives a wrapper around
 * the same Result.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.StructLoads;
using Result = ZenviNia.Structure.StructLoads.Result;

namespace ZenviNia.GH.Structure
{
    public class GH_ResultsStore: GH_GG_Goo<Result>
    {
        public GH_ResultsStore()
            : base(new Result()) { }
        public GH_ResultsStore(Result a)
            : base(a) { }
        public GH_ResultsStore(GH_ResultsStore a)
            : base(a.Value) { }
        public override IGH_Goo Duplicate()
        {
            return new GH_ResultsStore(this);
        }

        public override String TypeDescription { get => "Structural Results"; }

        public override string TypeName { get => "StrResults"; }
    }
}
