// Stand-in for Karamba (KarambaCommon): FE materials as plain data.
using System;
using System.Drawing;

namespace Karamba.Materials
{
    public abstract class FemMaterial
    {
        public enum FlowHypothesis { von_Mises }
        public string family, name;
        public Guid guid = Guid.NewGuid();
        public Color color;
        protected FemMaterial(string family, string name, Color color) { this.family = family; this.name = name; this.color = color; }
        public abstract double E(int dir);
        public abstract double G3(int dir);
        public abstract double alphaT(int dir);
        public abstract double gamma();
    }

    /// <summary>Isotropic: every direction gives the same value.</summary>
    public class FemMaterial_Isotrop : FemMaterial
    {
        public double _E, _G12, _G3, _gamma, ft, fc, _alphaT;
        public FlowHypothesis flowHypothesis;
        public FemMaterial_Isotrop(string family, string name, double E, double G12, double G3, double gamma, double ft, double fc, FlowHypothesis flowHypothesis, double alphaT, Color color)
            : base(family, name, color)
        {
            _E = E; _G12 = G12; _G3 = G3; _gamma = gamma; this.ft = ft; this.fc = fc; this.flowHypothesis = flowHypothesis; _alphaT = alphaT;
        }
        public override double E(int dir) => _E;
        public override double G3(int dir) => _G3;
        public override double alphaT(int dir) => _alphaT;
        public override double gamma() => _gamma;
    }
}
