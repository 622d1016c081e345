/*
 * Manages RSA labels for two kinds of data: bar end releases and panel thicknesses. Release flags
 * are six-entry integer lists in which 0 means held and any other value means released.
 * EnsureReleasesLabel turns the flags into a name and creates a label only when none of that name
 * exists, and GetReleasesFromLabel reads a bar's label back into flags. For thickness,
 * EnsureThicknessLabel looks up the SMX panel section and its material, then checks the session
 * ThicknessMap cache. On a miss it reuses an RSA label with the same name or creates one under a
 * unique name, then records the mapping. NextLabelName is a standalone helper that increments a
 * trailing "(n)" suffix.
 */
namespace Autodesk.SMX.RSA.ElementUtils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Autodesk.SMX.Core.Schema;
    using RobotOM;

    class RobotLabels : RobotBaseUtil
    {
        /// <summary>
        /// Read through the strategy's structure on every access, so it follows whatever structure
        /// the strategy currently holds.
        /// </summary>
        private RobotOM.RobotLabelServer Labels
        {
            get { return this._strategy.Structure.Labels; }
        }

        public RobotLabels(SMXStrategy strategy)
            : base(strategy)
        {
        }

        /// <summary>
        /// Adapt to RSA conventions for labels.
        /// </summary>
        public string EnsureReleasesLabel(IList<int> startReleases, IList<int> endReleases)
        {
            // The name is built only from the flags, so bars with identical release patterns share
            // one label, and only the first call for a pattern creates it. Both lists must have at
            // least six entries.
            string labelName= ReleaseLabelName(startReleases, endReleases);

            if (!this.Labels.IsAvailable(IRobotLabelType.I_LT_BAR_RELEASE, labelName))
            {
                IRobotLabel newLabel = this.Labels.Create(IRobotLabelType.I_LT_BAR_RELEASE, labelName);
                // Indexes 0 to 2 are translations UX, UY, UZ and indexes 3 to 5 are rotations RX,
                // RY, RZ, at both the start and end nodes.
                RobotBarReleaseData releaseData = (RobotBarReleaseData)newLabel.Data;
                releaseData.StartNode.UX = GetReleaseDataCond(startReleases[0]);
                releaseData.StartNode.UY = GetReleaseDataCond(startReleases[1]);
                releaseData.StartNode.UZ = GetReleaseDataCond(startReleases[2]);
                releaseData.StartNode.RX = GetReleaseDataCond(startReleases[3]);
                releaseData.StartNode.RY = GetReleaseDataCond(startReleases[4]);
                releaseData.StartNode.RZ = GetReleaseDataCond(startReleases[5]);
                releaseData.EndNode.UX = GetReleaseDataCond(endReleases[0]);
                releaseData.EndNode.UY = GetReleaseDataCond(endReleases[1]);
                releaseData.EndNode.UZ = GetReleaseDataCond(endReleases[2]);
                releaseData.EndNode.RX = GetReleaseDataCond(endReleases[3]);
                releaseData.EndNode.RY = GetReleaseDataCond(endReleases[4]);
                releaseData.EndNode.RZ = GetReleaseDataCond(endReleases[5]);

                // The label data only takes effect once the label is stored back into the label
                // server.
                this.Labels.Store(newLabel);
            }
            // The same name is returned whether the label was just created or already existed.
            return labelName;
        }

        public bool GetReleasesFromLabel(RobotBar rsaBar, out List<int> startReleases, out List<int> endReleases)
        {
            // HasLabel returns an int, and any nonzero value means the bar carries a release
            // label.
            if (rsaBar.HasLabel(IRobotLabelType.I_LT_BAR_RELEASE) != 0)
            {
                RobotBarReleaseData releaseData = (RobotBarReleaseData)rsaBar.GetLabel(IRobotLabelType.I_LT_BAR_RELEASE).Data;
                startReleases = new List<int>() { 0, 0, 0, 0, 0, 0 };
                endReleases = new List<int>() { 0, 0, 0, 0, 0, 0 };

                // Any release kind other than I_BERV_NONE reads as 1, so GetReleaseDataCond writes
                // I_BERV_STD for it when the flags are used to build a label again.
                startReleases[0] = ReleaseDataCond2Bit(releaseData.StartNode.UX);
                startReleases[1] = ReleaseDataCond2Bit(releaseData.StartNode.UY);
                startReleases[2] = ReleaseDataCond2Bit(releaseData.StartNode.UZ);
                startReleases[3] = ReleaseDataCond2Bit(releaseData.StartNode.RX);
                startReleases[4] = ReleaseDataCond2Bit(releaseData.StartNode.RY);
                startReleases[5] = ReleaseDataCond2Bit(releaseData.StartNode.RZ);
                endReleases[0] = ReleaseDataCond2Bit(releaseData.EndNode.UX);
                endReleases[1] = ReleaseDataCond2Bit(releaseData.EndNode.UY);
                endReleases[2] = ReleaseDataCond2Bit(releaseData.EndNode.UZ);
                endReleases[3] = ReleaseDataCond2Bit(releaseData.EndNode.RX);
                endReleases[4] = ReleaseDataCond2Bit(releaseData.EndNode.RY);
                endReleases[5] = ReleaseDataCond2Bit(releaseData.EndNode.RZ);

                return true;
            }
            // With no release label, both outputs are null rather than six zeros, and the method
            // returns false.
            startReleases = null;
            endReleases = null;
            return false;
        }

        private int ReleaseDataCond2Bit(IRobotBarEndReleaseValue robotBarEndReleaseValue)
        {
            if (robotBarEndReleaseValue == IRobotBarEndReleaseValue.I_BERV_NONE)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        private IRobotBarEndReleaseValue GetReleaseDataCond(int value)
        {
            // Every nonzero value, including negative ones, maps to the standard release.
            return (value == 0) ? IRobotBarEndReleaseValue.I_BERV_NONE : IRobotBarEndReleaseValue.I_BERV_STD;
        }

        /// <summary>
        /// Common label generation for release flags.
        /// </summary>
        private string ReleaseLabelName(IList<int> startReleases, IList<int> endReleases)
        {
            // Worked example: start {0,0,0,1,1,1} and end {0,0,0,0,0,0} give "Revit Pinned-Fixed".
            return "Revit " + ReleaseLabelName(startReleases) + '-' + ReleaseLabelName(endReleases);
        }

        private string ReleaseLabelName(IList<int> releases)
        {
            // The pinned and fixed patterns cannot both match, because pinned needs released
            // rotations while fixed needs every entry to be 0. A list shorter than six fails here,
            // before the other checks run.
            if (IsPinnedRelease(releases)) return "Pinned";

            if (IsFixedRelease(releases)) return "Fixed";

            // Any other pattern is spelled out one character per entry, for example {1,0,0,0,0,1}
            // becomes "fxxxxf".
            return releases.Aggregate("", (name, val) => name + ((val == 0) ? "x" : "f"));
        }

        private bool IsFixedRelease(IList<int> releases)
        {
            // Fixed means nothing is released, so every entry is 0.
            return releases.All(r => r == 0);
        }

        private bool IsPinnedRelease(IList<int> releases)
        {
            // Displacements and moments are order specific 
            // Bending moment is around the beam local z axis
            // Torsion is by definition around the beam axis
            return ((releases[0] == 0) && (releases[1] == 0) && (releases[2] == 0) && (releases[3] != 0) && (releases[4] != 0) && (releases[5] != 0));
        }

        /// <summary>
        /// Not proper support for name=>values, but OK for bootstrapping in most situations.
        /// </summary>
        public string AnyThicknessForPanel
        {
            get
            {
                // RSA name arrays are 1-based, so Get(1) is the first name. An empty array yields
                // "".
                RobotNamesArray namesArray = Labels.GetAvailableNames(IRobotLabelType.I_LT_PANEL_THICKNESS);
                if (namesArray.Count > 0)
                    return namesArray.Get(1);
                else
                    return "";
            }
        }

        /// <summary>
        /// Matches a unique RSA label for each SMX thickness, matching name if available, adding new one if not.
        /// Creating unique RSA label for SMX PanelSection is important for seamless round-trip, see SMX-13970.
        /// Repeated SMX PanelSection uses same RSA label, so conversion is fast after the first.  RSA radically
        /// changes performance as the number of label gets very large.
        /// </summary>
        internal string EnsureThicknessLabel(int panelSectionId)
        {
            // Both lookups return "" when the section or its material is absent, and callers
            // receive that empty name.
            PanelSection panelSection;
            // Previously dropped floors don't need thickness labels.
            if (!this.Import.SmxInput.Data.PanelSectionsById.TryGetValue(panelSectionId, out panelSection))
                return "";

            Material material;
            // All panels have materials, though their might be errors if referential integrity fails.
            if (!this.Import.SmxInput.Data.MaterialsById.TryGetValue(panelSection.MaterialId, out material))
                return "";

            string assetName;
            // A cache hit returns the stored name at once, with no RSA queries.
            if (!this.Import.SessionData.ThicknessMap.TryGetBySmxPanelSectionId(panelSectionId, out assetName))
            {
                // An existing RSA label with the section's exact name is reused as it is. Its
                // thickness and material are not compared.
                if (!this.FindRsaThicknessWhichMatchesSmxPanelSection(panelSection, out assetName))
                {
                    assetName = this.CreateNewThickness(panelSection, material);
                }
                if ((assetName != null) && (assetName != ""))
                {
                    this.Import.SessionData.ThicknessMap.AddMap(panelSectionId, assetName);
                }
            }

            return assetName;
        }

        // Defined and launched RSA-6688 to fix SMX-13970
        private bool FindRsaThicknessWhichMatchesSmxPanelSection(PanelSection panelSection, out string thicknessLabelName)
        {
            // Only an exact name match counts, so "Slab(1)" does not match a section named "Slab".
            if (this.Import.Structure.Labels.IsAvailable(IRobotLabelType.I_LT_PANEL_THICKNESS, panelSection.Name))
            {
                thicknessLabelName = panelSection.Name;
            }
            else
                thicknessLabelName = null;

            return (thicknessLabelName != null);
        }

        /// <summary>
        /// Converts SMX named panel section to equivalent RSA thickness label, ensuring
        /// there isn't a preexisting RSA thickness label with the intended name.
        /// </summary>
        private string CreateNewThickness(PanelSection panelSection, Material material)
        {
            string rsaThicknessUniqueName = this.CreateRsaThicknessName(panelSection);
            // If Create returns null, nothing is configured or stored, but the generated name is
            // still returned to the caller.
            IRobotLabel newRsaThicknessLabel = this.Import.Structure.Labels.Create(IRobotLabelType.I_LT_PANEL_THICKNESS, rsaThicknessUniqueName);

            if (newRsaThicknessLabel != null)
            {
                RobotThicknessData rsaThicknessData = (RobotThicknessData)newRsaThicknessLabel.Data;
                RobotThicknessHomoData rsaThicknessHomoData = (RobotThicknessHomoData)rsaThicknessData.Data;

                // The material label name comes from the Import strategy's material helper, so the
                // thickness refers to an RSA material label.
                rsaThicknessData.MaterialName = this.Import.Materials.EnsureRsaMaterialLabel(material);

                rsaThicknessData.ThicknessType = IRobotThicknessType.I_TT_HOMOGENEOUS;

                // These aren't used, so we can use whatever "default" id where Robot's API has a value for that.
                rsaThicknessData.Uplift = IRobotThicknessUpliftType.I_TUT_NONE;
                // Uplift and elastic foundation are filled with neutral values because this
                // translation does not use them.
                rsaThicknessData.ElasticFoundation = 0.0;

                // The section thickness is copied without unit conversion and applied as a
                // constant homogeneous thickness.
                rsaThicknessHomoData.ThickConst = panelSection.Thickness;
                rsaThicknessHomoData.Type = IRobotThicknessHomoType.I_THT_CONSTANT;
                
                this.Import.Structure.Labels.Store(newRsaThicknessLabel);
            }

            return rsaThicknessUniqueName;
        }

        private string CreateRsaThicknessName(PanelSection panelSection)
        {
            string rsaThicknessUniqueName = panelSection.Name;
            int discriminatorCounter = 0;

            // Worked example: if "Slab" and "Slab(1)" already exist, the counter reaches 2 and the
            // name becomes "Slab(2)". No space is inserted, unlike the suffix NextLabelName
            // appends.
            while (this.Import.Structure.Labels.IsAvailable(IRobotLabelType.I_LT_PANEL_THICKNESS, rsaThicknessUniqueName))
            {
                discriminatorCounter++;
                rsaThicknessUniqueName = string.Format("{0}({1})", panelSection.Name, discriminatorCounter);
            }
            return rsaThicknessUniqueName;
        }

        public static string NextLabelName(string seekName)
        {
            // The pattern captures the digits inside a trailing parenthesised suffix at the very
            // end of the name.
            string rex = @"\(([0-9]*)\)$";
            Match m = Regex.Match(seekName, rex);
            // This pattern always has two groups, so the Success check is what decides. Example:
            // "Beam (3)" becomes "Beam (4)", and "Beam" becomes "Beam (1)".
            if (m.Groups.Count == 2 && m.Groups[1].Success)
            {
                int next = Convert.ToInt32(m.Groups[1].Value) + 1;
                string incName = Regex.Replace(seekName, rex, "(" + next + ")");
                return incName;
            }
            return seekName + " (1)";
        }
    }
}
