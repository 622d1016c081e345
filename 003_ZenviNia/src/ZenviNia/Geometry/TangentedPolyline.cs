using Rhino.Geometry;

/// <summary>A polyline with optional end tangents (Unset when free), for curve fitting.</summary>
internal class TangentedPolyline
{
	internal Polyline crv;
	internal Vector3d startTangent = Vector3d.Unset, endTangent = Vector3d.Unset;
	internal TangentedPolyline(Polyline polyline) { crv = polyline; }
}
