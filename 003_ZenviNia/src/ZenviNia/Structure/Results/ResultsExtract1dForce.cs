/*
 * Reads internal bar forces from Robot and returns one result set for each force or moment
 * component selected by the six flags. For each bar it samples either the midpoint alone or both
 * ends, and stores the values per bar beside matching distance lists. AccumulateBarForces appends
 * each sample and widens a shared min/max range, which is seeded from the first bar before the
 * loop. When mAbsolute is set, magnitudes replace signed values in both the data and the range.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Results;
using RobotOM;
using Rhino.Geometry;
using RobotBar = ZenviNia.Structure.ROBOT.RobotBar;
namespace ZenviNia.Structure.Results
{
    public class ResultsExtract1dForce : ResultsExtract1d
    {
        /// <summary>
        /// Each flag turns on one component; a disabled component keeps empty per-bar lists, gets
        /// no result set and leaves its range at the seed values.
        /// </summary>
        internal bool ExtractFx, ExtractFy, ExtractFz, ExtractMxx, ExtractMyy, ExtractMzz;
        public ResultsExtract1dForce() : base() { }
        public ResultsExtract1dForce(List<int> elements, int resultcase, bool Fx, bool Fy, bool Fz, bool Mxx, bool Myy, bool mZZ, Results1DOption opt, StructureAnalysisModel mb) : base(elements, resultcase, opt, mb)
        {
            ExtractFx = Fx; ExtractFy = Fy; ExtractFz = Fz; ExtractMxx = Mxx; ExtractMyy = Myy; ExtractMzz = mZZ;
        }
        internal override List<object> extractResult(IRobotApplication a, RobotResultServer b, RobotObjObjectServer c)
        {
            string loadType = GetDescription();
            List<object> output = new List<object>();
            List<List<double>> a_x = new List<List<double>>();
            List<List<double>> a_y = new List<List<double>>();
            List<List<double>> a_z = new List<List<double>>();
            List<List<double>> a_mx = new List<List<double>>();
            List<List<double>> a_my = new List<List<double>>();
            List<List<double>> a_mz = new List<List<double>>();
            List<List<double>> distances = new List<List<double>>();
            int uid = indices[0];
            RobotBar bar = model.robM.Bars[indices[0]];
            RobotElement element = bar;
            if (element != null)
                uid = element.Number;
            // The sample position is 0.5 in midpoint mode; otherwise 0 marks the start of the bar,
            // and the seed below uses the same position.
            double d = mOptions1d.mMidPointOnly ? 0.5 : 0;
            // The range is seeded from the first bar's values, taken as absolute values when
            // mAbsolute is set.
            RobotBarForceData initial = b.Bars.Forces.Value(uid, mResultCase, d);
            // The seed is one of the samples the loop also takes, from the first bar at the same
            // position, so the range never holds a value outside the data; for example, a signed
            // FX of -5 at that point seeds both max and min X with 5 when absolute values are
            // used.
            Vector3d maxF = new Vector3d(SeedValue(initial.FX), SeedValue(initial.FY), SeedValue(initial.FZ));
            Vector3d minF = maxF;
            Vector3d maxM = new Vector3d(SeedValue(initial.MX), SeedValue(initial.MY), SeedValue(initial.MZ));
            Vector3d minM = maxM;

            for (int i = 0; i < indices.Count; i++)
            {
                uid = indices[i];
                element = model.robM.Bars[uid];
                if (element != null)
                    uid = element.Number;
                List<double> ax = new List<double>();
                List<double> ay = new List<double>();
                List<double> az = new List<double>();
                List<double> amx = new List<double>();
                List<double> amy = new List<double>();
                List<double> amz = new List<double>();
                List<double> dist = new List<double>();
                // Midpoint mode gives one value per bar, and its distance is the sample position
                // 0.5, not a position read from the element.
                if (mOptions1d.mMidPointOnly)
                {
                    AccumulateBarForces(b.Bars.Forces.Value(uid, mResultCase, d), ax, ay, az, amx, amy, amz, ref maxF, ref minF, ref maxM, ref minM);
                    dist.Add(d);
                }
                else
                {
                    AccumulateBarForces(b.Bars.Forces.Value(uid, mResultCase, 0), ax, ay, az, amx, amy, amz, ref maxF, ref minF, ref maxM, ref minM);
                    // At the ends, the recorded distances come from the element's Positions; when
                    // the element is null they fall back to 0 and 1.
                    double p = element == null ? 0 : (element.Positions[0]);
                    dist.Add(p);
                    p = element == null ? 1 : (element.Positions[1]);
                    dist.Add(p);
                    AccumulateBarForces(b.Bars.Forces.Value(uid, mResultCase, 1), ax, ay, az, amx, amy, amz, ref maxF, ref minF, ref maxM, ref minM);
                }
                a_x.Add(ax);
                a_y.Add(ay);
                a_z.Add(az);
                a_mx.Add(amx);
                a_my.Add(amy);
                a_mz.Add(amz);
                distances.Add(dist);
            }
            // Result sets are added in the fixed order Fx, Fy, Fz, Mxx, Myy, Mzz, and only for
            // enabled components, so the list can hold between none and six sets.
            if (ExtractFx)
                output.Add(new ResultSet1dElements(indices, loadType, CommonStrings.sAxial, "", distances, a_x, maxF.X, minF.X));
            if (ExtractFy)
                output.Add(new ResultSet1dElements(indices, loadType, CommonStrings.sShearY, "", distances, a_y, maxF.Y, minF.Y));
            if (ExtractFz)
                output.Add(new ResultSet1dElements(indices, loadType, CommonStrings.sShearZ, "", distances, a_z, maxF.Z, minF.Z));
            if (ExtractMxx)
                output.Add(new ResultSet1dElements(indices, loadType, CommonStrings.sTorsion, "", distances, a_mx, maxM.X, minM.X));
            if (ExtractMyy)
                output.Add(new ResultSet1dElements(indices, loadType, CommonStrings.sMomentYY, "", distances, a_my, maxM.Y, minM.Y));
            if (ExtractMzz)
                output.Add(new ResultSet1dElements(indices, loadType, CommonStrings.sMomentZZ, "", distances, a_mz, maxM.Z, minM.Z));
            return output;
        }
        /// <summary>
        /// Uses the same absolute-value rule as AccumulateBarForces, so the seed and later samples
        /// can be compared.
        /// </summary>
        private double SeedValue(double v)
        {
            return mOptions1d.mAbsolute ? Math.Abs(v) : v;
        }
        /// <summary>
        /// For each enabled component, the value is made absolute when needed, appended to that
        /// component's list and used to widen its range; for example, with a seed of 5 and later
        /// values 3 and 7, max becomes 7 and min stays 3.
        /// </summary>
        internal void AccumulateBarForces(RobotBarForceData forces, List<double> dataFX, List<double> dataFY, List<double> dataFZ, List<double> dataMX, List<double> dataMY, List<double> dataMZ, ref Vector3d maxFf, ref Vector3d minFf, ref Vector3d maxM, ref Vector3d minM)
        {
            if (ExtractFx)
            {
                double value = mOptions1d.mAbsolute ? Math.Abs(forces.FX) : forces.FX;
                maxFf.X = Math.Max(maxFf.X, value);
                minFf.X = Math.Min(minFf.X, value);
                dataFX.Add(value);
            }
            if (ExtractFy)
            {
                double value = mOptions1d.mAbsolute ? Math.Abs(forces.FY) : forces.FY;
                maxFf.Y = Math.Max(maxFf.Y, value);
                minFf.Y = Math.Min(minFf.Y, value);
                dataFY.Add(value);
            }
            if (ExtractFz)
            {
                double value = mOptions1d.mAbsolute ? Math.Abs(forces.FZ) : forces.FZ;
                maxFf.Z = Math.Max(maxFf.Z, value);
                minFf.Z = Math.Min(minFf.Z, value);
                dataFZ.Add(value);
            }
            if (ExtractMxx)
            {
                double value = mOptions1d.mAbsolute ? Math.Abs(forces.MX) : forces.MX;
                maxM.X = Math.Max(maxM.X, value);
                minM.X = Math.Min(minM.X, value);
                dataMX.Add(value);
            }
            if (ExtractMyy)
            {
                double value = mOptions1d.mAbsolute ? Math.Abs(forces.MY) : forces.MY;
                maxM.Y = Math.Max(maxM.Y, value);
                minM.Y = Math.Min(minM.Y, value);
                dataMY.Add(value);
            }
            if (ExtractMzz)
            {
                double value = mOptions1d.mAbsolute ? Math.Abs(forces.MZ) : forces.MZ;
                maxM.Z = Math.Max(maxM.Z, value);
                minM.Z = Math.Min(minM.Z, value);
                dataMZ.Add(value);
            }
        }
    }
}
