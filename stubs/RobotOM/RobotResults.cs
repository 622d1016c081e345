// Stand-in for Autodesk Robot Structural Analysis (RobotOM COM interop): the result servers. No solver runs; each
// server gives back what StandInResults holds, else zeros.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotOM
{
    /// <summary>
    /// Results for the stand-in, put in beforehand by a test or an example (no solver runs). Keys are element/node
    /// number and case number (bar forces also the relative position 0..1, the nearest stored one answers; modes by
    /// number from 1). Anything not set reads as zero. Clear() forgets everything.
    /// </summary>
    public static class StandInResults
    {
        internal static readonly Dictionary<(int, int), double[]> Displacements = new Dictionary<(int, int), double[]>();
        internal static readonly Dictionary<(int, int), double[]> Reactions = new Dictionary<(int, int), double[]>();
        internal static readonly Dictionary<(int, int), SortedDictionary<double, double[]>> BarForces = new Dictionary<(int, int), SortedDictionary<double, double[]>>();
        internal static readonly Dictionary<(int, int), double[]> FeStresses = new Dictionary<(int, int), double[]>();
        internal static readonly Dictionary<(int, int), double[]> FeReduced = new Dictionary<(int, int), double[]>();
        internal static readonly Dictionary<(int, int), double> Frequencies = new Dictionary<(int, int), double>();
        internal static readonly Dictionary<(int, int), double[]> Footfall = new Dictionary<(int, int), double[]>();
        public static void SetNodeDisplacement(int node, int loadCase, double ux, double uy, double uz, double rx, double ry, double rz) => Displacements[(node, loadCase)] = new[] { ux, uy, uz, rx, ry, rz };
        public static void SetNodeReaction(int node, int loadCase, double fx, double fy, double fz, double mx, double my, double mz) => Reactions[(node, loadCase)] = new[] { fx, fy, fz, mx, my, mz };
        public static void SetBarForce(int bar, int loadCase, double position, double fx, double fy, double fz, double mx, double my, double mz)
        {
            if (!BarForces.TryGetValue((bar, loadCase), out var d)) BarForces[(bar, loadCase)] = d = new SortedDictionary<double, double[]>();
            d[position] = new[] { fx, fy, fz, mx, my, mz };
        }
        /// <summary>Principal stresses of a finite element: s1, s2 and the angle of s1 (SAL).</summary>
        public static void SetFeStress(int element, int loadCase, double s1, double s2, double angle) => FeStresses[(element, loadCase)] = new[] { s1, s2, angle };
        /// <summary>Reduced (cut) forces of a panel: moments about y and z and the in-plane force.</summary>
        public static void SetPanelReduced(int panel, int loadCase, double momentY, double momentZ, double inPlane) => FeReduced[(panel, loadCase)] = new[] { momentY, momentZ, inPlane };
        public static void SetModalFrequency(int loadCase, int mode, double frequency) => Frequencies[(loadCase, mode)] = frequency;
        public static void SetFootfall(int node, int loadCase, int excitationNode, double frequency, double a, double rfResonant, double rfTransient, double rfOverall)
            => Footfall[(node, loadCase)] = new[] { excitationNode, frequency, a, rfResonant, rfTransient, rfOverall };
        public static void Clear()
        {
            Displacements.Clear(); Reactions.Clear(); BarForces.Clear(); FeStresses.Clear(); FeReduced.Clear(); Frequencies.Clear(); Footfall.Clear();
        }
        internal static double[] Get(Dictionary<(int, int), double[]> d, int a, int b, int n) => d.TryGetValue((a, b), out var v) ? v : new double[n];
    }

    public interface IRobotDisplacementData { double UX { get; } double UY { get; } double UZ { get; } }
    public class RobotDisplacementData : IRobotDisplacementData
    {
        public double UX { get; set; }
        public double UY { get; set; }
        public double UZ { get; set; }
        public double RX { get; set; }
        public double RY { get; set; }
        public double RZ { get; set; }
    }
    public interface IRobotReactionData { double FX { get; } double FY { get; } double FZ { get; } double MX { get; } double MY { get; } double MZ { get; } }
    public class RobotReactionData : IRobotReactionData
    {
        public double FX { get; set; }
        public double FY { get; set; }
        public double FZ { get; set; }
        public double MX { get; set; }
        public double MY { get; set; }
        public double MZ { get; set; }
    }
    public class RobotNodeDisplacementServer
    {
        public RobotDisplacementData Value(int node, int loadCase)
        {
            var v = StandInResults.Get(StandInResults.Displacements, node, loadCase, 6);
            return new RobotDisplacementData { UX = v[0], UY = v[1], UZ = v[2], RX = v[3], RY = v[4], RZ = v[5] };
        }
    }
    public interface IRobotReactionServer { RobotReactionData Value(int node, int loadCase); }
    public class RobotReactionServer : IRobotReactionServer
    {
        public RobotReactionData Value(int node, int loadCase)
        {
            var v = StandInResults.Get(StandInResults.Reactions, node, loadCase, 6);
            return new RobotReactionData { FX = v[0], FY = v[1], FZ = v[2], MX = v[3], MY = v[4], MZ = v[5] };
        }
    }
    public class RobotNodeResultServer
    {
        public RobotNodeDisplacementServer Displacements { get; } = new RobotNodeDisplacementServer();
        public RobotReactionServer Reactions { get; } = new RobotReactionServer();
    }

    public class RobotBarForceData
    {
        public double FX { get; set; }
        public double FY { get; set; }
        public double FZ { get; set; }
        public double MX { get; set; }
        public double MY { get; set; }
        public double MZ { get; set; }
    }
    public class RobotBarForceServer
    {
        public RobotBarForceData Value(int bar, int loadCase, double position)
        {
            double[] v = new double[6];
            // A position between two stored points gets the whole value of the nearer one, not one
            // in between, unlike Robot, which gives the force at that point of the bar.
            if (StandInResults.BarForces.TryGetValue((bar, loadCase), out var d) && d.Count > 0)
                v = d.OrderBy(kv => Math.Abs(kv.Key - position)).First().Value;
            return new RobotBarForceData { FX = v[0], FY = v[1], FZ = v[2], MX = v[3], MY = v[4], MZ = v[5] };
        }
    }
    public class RobotBarResultServer { public RobotBarForceServer Forces { get; } = new RobotBarForceServer(); }

    public class RobotFeResultParams
    {
        public int Case { get; set; }
        public int Element { get; set; }
        public IRobotFeLayerType Layer { get; set; }
        public double LayerArbitraryValue { get; set; }
    }
    public class RobotFeResultParamsClass : RobotFeResultParams { }
    public class RobotFeResultPrincipal { public double S1 { get; set; } public double S2 { get; set; } public double SAL { get; set; } }
    public interface IRobotFeResultReduced { double MomentY { get; } double MomentZ { get; } double InPlane { get; } }
    public class RobotFeResultReduced : IRobotFeResultReduced { public double MomentY { get; set; } public double MomentZ { get; set; } public double InPlane { get; set; } }
    public interface IRobotFeResultServer { IRobotFeResultReduced Reduced(int panel, Enum cutPosition, int loadCase); }
    public class RobotFeResultServer : IRobotFeResultServer
    {
        public RobotFeResultPrincipal Principal(RobotFeResultParams prms)
        {
            // Layer and LayerArbitraryValue are not read in this stub, so every layer gives the
            // same stored stresses, whereas Robot reports the stresses of the chosen shell layer.
            var v = StandInResults.Get(StandInResults.FeStresses, prms.Element, prms.Case, 3);
            return new RobotFeResultPrincipal { S1 = v[0], S2 = v[1], SAL = v[2] };
        }
        public IRobotFeResultReduced Reduced(int panel, Enum cutPosition, int loadCase)
        {
            var v = StandInResults.Get(StandInResults.FeReduced, panel, loadCase, 3);
            return new RobotFeResultReduced { MomentY = v[0], MomentZ = v[1], InPlane = v[2] };
        }
    }

    public class RobotEigenvalues { public double Frequence { get; set; } public double Period { get; set; } }
    public class RobotEigenvaluesServer
    {
        public RobotEigenvalues Value(int loadCase, int mode)
        {
            double f = StandInResults.Frequencies.TryGetValue((loadCase, mode), out var v) ? v : 0;
            return new RobotEigenvalues { Frequence = f, Period = f != 0 ? 1 / f : 0 };
        }
    }
    public class RobotFootfallResults
    {
        public int ExcitationNode { get; set; }
        public double Frequency { get; set; }
        public double A { get; set; }
        public double RF_Resonant { get; set; }
        public double RF_Transient { get; set; }
        public double RF_Overall { get; set; }
    }
    public class RobotAdvancedResultServer
    {
        public RobotEigenvaluesServer Eigenvalues { get; } = new RobotEigenvaluesServer();
        public RobotFootfallResults FootfallValue(int node, int loadCase)
        {
            var v = StandInResults.Get(StandInResults.Footfall, node, loadCase, 6);
            return new RobotFootfallResults { ExcitationNode = (int)v[0], Frequency = v[1], A = v[2], RF_Resonant = v[3], RF_Transient = v[4], RF_Overall = v[5] };
        }
    }
    public class RobotResultServer
    {
        [NonSerialized] RobotNodeResultServer nodes;
        [NonSerialized] RobotBarResultServer bars;
        [NonSerialized] RobotFeResultServer fe;
        [NonSerialized] RobotAdvancedResultServer advanced;
        public RobotNodeResultServer Nodes => nodes ?? (nodes = new RobotNodeResultServer());
        public RobotBarResultServer Bars => bars ?? (bars = new RobotBarResultServer());
        public RobotFeResultServer FiniteElems => fe ?? (fe = new RobotFeResultServer());
        public RobotAdvancedResultServer Advanced => advanced ?? (advanced = new RobotAdvancedResultServer());
    }
}
