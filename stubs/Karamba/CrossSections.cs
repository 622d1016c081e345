// Stand-in for Karamba (KarambaCommon): cross sections as plain data; beam sections derive their properties from the shape.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Karamba.Materials;

namespace Karamba.CrossSections
{
    public abstract class CroSec
    {
        public string family, name, country;
        public Color color;
        public FemMaterial material;
        public Guid guid = Guid.NewGuid();
        public double?[] props;
        public List<string> elemIds = new List<string>();
        protected CroSec(string family, string name, string country, Color color, FemMaterial material)
        {
            this.family = family; this.name = name; this.country = country; this.color = color; this.material = material;
        }
        public void AddElemId(string id) { if (!elemIds.Contains(id)) elemIds.Add(id); }
    }

    /// <summary>Sizes in centimetres; props holds A at 1, Ay at 2, Az at 3 (cm²), Iyy at 4, Izz at 9 and Ipp (torsion) at 13 (cm⁴).</summary>
    public abstract class CroSec_Beam : CroSec
    {
        protected CroSec_Beam(string family, string name, string country, Color color, FemMaterial material)
            : base(family, name, country, color, material) { props = new double?[14]; }
        public double A { get => props[1] ?? 0; set => props[1] = value; }
        public double Ay { get => props[2] ?? 0; set => props[2] = value; }
        public double Az { get => props[3] ?? 0; set => props[3] = value; }
        public double Iyy { get => props[4] ?? 0; set => props[4] = value; }
        public double Izz { get => props[9] ?? 0; set => props[9] = value; }
        public double Ipp { get => props[13] ?? 0; set => props[13] = value; }
        protected void setProps(double a, double ay, double az, double iyy, double izz, double ipp) { A = a; Ay = ay; Az = az; Iyy = iyy; Izz = izz; Ipp = ipp; }
        // Saint-Venant torsion constant of a solid rectangle.
        protected static double rectTorsion(double w, double h)
        {
            double a = Math.Max(w, h), c = Math.Min(w, h);
            return a <= 0 ? 0 : a * c * c * c * (1.0 / 3 - 0.21 * c / a * (1 - Math.Pow(c / a, 4) / 12));
        }
    }

    /// <summary>I section: upper and lower flange, web between them; heights measured from the lower edge.</summary>
    public class CroSec_I : CroSec_Beam
    {
        public double _height, uf_width, lf_width, uf_thick, lf_thick, w_thick, fillet_r, ecce_y, ecce_z;
        public CroSec_I(string family, string name, string country, Color color, FemMaterial material, double height, double uf_width, double lf_width,
            double uf_thick, double lf_thick, double w_thick, double fillet_r, double ecce_y, double ecce_z)
            : base(family, name, country, color, material)
        {
            _height = height; this.uf_width = uf_width; this.lf_width = lf_width; this.uf_thick = uf_thick; this.lf_thick = lf_thick;
            this.w_thick = w_thick; this.fillet_r = fillet_r; this.ecce_y = ecce_y; this.ecce_z = ecce_z;
            double hw = height - uf_thick - lf_thick;
            double a1 = uf_width * uf_thick, a2 = lf_width * lf_thick, aw = hw * w_thick, a = a1 + a2 + aw;
            double z1 = height - uf_thick / 2, z2 = lf_thick / 2, zw = lf_thick + hw / 2;
            double zc = a > 0 ? (a1 * z1 + a2 * z2 + aw * zw) / a : height / 2;
            double iyy = uf_width * Math.Pow(uf_thick, 3) / 12 + a1 * Math.Pow(z1 - zc, 2) + lf_width * Math.Pow(lf_thick, 3) / 12 + a2 * Math.Pow(z2 - zc, 2)
                + w_thick * Math.Pow(hw, 3) / 12 + aw * Math.Pow(zw - zc, 2);
            double izz = uf_thick * Math.Pow(uf_width, 3) / 12 + lf_thick * Math.Pow(lf_width, 3) / 12 + hw * Math.Pow(w_thick, 3) / 12;
            double ipp = (uf_width * Math.Pow(uf_thick, 3) + lf_width * Math.Pow(lf_thick, 3) + hw * Math.Pow(w_thick, 3)) / 3;
            setProps(a, 5.0 / 6 * (a1 + a2), height * w_thick, iyy, izz, ipp);
        }
    }

    /// <summary>Rectangular box of width uf_width; solid when a wall thickness is zero.</summary>
    public class CroSec_Box : CroSec_I
    {
        public double inner_r;
        public CroSec_Box(string family, string name, string country, Color color, FemMaterial material, double height, double uf_width, double lf_width,
            double uf_thick, double lf_thick, double w_thick, double fillet_r, double inner_r)
            : base(family, name, country, color, material, height, uf_width, lf_width, uf_thick, lf_thick, w_thick, fillet_r, 0, 0)
        {
            this.inner_r = inner_r;
            double b = uf_width, h = height, tf = (uf_thick + lf_thick) / 2;
            if (w_thick > 0 && tf > 0)
            {
                double bi = b - 2 * w_thick, hi = h - uf_thick - lf_thick;
                double am = (b - w_thick) * (h - tf), s = 2 * (b - w_thick) / tf + 2 * (h - tf) / w_thick;
                setProps(b * h - bi * hi, 2 * b * tf, 2 * h * w_thick, (b * h * h * h - bi * hi * hi * hi) / 12, (h * b * b * b - hi * bi * bi * bi) / 12, 4 * am * am / s);
            }
            else
                setProps(b * h, 5.0 / 6 * b * h, 5.0 / 6 * b * h, b * h * h * h / 12, h * b * b * b / 12, rectTorsion(b, h));
        }
    }

    /// <summary>Solid trapezoid: upper width uf_width, lower width lf_width.</summary>
    public class CroSec_Trapezoid : CroSec_Box
    {
        public CroSec_Trapezoid(string family, string name, string country, Color color, FemMaterial material, double height, double uf_width, double lf_width)
            : base(family, name, country, color, material, height, uf_width, lf_width, 0, 0, 0, 0, -1)
        {
            double bu = uf_width, bl = lf_width, h = height, a = (bu + bl) * h / 2;
            double iyy = bu + bl > 0 ? h * h * h * (bu * bu + 4 * bu * bl + bl * bl) / (36 * (bu + bl)) : 0;
            setProps(a, 5.0 / 6 * a, 5.0 / 6 * a, iyy, h * (bu + bl) * (bu * bu + bl * bl) / 48, rectTorsion((bu + bl) / 2, h));
        }
    }

    /// <summary>Circle of the given diameter; a tube when 0 &lt; thickness &lt; diameter / 2.</summary>
    public class CroSec_Circle : CroSec_Beam
    {
        private readonly double _diameter, _thickness;
        public CroSec_Circle(string family, string name, string country, Color color, FemMaterial material, double diameter, double thickness)
            : base(family, name, country, color, material)
        {
            _diameter = diameter; _thickness = thickness;
            bool solid = thickness <= 0 || 2 * thickness >= diameter;
            double di = solid ? 0 : diameter - 2 * thickness;
            double a = Math.PI * (diameter * diameter - di * di) / 4, i = Math.PI * (Math.Pow(diameter, 4) - Math.Pow(di, 4)) / 64;
            double shear = (solid ? 0.9 : 0.5) * a;
            setProps(a, shear, shear, i, i, 2 * i);
        }
        public double getHeight() => _diameter;
        public double getThickness() => _thickness;
    }

    public class CroSec_Shell_ElemData
    {
        public double height, ecce;
        public FemMaterial material;
        public CroSec_Shell_ElemData(double height, double ecce, FemMaterial material) { this.height = height; this.ecce = ecce; this.material = material; }
    }

    /// <summary>Layered shell section; its material is the first layer's.</summary>
    public class CroSec_Shell : CroSec
    {
        public List<CroSec_Shell_ElemData> elem_crosecs;
        public CroSec_Shell(string family, string name, string country, Color color, List<CroSec_Shell_ElemData> elem_crosecs)
            : base(family, name, country, color, elem_crosecs.Count > 0 ? elem_crosecs[0].material : null)
        {
            this.elem_crosecs = new List<CroSec_Shell_ElemData>(elem_crosecs);
        }
        public double getHeight() => elem_crosecs.Sum(x => x.height);
    }

    /// <summary>Spring section: props holds six stiffnesses (x, y, z, rx, ry, rz), null where there is none.</summary>
    public class CroSec_Spring : CroSec
    {
        public CroSec_Spring(string family, string name, string country, Color color, double?[] stiffnesses)
            : base(family, name, country, color, null) { props = stiffnesses; }
    }
}
