/*
 * Maps a linear bar element between the Robot Structural Analysis API, the internal model, a
 * schema Bar and IFC curve-member types. The Robot-side constructor reads a bar's name, nodes,
 * gamma, section and material labels, tension/compression state, cable label and releases, and
 * resolves a matching section in the model's section list. ApplyRobotBarServer goes the other way:
 * it creates the bar in Robot and then sets labels for section or cable, member type, material,
 * releases and offsets, plus truss, shear and inactive flags. Release and offset labels come from
 * the model data's shared label helpers.
 */
using System;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using Autodesk.SMX.Core.Schema;

namespace ZenviNia.Structure.ROBOT
{
    /// <summary>
    /// Class to manage linear finite element definitions in RoBot Structural Analysis
    /// </summary>
    public class RobotBar : RobotElement
    {
        /// <summary>
        /// Bar Type
        /// </summary>
        public enum BARTYPE { FLEXURE, TRUSS, COMPRESSION, TENSION };
        /// <summary>
        /// The explicit values let the Robot bar's StructuralType be cast straight to this enum.
        /// </summary>
        public enum StructuralType { UNDEFINED = 0, BEAM = 1, COLUMN = 2, SLAB = 4, WALL = 5 };
        internal BARTYPE BarKind = BARTYPE.FLEXURE;
        internal StructuralType StructuralKind = StructuralType.UNDEFINED;
        /// <summary>
        /// Copied to the Robot bar's ShearForces flag on export.
        /// </summary>
        internal bool ShearForDeformation = false;

        internal static string DefaultSectionLabel = StringTable.qtp(22903);
        internal static string DefaultBarLabel = StringTable.qtp(22790);

        /// <summary>
        /// Constructor
        /// </summary>
        public RobotBar() { InitializeDefaults(); }
        internal RobotBar(RobotBar a) : base(a) { InitializeDefaults(); }
        internal RobotBar(IStructElement a) : base(a) { InitializeDefaults(); }
        internal RobotBar(StructElem a) : base(a) { InitializeDefaults(); }
        internal RobotBar(int number, int sectionInd, int nA, int nB) { Index = number; PropID = sectionInd; NodeA = nA; NodeB = nB; InitializeDefaults(); }
        internal RobotBar(RobotOM.RobotBar a, StructureAnalysisModel sm)
        {
            if (a != null)
            {
                tagger = a.Name;
                model = sm;
                Index = a.Number;
                cIndex = new int[] { a.StartNode, a.EndNode };
                gamma = a.Gamma;
                string strMaterialName = a.GetLabelName(RobotOM.IRobotLabelType.I_LT_MATERIAL);
                RobotSect sect1 = null, sect2 = null, sect = null;
                // The search covers section indices 1 through sectionList.Last. It takes the first
                // section whose tagger matches the bar's section label, ignoring case, and whose
                // material is empty or equals the bar's material. A section without a material
                // takes the bar's material as it is selected. A name match with a different
                // material is remembered in sect2, and a later mismatch overwrites an earlier one.
                int count = model.Data.sectionList.Last;
                RobotOM.IRobotLabel labSect = a.GetLabel(RobotOM.IRobotLabelType.I_LT_BAR_SECTION);
                for (int i = 1; i <= count; i++)
                {
                    sect = model.Data.sectionList[i];
                    if (sect != null && string.Compare(labSect.Name,sect.tagger,true)== 0)
                    {
                        if (string.IsNullOrEmpty(sect.Material))
                        {
                            sect1 = sect;
                            sect1.Material = strMaterialName;
                            break;
                        }
                        else if (string.Compare(sect.Material, strMaterialName, true) == 0)
                        {
                            sect1 = sect;
                            break;
                        }
                        else
                            sect2 = sect;
                    }
                }
                StructuralKind = (StructuralType)a.StructuralType;
                RobotOM.IRobotBarTensionCompression bt = a.TensionCompression;
                // Robot's compression and tension states map directly. Any other state becomes
                // FLEXURE, and a cable label then forces TENSION.
                BarKind = bt == RobotOM.IRobotBarTensionCompression.I_BTC_COMPRESSION ? BARTYPE.COMPRESSION : bt == RobotOM.IRobotBarTensionCompression.I_BTC_TENSION ? BARTYPE.TENSION : BARTYPE.FLEXURE;
                if (Convert.ToBoolean(a.HasLabel(RobotOM.IRobotLabelType.I_LT_BAR_CABLE)))
                    BarKind = BARTYPE.TENSION;
                if (Convert.ToBoolean(a.HasLabel(RobotOM.IRobotLabelType.I_LT_BAR_RELEASE)))
                {
                    labSect = a.GetLabel(RobotOM.IRobotLabelType.I_LT_BAR_RELEASE);
                    // Each Robot release value is passed through Convert.ToBoolean, so a nonzero
                    // value marks that freedom as released, at index 0 for the start and 1 for the
                    // end.
                    releases = new ZenviNia.Structure.Elements.StructElementRelease[2];
                    RobotOM.IRobotBarReleaseData rel = (RobotOM.IRobotBarReleaseData)labSect.Data;
                    releases[0] = new ZenviNia.Structure.Elements.StructElementRelease(Convert.ToBoolean(rel.StartNode.UX), Convert.ToBoolean(rel.StartNode.UY), Convert.ToBoolean(rel.StartNode.UZ)
                        , Convert.ToBoolean(rel.StartNode.RX), Convert.ToBoolean(rel.StartNode.RY), Convert.ToBoolean(rel.StartNode.RZ));
                    releases[1] = new ZenviNia.Structure.Elements.StructElementRelease(Convert.ToBoolean(rel.EndNode.UX), Convert.ToBoolean(rel.EndNode.UY), Convert.ToBoolean(rel.EndNode.UZ)
                        , Convert.ToBoolean(rel.EndNode.RX), Convert.ToBoolean(rel.EndNode.RY), Convert.ToBoolean(rel.EndNode.RZ));
                }
                // If only a section with a different material matched, a copy of it is added under
                // the index that NextIndex gives and takes the bar's material. This way, sections
                // of the same name but different materials stay separate entries.
                if (sect1 == null && sect2 != null)
                {
                    sect1 = new RobotSect(sect2);
                    sect1.Index = sm.Data.sectionList.NextIndex(sect2.Index);
                    sm.Data.sectionList.Add(sect1);
                    sect1.Material = strMaterialName;
                }

                if (sect1 != null)
                    PropID = sect1.Index;
                else
                    valleBex.printMessage("Failed to find section for bar " + labSect.Name);
            }
            InitializeDefaults();
        }

        internal void InitializeDefaults()
        {
            cro = DefaultSectionLabel;
        }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>A string representation of the bar</returns>
        public override string ToString()
        {
            string s = Index.ToString() + ", ";
            // Field order is number, start node, end node, dwb, gamma, PropID, dst.
            s += NodeA.ToString() + ", " + NodeB.ToString() + ", " + dwb.ToString() + ", " + gamma.ToString() + ", " +  PropID.ToString() + ", " + dst.ToString();
            return s;
        }

        /// <summary>
        /// The section's material index is used first. A positive dst then overrides it, so dst
        /// wins whenever both are set.
        /// </summary>
        internal Bar ToSchemaBar()
        {
            Bar b = new Bar()
            {
                Name = tagger,
                StartNode = cIndex[0],
                EndNode = cIndex[1],
                SectionId = PropID,
                Gamma = gamma
            };
            ZenviNia.Structure.Props.StructPropSec sect = model.Data.sectionList[PropID];
            if (sect != null)
                b.MaterialId = sect.mMatIndex;
            if (dst > 0)
                b.MaterialId = dst;
            return b;
        }

        internal override void ApplyRobotBarServer(RobotOM.IRobotBarServer server, RobotOM.IRobotLabelServer ls)
        {
            // The bar must exist in Robot before Get can return it and before any label or
            // property can be set.
            server.Create(Index, cIndex[0], cIndex[1]);
            RobotOM.RobotBar bar = (RobotOM.RobotBar)server.Get(Index);
            bar.Gamma = gamma;

            if (!string.IsNullOrEmpty(tagger))
                bar.NameTemplate = tagger;
            ZenviNia.Structure.Props.StructPropSec section = model.Data.sectionList[PropID];
            if (section != null)
            {
                // A cable property is labelled as a cable instead of a section. RC column and RC
                // beam sections also set the bar's structural type and member-type label. The
                // material label is set for every section found.
                RobotCableProperty pc = section as RobotCableProperty;
                if (pc != null)
                    bar.SetLabel(RobotOM.IRobotLabelType.I_LT_BAR_CABLE, pc.tagger);
                else
                    bar.SetLabel(RobotOM.IRobotLabelType.I_LT_BAR_SECTION, section.tagger);
                if (section is RobotRCColumn)
                {
                    bar.StructuralType = RobotOM.IRobotObjectStructuralType.I_OST_COLUMN;
                    bar.SetLabel(RobotOM.IRobotLabelType.I_LT_MEMBER_TYPE, "RC_COLUMN_EN");
                }
                else if (section is RobotRCBeamSect)
                {
                    bar.StructuralType = RobotOM.IRobotObjectStructuralType.I_OST_BEAM;
                    bar.SetLabel(RobotOM.IRobotLabelType.I_LT_MEMBER_TYPE, "RC_BEAM_EN");
                }
                bar.SetLabel(RobotOM.IRobotLabelType.I_LT_MATERIAL, section.Material);
            }
            if (releases != null)
            {
                ZenviNia.Structure.Elements.StructElementRelease relStart = releases[0], relEnd = releases[1];
                // A release label is requested only when at least one of the twelve freedoms is
                // released. A fully fixed pair leaves the bar without a release label.
                // GetOrAddElementRelease supplies the label name.
                if (relStart.x || relStart.y || relStart.z
                    || relStart.xx || relStart.yy || relStart.zz
                    || relEnd.x || relEnd.y || relEnd.z
                    || relEnd.xx || relEnd.yy || relEnd.zz)
                {
                    string strLabel = model.Data.GetOrAddElementRelease(relStart, relEnd, ls);
                    bar.SetLabel(RobotOM.IRobotLabelType.I_LT_BAR_RELEASE, strLabel);
                }
            }
            if (offset != null)
            {
                // An invalid offset vector is replaced by the zero vector, so one valid nonzero
                // end is enough to create an offset label.
                if ((offset[0].IsValid && offset[0].Length > 0) || (offset[1].IsValid && offset[1].Length > 0))
                {
                    Vector3d x = new Vector3d(), y = new Vector3d();
                    if (offset[0].IsValid)
                        x = offset[0];
                    if (offset[1].IsValid)
                        y = offset[1];
                    string strLabel = model.Data.CreateOffsetLabel(x, y, ls);
                    bar.SetOffset(strLabel, false);
                }
            }
            // Any non-flexure kind makes the bar a truss bar. TRUSS maps to tension-compression,
            // COMPRESSION to compression, and TENSION to tension only.
            if (BarKind != BARTYPE.FLEXURE)
            {
                bar.TrussBar = true;
                bar.TensionCompression = (BarKind == RobotBar.BARTYPE.TRUSS ? RobotOM.IRobotBarTensionCompression.I_BTC_TENSION_COMPRESSION : BarKind == RobotBar.BARTYPE.COMPRESSION ? RobotOM.IRobotBarTensionCompression.I_BTC_COMPRESSION : RobotOM.IRobotBarTensionCompression.I_BTC_TENSION);
            }
            bar.ShearForces = ShearForDeformation;
            if (inact)
                bar.InactiveBar = true;
        }
        /// <summary>
        /// The base attributes are applied first, then the bar kind and shear flag are copied from
        /// the attributes.
        /// </summary>
        internal override void setAtts(ZenviNia.Structure.Elements.StructElem.StructCurveElemAtts att)
        {
            base.setAtts(att);
            BarKind = att.mBarType;
            ShearForDeformation = att.mShearForDeformation;
        }
        /// <summary>
        /// Maps BarKind to an IFC curve member type. COMPRESSION, TENSION and TRUSS map to the
        /// compression, tension and pin-joined types, and FLEXURE maps to rigid-joined.
        /// </summary>
        internal override ZenviNia.Ifc.IfcStructuralCurveMemberTypeEnum __nb50c70715eb4c08cb9cacfe3(ref string name)
        {
            switch (BarKind)
            {
                case BARTYPE.COMPRESSION:
                    return IfcStructuralCurveMemberTypeEnum.COMPRESSION_MEMBER;
                case BARTYPE.TENSION:
                    return IfcStructuralCurveMemberTypeEnum.TENSION_MEMBER;
                case BARTYPE.TRUSS:
                    return IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER;
                default:
                    return IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
            }
        }
    }
}
