/*
 * Result records for nodes and elements, one class per quantity, each built from a node or element
 * number, a load case and that quantity's components. Every constructor passes the number and load
 * case to the Result base constructor and packs the components into a Rhino vector or plain
 * fields. The ToString overrides read mID and mCase back from the base and join them with the
 * components, each number formatted through ggBasic.ni.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
	public class ResultNodeRotation : Result
	{
		internal Vector3d Rotation;
		public ResultNodeRotation(int node, int loadCase, double x, double y, double z) : base(node, loadCase)
		{
			Rotation = new Vector3d(x, y, z);

		}
		public override string ToString()
		{
			// No separator follows the prefix, so node 12 in case 3 gives
			// "ResultNodeRotation12-3-" followed by X, Y and Z.
			return "ResultNodeRotation" + mID.ToString() + "-" + mCase.ToString() + "-" + Rotation.X.ToString(ggBasic.ni) + "-" + Rotation.Y.ToString(ggBasic.ni) + "-" + Rotation.Z.ToString(ggBasic.ni);
		}
	}
	public class ResultNodeReactionForce : Result
	{
		internal Vector3d ReactionForce;
		public ResultNodeReactionForce(int node, int loadCase, double x, double y, double z) : base(node, loadCase)
		{
			ReactionForce = new Vector3d(x, y, z);

		}
		public override string ToString()
		{
			// The text key uses "ResultReactionForce-", not the class name, followed by
			// dash-separated fields.
			return "ResultReactionForce-" + mID.ToString() + "-" + mCase.ToString() + "-" + ReactionForce.X.ToString(ggBasic.ni) + "-" + ReactionForce.Y.ToString(ggBasic.ni) + "-" + ReactionForce.Z.ToString(ggBasic.ni);
		}
	}
	public class ResultNodeReactionMoment : Result
	{
		internal Vector3d ReactionMoment;
		public ResultNodeReactionMoment(int node, int loadCase, double x, double y, double z) : base(node, loadCase)
		{
			ReactionMoment = new Vector3d(x, y, z);

		}
		public override string ToString()
		{
			// Fields are joined with "/" instead of "-", and the prefix runs straight into the id,
			// as in "ResultReactionMoment12/3/...".
			return "ResultReactionMoment" + mID.ToString() + "/" + mCase.ToString() + "/" + ReactionMoment.X.ToString(ggBasic.ni) + "/" + ReactionMoment.Y.ToString(ggBasic.ni) + "/" + ReactionMoment.Z.ToString(ggBasic.ni);
		}
	}
	/// <summary>
	/// Keeps its values in public fields and does not override ToString.
	/// </summary>
	public class ResultFootfall : Result
	{
		public double A;
		public double RF_Resonant;
		public double RF_Transient;
		public double RF_Overall;
		public int ExcitationNode;
		public double Frequency;
		/// <summary>
		/// Copies the six values when the object is built, so later changes to the results object
		/// do not show here; a null results argument throws at the first read.
		/// </summary>
		public ResultFootfall(int node, int loadCase, RobotOM.RobotFootfallResults results) : base(node, loadCase)
		{
			A = results.A;
			RF_Resonant = results.RF_Resonant;
			RF_Transient = results.RF_Transient;
			RF_Overall = results.RF_Overall;
			ExcitationNode = results.ExcitationNode;
			Frequency = results.Frequency;
		}
	}
	public class ResultElemDisplacement : Result
	{
		internal Vector3d StartDisplacement;
		internal Vector3d EndDisplacement;
		public ResultElemDisplacement(int node, int loadCase, double startX, double startY, double startZ, double endX, double endY, double endZ) : base(node, loadCase)
		{
			StartDisplacement = new Vector3d(startX, startY, startZ);
			EndDisplacement = new Vector3d(endX, endY, endZ);
		}
		public override string ToString()
		{
			// Writes the start vector and then the end vector, each with its own prefix and with
			// the id and case repeated, so the key holds two blocks of five dash-separated fields.
			return "ResultNodeDisplacementStart-" + mID.ToString() + "-" + mCase.ToString() + "-" + StartDisplacement.X.ToString(ggBasic.ni) + "-" + StartDisplacement.Y.ToString(ggBasic.ni) + "-" + StartDisplacement.Z.ToString(ggBasic.ni)
				 + "-ResultNodeDisplacementEnd-" + mID.ToString() + "-" + mCase.ToString() + "-" + EndDisplacement.X.ToString(ggBasic.ni) + "-" + EndDisplacement.Y.ToString(ggBasic.ni) + "-" + EndDisplacement.Z.ToString(ggBasic.ni);
		}
	}
	public class ResultElemRotation : Result
	{
		internal Vector3d StartRotation;
		internal Vector3d EndRotation;
		public ResultElemRotation(int node, int loadCase, double startX, double startY, double startZ, double endX, double endY, double endZ) : base(node, loadCase)
		{
			StartRotation = new Vector3d(startX, startY, startZ);
			EndRotation = new Vector3d(endX, endY, endZ);
		}
		public override string ToString()
		{
			// Uses the same two-block layout as the element displacement key, with the start
			// rotation first.
			return "ResultNodeRotationStart-" + mID.ToString() + "-" + mCase.ToString() + "-" + StartRotation.X.ToString(ggBasic.ni) + "-" + StartRotation.Y.ToString(ggBasic.ni) + "-" + StartRotation.Z.ToString(ggBasic.ni)
				 + "-ResultNodeRotationEnd-" + mID.ToString() + "-" + mCase.ToString() + "-" + EndRotation.X.ToString(ggBasic.ni) + "-" + EndRotation.Y.ToString(ggBasic.ni) + "-" + EndRotation.Z.ToString(ggBasic.ni);
		}
	}
	public class ResultElem2dForce : Result
	{
		internal Vector3d Force;
		internal int Position;
		/// <summary>
		/// The pos value is stored unchanged and not range-checked.
		/// </summary>
		public ResultElem2dForce(int elem, int loadCase, int pos, double xx, double yy, double xy) : base(elem, loadCase)
		{
			Position = pos;
			// The vector only groups the three components: X holds xx, Y holds yy and Z holds xy,
			// so geometric operations such as vector length do not apply to them.
			Force = new Vector3d(xx, yy, xy);
		}
		public override string ToString()
		{
			// Position is printed as an integer between the load case and the three components.
			return "ResultElem2dForces-" + mID.ToString() + "-" + mCase.ToString() + "-" + Position.ToString() + "-" + Force.X.ToString(ggBasic.ni) + "-" + Force.Y.ToString(ggBasic.ni) + "-" + Force.Z.ToString(ggBasic.ni);
		}
	}
	public class ResultElem2dMoment : Result
	{
		internal Vector3d Moment;
		internal int Position;
		public ResultElem2dMoment(int elem, int loadCase, int pos, double xx, double yy, double xy) : base(elem, loadCase)
		{
			Position = pos;
			// Uses the same slot order as the 2D force class: xx in X, yy in Y, xy in Z.
			Moment = new Vector3d(xx, yy, xy);
		}
		public override string ToString()
		{
			return "ResultElem2dMoment-" + mID.ToString() + "-" + mCase.ToString() + "-" + Position.ToString() + "-" + Moment.X.ToString(ggBasic.ni) + "-" + Moment.Y.ToString(ggBasic.ni) + "-" + Moment.Z.ToString(ggBasic.ni);
		}
	}
	public class ResultElem2dShear : Result
	{
		internal Vector2d Shear;
		internal int Position;
		public ResultElem2dShear(int elem, int loadCase,int pos, double x, double y) : base(elem, loadCase)
		{
			Position = pos;
			// Only two components are stored, so the key ends after Y.
			Shear = new Vector2d(x, y);
		}
		public override string ToString()
		{
			return "ResultElem2dShear-" + mID.ToString() + "-" + mCase.ToString() + "-" + Position.ToString() + "-" + Shear.X.ToString(ggBasic.ni) + "-" + Shear.Y.ToString(ggBasic.ni);
		}
	}
}
