/*
 * Declares a load object that passes its three constructors straight to the base structural object
 * and adds no fields or behaviour of its own.
 */
using System;
using ZenviNia.Ifc;
using Rhino.Geometry;
using ZenviNia;

namespace ZenviNia.Structure
{
    namespace StructLoads
    {
        [Serializable]
        public class ResponseSpectra : StructObj
        {
            public ResponseSpectra() : base()
            { }

            public ResponseSpectra(ResponseSpectra ld) : base(ld)
            { }
            public ResponseSpectra(int id, string name) : base(id, name)
            { }
        }
    }
}
