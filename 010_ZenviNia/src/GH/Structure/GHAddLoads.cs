/*
 * Wraps structural-model objects so they can travel through Grasshopper parameters: finite
 * elements, Robot panels, load cases and combinations, property modifiers, meshing parameters,
 * results, load directions and a set of enums. The two geometric wrappers cache a Rhino mesh or
 * Brep taken from the wrapped object. Bounding boxes, viewport preview, baking and geometry casts
 * all read that cached geometry rather than the wrapped object. Load case, combination and
 * analysis case wrappers share GH_LoadAggregate as their base, and cases and combinations can be
 * cast to their integer ID. Enum wrappers only choose a default member for GH_BRASATECEnum, except
 * GH_LoadCaseType, which also overrides how a stored value is read back.
 */
using System;
using Grasshopper.Kernel;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using Grasshopper.Kernel.Types;
using System.Drawing;
using System.Windows.Forms;
using StructLoads = ZenviNia.Structure.StructLoads;
using ROBOT = ZenviNia.Structure.ROBOT;
using Results = ZenviNia.Structure.Results;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Geometric goo for an IStructFiniteElement. The element's Face mesh is cached in mMesh when
    /// the wrapper is built and again when ClearCaches runs. Every geometric member below works
    /// from mMesh, so a change to the element's face shows up only after one of those two points.
    /// </summary>
    internal class GH_FiniteElem : GH_GeometricGoo<IStructFiniteElement>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used or when the element has no face.
        /// While it is null, bounding boxes are BoundingBox.Empty and preview draws nothing.
        /// </summary>
        internal Mesh mMesh = null;

        /// <summary>
        /// Leaves both Value and mMesh unset. ClearCaches on such an instance keeps mMesh null
        /// because it reads Value with a null-conditional.
        /// </summary>
        internal GH_FiniteElem()
        {
        }
        internal GH_FiniteElem(IStructFiniteElement fe)
        {
            Value = fe;
            mMesh = fe.Face;
        }
        /// <summary>
        /// Reads Face again from the shared Value instead of copying ghfe.mMesh, so the copy caches
        /// whatever the element returns at copy time.
        /// </summary>
        internal GH_FiniteElem(GH_FiniteElem ghfe)
        {
            Value = ghfe.Value;
            mMesh = Value.Face;
        }
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if (mMesh != null)
            {
                // The cached mesh is duplicated before transforming, so asking for a transformed
                // box never moves the mesh used for drawing and casting.
                Mesh m = mMesh.DuplicateMesh();
                m.Transform(xform);
                // Passing false asks RhinoCommon for the quick, non-accurate box rather than a
                // tight one.
                return m.GetBoundingBox(false);
            }
            return BoundingBox.Empty;
        }

        /// <summary>
        /// Gives the untransformed box, the same value as the Boundingbox property.
        /// </summary>
        public BoundingBox CalculateBoundingBox() { return Boundingbox; }
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_FiniteElem(this);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            return this;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) { return null; }


        /// <summary>
        /// Both LoadGeometry overloads report false because the geometry lives in memory with the
        /// element and is not fetched from a Rhino document.
        /// </summary>
        public override bool LoadGeometry()
        {
            return false;
        }

        public override bool LoadGeometry(Rhino.RhinoDoc doc)
        {
            return false;
        }
        public override BoundingBox Boundingbox
        {
            get {
                if (mMesh != null)
                    return mMesh.GetBoundingBox(false);
                return BoundingBox.Empty;
            }
        }

        /// <summary>
        /// Clearing keeps Value and reads the cached mesh again from the element's face.
        /// </summary>
        public override void ClearCaches()
        {
            mMesh = Value?.Face;
        }

        /// <summary>
        /// The geometry is never linked to a Rhino document object. That is why it always counts as
        /// loaded and is never referenced geometry.
        /// </summary>
        public override bool IsGeometryLoaded
        {
            get
            {
                return true;
            }
        }

        public override bool IsReferencedGeometry
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The ID is always Guid.Empty, and the empty setter discards any ID that is assigned.
        /// </summary>
        public override Guid ReferenceID
        {
            get
            {
                return Guid.Empty;
            }
            set { }
        }
        /// <summary>
        /// Attempt to convert an external data type to this instance.
        /// </summary>
        /// <param name="source">Source object to convert.</param>
        /// <returns>True on success, false on failure.</returns>
        public override bool CastFrom(object source)
        {
            return false;
        }

        /// <summary>
        /// Attempt to convert this instance to an external data type.
        /// </summary>
        /// <typeparam name="T">Type to convert to.</typeparam>
        /// <param name="target">Target object instance.</param>
        /// <returns>True on success, false on failure.</returns>
        public override bool CastTo<T>(ref T target)
        {
            // The Grasshopper mesh wrapper is tried before the bare RhinoCommon mesh. A T that
            // could hold either one, such as object, therefore receives the wrapper.
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_mesh))
            {
                object obj = new GH_Mesh(mMesh);
                target = (T)(obj);
                return true;
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_mesh))
            {
                object obj = (Mesh)mMesh;
                target = (T)(obj);
                return true;
            }
            // Any other requested type gets default(T) and false.
            target = default(T);
            return false;
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_FiniteElem(this);
        }
        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeDescription
        {
            get { return "Structural Finite Element"; }
        }

        public override string TypeName
        {
            get { return "FiniteElement"; }
        }

        /// <summary>
        /// De-serialisation routines.
        /// </summary>
        /// <param name="reader">Reader object to deserialise from.</param>
        /// <returns>True on success, false on failure.</returns>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return true;
        }

        /// <summary>
        /// Serialisation routines.
        /// </summary>
        /// <param name="writer">Writer object to serialise to.</param>
        /// <returns>True on success, false on failure.</returns>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {

            // Only the element's text form is stored, in a "ReferenceData" chunk under the key
            // "FiniteElement". The cached mesh itself is not written.
            GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("ReferenceData");
            chunk.SetString("FiniteElement", Value.ToString());
            return true;
        }

        public bool BakeGeometry(Rhino.RhinoDoc rhinoDoc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid)
        {
            // The object ID comes from ggGHUtil.bakeFE, called with the document and the wrapped
            // element. The method reports true whatever ID comes back.
            obj_guid = ggGHUtil.bakeFE(rhinoDoc, Value);
            return true;
        }

        /// <summary>
        /// Preview clipping uses the same untransformed box as Boundingbox.
        /// </summary>
        public BoundingBox ClippingBox { get { return Boundingbox; } }
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            // Shading is skipped when no face mesh is cached, so elements without a face stay
            // invisible instead of failing the draw.
            if (mMesh != null)
                args.Pipeline.DrawMeshShaded(mMesh, args.Material);
        }
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (mMesh != null)
                args.Pipeline.DrawMeshWires(mMesh, args.Color, args.Thickness);
        }

        /// <summary>
        /// Human readable string representation of this Goo object.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            // The text comes from the wrapped element and is the same string that Write stores.
            return Value.ToString();
        }
    }
    /// <summary>
    /// Enum wrapper whose default value is DIRECTION.X.
    /// </summary>
    public class GH_Direction : GH_BRASATECEnum<DIRECTION>
    {
        public GH_Direction() : base(DIRECTION.X) { }
        public GH_Direction(DIRECTION a) : base(a) { }
    }
    /// <summary>
    /// Enum wrapper whose default value is CARTAXIS.Z.
    /// </summary>
    public class GH_CartAxis : GH_BRASATECEnum<CARTAXIS>
    {
        public GH_CartAxis() : base(CARTAXIS.Z) { }
        public GH_CartAxis(CARTAXIS a) : base(a) { }
    }

    /// <summary>
    /// Carries a StructPropSec.Section_Analysis. The parameterless constructor starts from a
    /// freshly constructed instance, and the wrapper refuses every cast.
    /// </summary>
    public class GH_PropSecMod : GH_Goo<StructPropSec.Section_Analysis>
    {
        public GH_PropSecMod() : base(new StructPropSec.Section_Analysis()) { }
        public GH_PropSecMod(StructPropSec.Section_Analysis a) : base(a) { }
        public GH_PropSecMod(GH_PropSecMod a) : base(a.Value) { }
        public override bool CastTo<T>(ref T target)
        {
            target = default(T); return false;
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_PropSecMod(this);
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeDescription
        {
            get { return "StructurePropSecMod"; }
        }

        public override string TypeName
        {
            get { return "StructurePropSecMod"; }
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
    }
    /// <summary>
    /// The goo is typed on Struct2DPropModifiers, but every constructor takes or creates Robot
    /// orthotropic modifiers. So a default instance always holds RobotOrthotropicModifiers, a type
    /// the base call shows is assignable to Struct2DPropModifiers.
    /// </summary>
    public class GH_ShellPropMod : GH_Goo<Struct2DProp.Struct2DPropModifiers>
    {
        public GH_ShellPropMod() : base(new ROBOT.Robot2dPropOrthotropic.RobotOrthotropicModifiers()) { }
        public GH_ShellPropMod(ROBOT.Robot2dPropOrthotropic.RobotOrthotropicModifiers a) : base(a) { }
        public GH_ShellPropMod(GH_ShellPropMod a) : base(a.Value) { }
        public override bool CastTo<T>(ref T target)
        {
            target = default(T); return false;
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_ShellPropMod(this);
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeDescription
        {
            get { return "StructureShellPropMod"; }
        }

        public override string TypeName
        {
            get { return "StructureShellPropMod"; }
        }


        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
    }
    /// <summary>
    /// Enum wrapper whose default value is AxisReference.GLOBAL.
    /// </summary>
    public class GH_AxisReference : GH_BRASATECEnum<StructLoads.AxisReference>
    {
        public GH_AxisReference() : base(StructLoads.AxisReference.GLOBAL) { }
        public GH_AxisReference(StructLoads.AxisReference a) : base(a) { }
    }
    /// <summary>
    /// Shared base for the load case, load case combination and analysis case wrappers. Value is
    /// typed StructLoadAggregate, so subclasses pass their more specific load objects through this
    /// constructor. This class exposes no casts, and its TypeName is the same string
    /// GH_LoadCaseCombo uses.
    /// </summary>
    public class GH_LoadAggregate : GH_Goo<StructLoads.StructLoadAggregate>
    {
        public GH_LoadAggregate() : base(new StructLoads.StructLoadAggregate()) { }
        public GH_LoadAggregate(StructLoads.StructLoadAggregate a) : base(a) { }
        public GH_LoadAggregate(GH_LoadAggregate a) : base(a.Value) { }
        public override bool CastTo<T>(ref T target)
        {
            target = default(T); return false;
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_LoadAggregate(this);
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeDescription
        {
            get { return "Structural Load Case Combination"; }
        }

        public override string TypeName
        {
            get { return "StrLoadCaseCombo"; }
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
    }

    /// <summary>
    /// A load case wrapper. Its Value is still typed as the aggregate, yet it holds a
    /// StructLoadCase whenever one of its own constructors built it.
    /// </summary>
    public class GH_LoadCase : GH_LoadAggregate, IGH_ComboCandidate
    {
        public GH_LoadCase() : base(new StructLoads.StructLoadCase()) { }
        public GH_LoadCase(StructLoads.StructLoadCase lc) : base(lc) { }
        public GH_LoadCase(GH_LoadCase a) : base(a.Value) { }
        public override bool CastTo<T>(ref T target)
        {
            // The Grasshopper integer wrapper is checked before plain int. For example, a case
            // with ID 3 becomes a GH_Integer holding 3 when T accepts that wrapper, or the int 3
            // when only Int32 fits.
            if(typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_int))
            {
                object a = new GH_Integer(Value.ID);
                target = (T)a;
                return true;
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_int32))
            {
                object a = Value.ID;
                target = (T)a;
                return true;
            }
            target = default(T); return false;
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_LoadCase(this);
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeDescription
        {
            get { return "Structural Load Case"; }
        }

        public override string TypeName
        {
            get { return "StrLoadCase"; }
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }

        /// <summary>
        /// Reads Value.ID on each call, so it always matches the number that CastTo hands out.
        /// </summary>
        public int ID { get { return Value.ID; } }
    }
        /// <summary>
        /// Inherits ToString, IsValid, Read and Write from GH_LoadAggregate. It overrides only the
        /// description, name, duplication and casts, and its description and name repeat the base
        /// strings.
        /// </summary>
        public class GH_LoadCaseCombo : GH_LoadAggregate, IGH_ComboCandidate
        {
            public GH_LoadCaseCombo() : base(new StructLoads.StructLoadCaseCombination()) { }
        public GH_LoadCaseCombo(StructLoads.StructLoadCaseCombination a) : base(a) { }
        public GH_LoadCaseCombo(GH_LoadCaseCombo a) : base(a.Value) { }
            public override string TypeDescription
            {
                get { return "Structural Load Case Combination"; }
            }

            public override string TypeName
            {
                get { return "StrLoadCaseCombo"; }
            }
            public int ID { get { return Value.ID; } }

        public override IGH_Goo Duplicate()
        {
            return new GH_LoadCaseCombo(this);
        }
        /// <summary>
        /// Uses the same two-step ID cast as GH_LoadCase: a Grasshopper integer first, then a plain
        /// int.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_int))
            {
                object a = new GH_Integer(Value.ID);
                target = (T)a;
                return true;
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_int32))
            {
                object a = Value.ID;
                target = (T)a;
                return true;
            }
            target = default(T); return false;
        }
    }
    /// <summary>
    /// Enum wrapper whose default value is TYPE.PERMANENT, with its own rules for reading a stored
    /// value back.
    /// </summary>
    public class GH_LoadCaseType : GH_BRASATECEnum<StructLoads.StructLoadCase.TYPE>
    {
        public GH_LoadCaseType() : base(StructLoads.StructLoadCase.TYPE.PERMANENT) { }
        public GH_LoadCaseType(StructLoads.StructLoadCase.TYPE a) : base(a) { }

        /// <summary>
        /// The stored name is mapped to TYPE.LIVE when it equals "EXPLOTATION" in any casing. Any
        /// other name goes through Enum.Parse, which is case-sensitive here: "PERMANENT" parses,
        /// while "Permanent" throws. That exception is swallowed, so Value keeps what it had
        /// before.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The inherited mName serves as both the chunk name and the key inside that chunk. If
            // the chunk is missing, Value is left unchanged.
            GH_IO.Serialization.GH_IReader chunk = reader.FindChunk(mName);
            try
            {
                if (chunk != null)
                {
                    String s = chunk.GetString(mName);
                    Value = (String.Compare("EXPLOTATION", s, true) == 0 ? StructLoads.StructLoadCase.TYPE.LIVE : (StructLoads.StructLoadCase.TYPE)Enum.Parse(typeof(StructLoads.StructLoadCase.TYPE), s));
                }
            }
            catch (Exception) { }
            // Read reports success even when the chunk was missing or the name could not be
            // parsed.
            return true;
        }

    }
    /// <summary>
    /// Enum wrapper whose default value is NATURE.LINEAR.
    /// </summary>
    public class GH_LoadCaseNature : GH_BRASATECEnum<StructLoads.StructLoadCase.NATURE>
    {
        public GH_LoadCaseNature() : base(StructLoads.StructLoadCase.NATURE.LINEAR) { }
        public GH_LoadCaseNature(StructLoads.StructLoadCase.NATURE a) : base(a) { }
    }
    /// <summary>
    /// Enum wrapper whose default combination type is ULTIMATE.
    /// </summary>
    public class GH_LoadComboType : GH_BRASATECEnum<StructLoads.StructLoadCaseCombination.Type>
    {
        public GH_LoadComboType() : base(StructLoads.StructLoadCaseCombination.Type.ULTIMATE) { }
        public GH_LoadComboType(StructLoads.StructLoadCaseCombination.Type a) : base(a) { }
    }

    /// <summary>
    /// Enum wrapper whose default cable assembling mode is FORCE_FO.
    /// </summary>
    public class GH_CableAssemType : GH_BRASATECEnum<ROBOT.RobotCableAssembling>
    {
        public GH_CableAssemType() : base(ROBOT.RobotCableAssembling.FORCE_FO) { }
        public GH_CableAssemType(ROBOT.RobotCableAssembling a) : base(a) { }
    }
    /// <summary>
    /// The parameterless constructor calls base() and sets no RobotMeshing value itself. Unlike the
    /// other wrappers here, it does not create a fresh object.
    /// </summary>
    public class GH_MeshingParameters : GH_Goo<ROBOT.RobotMeshing>
    {
        public GH_MeshingParameters() : base() { }
        public GH_MeshingParameters(ROBOT.RobotMeshing a) : base(a) { }
        public GH_MeshingParameters(GH_MeshingParameters a) : base(a.Value) { }
        public override bool CastTo<T>(ref T target)
        {
            target = default(T); return false;
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_MeshingParameters(this);
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeDescription
        {
            get { return "RobotMeshingParameters"; }
        }

        public override string TypeName
        {
            get { return "RobotMeshingParameters"; }
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
    }
    /// <summary>
    /// Enum wrapper whose default cladding load distribution is Single.
    /// </summary>
    public class GH_CladdingLoadDistType : GH_BRASATECEnum<ROBOT.RobotPanel.CladdingLoadDist>
    {
        public GH_CladdingLoadDistType() : base(ROBOT.RobotPanel.CladdingLoadDist.Single) { }
        public GH_CladdingLoadDistType(ROBOT.RobotPanel.CladdingLoadDist a) : base(a) { }
    }
    /// <summary>
    /// Enum wrapper whose default panel type is UNDEFINED.
    /// </summary>
    public class GH_StructPanelType : GH_BRASATECEnum<ROBOT.RobotPanel.Type>
    {
        public GH_StructPanelType() : base(ROBOT.RobotPanel.Type.UNDEFINED) { }
        public GH_StructPanelType(ROBOT.RobotPanel.Type a) : base(a) { }
    }
    /// <summary>
    /// Geometric goo for a RobotPanel. It caches the panel's Brep in mBRep for boxes, preview,
    /// baking and Brep casts. Curve casts instead read the panel's perimeter polyline at cast time.
    /// </summary>
    internal class GH_RobotPanel : GH_GeometricGoo<ROBOT.RobotPanel>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Null when the panel has no Brep or when the wrapper was built without a panel. In that
        /// case every Brep-based member returns empty, false or nothing drawn.
        /// </summary>
        internal Brep mBRep = null;

        internal GH_RobotPanel(ROBOT.RobotPanel b) : base(b)
        {
            mBRep = b.Brep;
        }

        internal GH_RobotPanel()
        {
        }

        /// <summary>
        /// Copies only from a source whose Value is set. Copying an empty wrapper gives another
        /// empty wrapper rather than an error.
        /// </summary>
        internal GH_RobotPanel(GH_RobotPanel panel)
        {
            if (panel.IsValid)
            {
                mBRep = panel.Value.Brep;
                Value = panel.Value;
            }
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_RobotPanel(this);
        }
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_RobotPanel(this);
        }

        public override string TypeDescription => "Robot Panel";
        public override string TypeName => "RobotPanel";
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if (mBRep != null)
            {
                // The transform is applied to a duplicate, so the cached Brep used for drawing
                // keeps its position.
                Brep b = mBRep.DuplicateBrep();
                b.Transform(xform);
                return b.GetBoundingBox(false);
            }
            return BoundingBox.Empty;
        }
        public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
        {
            return this;
        }
        public BoundingBox CalculateBoundingBox() { return Boundingbox; }
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            return null;
        }

        public override bool LoadGeometry()
        {
            return false;
        }

        public override bool LoadGeometry(Rhino.RhinoDoc doc)
        {
            return false;
        }
        public override BoundingBox Boundingbox
        {
            get
            {
                // Passes true to get an accurate box, unlike the quick box the finite element
                // wrapper computes.
                return mBRep == null ? BoundingBox.Empty : mBRep.GetBoundingBox(true);
            }
        }

        /// <summary>
        /// Clearing keeps Value and reads the cached Brep again from the panel.
        /// </summary>
        public override void ClearCaches()
        {
            // Rereading from Value keeps the wrapper in step with a panel whose Brep was replaced
            // after the wrapper was built.
            mBRep = Value?.Brep;
        }

        public override bool IsGeometryLoaded
        {
            get
            {
                return true;
            }
        }

        public override bool IsReferencedGeometry
        {
            get
            {
                return false;
            }
        }

        public override Guid ReferenceID
        {
            get
            {
                return Guid.Empty;
            }
            set { }
        }
        /// <summary>
        /// Attempt to convert an external data type to this instance.
        /// </summary>
        /// <param name="source">Source object to convert.</param>
        /// <returns>True on success, false on failure.</returns>
        public override bool CastFrom(object source)
        {
            return false;
        }

        /// <summary>
        /// Attempt to convert this instance to an external data type.
        /// </summary>
        /// <typeparam name="T">Type to convert to.</typeparam>
        /// <param name="target">Target object instance.</param>
        /// <returns>True on success, false on failure.</returns>
        public override bool CastTo<T>(ref T target)
        {
            // Casts are tried in this order: Grasshopper Brep, Grasshopper curve, RhinoCommon
            // Brep, RhinoCommon curve. When mBRep is null, the Brep branch falls through, so a
            // broad T can still end up with the perimeter curve.
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_brep))
            {
                if (mBRep != null)
                {
                    // The Brep handed out is a duplicate, so edits made downstream do not reach
                    // the cached Brep.
                    object obj = new GH_Brep(mBRep.DuplicateBrep());
                    target = (T)(obj);
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_curve))
            {
                Polyline p = Value.mPerimeter;
                if (p != null)
                {
                    // Each perimeter point is multiplied by GGRhino.GGRhino.mScaleToCAD before the
                    // curve is built. For example, with a scale of 1000, the point (1, 2, 0)
                    // becomes (1000, 2000, 0).
                    double scale = GGRhino.GGRhino.mScaleToCAD;
                    object obj = new GH_Curve(new PolylineCurve(p.Select<Point3d, Point3d>(x => x * scale)));
                    target = (T)(obj);
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_brep))
            {
                if (mBRep != null)
                {
                    object obj = mBRep.DuplicateBrep();
                    target = (T)(obj);
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_curve))
            {
                Polyline p = Value.mPerimeter;
                if (p != null)
                {
                    // Uses the same scaling as the Grasshopper curve branch, but returns a bare
                    // PolylineCurve.
                    double scale = GGRhino.GGRhino.mScaleToCAD;
                    object obj = new PolylineCurve(p.Select<Point3d, Point3d>(x => x * scale));
                    target = (T)(obj);
                    return true;
                }
            }
            target = default(T);
            return false;
        }

        /// <summary>
        /// Valid means a panel is wrapped. The copy constructor relies on this to decide whether to
        /// copy anything.
        /// </summary>
        public override bool IsValid => Value != null;

        public override string ToString()
        {
            // Shows a fixed label, so two panels cannot be told apart by their text.
            return @"Robot Panel";
        }

        public bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
        /// <summary>
        /// Adds the cached Brep with the given attributes and returns its new object ID. With no
        /// Brep it returns Guid.Empty and false.
        /// </summary>
        public bool BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid)
        {
            if (mBRep != null)
            {
                obj_guid = doc.Objects.AddBrep(mBRep, att);
                return true;
            }
            obj_guid = Guid.Empty;
            return false;
        }
        /// <summary>
        /// Preview clipping uses the accurate Brep box from Boundingbox.
        /// </summary>
        public BoundingBox ClippingBox { get { return Boundingbox; } }
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            if (mBRep != null)
                args.Pipeline.DrawBrepShaded(mBRep, args.Material);
        }
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (mBRep != null)
                args.Pipeline.DrawBrepWires(mBRep, args.Color, args.Thickness);
        }
    }
    /// <summary>
    /// Carries a node reaction result. It refuses every cast and always reports itself valid.
    /// </summary>
    public class GH_ResultNodeReaction : GH_Goo<Results.ResultNodeReaction>
    {
        public GH_ResultNodeReaction() : base() { }
        public GH_ResultNodeReaction(Results.ResultNodeReaction a) : base(a) { }
        public GH_ResultNodeReaction(GH_ResultNodeReaction a) : base(a.Value) { }
        public override bool CastTo<T>(ref T target)
        {
            target = default(T); return false;
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_ResultNodeReaction(this);
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeDescription
        {
            get { return "Structural Node Reaction"; }
        }

        public override string TypeName
        {
            get { return "StrResultNodeReaction"; }
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
    }
    /// <summary>
    /// Carries a reduced panel result. Like the node reaction wrapper, it refuses every cast and is
    /// always valid.
    /// </summary>
    public class GH_ResultPanelReduced : GH_Goo<Results.ResultPanelReduced>
    {
        public GH_ResultPanelReduced() : base() { }
        public GH_ResultPanelReduced(Results.ResultPanelReduced a) : base(a) { }
        public GH_ResultPanelReduced(GH_ResultPanelReduced a) : base(a.Value) { }
        public override bool CastTo<T>(ref T target)
        {
            target = default(T); return false;
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_ResultPanelReduced(this);
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeDescription
        {
            get { return "Structural Panel Result Reduced"; }
        }

        public override string TypeName
        {
            get { return "StrResultPanelReduced"; }
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
    }
    /// <summary>
    /// Enum wrapper whose default layer is LOWER.
    /// </summary>
    public class GH_Result2dLayer : GH_BRASATECEnum<Results.Result2dLayer>
    {
        public GH_Result2dLayer() : base(Results.Result2dLayer.LOWER) { }
        public GH_Result2dLayer(Results.Result2dLayer a) : base(a) { }
    }

    /// <summary>
    /// The parameterless constructor goes through GH_LoadAggregate's constructor, so its Value is a
    /// plain StructLoadAggregate. The other constructors hold a StructAnalysisCase.
    /// </summary>
    public class GH_AnalysisCase : GH_LoadAggregate
    {
        public GH_AnalysisCase() : base() { }
        public GH_AnalysisCase(StructLoads.StructAnalysisCase a) : base(a) { }
        public GH_AnalysisCase(GH_AnalysisCase a) : base(a.Value) { }
        public override string TypeDescription
        {
            get { return "Structural AnalysisCase"; }
        }
        public override string TypeName
        {
            get { return "StrAnalysisCase"; }
        }
    }
    /// <summary>
    /// The default direction is Z in the global axis reference.
    /// </summary>
    public class GH_LoadDir : GH_Goo<StructLoads.StructLoadDirection>
    {
        public GH_LoadDir() : base(new StructLoads.StructLoadDirection(StructLoads.AxisReference.GLOBAL, DIRECTION.Z)) { }
        public GH_LoadDir(StructLoads.StructLoadDirection a) : base(a) { }
        public GH_LoadDir(GH_LoadDir a) : base(a.Value) { }
        public override bool CastTo<T>(ref T target)
        {
            target = default(T); return false;
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_LoadDir(this);
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public override string TypeDescription
        {
            get { return "Structural Load Direction"; }
        }

        public override string TypeName
        {
            get { return "StrLoadDir"; }
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
    }
    /// <summary>
    /// Enum wrapper whose default value is DIRECTION2d.X.
    /// </summary>
    public class GH_Load2dDir : GH_BRASATECEnum<StructLoads.DIRECTION2d>
    {
        public GH_Load2dDir() : base(StructLoads.DIRECTION2d.X) { }
        public GH_Load2dDir(StructLoads.DIRECTION2d v) : base(v) { }
    }
}
