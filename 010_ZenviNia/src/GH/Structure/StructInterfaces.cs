/*
 * Declares two small contracts: combination candidates expose an integer ID, and structural
 * materials expose a name.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.GGRhino;

namespace ZenviNia.GH.Structure
{
    public interface IGH_ComboCandidate
    {
        int ID { get; }
    }
    public interface IGH_StructMaterial
    {
        string Name { get; }
    }
}
