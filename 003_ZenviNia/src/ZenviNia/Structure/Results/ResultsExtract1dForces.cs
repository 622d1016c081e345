/*
 * Reads all six internal force and moment components at both ends of each bar and returns them
 * together as one combined result set. Unlike the single-component extractor, it has no flags to
 * select components and keeps no min/max range. CollectBarForceValues appends one value to each of
 * the six lists per sample, so every bar ends up with two values per component.
 */
using System;
using Rhino.Geometry;
using System.Collections.Generic;
using RobotOM;
using ZenviNia.Structure.ROBOT;
using Rhino.Collections;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtract1dForces : ResultsExtract1d
    {
        public ResultsExtract1dForces() : base() { }
        public ResultsExtract1dForces(List<int> elements, int resultcase, Results1DOption opt, StructureAnalysisModel mb) : base(elements, resultcase, opt, mb) { }
        internal override List<object> extractResult(IRobotApplication a, RobotResultServer b, RobotObjObjectServer c)
        {
            List<object> results = new List<object>();
            string loadType = GetDescription();
            List<List<double>> data_FX = new List<List<double>>();
            List<List<double>> data_FY = new List<List<double>>();
            List<List<double>> data_FZ = new List<List<double>>();
            List<List<double>> data_MX = new List<List<double>>();
            List<List<double>> data_MY = new List<List<double>>();
            List<List<double>> data_MZ = new List<List<double>>();
            List<List<double>> distances = new List<List<double>>();
            RobotElement element;

            for (int i = 0; i < indices.Count; i++)
            {
                element = model.robM.Bars[indices[i]];
                List<double> dataFX = new List<double>();
                List<double> dataFY = new List<double>();
                List<double> dataFZ = new List<double>();
                List<double> dataMX = new List<double>();
                List<double> dataMY = new List<double>();
                List<double> dataMZ = new List<double>();
                List<double> dist = new List<double>();
                // The start sample is taken before the end sample, so index 0 of each bar's lists
                // is the start and index 1 is the end; this matches the order of the two
                // distances.
                RobotBarForceData forces = b.Bars.Forces.Value(element.Number, mResultCase, 0);
                CollectBarForceValues(forces, dataFX, dataFY, dataFZ, dataMX, dataMY, dataMZ);
                // The distances come from the element's Positions, while the forces are read at 0
                // and 1.
                dist.Add((double)element.Positions[0]);
                dist.Add((double)element.Positions[1]);
                forces = b.Bars.Forces.Value(element.Number, mResultCase, 1);
                CollectBarForceValues(forces, dataFX, dataFY, dataFZ, dataMX, dataMY, dataMZ);
                data_FX.Add(dataFX);
                data_FY.Add(dataFY);
                data_FZ.Add(dataFZ);
                data_MX.Add(dataMX);
                data_MY.Add(dataMY);
                data_MZ.Add(dataMZ);
                distances.Add(dist);
            }
            // All components share one distances list and one index list.
            results.Add(new ResultSet1dElementForces(indices, loadType, CommonStrings.sInternalForces, "", distances, data_FX, data_FY, data_FZ, data_MX, data_MY, data_MZ));
            return results;
        }
        /// <summary>
        /// Appends exactly one value to each of the six lists, taking the magnitude instead of the
        /// signed value when mAbsolute is set.
        /// </summary>
        internal void CollectBarForceValues(RobotBarForceData forces, List<double> dataFX, List<double> dataFY, List<double> dataFZ, List<double> dataMX, List<double> dataMY, List<double> dataMZ)
        {
            double value = mOptions1d.mAbsolute ? Math.Abs(forces.FX) : forces.FX;
            dataFX.Add(value);
            value = mOptions1d.mAbsolute ? Math.Abs(forces.FY) : forces.FY;
            dataFY.Add(value);
            dataFZ.Add(mOptions1d.mAbsolute ? Math.Abs(forces.FZ) : forces.FZ);
            dataMX.Add(mOptions1d.mAbsolute ? Math.Abs(forces.MX) : forces.MX);
            dataMY.Add(mOptions1d.mAbsolute ? Math.Abs(forces.MY) : forces.MY);
            dataMZ.Add(mOptions1d.mAbsolute ? Math.Abs(forces.MZ) : forces.MZ);
        }
    }
}
