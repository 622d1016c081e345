/*
 * Holds a Rhino Brep with a label, type code and sort order, and turns that Brep into a Robot
 * solid. CreateRobotSolid walks every loop of every face and builds a closed point contour for
 * each loop through the Robot component factory. It registers each contour under the object
 * server's next free number, then creates one solid from the list of those numbers and tags it
 * with the label when one is set. Duplicate copies the Brep geometry, so the copy and the original
 * can be edited independently.
 */
using RobotOM;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Structure;

class BrepSolidObject : StructObj
{
    internal Brep brep;
    internal int typeCode = 0, sortOrder = 0;
    internal string label;


    public BrepSolidObject()
    {
    }

    internal BrepSolidObject(int nr, string normalVector) : base (nr, normalVector)
    {
    }
    

    internal BrepSolidObject(int nr, Brep sh, string normalVector)
    {
        brep = sh;
        label = normalVector;
    }

    internal static BrepSolidObject Parse(string str)
    {
        return null;
    }
    internal virtual BrepSolidObject Duplicate()
    {
        // The ID and Name pass through the base constructor; the Brep is duplicated rather than
        // shared, and a null Brep stays null in the copy.
        BrepSolidObject copy = new BrepSolidObject(ID, Name);
        copy.brep = brep == null ? null : brep.DuplicateBrep();
        copy.label = label;
        copy.typeCode = typeCode;
        copy.sortOrder = sortOrder;
        return copy;
    }
    internal Rhino.Geometry.GeometryBase ToGeometry(double length)
    {
        return null;
    }
    internal RobotObjObject CreateRobotSolid(RobotOM.RobotObjObjectServer objectServer, RobotOM.RobotComponentFactory factory)
    {
        Rhino.Geometry.Brep currentBrep = brep;
        if (currentBrep == null)
            return null;
        int n = brep.Faces.Count;
        // Collects the contour numbers, each with a leading space: for contours 5 and 6 it becomes
        // " 5 6", and the Substring(1) at solid creation drops the first space to give "5 6".
        string rcs = "";
        for (int i = 0; i < n; i++)
        {
            BrepFace face = brep.Faces[i];
            int nLoops = face.Loops.Count;
            Point3d temp = Point3d.Unset;
            for (int k = 0; k < nLoops; k++)
            {
                BrepLoop loop = face.Loops[k];
                int nTrims = loop.Trims.Count;

                // The first trim supplies both of its endpoints, following the trim's direction;
                // each later trim adds only its end point.
                BrepTrim trim = loop.Trims[0];
                Curve edge = trim.Edge;
                RobotPointsArray pointsArr = (RobotPointsArray)factory.Create(IRobotComponentType.I_CT_POINTS_ARRAY);
                // The array holds nTrims + 1 points, counted from 1, so the last point repeats the
                // first and the contour closes.
                pointsArr.SetSize(nTrims + 1);
                if (edge == null)
                {
                    temp = trim.StartVertex.Location;
                    pointsArr.Set(1, temp.X, temp.Y, temp.Z);
                    pointsArr.Set(2, temp.X, temp.Y, temp.Z);
                }
                else if (trim.IsReversed())
                {
                    temp = edge.PointAtEnd;
                    pointsArr.Set(1, temp.X, temp.Y, temp.Z);
                    temp = edge.PointAtStart;
                    pointsArr.Set(2, temp.X, temp.Y, temp.Z);
                }
                else
                {
                    temp = edge.PointAtStart;
                    pointsArr.Set(1, temp.X, temp.Y, temp.Z);
                    temp = edge.PointAtEnd;
                    pointsArr.Set(2, temp.X, temp.Y, temp.Z);
                }
                for (int i1 = 1; i1 < nTrims; i1++)
                {
                    trim = loop.Trims[i1];
                    edge = trim.Edge;
                    if (edge == null)
                        temp = trim.EndVertex.Location;
                    else if (trim.IsReversed())
                        temp = edge.PointAtStart;
                    else
                        temp = edge.PointAtEnd;
                    // Trim i1 lands at index i1 + 2: in a three-trim loop the first trim fills 1
                    // and 2, and trims 1 and 2 fill 3 and 4, the last slot of the nTrims + 1
                    // array.
                    pointsArr.Set(i1 + 2, temp.X, temp.Y, temp.Z);
                }
                // FreeNumber is read just before each CreateContour, so each contour takes the
                // next unused number, and the solid's number is read only after all contours
                // exist.
                int tNo = objectServer.FreeNumber;
                objectServer.CreateContour(tNo, pointsArr);
                rcs += " " + tNo;
            }
        }
        int objNo = objectServer.FreeNumber;
        RobotObjObject obj = objectServer.CreateSolid(objNo, rcs.Substring(1));
        // A null or empty label leaves the solid without a solid-properties label.
        if (!string.IsNullOrEmpty(label))
            obj.SetLabel(IRobotLabelType.I_LT_SOLID_PROPERTIES, label);
        return obj;
    }

    internal bool DeleteFromDocument(Rhino.RhinoDoc rdoc, int layerIndex, Transform xForm, double scaleToM)
    {
        deleteObj(rdoc);
        return false;
    }
}
