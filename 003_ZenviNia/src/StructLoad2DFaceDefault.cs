/*
 * A StructLoad2DFace made only through its parameterless constructor, whose text form is empty.
 */
using ZenviNia.Structure.StructLoads;

internal class StructLoad2DFaceDefault : StructLoad2DFace
{
    private double[] values = new double[4];
    internal StructLoad2DFaceDefault() { }
    public override string ToString()
    {
        return "";
    }
}
