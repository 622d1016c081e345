/*
 * Converts bar sections between SMX data and Robot section labels. On import,
 * AddExistingRsaSectionsToMap first records sections that match labels already in the project,
 * then EnsureRsaSectionLabel turns each section and structural type into a label name through
 * SessionData.SectionsMap, creating and filling missing labels via SetParametric or the section
 * database. On export, InitContentGenerator opens a cache by label name that CreateSmxSection
 * fills and reads, so one label read many times yields copies of a single result. Label lookups go
 * through the label server of the strategy's structure.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.SMX.Core.Schema;
using RobotOM;

namespace Autodesk.SMX.RSA.ElementUtils
{
    /// <summary>
    /// Bar sections: SMX sections become Robot section labels (database sections by name, parametric sections as
    /// non-standard shapes) and back. Labels are shared by name through SessionData.SectionsMap.
    /// </summary>
    internal class RobotSections : RobotBaseUtil
    {
        /// <summary>SMX sections made during one export, by label name.</summary>
        Dictionary<string, Section> _generated;

        public RobotSections(SMXStrategy strategy) : base(strategy) { }

        RobotLabelServer Labels { get { return _strategy.Structure.Labels; } }

        /// <summary>Starts an export with no section content generated yet.</summary>
        internal void InitContentGenerator()
        {
            // Until this runs, _generated is null and CreateSmxSection caches nothing.
            _generated = new Dictionary<string, Section>();
        }

        /// <summary>Incoming sections named like a section label already in the project reuse that label.</summary>
        internal void AddExistingRsaSectionsToMap()
        {
            // Only sections whose name matches an existing section label are mapped, once per
            // distinct structural type of the bars using them; a section used by no bar gets no
            // entry, and pairs already mapped keep their name.
            var existing = new HashSet<string>(RobotNamesArray2Enumerable(Labels.GetAvailableNames(IRobotLabelType.I_LT_BAR_SECTION)));
            var data = Import.SmxInput.Data;
            foreach (var section in data.Sections.Where(s => s.Name != null && existing.Contains(s.Name)))
                foreach (var type in data.Bars.Where(b => b.SectionId == section.Id).Select(b => b.StructuralType).Distinct())
                {
                    string name;
                    if (!Import.SessionData.SectionsMap.TryGetBySmx(section.Id, type, out name))
                        Import.SessionData.SectionsMap.AddMap(section.Id, type, section.Name);
                }
        }

        /// <summary>The name of the Robot section label for this section, created when the project has none.</summary>
        internal string EnsureRsaSectionLabel(Section section, BarStructuralType structuralType)
        {
            string name;
            // The map is keyed by section id and structural type, so one section used by beams and
            // columns is looked up twice but resolves to the same name.
            if (Import.SessionData.SectionsMap.TryGetBySmx(section.Id, structuralType, out name))
                return name;
            // Unnamed sections get a generated name, e.g. id 12 gives SMX 12.
            name = string.IsNullOrEmpty(section.Name) ? "SMX " + section.Id : section.Name;
            // A label already holding this name is reused as it is; its data is not rewritten.
            if (!Labels.IsAvailable(IRobotLabelType.I_LT_BAR_SECTION, name))
            {
                IRobotLabel label = Labels.Create(IRobotLabelType.I_LT_BAR_SECTION, name);
                var data = (IRobotBarSectionData)label.Data;
                var param = section as SectionParam;
                // A parametric section is written as a non-standard shape first; if SetParametric
                // rejects its type, the label is loaded from the database by the section type
                // name, and a SectionDB is loaded by the label name.
                if (param == null || !SetParametric(data, param))
                    data.LoadFromDBase(section is SectionDB ? name : param.SectionType.ToString());
                Labels.Store(label);
            }
            Import.SessionData.SectionsMap.AddMap(section.Id, structuralType, name);
            return name;
        }

        /// <summary>
        /// Returns false, leaving data untouched, for section types it has no shape for; the caller
        /// then falls back to the database.
        /// </summary>
        static bool SetParametric(IRobotBarSectionData data, SectionParam section)
        {
            var d = section.Dimensions;
            IRobotBarSectionType type;
            var values = new List<KeyValuePair<IRobotBarSectionNonstdDataValue, double>>();
            switch (section.SectionType)
            {
                case SectionType.RECT:
                case SectionType.WeldedBox:
                    type = IRobotBarSectionType.I_BST_NS_RECT;
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_B, d.b));
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_H, d.h));
                    break;
                case SectionType.I_SECTION:
                    type = IRobotBarSectionType.I_BST_NS_I;
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_I_B, d.b));
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_I_H, d.h));
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_I_TF, d.tf));
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_I_TW, d.tw));
                    break;
                case SectionType.ST_TEE_SHAPE:
                    type = IRobotBarSectionType.I_BST_NS_TEE;
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_T_B, d.b));
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_T_H, d.h));
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_T_TF, d.tf));
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_T_TW, d.tw));
                    break;
                case SectionType.Tube:
                case SectionType.CIRC:
                    // A solid circle is a tube whose wall reaches the centre.
                    type = IRobotBarSectionType.I_BST_NS_TUBE;
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_D, d.d));
                    // For CIRC the thickness is half the diameter: d = 0.3 gives t = 0.15.
                    values.Add(V(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_T, section.SectionType == SectionType.CIRC ? d.d / 2 : d.t));
                    break;
                default:
                    return false;
            }
            data.Type = type;
            var nonstd = (IRobotBarSectionNonstdData)data.CreateNonstd(0);
            foreach (var v in values) nonstd.SetValue(v.Key, v.Value);
            // Geometry is calculated after all values are set, so it reflects the full set of
            // dimensions.
            data.CalcNonstdGeometry();
            return true;
        }

        static KeyValuePair<IRobotBarSectionNonstdDataValue, double> V(IRobotBarSectionNonstdDataValue k, double v) { return new KeyValuePair<IRobotBarSectionNonstdDataValue, double>(k, v); }

        /// <summary>The SMX section for a Robot section label (material type from the bar's material); tapered gives a SectionParamTapered for a parametric label.</summary>
        internal Section CreateSmxSection(IRobotLabel label, bool tapered, RobotBar rsaBar)
        {
            Section known;
            // A cache hit returns before tapered and rsaBar are looked at, so the first call for a
            // label decides the section class and material of later results; each caller gets a
            // clone with Id 0 rather than the cached object.
            if (_generated != null && _generated.TryGetValue(label.Name, out known))
            {
                var copy = (Section)known.Clone();
                copy.Id = 0;
                return copy;
            }
            var data = (IRobotBarSectionData)label.Data;
            Section section;
            // Tapered only changes the class of the parametric section; a non-parametric label
            // discards it below.
            SectionParam param = tapered ? new SectionParamTapered() : new SectionParam();
            switch (data.Type)
            {
                case IRobotBarSectionType.I_BST_NS_RECT: param.SectionType = SectionType.RECT; break;
                case IRobotBarSectionType.I_BST_NS_I: param.SectionType = SectionType.I_SECTION; break;
                case IRobotBarSectionType.I_BST_NS_TEE: param.SectionType = SectionType.ST_TEE_SHAPE; break;
                case IRobotBarSectionType.I_BST_NS_TUBE: param.SectionType = SectionType.Tube; break;
                // Robot types without a parametric counterpart fall through to a database section.
                default: param = null; break;
            }
            if (param != null)
            {
                // Reading mirrors the keys SetParametric writes; the default branch can only be
                // the tube, since param is non-null just for the four mapped types.
                var nonstd = (IRobotBarSectionNonstdData)data.GetNonstd(1);
                var d = param.Dimensions;
                switch (param.SectionType)
                {
                    case SectionType.RECT:
                        d.b = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_B);
                        d.h = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_H);
                        break;
                    case SectionType.I_SECTION:
                        d.b = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_I_B);
                        d.h = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_I_H);
                        d.tf = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_I_TF);
                        d.tw = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_I_TW);
                        break;
                    case SectionType.ST_TEE_SHAPE:
                        d.b = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_T_B);
                        d.h = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_T_H);
                        d.tf = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_T_TF);
                        d.tw = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_T_TW);
                        break;
                    default:
                        d.d = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_D);
                        d.t = nonstd.GetValue(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_T);
                        break;
                }
                section = param;
            }
            else
            {
                // The database section carries three raw label values from Robot and the database
                // name RSA.
                section = new SectionDB
                {
                    Database = "RSA",
                    RODim1 = data.GetValue(IRobotBarSectionDataValue.I_BSDV_D),
                    RODim2 = data.GetValue(IRobotBarSectionDataValue.I_BSDV_BF),
                    RODim3 = data.GetValue(IRobotBarSectionDataValue.I_BSDV_TW)
                };
            }
            section.Name = label.Name;
            // Without a bar, or without a material label on it, the material type defaults to
            // Steel.
            section.MaterialType = rsaBar != null && rsaBar.HasLabel(IRobotLabelType.I_LT_MATERIAL) != 0
                ? _strategy.Materials.CreateSmxMaterial(rsaBar.GetLabel(IRobotLabelType.I_LT_MATERIAL)).MaterialType
                : MaterialType.Steel;
            // The fresh object itself is cached, so later hits clone from this first result.
            if (_generated != null) _generated[label.Name] = section;
            return section;
        }
    }
}
