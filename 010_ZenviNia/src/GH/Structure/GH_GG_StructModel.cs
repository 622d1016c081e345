/*
 * Carries a structural analysis model between Grasshopper components together with its bake and
 * solve settings and progress flags. The container holds the options and flags as the goo's Value,
 * while the model itself is kept in a separate field. Duplicating copies the container into a new
 * one but keeps the same model reference, so flags change per wrapper while the model stays the
 * same object.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using ZenviNia.Structure;
using ZenviNia.Ifc;
using Rhino.Geometry;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Holds the settings and flags that travel with a model; all fields are public and start as
    /// null or false.
    /// </summary>
    public class StructModelContainer
    {
        public StructureAnalysisModel.BakeOptions mBakeOptions = null;
        /// <summary>
        /// Flags marking whether the model has been baked and whether it has been analysed.
        /// </summary>
        public bool mBaked = false;
        public SolveOptions mSolveOptions = null;
        public bool mAnalysed = false;
        public StructModelContainer() { }
        public StructModelContainer(bool baked)
        {
            mBaked = baked;
        }
        public StructModelContainer(bool baked, StructureAnalysisModel.BakeOptions bakeOptions)
        {
            mBaked = baked;
            mBakeOptions = bakeOptions;
        }
    }
    /// <summary>
    /// Casts always fail and the text form is the container's own ToString.
    /// </summary>
    public class GH_StructModel : GH_Goo<StructModelContainer>
    {
        /// <summary>
        /// Passed on by the copy constructor, so Duplicate gives a goo with the same model.
        /// </summary>
        internal StructureAnalysisModel mModel = null;
        public GH_StructModel()
            : base(new StructModelContainer()) { }
        public GH_StructModel(StructModelContainer a)
            : base(a) { }
        /// <summary>
        /// Copies the container instead of sharing it, so the original and the duplicate keep
        /// their own flags.
        /// </summary>
        public GH_StructModel(GH_StructModel a)
            : base(a.Value == null ? null : new StructModelContainer(a.Value.mBaked, a.Value.mBakeOptions)
            {
                mSolveOptions = a.Value.mSolveOptions,
                mAnalysed = a.Value.mAnalysed
            })
        {
            mModel = a.mModel;
        }
        /// <summary>
        /// No conversion is offered, so a model can only be passed to inputs that take this type
        /// directly.
        /// </summary>
        public override bool CastTo<Q>(ref Q target)
        {
            target = default(Q);
            return false;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        public override IGH_Goo Duplicate()
        {
            return new GH_StructModel(this);
        }
        public override bool IsValid
        {
            get { return true; }
        }
        public override string TypeDescription { get => "StructuralModel"; }

        public override string TypeName { get => "StrModel"; }

        public override bool Read(GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IWriter writer)
        {
            return true;
        }
    }
}
