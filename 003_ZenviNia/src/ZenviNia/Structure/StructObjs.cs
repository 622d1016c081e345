/*
 * Defines the structural model's grid lines, polylines, grid planes and grid surfaces, plus a
 * SolveOptions class with no settings. Geometry is kept in model units. On output it is copied and
 * either scaled by GGRhino.mScaleToCAD or transformed by GGRhino.mXformToCAD, then added to the
 * Rhino document with the object's ToString text stored as a user string under
 * StructureAnalysisModel.ElementKey. Text records enter through Parse, which passes getFields(str)
 * to ParseFields; the first field, run through TextParser.cbk, must match the record keyword
 * (GLOFLOOR or SURFALIGN), and the version it sets picks the field layout.
 */
using System;
using System.Collections.Generic;

using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Input.Custom;

using ZenviNia.Structure;
using ZenviNia.Ifc;
using System.Drawing;
using Rhino;
using System.Xml.Linq;
using ZenviNia.Utilities;
using DrawingUtilities = ZenviNia.Utilities.DrawingUtilities;
using ZenviNia.GGRhino;

namespace ZenviNia.Structure
{ 
    /// <summary>
    /// A named grid axis stored as a curve; adding it to the document also places a text dot
    /// showing its name, whose id is kept so deleteObj can remove both.
    /// </summary>
    public class StructGridLine : StructObj
    {
        internal Guid TextDotId;
        public Curve mCurve;
        public StructGridLine()
        {
        }
        public StructGridLine(int id, string name) : base(id, name)
        {
        }
        internal StructGridLine(int number, string name, Curve c) : base (number, name)
        {
            if(c != null)
                mCurve = c.DuplicateCurve() ;
        }
        /// <summary>
        /// Returns null when there is no curve, otherwise a duplicate, so callers may transform the
        /// result without touching mCurve; with scale true the copy is uniformly scaled by
        /// mScaleToCAD, with false it stays in model units.
        /// </summary>
        public Curve getCurve(bool scale)
        {
            if(mCurve == null)
                return null;
            double scaletoCAD = scale ? GGRhino.GGRhino.mScaleToCAD : 1;
            Curve temp = mCurve.DuplicateCurve() ;
            if (scale)
                temp.Scale(scaletoCAD);
            return temp;
        }

        internal static StructGridLine Create(int number, string name, Curve curve)
        {
            return null;
        }
        /// <summary>
        /// Gives the XY direction angle in radians within -π to π, ignoring Z: atan of |y/x| is
        /// folded into the left half-plane when x &lt; 0 and negated when y &lt; 0, so (1, 1) gives
        /// π/4, (-1, 1) gives 3π/4, (-1, -1) gives -3π/4 and (-1, 0) gives π.
        /// </summary>
        internal static double VectorToAngle(Vector3d vector)
        {
            double x = vector.X; 
            double y = vector.Y;
            double angle;
            double absX = Math.Abs(x);
            double tolerance = 1e-8;
            // An |x| below 1e-8 is treated as vertical so nothing is divided by a near-zero x; (0,
            // -2) gives -π/2 and a zero vector gives π/2.
            if (absX < tolerance)
            {
                angle = 0.5 * Math.PI;
            }
            else
            {
                angle = Math.Abs(Math.Atan(y  / x));
            }
            if (x < 0)
            {
                angle = Math.PI - angle;
            }
            if (y < 0)
                angle *= -1;
            return angle;
        }
        internal IfcGridAxis ToIfcGridAxis(DatabaseIfc db)
        {
            // Uses the unscaled curve, with db.Tolerance for both length tolerances and one degree
            // (π/180) as the angular one.
            return new IfcGridAxis(Name, IfcBoundedCurve.fcj(db, getCurve(false), new IfcRepresentationItem.ConvertCurveOptions(db.Tolerance, db.Tolerance, Math.PI / 180), new List<int>()), true);
        }
        internal bool AddToDocument(RhinoDoc doc)
        {
            // The model-unit curve is moved into CAD space by mXformToCAD; with no curve nothing
            // is added and true is still returned.
            Curve c = getCurve(false);
            if (c == null)
                return true;
            c.Transform(GGRhino.GGRhino.mXformToCAD);
            ObjectAttributes attributes = doc.CreateDefaultAttributes();
            attributes.LayerIndex = StructureModel.mStructureDisplay.cpu.LayerIndex;
            attributes.Name = Name;
            attributes.SetUserString(StructureAnalysisModel.ElementKey, ToString());
            Guid = doc.Objects.AddCurve(c, attributes);
            // The dot sits at the start of the transformed curve and reuses the curve's
            // attributes, so it lands on the same layer with the same name.
            Rhino.Geometry.TextDot tD = new Rhino.Geometry.TextDot(Name, c.PointAtStart);
            TextDotId = doc.Objects.AddTextDot(tD, attributes);
            return true;
        }
        public bool deleteObj(RhinoDoc doc)
        {
            // Removes the text dot quietly before the base class deletes the grid line itself.
            doc.Objects.Delete(TextDotId, true);
            return base.deleteObj(doc);
        }
    }
    public class StructPolyLine : StructObj
    {
        internal string polyLineName;
        internal Rhino.Geometry.Polyline polyline;
        /// <summary>
        /// Returns a new copy scaled about the world origin by mScaleToCAD, so the stored polyline
        /// stays in model units.
        /// </summary>
        public Rhino.Geometry.Polyline Polyline
        {
            get
            {
                Rhino.Geometry.Polyline ret = new Rhino.Geometry.Polyline(polyline);
                ret.Transform(Transform.Scale(Point3d.Origin, GGRhino.GGRhino.mScaleToCAD));
                return ret;
            }
        }
        internal int lineWeight = -1;
        internal PolyLineType lineType = PolyLineType.Open ;
        internal enum PolyLineType
        {
            Open = 2,
            Closed = 3
        }
        
        public StructPolyLine()
        {
        }

        /// <summary>
        /// Copies the points with Z forced to 0, so the stored polyline is flat and not shared with
        /// pLine; the name goes into polyLineName, not the base Name.
        /// </summary>
        internal StructPolyLine(int id, string name, Rhino.Geometry.Polyline pLine)
        {
            ID = id;
            polyLineName = name;
            polyline = new Rhino.Geometry.Polyline();
            for (int i = 0; i < pLine.Count; i++)
            {
                Point3d p = pLine[i];
                polyline.Add(p.X, p.Y, 0);
            }
        }

        internal StructPolyLine(int id, string name, Rhino.Geometry.Polyline pLine, int assocSurf, System.Drawing.Color prevColor, PolyLineType lineType) 
        {
            ID = id;
            polyLineName = name;
            lineWeight = assocSurf;
            this.lineType = lineType;
            mColor = prevColor;
            polyline = new Rhino.Geometry.Polyline();
            for (int i = 0; i < pLine.Count; i++)
            {
                Point3d p = pLine[i];
                polyline.Add(p.X, p.Y, 0);
            }
        }

        internal static StructPolyLine Parse(string str)
        {
            return ParseFields(StructObj.getFields(str));
        }
        internal static StructPolyLine ParseFields(List<string> str)
        {
            return ParseWithScale(str, 1);
        }
        /// <summary>
        /// Reads a GLOFLOOR record in which field 1 is the ID and field 2 the name, and the points
        /// follow in one of two layouts chosen by the field count. The single-pass loop lets break
        /// jump to the null return when the keyword differs. Too few fields or a malformed number
        /// throws from the list indexer or from double.Parse.
        /// </summary>
        internal static StructPolyLine ParseWithScale(List<string> str, double scale)
        {
            if (str == null)
                return null;
            for (int i = 0; i < 1; i++)
            {

                int version = 0;
                string str0 = TextParser.cbk(str[0], ref version);
                Polyline newPoly = new Rhino.Geometry.Polyline();
                if (String.Compare("GLOFLOOR", str0, true) != 0)
                    break;
                if (str.Count == 4)
                {
                    // Values are split at spaces, and at commas when the comma is not the
                    // decimal separator of ggBasic.ni.
                    string tempStr = " ";
                    if (ggBasic.ni.NumberDecimalSeparator != ",")
                        tempStr += ",";
                    string[] points = str[3].Split(tempStr.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    // Values are read as x, y pairs: with '.' as the decimal separator, "0,0 5,0
                    // 5,4" splits into six values and gives (0,0), (5,0), (5,4); an odd value
                    // count throws on points[j + 1].
                    for (int j = 0; j < points.Length; j += 2)
                        newPoly.Add(new Point3d(double.Parse(points[j], ggBasic.ni), double.Parse(points[j + 1], ggBasic.ni), 0));
                }
                else
                {
                    // Otherwise, from field 3 on, a point count is followed by that many x, y
                    // values, any of them possibly preceded by empty fields that are skipped; for
                    // "", "2", "0", "0", "5", "0" the points are (0, 0) and (5·scale, 0).
                    int index = 3;
                    while (str[index] == "")
                        ++index;
                    int count = int.Parse(str[index++]);
                    for (int j = 0; j < count; j++)
                    {
                        while (str[index] == "")
                            ++index;
                        double x = double.Parse(str[index++], ggBasic.ni) * scale;
                        while (str[index] == "")
                            ++index;
                        double y = double.Parse(str[index++], ggBasic.ni) * scale;
                        Point3d currentPoint = new Point3d(x, y, 0);
                        newPoly.Add(currentPoint);
                    }
                }
                return new StructPolyLine(int.Parse(str[1]), str[2], newPoly);
            }
            return null;
        }
        internal bool AddToDocument(Rhino.RhinoDoc rdoc, int layerInd)
        {
            // A new curve is built from the stored points and transformed to CAD space, leaving
            // the stored polyline untouched; polyLineName becomes the Rhino object name and true
            // is returned either way.
            Rhino.Geometry.PolylineCurve pLine = new Rhino.Geometry.PolylineCurve(polyline);
            pLine.Transform(GGRhino.GGRhino.mXformToCAD);
            Rhino.DocObjects.ObjectAttributes attributes = rdoc.CreateDefaultAttributes();
            attributes.Name = polyLineName;
            attributes.SetUserString(StructureAnalysisModel.ElementKey, ToString());
            attributes.LayerIndex = layerInd;
            rdoc.Objects.AddCurve(pLine, attributes);
            return true;
        }
    };
    /// <summary>
    /// A storey grid plane at an elevation on the coordinate system chosen by axisIndex, carrying
    /// span, angle, tolerance, storey and mesh-grid settings.
    /// </summary>
    public class StructGridPlane : StructObj
    {
        internal int axisIndex = 0;
        internal double elevation;
        internal string elementsDescription = "-";
        private enum PlaneOption { Primary, Secondary };
        public StructAxis Axis
        {
            get
            {
                // Index 0 builds a new Cartesian system named CS1 on each call, on a plane at this
                // elevation with Z as normal; any other index is looked up in
                // ModelContext.Data.Axes.
                if (axisIndex == 0)
                    return new StructAxis(0,"CS1", STRUCTAXISTYPE.CART, new Plane(new Point3d(0, 0, elevation), Vector3d.ZAxis));
                else
                    return ModelContext.Data.Axes[axisIndex];
            }
        }
        public StructLists.StructList Elements
        {
            // Write-only: keeps just the list name in braces, so a list named Beams gives
            // "{Beams}", and "-" when the list is null.
            set
            {
                elementsDescription = value == null ? "-" : "{" + value.Name + "}";
            }
        }
        public enum SPAN { ONE, TWO, MULTI };
        internal SPAN span = SPAN.MULTI;
        public SPAN Span
        {
            get
            {
                return span;
            }
            set
            {
                span = value;
            }
        }
        internal string label = "MESH_1";
        public double Angle
        {
            get
            {
                return angle;
            }
            set
            {
                angle = value;
            }
        }
        internal double planeTolerance = 0.01;
        public double PlaneTolerance
        {
            get
            {
                return planeTolerance;
            }
            set
            {
                planeTolerance = value;
            }
        }
        internal bool isStorey = true;
        public bool IsStorey
        {
            get
            {
                return isStorey;
            }
            set
            {
                isStorey = value;
            }
        }
        public enum GRID
        {
            RIPPLE,
            PLANE_ASPECT,
            PLANE_SMOOTH,
            PLANE_CORNER
        }
        internal GRID gridType = GRID.PLANE_CORNER;
        public GRID Grid
        {
            get
            {
                return gridType;
            }
            set
            {
                gridType = value;
            }
        }
        internal double angle;
        public double Below
        {
            get
            {
                return below;
            }
            set
            {
                below = value;
            }
        }
        public double Above
        {
            get
            {
                return above;
            }
            set
            {
                above = value;
            }
        }
        internal double below, above;
        public StructGridPlane()
        {
        }

        /// <summary>
        /// Takes the coordinate system index and elevation; every setting keeps its field default.
        /// </summary>
        internal StructGridPlane(int number, string name, int AxisNumber, double z)
        {
            ID = number;
            Name = name;
            axisIndex = AxisNumber;
            elevation = z;
        }
    }
    /// <summary>
    /// A grid surface tied to a grid line through gridIndex, holding meshing and load-element
    /// settings that ParseFields reads from a SURFALIGN record.
    /// </summary>
    public class StructGridSurface : StructObj
    {
        public StructLists.StructList Elements
        {
            // Stores the list name as "{name}", or "-" for null, in the field that ParseFields
            // fills verbatim from field 5.
            set
            {
                elementsDescription = value == null ? "-" : "{" + value.Name + "}";
            }
        }

        internal string elementsDescription = "-";
        public enum GRID
        {
            LEGACY,
            PLANE_ASPECT,
            PLANE_SMOOTH,
            PLANE_CORNER
        }
        internal string tag = "MESH_1";
        public enum SPAN
        {
            ONE,
            TWO
        }
        internal SPAN span;
        public SPAN Span
        {
            get
            {
                return span;
            }
            set
            {
                span = value;
            }
        }
        internal double angle;
        public double Angle
        {
            get
            {
                return angle;
            }
            set
            {
                angle = value;
            }
        }
        internal double planeTolerance = 0.01;
        public double PlaneTolerance
        {
            get
            {
                return planeTolerance;
            }
            set
            {
                planeTolerance = value;
            }
        }
        internal bool isStorey = true;
        public bool IsStorey
        {
            get
            {
                return isStorey;
            }
            set
            {
                isStorey = value;
            }
        }
        internal GRID gridType = GRID.PLANE_CORNER;
        public GRID Grid
        {
            get
            {
                return gridType;
            }
            set
            {
                gridType = value;
            }
        }
        internal double below;
        public double Below
        {
            get
            {
                return below;
            }
            set
            {
                below = value;
            }
        }
        internal double above;
        public double Above
        {
            get
            {
                return above;
            }
            set
            {
                above = value;
            }
        }
        public enum LOADELEMENTS
        {
            D1,
            D2
        }
        internal LOADELEMENTS loadElements;
        public LOADELEMENTS LoadElementType
        {
            get
            {
                return loadElements;
            }
            set
            {
                loadElements = value;
            }
        }
        internal int gridIndex;
        /// <summary>
        /// Turned off only by a case-sensitive "G" after the first underscore of the span field of
        /// a parsed record.
        /// </summary>
        public bool mSimpleTribAreas = true;
        public StructGridSurface()
        {
        }

        internal StructGridSurface(int number, string name, int gridLineNumber)
        {
            ID = number;
            Name = name;
            gridIndex = gridLineNumber;
        }
        internal static StructGridSurface Parse(string str)
        {
            return ParseFields(StructObj.getFields(str));
        }
        /// <summary>
        /// Only version 1 of a SURFALIGN record is read, with fields 1 ID, 2 name, 3 grid index, 4
        /// load-element flag, 5 elements text, 6 plane tolerance, 7 span, 8 angle and 9 grid type;
        /// other versions or keywords return null, which break reaches by leaving the single-pass
        /// loop.
        /// </summary>
        internal static StructGridSurface ParseFields(List<string> str)
        {
            if (str == null)
                return null;

            for (int j = 0; j < 1; j++)
            {
                int version = 0;
                string str0 = TextParser.cbk(str[0], ref version);
                if (String.Compare("SURFALIGN", str0, true) == 0)
                {
                    switch (version)
                    {
                        case 1:
                            StructGridSurface surf = new StructGridSurface(int.Parse(str[1]), str[2], int.Parse(str[3]));
                            // A flag of 1 gives D1; any other integer gives D2.
                            if (int.Parse(str[4]) == 1)
                                surf.LoadElementType = LOADELEMENTS.D1;
                            else
                                surf.LoadElementType = LOADELEMENTS.D2;
                            surf.elementsDescription = str[5];
                            surf.PlaneTolerance = double.Parse(str[6], ggBasic.ni);
                            string[] split = str[7].Split('_');
                            // Case is ignored, so "two_G" gives TWO; text that does not parse sets
                            // ONE, the enum's first value.
                            Enum.TryParse(split[0], true, out surf.span);
                            // A field 7 with no underscore has no flag and keeps simple tributary
                            // areas on.
                            if (split.Length > 1 && String.Compare(split[1], "G") == 0)
                                surf.mSimpleTribAreas = false;
                            surf.Angle = double.Parse(str[8], ggBasic.ni);
                            // Text that does not parse sets LEGACY, replacing the PLANE_CORNER
                            // default.
                            Enum.TryParse(str[9], true, out surf.gridType);
                            return surf;
                    }
                    break;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// Carries no settings; it has only a parameterless constructor.
    /// </summary>
    public class SolveOptions
    {
        public SolveOptions()
        {
        }
    }
}
