using System;

namespace ZenviNia
{
	/// <summary>
	/// Units of the Grasshopper inputs. The model works in SI (m, N, Pa, kg). The zero value of each
	/// enum is the SI (or no) unit. Factors: getForceUnitFactor, GetPressureUnitFactor,
	/// getMomentUnitFactor, getMomentPerLengthUnitFactor, getLengthUnitFactor and getAreaUnitFactor
	/// give how many of the unit make one SI unit; getForcePerLengthUnitFactor gives SI per unit.
	/// </summary>
	public class Units
	{
		public enum Force { N, kN, Pound, kip }
		public enum ForcePerLength { N_M, KN_M }
		public enum Stress { Pa, kPa, mPa, KN_PER_M2 }
		public enum Moment { N_m, kN_m }
		public enum MomentPerLength { NEWTON_METRE_PER_METRE, KN_M_PER_M }
		public enum Length { m, mm, cm }
		public enum Area { LENGTH_UNITS_NONE, mm2, cm2, m2 }
		public enum Mass { kg, t }

		const double PoundForce = 4.4482216152605;

		public static double getForceUnitFactor(Force u)
		{
			switch (u)
			{
				case Force.kN: return 1e-3;
				case Force.Pound: return 1 / PoundForce;
				case Force.kip: return 1 / (1000 * PoundForce);
				default: return 1;
			}
		}
		public static double getForcePerLengthUnitFactor(ForcePerLength u) => u == ForcePerLength.KN_M ? 1e3 : 1;
		public static double GetPressureUnitFactor(Stress u)
		{
			switch (u)
			{
				case Stress.kPa: case Stress.KN_PER_M2: return 1e-3;
				case Stress.mPa: return 1e-6;
				default: return 1;
			}
		}
		public static double getMomentUnitFactor(Moment u) => u == Moment.kN_m ? 1e-3 : 1;
		public static double getMomentPerLengthUnitFactor(MomentPerLength u) => u == MomentPerLength.KN_M_PER_M ? 1e-3 : 1;
		public static double getLengthUnitFactor(Length u)
		{
			switch (u)
			{
				case Length.mm: return 1e3;
				case Length.cm: return 1e2;
				default: return 1;
			}
		}
		public static double getAreaUnitFactor(Area u)
		{
			switch (u)
			{
				case Area.mm2: return 1e6;
				case Area.cm2: return 1e4;
				default: return 1;
			}
		}
	}
}
