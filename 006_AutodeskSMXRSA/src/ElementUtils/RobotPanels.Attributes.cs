/*
 * Maps panel attributes between Robot and SMX. ExportPanelAttribs takes structural type, normal
 * direction and thickness section from the first Robot panel given and writes them onto one SMX
 * panel. The section goes through EnsureSmxPanelSection, which reuses the SMX panel section
 * recorded in the session ThicknessMap for that label name or makes and records a new one.
 * EnsureCurtainWallCalcModelLabel provides the calc-model label whose name tells curtain walls
 * from plain walls on export.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.SMX.Core.Schema;
using RobotOM;

namespace Autodesk.SMX.RSA.ElementUtils
{
    internal partial class RobotPanels
    {
        /// <summary>The calculation-model label given to curtain walls, created on first use.</summary>
        internal string EnsureCurtainWallCalcModelLabel()
        {
            var labels = Import.Structure.Labels;
            // The label is created and stored only when no label of that type and name exists, so
            // repeated calls add nothing.
            if (!labels.IsAvailable(IRobotLabelType.I_LT_PANEL_CALC_MODEL, _curtainWallCalcModelLabelName))
                labels.Store(labels.Create(IRobotLabelType.I_LT_PANEL_CALC_MODEL, _curtainWallCalcModelLabelName));
            return _curtainWallCalcModelLabelName;
        }

        /// <summary>Structural type, panel section (from the thickness label) and normal direction of the Robot panels, read from the first one.</summary>
        internal void ExportPanelAttribs(IEnumerable<RobotObjObject> rsaPanels, Panel panel)
        {
            var first = rsaPanels.FirstOrDefault();
            // With no panels the SMX panel is left as it is.
            if (first == null) return;
            switch (first.StructuralType)
            {
                case IRobotObjectStructuralType.I_OST_PLATE_SHELL:
                    panel.StructuralType = PanelStructuralType.Slab;
                    break;
                case IRobotObjectStructuralType.I_OST_WALL:
                    // A wall counts as a curtain wall only if its calc-model label has exactly the
                    // curtain-wall label name; otherwise it stays a Wall.
                    panel.StructuralType = first.HasLabel(IRobotLabelType.I_LT_PANEL_CALC_MODEL) != 0
                        && first.GetLabel(IRobotLabelType.I_LT_PANEL_CALC_MODEL).Name == _curtainWallCalcModelLabelName
                        ? PanelStructuralType.CurtainWall : PanelStructuralType.Wall;
                    break;
                default:
                    panel.StructuralType = PanelStructuralType.Undefined;
                    break;
            }
            // Any non-zero DirZ attribute marks the normal as reversed.
            panel.NormalReversed = first.Main.Attribs.DirZ != 0;
            if (first.HasLabel(IRobotLabelType.I_LT_PANEL_THICKNESS) != 0)
                panel.PanelSectionId = EnsureSmxPanelSection(first.GetLabel(IRobotLabelType.I_LT_PANEL_THICKNESS));
        }

        int EnsureSmxPanelSection(IRobotLabel thicknessLabel)
        {
            int id;
            if (Export.SessionData.ThicknessMap.TryGetByRsaLabel(thicknessLabel.Name, out id))
                return id;
            var data = (RobotThicknessData)thicknessLabel.Data;
            var section = new PanelSection { Name = thicknessLabel.Name, MaterialId = -1 };
            // Only a homogeneous thickness sets Thickness; other kinds keep the section's default.
            if (data.ThicknessType == IRobotThicknessType.I_TT_HOMOGENEOUS)
                section.Thickness = ((RobotThicknessHomoData)data.Data).ThickConst;
            var labels = Export.Structure.Labels;
            // MaterialId stays -1 unless a material label of that name exists.
            if (!string.IsNullOrEmpty(data.MaterialName) && labels.IsAvailable(IRobotLabelType.I_LT_MATERIAL, data.MaterialName))
                section.MaterialId = Export.Materials.EnsureSmxMaterial(labels.Get(IRobotLabelType.I_LT_MATERIAL, data.MaterialName));
            Export.SmxOutput.Data.PanelSections.Add(section);
            Export.SessionData.ThicknessMap.AddMap(section.Id, thicknessLabel.Name);
            return section.Id;
        }
    }
}
