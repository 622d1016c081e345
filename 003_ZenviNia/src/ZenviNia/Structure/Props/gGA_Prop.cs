/*
 * Two property enums: AreaFunction for an area's role, and InsertPoint, whose DEFAULT is 0.
 */
using ZenviNia.Structure.Elements;

using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Commands;
using Rhino.Geometry.Collections;
using Rhino.Display;
using Rhino.UI;

using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.Structure.Props
{
	public enum AreaFunction
	{
	    SLAB,
	    WALL,
	    SHEET,
	    Other
	}

	/// <summary>
	/// After DEFAULT and CENTROID come nine points, row by row from top to bottom, each left to
	/// right.
	/// </summary>
	public enum InsertPoint
	{
	    DEFAULT,
	    CENTROID,
	    TOPLEFT,
	    TOPMID,
	    TOPRIGHT,
	    MIDLEFT,
	    MID,
	    MIDRIGHT,
	    BOTLEFT,
	    BOTMID,
	    BOTRIGHT
	}
}
