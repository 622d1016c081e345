/*
 * Builds an elastic isotropic structural material from Grasshopper inputs and outputs it wrapped
 * in GH_StructMaterial. Each of the three components reads name, description, elastic constants,
 * density, thermal coefficient, damping and a material type, and a missing name ends the solve
 * with no output. The shear modulus falls back to E / (2(1 + ν)) when its input is zero. Each
 * solve registers the material through ggGHUtil.allocateMaterial and keeps the returned entry in
 * mExistData; ClearData releases every kept entry, so allocations and releases stay paired. The
 * components differ in how the material type arrives and in whether a yield stress is read.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using GH_IO.Serialization;
using System.Windows.Forms;
using ZenviNia.Structure;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using M = ZenviNia.Structure.StructMaterial;

namespace ZenviNia.GH.Structure
{
    public class ggCreateEIMaterial : ggGHCompStructureAttributes
    {   public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.rhMaterial; } }
        public ggCreateEIMaterial() : base(ggGH.mPref + "Create Elastic Isotropic Material", "ggEIM", "Create Elastic Isotropic Material") { }
       protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Name has no default and is not flagged optional, and SolveInstance builds a material
            // only once a name is read.
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddTextParameter("Desc", "D", "Desc", GH_ParamAccess.item, "");
            pManager.AddNumberParameter("Elastic Modulus Pa", "E", "Elastic Modulus Pascal", GH_ParamAccess.item, 2.05e11);
            pManager.AddNumberParameter("Poisson's Ratio", "ν", "Poisson's Ratio", GH_ParamAccess.item, 0.3);
            pManager.AddNumberParameter("Shear Modulus Pa", "G", "Shear Modulus Pascal, 0 autocalc G = E /(2*1+ν)", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Density", "ρ", "Density kg/m3", GH_ParamAccess.item, 7850);
            pManager.AddNumberParameter("Coefficient of Thermal expansion", "α", "Coefficient of Thermal expansion / degree celsius", GH_ParamAccess.item, 1.2e-5);
            pManager.AddNumberParameter("Damping Ratio", "%", "Damping Ratio", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Yield Stress Pa", "Y", "Yield Stress Pa", GH_ParamAccess.item, 0);
            // The enum names drive both the tooltip summary and the integer parameter's value
            // list; index 9 below must keep pointing at this MaterialType input.
            string[] names = Enum.GetNames(typeof(M.MaterialTypes));
            pManager.AddIntegerParameter("MaterialType", "T", "Material Type " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)M.MaterialTypes.ALL);
            ggGHBasic.setIntParameterWithEnum(pManager[9] as Param_Integer, names);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material", "M", "Structural Material", GH_ParamAccess.item);
        }
        public override void ClearData()
        {
            // Every entry allocated by earlier solves is released before the list is emptied and
            // the base clears the output, so each allocation gets a matching release when data is
            // cleared.
            for(int i=0; i<mExistData.Count; i++)
                ggGHUtil.releaseMaterial(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = null, descr = null;
            double E = 0, nu = 0, G = 0, density = 0, coefT = 0, dampingRatio = 0, Fy = 0;
            if (DA.GetData(0, ref name))
            {
                DA.GetData(1, ref descr);
                DA.GetData(2, ref E);
                DA.GetData(3, ref nu);
                 // G is first preset from E and ν; with the defaults E = 2.05e11 and ν = 0.3 this
                 // gives 2.05e11 / 2.6 ≈ 7.88e10 Pa.
                 G = E / (2 * (1 + nu));
                // The G input overwrites the preset, and its default of 0, or an explicit 0,
                // triggers the recomputation below from the same E and ν.
                DA.GetData(4, ref G);
                // The comparison is exact, so only a true zero falls back; a negative or tiny G is
                // kept as supplied.
                if (G == 0)
                    G = E / (2 * (1 + nu));
                DA.GetData(5, ref density);
                DA.GetData(6, ref coefT);
                DA.GetData(7, ref dampingRatio);
                M.MaterialTypes mType = M.MaterialTypes.ALL;
                int i = 0;
                // The integer is cast to the material type. Without data the type stays ALL.
                if (DA.GetData(9, ref i))
                {  try{ mType = (M.MaterialTypes)i; } catch{}
                }
                // Description is assigned through the object initializer, and Fy is not a
                // constructor argument, so it is set afterwards.
                M m = new M(0, name, E, nu, G, density, coefT, dampingRatio, mType){ Description = descr };
                // Fy is assigned only when input 8 returns data; with its default of 0 it is set
                // to 0.
                if(DA.GetData(8, ref Fy))
                    m.Fy = Fy;
                // The allocated entry is recorded so ClearData can release it on the next clear.
                mExistData.Add(ggGHUtil.allocateMaterial(m));
                GH_StructMaterial struMat = new GH_StructMaterial(m);
                DA.SetData(0, struMat);
            }
        }
        /// <summary>
        /// Write only forwards to the base, so this component adds nothing beyond what the base
        /// writes.
        /// </summary>
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        /// <summary>
        /// Grasshopper binds saved instances of this component by this GUID, so it must not change.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("eb98323f-d652-424c-a0e1-8461f306bf70"); } }
    }
    public class ggCreateEIMaterial2_OBSOLETE : ggGHCompStructureAttributes
    {   public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.rhMaterial; } }
        public ggCreateEIMaterial2_OBSOLETE() : base(ggGH.mPref + "Create Elastic Isotropic Material", "ggEIM", "Create Elastic Isotropic Material") { }
       protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddTextParameter("Desc", "D", "Desc", GH_ParamAccess.item, "");
            pManager.AddNumberParameter("Elastic Modulus Pa", "E", "Elastic Modulus Pascal", GH_ParamAccess.item, 2.05e11);
            pManager.AddNumberParameter("Poisson's Ratio", "ν", "Poisson's Ratio", GH_ParamAccess.item, 0.3);
            pManager.AddNumberParameter("Shear Modulus Pa", "G", "Shear Modulus Pascal, 0 autocalc G = E /(2*1+ν)", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Density", "ρ", "Density kg/m3", GH_ParamAccess.item, 7850);
            pManager.AddNumberParameter("Coefficient of Thermal expansion", "α", "Coefficient of Thermal expansion / degree celsius", GH_ParamAccess.item, 1.2e-5);
            pManager.AddNumberParameter("Damping Ratio", "%", "Damping Ratio", GH_ParamAccess.item, 0.0);
            string[] names = Enum.GetNames(typeof(M.MaterialTypes));
            pManager.AddIntegerParameter("MaterialType", "T", "Material Type " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, (int)M.MaterialTypes.ALL);
            // Here MaterialType sits at index 8 because this variant has no yield stress input;
            // the index passed here and the one read in SolveInstance must match.
            ggGHBasic.setIntParameterWithEnum(pManager[8] as Param_Integer, names);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material", "M", "Structural Material", GH_ParamAccess.item);
        }
        public override void ClearData()
        {
            for(int i=0; i<mExistData.Count; i++)
                ggGHUtil.releaseMaterial(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = null, descr = null;
            double E = 0, nu = 0, G = 0, density = 0, coefT = 0, dampingRatio = 0;
            if (DA.GetData(0, ref name))
            {
                DA.GetData(1, ref descr);
                DA.GetData(2, ref E);
                DA.GetData(3, ref nu);
                 G = E / (2 * (1 + nu));
                DA.GetData(4, ref G);
                if (G == 0)
                    G = E / (2 * (1 + nu));
                DA.GetData(5, ref density);
                DA.GetData(6, ref coefT);
                DA.GetData(7, ref dampingRatio);
                M.MaterialTypes mType = M.MaterialTypes.ALL;
                int i = 0;
                if (DA.GetData(8, ref i))
                {  try{ mType = (M.MaterialTypes)i; } catch{}
                }
                // No yield stress is read here, so Fy is never assigned in this solve.
                M m = new M(0, name, E, nu, G, density, coefT, dampingRatio, mType){ Description = descr };
                mExistData.Add(ggGHUtil.allocateMaterial(m));
                GH_StructMaterial struMat = new GH_StructMaterial(m);
                DA.SetData(0, struMat);
            }
        }
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("1be7654e-474a-4ce9-b94e-e095b1272c33"); } }
    }
    public class ggCreateEIMaterial_OBSOLETE : ggGHCompStructureAttributes
    {   public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.rhMaterial; } }
        public ggCreateEIMaterial_OBSOLETE() : base(ggGH.mPref + "Create Elastic Isotropic Material", "ggEIM", "Create Elastic Isotropic Material") { }
       protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddTextParameter("Desc", "D", "Desc", GH_ParamAccess.item, "");
            pManager.AddNumberParameter("Elastic Modulus Pa", "E", "Elastic Modulus Pascal", GH_ParamAccess.item, 2.05e11);
            pManager.AddNumberParameter("Poisson's Ratio", "ν", "Poisson's Ratio", GH_ParamAccess.item, 0.3);
            pManager.AddNumberParameter("Shear Modulus Pa", "G", "Shear Modulus Pascal, 0 autocalc G = E /(2*1+ν)", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Density", "ρ", "Density kg/m3", GH_ParamAccess.item, 7850);
            pManager.AddNumberParameter("Coefficient of Thermal expansion", "α", "Coefficient of Thermal expansion / degree celsius", GH_ParamAccess.item, 1.2e-5);
            pManager.AddNumberParameter("Damping Ratio", "%", "Damping Ratio", GH_ParamAccess.item, 0.0);
            // The material type comes from a custom parameter seeded with a default
            // GH_StructMaterialType, so it supplies a type even when unconnected.
            ggStructMaterialType pT1 = new ggStructMaterialType();
            pT1.SetPersistentData(new GH_StructMaterialType());
            // This call passes no name or access arguments, so the name, nickname and access come
            // from the parameter object itself.
            pManager.AddParameter(pT1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material", "M", "Structural Material", GH_ParamAccess.item);
        }
        public override void ClearData()
        {
            for(int i=0; i<mExistData.Count; i++)
                ggGHUtil.releaseMaterial(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = null, descr = null;
            double E = 0, nu = 0, G = 0, density = 0, coefT = 0, dampingRatio = 0;
            if (DA.GetData(0, ref name))
            {
                DA.GetData(1, ref descr);
                DA.GetData(2, ref E);
                DA.GetData(3, ref nu);
                 G = E / (2 * (1 + nu));
                DA.GetData(4, ref G);
                if (G == 0)
                    G = E / (2 * (1 + nu));
                DA.GetData(5, ref density);
                DA.GetData(6, ref coefT);
                DA.GetData(7, ref dampingRatio);
                GH_StructMaterialType gType = new GH_StructMaterialType();
                // gType starts as a default GH_StructMaterialType, and its Value becomes the
                // material type passed to the constructor.
                DA.GetData(8, ref gType);
                M m = new M(0, name, E, nu, G, density, coefT, dampingRatio, gType.Value){ Description = descr };
                mExistData.Add(ggGHUtil.allocateMaterial(m));
                GH_StructMaterial struMat = new GH_StructMaterial(m);
                DA.SetData(0, struMat);
            }
        }
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        /// <summary>
        /// This GUID separates this variant from the other two, which share its name and nickname
        /// "ggEIM".
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{bf3000cd-8f52-45f7-81f6-9c3295b02230}"); } }
    }
}
