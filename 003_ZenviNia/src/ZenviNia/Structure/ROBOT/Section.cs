/*
 * Moves bar-section and cable-section definitions between the structural model's section
 * properties and Robot's label server, and holds orthotropic panel data and modifiers in a
 * Robot-specific 2D property. Going from Robot to the model, the RobotSect constructors read cable
 * or bar-section data, try the model catalogue first, and otherwise rebuild a shape from the
 * values Robot reports. Going from the model to Robot, ApplyToLabel creates a label under the
 * section name, fills its data, sets the material name and stores the label. Subclasses override
 * ApplyToLabel to write cable, concrete, timber and tapered sections in their own way, multiplying
 * dimensions by dimScale where they write them. convert() builds the SMX schema section object
 * instead.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Structure.Props;
using RobotOM;
using Autodesk.SMX.Core.Schema;
using Rhino.Geometry;
using Rhino;

namespace ZenviNia.Structure.ROBOT
{
    /// <summary>
    /// A cable section keeps its cross-section area and assembling settings beside the base name
    /// and material, because Robot's cable label takes these values directly and not a profile
    /// shape.
    /// </summary>
    public class RobotCableProperty : RobotSect
    {
        /// <summary>
        /// Cross-section area, written to the label's SectionAX as it is; dimScale is not applied
        /// to it.
        /// </summary>
        internal double Area = 0;
        internal RobotCableAssembling Assembling;
        internal double AssemblingValue = 0;
        /// <summary>
        /// The material is passed on to the base constructor, which stores its name and index, or
        /// an empty name and index 0 when it is null.
        /// </summary>
        public RobotCableProperty(int id, string name, StructMaterial material, double area, RobotCableAssembling assem, double assemValue) : base(id, name, material)
        {
            Area = area;
            Assembling = assem;
            AssemblingValue = assemValue;
        }
        /// <summary>
        /// Creates a cable label named after this section, writes material, area and assembling
        /// values into its cable data, then stores it. Store must come last, because values set on
        /// the data after it would not be part of the stored label.
        /// </summary>
        internal override void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            IRobotLabel cableSection = labelServer.Create(IRobotLabelType.I_LT_BAR_CABLE, name);
            IRobotBarCableData cableData = (IRobotBarCableData)(cableSection.Data);
            cableData.MaterialName = Material;
            cableData.SectionAX = Area;
            cableData.AssemblingParam = Assembling;
            cableData.AssemblingParamValue = AssemblingValue;
            labelServer.Store(cableSection);
            return;
        }
    }
    /// <summary>
    /// Base Robot bar section. It layers Robot label import and export, and schema conversion, on
    /// top of StructPropSec. Subclasses change only the export path, by overriding ApplyToLabel.
    /// </summary>
    public class RobotSect : StructPropSec
    {
        public RobotSect() : base() { }
        internal RobotSect(StructPropSec rhinoSect) : base(rhinoSect) { }
        internal RobotSect(int id) : base(id) { }
        internal RobotSect(int id, string name) : base(id, name) { }
        /// <summary>
        /// A null material gives an empty material name and material index 0, so callers can build
        /// sections without a material.
        /// </summary>
        internal RobotSect(int id, string name, StructMaterial material) : base(id, name, material == null ? "" : material.Name)
        {
            mMatIndex = material == null ? 0 : material.mId;
        }
        /// <summary>
        /// Rebuilds a solid circle from the cable area with d = sqrt(4A/π). For example, A =
        /// 0.000314 gives 4A/π ≈ 0.0004 and d ≈ 0.02. mIsShape is cleared, so the section is
        /// treated as a plain parametric shape.
        /// </summary>
        internal RobotSect(int id, string name, IRobotBarCableData cableData) : this(id, name)
        {
            prop = new StructCircProperties("", Math.Sqrt(cableData.SectionAX * 4.0 / Math.PI));
            mIsShape = false;
            mStrMaterial = cableData.MaterialName;
        }
        /// <summary>
        /// Import path for a Robot bar section. The catalogue lookup by section name comes first;
        /// the shape-type switch below runs only when that lookup returns null.
        /// </summary>
        internal RobotSect(int id, string name, IRobotBarSectionData sectionData) : this(id, name)
        {
            mIsShape = false;
            mId = id;
            mStrMaterial = sectionData.MaterialName;
            StructBaseProperties ss = StructureModel.mCatalogue.getSectionData(sectionData.Name);
            // A catalogue match is used as it is and the constructor returns early, which also
            // skips the usage-tag assignment at the end.
            if (ss != null)
            {
                prop = ss;
                return;
            }
            switch (sectionData.ShapeType)
            {
                // Angle and rectangular hollow shape types are read the same way: depth, flange
                // width, web and flange thickness go into a rectangular hollow profile, with RI
                // stored as r2 and RA as r1.
                case IRobotBarSectionShapeType.I_BSST_STD_ANGLE_L:
                case IRobotBarSectionShapeType.I_BSST_STD_RHSC_PR:
                case IRobotBarSectionShapeType.I_BSST_NONSTD_ANGLE_L:
                    {
                        double h = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_D), b = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_BF),
                            t1 = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_TW), t2 = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_TF);
                        StructRHSProperties rhs = new StructRHSProperties("", h, b, t1, t2);
                        rhs.r2 = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_RI);
                        rhs.r1 = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_RA);
                        prop = rhs;
                    }
                    break;
                case IRobotBarSectionShapeType.I_BSST_STD_I_A:
                case IRobotBarSectionShapeType.I_BSST_STD_I_B:
                case IRobotBarSectionShapeType.I_BSST_STD_I_C:
                case IRobotBarSectionShapeType.I_BSST_NONSTD_WF_PP:
                case IRobotBarSectionShapeType.I_BSST_STD_WP_PP:
                case IRobotBarSectionShapeType.I_BSST_STD_WP_PP2:
                case IRobotBarSectionShapeType.I_BSST_STD_WP_PP3:
                case IRobotBarSectionShapeType.I_BSST_STD_WP_PP4:
                case IRobotBarSectionShapeType.I_BSST_STD_WP_PP5:
                case IRobotBarSectionShapeType.I_BSST_UNIFORM_OPENED:
                    {
                        double h = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_D), b = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_BF),
                            t1 = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_TW), t2 = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_TF);
                        prop = new StructIProperties("", h, b, t1, t2, 0);
                    }
                    break;
                case IRobotBarSectionShapeType.I_BSST_STD_CHANNEL:
                    {
                        double h = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_D), b = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_BF),
                            t1 = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_TW), t2 = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_TF);
                        prop = new StructChannelProperties("", h, b, t1, t2, 0, 0);
                    }
                    break;
                // A pipe is rebuilt from its depth value alone, as a solid circle of that
                // diameter.
                case IRobotBarSectionShapeType.I_BSST_STD_PIPE:
                    {
                        double d = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_D);
                        prop = new StructCircProperties("", d);
                    }
                    break;
                // Welded and uniform closed sections keep their size in nonstandard data set 1,
                // not in the standard values. Only the rectangle height and breadth are read from
                // it.
                case IRobotBarSectionShapeType.I_BSST_STD_RECT_WELDED:
                case IRobotBarSectionShapeType.I_BSST_UNIFORM_CLOSED:
                case IRobotBarSectionShapeType.I_BSST_UNIFORM_CL_PP:
                    {
                        RobotBarSectionNonstdData nonstdData = (RobotBarSectionNonstdData)sectionData.GetNonstd(1);
                        prop = new StructRectProperties("", nonstdData.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_H), nonstdData.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_B));
                    }
                    break;
                // For a standard tube, the TW value is used as the wall thickness.
                case IRobotBarSectionShapeType.I_BSST_STD_TUBE:
                    {
                        double d = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_D),
                            t2 = sectionData.GetValue(IRobotBarSectionDataValue.I_BSDV_TW);
                        prop = new StructCHSProperties("", d, t2);
                    }
                    break;
                // A welded tube is read from nonstandard data set 1 as diameter and thickness.
                case IRobotBarSectionShapeType.I_BSST_STD_TUBE_WELDED:
                    {
                        RobotBarSectionNonstdData nonstdData = (RobotBarSectionNonstdData)sectionData.GetNonstd(1);
                        prop = new StructCHSProperties("", nonstdData.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_D),
                            nonstdData.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_T));
                    }
                    break;
                // Unknown shape types only print a message and leave prop unchanged, so the null
                // check below guards the usage tag.
                default:
                    ZenviNia.ggBasic.printMessage("Unable to convert section data " + sectionData.ShapeType.ToString());
                    break;
            }
            if (prop != null)
                mInputUsageTag = prop.ToString();
        }
        /// <summary>
        /// Wraps the result of the base string parser in a RobotSect, or returns null when parsing
        /// fails.
        /// </summary>
        internal static RobotSect Parse(string str)
        {
            StructPropSec s = StructPropSec.Parse(str);
            if (s != null)
                return new RobotSect(s);
            return null;
        }
        /// <summary>
        /// Same as Parse, but starts from a list of items through the base list parser.
        /// </summary>
        internal static RobotSect FromList(List<string> items)
        {
            StructPropSec s = StructPropSec.parse(items);
            if (s != null)
                return new RobotSect(s);
            return null;
        }
        /// <summary>
        /// Scans the items from index onward and returns a string for the first recognised keyword;
        /// an empty string comes back for a null list or no match. Each matched keyword must be
        /// followed by its value item (and COMM__NONSTD_SET by at least three more items), because
        /// those items are read by position.
        /// </summary>
        internal static string FormatToken(List<string> items, int index)
        {
            if (items == null)
                return "";
            for (int i = index, icount = items.Count; i < icount; i++)
            {
                string name = items[i];
                // string.Compare with ignoreCase true makes the keyword match case-insensitive.
                if (string.Compare(name, "COMM__WIDTH", true) == 0)
                    return "SECT" + ";WIDTH=" + name + ";W=" + name + items[i + 1];
                if (string.Compare(name, "COMM__HEIGHT", true) == 0)
                    return "SECT" + ";WIDTH=" + name + ";W=" + name + items[i + 1];
                if (string.Compare(name, "COMM__RADIUS_R2", true) == 0)
                    return "SECT" + ";RADR2=" + items[i + 1];
                if (string.Compare(name, "COMM__FLANGE_THICK", true) == 0)
                    return "SECT" + ";WIDTH=" + name + ";W=" + name + items[i + 1];
                if (string.Compare(name, "COMM__WEB_THICK", true) == 0)
                    return "SECT" + ";WIDTH=" + name + ";W=" + name + items[i + 1];
                if (string.Compare(name, "COMM__NONSTD_SET", true) == 0)
                    return "SECT_PROP" + ";WIDTH=COMM__NONSTD_SET $ NS_BAR_SECTION;W=" + items[i + 1] + ";W=" + items[i + 3];
            }
            return "";
        }
        /// <summary>
        /// Catalogue sections become a database reference that carries only the profile title.
        /// Other sections become a parametric SectionParam filled by the property with a scale of
        /// 1, or left with just its name when prop is null.
        /// </summary>
        internal virtual Section convert()
        {
            if (IsCatalogue)
            {
                SectionDB secDB = new SectionDB();
                secDB.Name = prop.Title;
                return secDB;
            }
            SectionParam sp = new SectionParam();
            sp.Name = name;
            if (prop != null)
                prop.ApplyToSectionParam(sp, 1);
            return sp;
        }
        /// <summary>
        /// Catalogue sections first try to load from the Robot database by label name, then by
        /// profile title, and a nonzero return counts as success. Only when both fail, or the
        /// section is not from the catalogue, are dimensions written through the property, scaled
        /// by dimScale.
        /// </summary>
        internal virtual void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            RobotBarSection section = (RobotBarSection)labelServer.Create(IRobotLabelType.I_LT_BAR_SECTION, name);
            IRobotBarSectionData sectionData = (IRobotBarSectionData)(section.Data);
            bool setSection = false;
            if (IsCatalogue)
            {
                if (sectionData.LoadFromDBase(name) != 0)
                    setSection = true;
                else if (sectionData.LoadFromDBase(prop.Title) != 0)
                    setSection = true;
            }
            if (setSection == false)
            {
                if (prop != null)
                    prop.setSectionData(section, dimScale);
            }
            // The material is set on every path, including database loads, so the label always
            // carries this section's material name.
            sectionData.MaterialName = Material;
            labelServer.Store(section);
        }
    }
    /// <summary>
    /// A tapered section joins the start and end sections' properties into one non-prismatic
    /// property. Both sect1 and sect2 must be non-null.
    /// </summary>
    public class RobotSectTapered : RobotSect
    {
        internal RobotSectTapered(int id, string name, StructMaterial material, RobotSect sect1, RobotSect sect2) : base(id, name, material)
        {
            prop = new StructNonPrismaticProperties(sect1.prop, sect2.prop);
        }
        /// <summary>
        /// Delegates to the base export; with no catalogue match, the non-prismatic property's
        /// setSectionData writes the geometry.
        /// </summary>
        internal override void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            base.ApplyToLabel(labelServer, dimScale);
        }
    }

    /// <summary>
    /// Common base for reinforced-concrete beam sections; they always pass id 0 to the base
    /// constructor.
    /// </summary>
    public class RobotRCBeamSect : RobotSect
    {
        protected RobotRCBeamSect() : base() { }
        protected RobotRCBeamSect(string name, StructMaterial material) : base(0, name, material)
        {
        }
    }
    public class RobotRCBeamRect : RobotRCBeamSect
    {
        /// <summary>
        /// Copies the given rectangle into a new property, so later changes to rp do not affect
        /// this section. The usage tag is taken from that copy.
        /// </summary>
        public RobotRCBeamRect(string name, StructMaterial material, StructRectProperties rp) : base(name, material)
        {
            prop = new StructRectProperties(rp);
            mIsShape = false;
            mInputUsageTag = prop.ToString();
        }
        /// <summary>
        /// Writes a concrete rectangular beam. Depth goes to BEAM_H and width to BEAM_B, each
        /// multiplied by dimScale; depth 0.5 with dimScale 1000 gives 500. CalcNonstdGeometry runs
        /// after all dimensions are set and before Store.
        /// </summary>
        internal override void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            IRobotLabel section = labelServer.Create(IRobotLabelType.I_LT_BAR_SECTION, name);
            IRobotBarSectionData sectionData = (IRobotBarSectionData)(section.Data);
            sectionData.Type = IRobotBarSectionType.I_BST_STANDARD;
            sectionData.ShapeType = IRobotBarSectionShapeType.I_BSST_CONCR_BEAM_RECT;
            IRobotBarSectionConcreteData concreteData = sectionData.Concrete;
            // The as-cast relies on the constructor having stored a StructRectProperties; any
            // other prop type gives null here.
            StructRectProperties rp = prop as StructRectProperties;
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_H, rp.Depth * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_B, rp.Width * dimScale);
            sectionData.MaterialName = Material;
            sectionData.CalcNonstdGeometry();
            labelServer.Store(section);
        }
    }
    public class RobotRCBeamTee : RobotRCBeamSect
    {
        public RobotRCBeamTee(string name, StructMaterial material, StructTapTeeProperties tp) : base(name, material)
        {
            prop = new StructTapTeeProperties(tp);
            mIsShape = false;
            mInputUsageTag = prop.ToString();
        }
        /// <summary>
        /// For a concrete T beam, the overall width goes to T_B, the web thickness to BEAM_B and
        /// the flange thickness to T_HF, all scaled by dimScale.
        /// </summary>
        internal override void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            IRobotLabel section = labelServer.Create(IRobotLabelType.I_LT_BAR_SECTION, name);
            IRobotBarSectionData sectionData = (IRobotBarSectionData)(section.Data);
            sectionData.Type = IRobotBarSectionType.I_BST_STANDARD;
            sectionData.ShapeType = IRobotBarSectionShapeType.I_BSST_CONCR_BEAM_T;
            IRobotBarSectionConcreteData concreteData = sectionData.Concrete;
            StructTapTeeProperties tp = prop as StructTapTeeProperties;
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_H, tp.Depth * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_T_B, tp.Width * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_B, tp.WebThickness * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_T_HF, tp.FlangeThickness * dimScale);
            sectionData.MaterialName = Material;
            sectionData.CalcNonstdGeometry();
            labelServer.Store(section);
        }
    }
    public class RobotRCBeamI : RobotRCBeamSect
    {
        public RobotRCBeamI(string name, StructMaterial material, StructIProperties ip) : base(name, material)
        {
            prop = new StructIProperties(ip);
            mIsShape = false;
            mInputUsageTag = prop.ToString();
        }
        internal override void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            IRobotLabel section = labelServer.Create(IRobotLabelType.I_LT_BAR_SECTION, name);
            IRobotBarSectionData sectionData = (IRobotBarSectionData)(section.Data);
            sectionData.Type = IRobotBarSectionType.I_BST_STANDARD;
            sectionData.ShapeType = IRobotBarSectionShapeType.I_BSST_CONCR_BEAM_I;
            IRobotBarSectionConcreteData concreteData = sectionData.Concrete;
            StructIProperties ip = prop as StructIProperties;
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_H, ip.Depth * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_B1, ip.Width * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_B2, ip.Width * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_B, ip.WebThickness * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_HF1, ip.FlangeThickness * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_HF2, ip.FlangeThickness * dimScale);
            sectionData.MaterialName = Material;
            sectionData.CalcNonstdGeometry();
            labelServer.Store(section);
        }
    }

    /// <summary>
    /// Common base for concrete column sections, again with id 0.
    /// </summary>
    public class RobotRCColumn : RobotSect
    {
        protected RobotRCColumn() : base() { }
        protected RobotRCColumn(string name, StructMaterial material) : base(0, name, material)
        {
        }
    }
    public class RobotRCColumnRect : RobotRCColumn
    {
        public RobotRCColumnRect(string name, StructMaterial material, StructRectProperties rp) : base(name, material)
        {
            prop = new StructRectProperties(rp);
            mIsShape = false;
            mInputUsageTag = prop.ToString();
        }
        /// <summary>
        /// Same rectangle mapping as the concrete beam, but under the rectangular column shape
        /// type.
        /// </summary>
        internal override void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            IRobotLabel section = labelServer.Create(IRobotLabelType.I_LT_BAR_SECTION, name);
            IRobotBarSectionData sectionData = (IRobotBarSectionData)(section.Data);
            sectionData.Type = IRobotBarSectionType.I_BST_STANDARD;
            sectionData.ShapeType = IRobotBarSectionShapeType.I_BSST_CONCR_COL_R;
            IRobotBarSectionConcreteData concreteData = sectionData.Concrete;
            StructRectProperties rp = prop as StructRectProperties;
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_H, rp.Depth * dimScale);
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_BEAM_B, rp.Width * dimScale);
            sectionData.MaterialName = Material;
            sectionData.CalcNonstdGeometry();
            labelServer.Store(section);
        }
    }
    public class RobotRCColumnCirc : RobotRCColumn
    {
        public RobotRCColumnCirc(string name, StructMaterial material, StructCircProperties cp) : base(name, material)
        {
            prop = new StructCircProperties(cp);
            mIsShape = false;
            mInputUsageTag = prop.ToString();
        }
        /// <summary>
        /// A circular column needs only one dimension, the scaled diameter written to COL_DE.
        /// </summary>
        internal override void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            IRobotLabel section = labelServer.Create(IRobotLabelType.I_LT_BAR_SECTION, name);
            IRobotBarSectionData sectionData = (IRobotBarSectionData)(section.Data);
            sectionData.Type = IRobotBarSectionType.I_BST_STANDARD;
            sectionData.ShapeType = IRobotBarSectionShapeType.I_BSST_CONCR_COL_C;
            IRobotBarSectionConcreteData concreteData = sectionData.Concrete;
            StructCircProperties cp = prop as StructCircProperties;
            concreteData.SetValue(IRobotBarSectionConcreteDataValue.I_BSCDV_COL_DE, cp.Diameter * dimScale);
            sectionData.MaterialName = Material;
            sectionData.CalcNonstdGeometry();
            labelServer.Store(section);
        }
    }
    public class RobotTimberBeamRect : RobotSect
    {
        /// <summary>
        /// Timber sections derive straight from RobotSect and pass id 0, like the concrete ones.
        /// </summary>
        public RobotTimberBeamRect(string name, StructMaterial material, StructRectProperties rp) : base(0, name, material)
        {
            prop = new StructRectProperties(rp);
            mIsShape = false;
            mInputUsageTag = prop.ToString();
        }
        /// <summary>
        /// Timber is written through nonstandard data set 0, which is created here, and not through
        /// concrete data. The section type is set to the nonstandard rectangle and the shape type
        /// to wood.
        /// </summary>
        internal override void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            IRobotLabel section = labelServer.Create(IRobotLabelType.I_LT_BAR_SECTION, name);
            IRobotBarSectionData sectionData = (IRobotBarSectionData)(section.Data);
            sectionData.Type = IRobotBarSectionType.I_BST_NS_RECT;
            sectionData.ShapeType = IRobotBarSectionShapeType.I_BSST_WOOD_RECT;
            StructRectProperties rp = prop as StructRectProperties;
            RobotBarSectionNonstdData nonstdData = (RobotBarSectionNonstdData)sectionData.CreateNonstd(0);
            // Depth is written to the height field and width to the breadth field, as in the
            // concrete rectangle mapping.
            nonstdData.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_H, rp.Depth * dimScale);
            nonstdData.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_B, rp.Width * dimScale);
            sectionData.MaterialName = Material;
            sectionData.CalcNonstdGeometry();
            labelServer.Store(section);
        }
    }
    public class RobotTimberBeamCirc : RobotSect
    {
        public RobotTimberBeamCirc(string name, StructMaterial material, StructCircProperties cp) : base(0, name, material)
        {
            prop = new StructCircProperties(cp);
            mIsShape = false;
            mInputUsageTag = prop.ToString();
        }
        /// <summary>
        /// A round timber bar is written as a nonstandard tube. The diameter is scaled, and the
        /// thickness is written as 0, so only the diameter comes from the property.
        /// </summary>
        internal override void ApplyToLabel(IRobotLabelServer labelServer, double dimScale)
        {
            IRobotLabel section = labelServer.Create(IRobotLabelType.I_LT_BAR_SECTION, name);
            IRobotBarSectionData sectionData = (IRobotBarSectionData)(section.Data);
            sectionData.Type = IRobotBarSectionType.I_BST_NS_TUBE;
            sectionData.ShapeType = IRobotBarSectionShapeType.I_BSST_WOOD_ROUND;
            StructCircProperties cp = prop as StructCircProperties;
            RobotBarSectionNonstdData nonstdData = (RobotBarSectionNonstdData)sectionData.CreateNonstd(0);
            nonstdData.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_D, cp.Diameter * dimScale);
            nonstdData.SetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_T, 0);
            sectionData.MaterialName = Material;
            sectionData.CalcNonstdGeometry();
            labelServer.Store(section);
        }
    }
    /// <summary>
    /// A 2D property extends the base thickness property with a direction vector and orthotropic
    /// stiffness modifiers.
    /// </summary>
    public class Robot2dPropOrthotropic : Struct2DProp
    {
        /// <summary>
        /// Stays Vector3d.Unset until the constructor assigns a direction; code that reads it can
        /// test for Unset.
        /// </summary>
        internal Vector3d PropDirection = Vector3d.Unset;
        internal RobotOrthotropicModifiers Modifiers = new RobotOrthotropicModifiers();
        /// <summary>
        /// The mods object is stored by reference, not copied, so later changes made to it by the
        /// caller show up in this property.
        /// </summary>
        public Robot2dPropOrthotropic(int id, string name, string material, double thick, RobotOrthotropicModifiers mods, Vector3d propDirection)
            : base(id, name, material, thick)
        {
            Modifiers = mods;
            PropDirection = propDirection;
        }
        /// <summary>
        /// Holds twelve stiffness, mass and weight factors. All of them default to 1, and the copy
        /// constructor copies all twelve.
        /// </summary>
        public class RobotOrthotropicModifiers : Struct2DPropModifiers
        {
            internal double Factor11 = 1, Factor22 = 1, Factor12 = 1, MembraneSymmetry = 1;
            internal double Moment11 = 1, Moment22 = 1, Moment12 = 1, FlexureSymmetry = 1;
            internal double Shear13 = 1, Shear23 = 1, Mass = 1, Weight = 1;
            public RobotOrthotropicModifiers() : base() { }
            public RobotOrthotropicModifiers(RobotOrthotropicModifiers m) : base()
            {
                Factor11 = m.Factor11; Factor22 = m.Factor22; Factor12 = m.Factor12; MembraneSymmetry = m.MembraneSymmetry; Moment11 = m.Moment11;
                Moment22 = m.Moment22; Moment12 = m.Moment12; FlexureSymmetry = m.FlexureSymmetry; Shear13 = m.Shear13; Shear23 = m.Shear23; Mass = m.Mass; Weight = m.Weight;
            }
            public RobotOrthotropicModifiers(double f11, double f22, double f12, double membraneSymetry,
                double m11, double m22, double m12, double flexureSymetry, double v13, double v23, double mass, double weight) : base()
            {
                Factor11 = f11; Factor22 = f22; Factor12 = f12; MembraneSymmetry = membraneSymetry;
                Moment11 = m11; Moment22 = m22; Moment12 = m12; FlexureSymmetry = flexureSymetry;
                Shear13 = v13; Shear23 = v23; Mass = mass; Weight = weight;
            }
        }
    }
}
