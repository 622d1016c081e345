/*
 * Builds a steel section property directly from numeric section constants, without a shape.
 * SolveInstance checks the material, reads up to sixteen constants given in the unit chosen by the
 * last input, and scales each one by the power of the length factor that matches its dimension. It
 * then allocates the section through ggGHUtil.allocateSection and flags it as explicit. IDs of
 * allocated sections are kept in mExistData so that ClearData can release them with
 * ggGHUtil.releaseSectionProperty.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

using Rhino.Collections;
using Rhino.Geometry;

using ZenviNia.Structure;

using ggr = ZenviNia.GGRhino.GGRhino;
using ZenviNia.Structure.Props;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// <para>Component to Generate an Explicit Section</para>
    /// </summary>
    public class ggGenerateNumeric : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Public Constructor
        /// </summary>
        public ggGenerateNumeric()
          : base(ggGH.mPref + "CreateSectionExplicit", "ggExplicitSection", "Generates a Explicit Section based on Numerical Input Values")
        { }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Releases the sections of the last solution before clearing
        /// </summary>
        public override void ClearData()
        {
            // Every ID from earlier solves is released before the list and the base component's
            // data are cleared.
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseSectionProperty(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        /// <summary>
        /// Registers Input Parameters
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name for Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Property Material", GH_ParamAccess.item);

            // Inputs 2 to 17 are read by index in SolveInstance, so their order here must stay in
            // step with those reads.
            pManager.AddNumberParameter("Ax", "A", "cross-sectional area mm2", GH_ParamAccess.item);
            pManager.AddNumberParameter("Ix", "I", "moment of inertia for torsion mm4", GH_ParamAccess.item);
            pManager.AddNumberParameter("Iy", "I", "moment of inertia about Y axis mm4", GH_ParamAccess.item);
            pManager.AddNumberParameter("Iz", "I", "moment of inertia about Z axis mm4", GH_ParamAccess.item);
            pManager.AddNumberParameter("Ay", "A", "reduced cross-sectional area when the influence of shear forces is considered (for calculations of angular deformations XY) mm2", GH_ParamAccess.item);
            pManager.AddNumberParameter("Az", "A", "reduced cross-sectional area when the influence of shear forces is considered (for calculations of angular deformations XZ) mm2", GH_ParamAccess.item);
            pManager.AddNumberParameter("Wx", "W", "section modulus for calculations of torsion stresses mm3", GH_ParamAccess.item);
            // Wy and Wz are described as shear areas and are later scaled with the area factor,
            // not the modulus factor.
            pManager.AddNumberParameter("Wy", "W", "shear area Qy mm2", GH_ParamAccess.item);
            pManager.AddNumberParameter("Wz", "W", "shear area Qz mm2", GH_ParamAccess.item);
            pManager.AddNumberParameter("Wply", "W", "Wply mm3", GH_ParamAccess.item);
            pManager.AddNumberParameter("Wplz", "W", "Wplz mm3", GH_ParamAccess.item);
            pManager.AddNumberParameter("I_Omega", "I", "I_Omega mm6", GH_ParamAccess.item);
            pManager.AddNumberParameter("vy", "v", "extreme fiber distance from Z axis (on the positive side of Y axis) mm", GH_ParamAccess.item);
            pManager.AddNumberParameter("vpy", "v", "extreme fiber distance from Z axis (on the negative side of Y axis) mm", GH_ParamAccess.item);
            pManager.AddNumberParameter("vz", "v", "extreme fiber distance from Y axis (on the positive side of Z axis) mm", GH_ParamAccess.item);
            pManager.AddNumberParameter("vpz", "v", "extreme fiber distance from Y axis (on the negative side of Z axis) mm", GH_ParamAccess.item);

            // Indices 6 to 17 (Ay through vpz) are optional and stay 0 when empty; name, material,
            // Ax, Ix, Iy and Iz stay required.
            for (int i = 6; i <= 17; i++)
                pManager[i].Optional = true;

            // The unit input lists the names of Units.Length, and its integer value is cast back
            // to that enum in SolveInstance.
            string[] lengthUnitNames = (string[])Enum.GetNames(typeof(Units.Length));
            // The default unit is the enum's zero value, changed to mm when the active Rhino
            // document uses feet or inches.
            Units.Length dfltL = 0;
            Rhino.UnitSystem us = Rhino.RhinoDoc.ActiveDoc.ModelUnitSystem;
            if (us == Rhino.UnitSystem.Feet || us == Rhino.UnitSystem.Inches)
                dfltL = Units.Length.mm;
            pManager.AddIntegerParameter("Units", "U", "Base Units " + ggGHBasic.summarizeEnum(lengthUnitNames), GH_ParamAccess.item, (int)dfltL);
            // Index 18 refers to the unit parameter just added, so this line depends on it being
            // the nineteenth input.
            ggGHBasic.setIntParameterWithEnum((pManager[18] as Param_Integer), lengthUnitNames);
        }

        /// <summary>
        /// Registers Output parameters
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Section Prop", "P", "Explicit Section Property", GH_ParamAccess.item);
        }

        /// <summary>
        /// Solves instance
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Every constant starts at 0, and an empty optional input leaves that value unchanged.
            double A = 0, Iy = 0, Iz = 0, It = 0, Asy = 0, Asz = 0, Wy=0, Wz=0, WX=0, Wply=0, Wplz=0, IOmega=0, iy=0, iz=0, ipy=0, ipz = 0;
            string name = "";
            if (DA.GetData(0, ref name))
            {
                IGH_Goo m = null;
                if (DA.GetData(1, ref m))
                {
                    string mat = "";
                    GH_StructMaterial goo = m as GH_StructMaterial;
                    if (goo != null)
                    {
                        // Only STEEL or OTHER materials pass; a CONCRETE material, for example,
                        // ends the solve with an error.
                        if (goo.Value.mMaterialType != (ZenviNia.Structure.StructMaterial.MaterialTypes.STEEL) && goo.Value.mMaterialType != (ZenviNia.Structure.StructMaterial.MaterialTypes.OTHER))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Material must be Steel!");
                            return;
                        }
                    }
                    else
                    {
                        // Any goo that is not a material is converted to text, and that text later
                        // becomes the name of a new material.
                        GH_Convert.ToString(m, out mat, GH_Conversion.Both);
                        if (string.IsNullOrEmpty(mat))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Material");
                            return;
                        }
                    }
                    DA.GetData(2, ref A);
                    // Input 3, labelled Ix, is stored in It, and input 8 is stored in WX; the
                    // field names differ from the labels.
                    DA.GetData(3, ref It);
                    DA.GetData(4, ref Iy);
                    DA.GetData(5, ref Iz);
                    DA.GetData(6, ref Asy);
                    DA.GetData(7, ref Asz);
                    DA.GetData(8, ref WX);
                    DA.GetData(9, ref Wy);
                    DA.GetData(10, ref Wz);
                    DA.GetData(11, ref Wply);
                    DA.GetData(12, ref Wplz);
                    DA.GetData(13, ref IOmega);
                    DA.GetData(14, ref iy);
                    // The fiber distances are read in the order vy, vpy, vz, vpz into iy, ipy, iz
                    // and ipz.
                    DA.GetData(15, ref ipy);
                    DA.GetData(16, ref iz);
                    DA.GetData(17, ref ipz);
                    int lengthI = 0;
                    DA.GetData(18, ref lengthI);
                    Units.Length units = 0;
                    try
                    {
                        units = (Units.Length)lengthI;
                    }
                    catch (Exception)
                    { }
                    // scaleToMetres is the reciprocal of the factor returned for the chosen unit.
                    // If that factor is 1000, scaleToMetres is 0.001, so an area of 2,000,000
                    // becomes 2 and an inertia of 1e12 becomes 1.
                    double scaleToMetres = 1 / Units.getLengthUnitFactor(units);
                    double scaleToM2 = scaleToMetres * scaleToMetres;
                    double scaleToM4 = scaleToM2 * scaleToM2;
                    double scaleToM3 = scaleToMetres * scaleToM2;
                    // Areas use the square of the factor, inertias the fourth power, moduli the
                    // cube, distances the first power, and IOmega the sixth power (scaleToM3
                    // applied twice).
                    StructBaseProperties profile = new StructBaseProperties()
                    {
                        A = A * scaleToM2,
                        Asy = Asy * scaleToM2,
                        Asz = Asz * scaleToM2,
                        Izz = Iz * scaleToM4,
                        Iyy = Iy * scaleToM4,
                        It = It * scaleToM4,
                        WX = WX * scaleToM3,
                        WY = Wy * scaleToM2,
                        WZ = Wz * scaleToM2,
                        Wplyy = Wply * scaleToM3,
                        Wplzz = Wplz * scaleToM3,
                        IOmega = IOmega * scaleToM3 * scaleToM3,
                        iy = iy * scaleToMetres,
                        iz = iz * scaleToMetres,
                        ipy = ipy * scaleToMetres,
                        ipz = ipz * scaleToMetres,
                        mIsExplicit = true
                    };
                    // Default parameters are used, because this component has no parameter input.
                    StructPropSec.Parameters param = new StructPropSec.Parameters();
                    // A material given by name (goo null) becomes a material of that name.
                    StructPropSec sect = ggGHUtil.allocateSection(profile, name, goo?.Value ?? new StructMaterial(0, mat), param);
                    if(sect != null)
                    {
                        // The section is tagged with Def "EXP" and its own explicit flag, then
                        // wrapped, recorded in mExistData for release in ClearData, and output.
                        sect.Def = "EXP";
                        sect.mIsExplicit = true;
                        GH_StructPropSec ggSect = new GH_StructPropSec(sect);
                        mExistData.Add(sect.ID);
                        DA.SetData(0, ggSect);
                    }
                }
            }
        }
        /// <summary>
        /// Component Icon Guid
        /// </summary>
        public override Guid ComponentGuid => new Guid("{1CF0E805-77C0-4BA2-8014-35BC441DBFB9}");
        /// <summary>
        /// Component Display Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.profRHS;
    }
}
