/*
 * Maps materials between an SMX model and Robot material labels, in both directions. On import,
 * EnsureRsaMaterialLabel first checks the session MaterialsMap by SMX id. If that fails, it
 * searches existing Robot labels of the matching type by trimmed name, and it builds a new label
 * only when both lookups fail. The name it obtains is then recorded so later calls for the same id
 * return at once. On export, EnsureSmxMaterial looks up by Robot label name instead, otherwise
 * builds an SMX Material from the label data, adds it to the output model and records the pair.
 * The two type-conversion switches are not inverses: User goes to generic and generic comes back
 * as Composite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using RobotOM;

namespace Autodesk.SMX.RSA.ElementUtils
{
    internal class RobotMaterials : RobotBaseUtil
    {
        public RobotMaterials(SMXStrategy strategy) : base(strategy) { }

        /// <summary>
        /// Returns the Robot label name for the SMX material, which is null when CreateNewMaterial
        /// could not create a label; only a non-empty name is stored in the map, so a failed
        /// creation is attempted again on the next call.
        /// </summary>
        internal string EnsureRsaMaterialLabel(Material smxMaterial)
        {
            string rsaMaterialLabelName = "";

            // A hit here skips both the search and the creation, so once a material id is mapped
            // its label is never looked up by name again.
            if (GetMappedRsaMaterialFor(smxMaterial, out rsaMaterialLabelName) == false) //not yet mapped
            {
                if (FindRsaMaterialWhichMatchesSmxMaterial(smxMaterial, out rsaMaterialLabelName) == false)
                { // no match, need to create new
                    rsaMaterialLabelName = CreateNewMaterial(smxMaterial);
                }
                if(rsaMaterialLabelName != null && rsaMaterialLabelName != "")
                {
                    SetMappedRsaMaterialFor(smxMaterial, rsaMaterialLabelName);
                }
            }
            return rsaMaterialLabelName;
        }

        /// <summary>
        /// Builds and stores a new material label and returns its name, or null when Labels.Create
        /// returns null.
        /// </summary>
        private string CreateNewMaterial(Material smxMaterial)
        {
            IRobotMaterialType materialType = SmxMaterialType2Rsa(smxMaterial.MaterialType);
            string materialName = TrimMaterialNameForRsa(smxMaterial.Name);

            IRobotLabel label = Import.Structure.Labels.Create(IRobotLabelType.I_LT_MATERIAL, TrimMaterialNameForRsa(smxMaterial.Name));
            if (label == null)
            {
                return null;
            }
            RobotMaterialData matData = (RobotMaterialData)label.Data;
            // Database defaults for the Robot type are loaded before the SMX values are written,
            // so properties the switch below does not copy (such as RT for aluminium) keep the
            // database value rather than an unset one; loading after the switch would overwrite
            // the copied values.
            if (Import.RobotAccess != null)
            {
                String dbaseId = Import.RobotAccess.ProjectPreferences.Materials.GetDefault(materialType);
                matData.LoadFromDBase(dbaseId);
            }

            matData.Name = materialName;
            matData.Nuance = materialName;
            matData.SecondName = materialName;
            matData.Type = materialType;
            // Each type copies a different property set: Aluminium has no RT or CS, RC adds the
            // RE_* strengths and GMean, and Composite and User share a set without RT; any other
            // MaterialType value copies nothing and leaves the defaults.
            switch (smxMaterial.MaterialType)
            {
                case MaterialType.Aluminium: //specials required for aluminum alloys
                    matData.E = smxMaterial.E;
                    matData.NU = smxMaterial.NU;
                    matData.Kirchoff = smxMaterial.KIRCHOFF;
                    matData.LX = smxMaterial.LX;
                    matData.RO = smxMaterial.RO;
                    matData.RE = smxMaterial.RE;
                    matData.DumpCoef = smxMaterial.DAMPCOEF;
                    break;
                case MaterialType.Steel:
                    matData.E = smxMaterial.E;
                    matData.NU = smxMaterial.NU;
                    matData.Kirchoff = smxMaterial.KIRCHOFF;
                    matData.LX = smxMaterial.LX;
                    matData.RO = smxMaterial.RO;
                    matData.RE = smxMaterial.RE;
                    matData.RT = smxMaterial.RT;
                    matData.CS = smxMaterial.CS;
                    matData.DumpCoef = smxMaterial.DAMPCOEF;
                    break;
                case MaterialType.RC:
                    matData.E = smxMaterial.E;
                    matData.NU = smxMaterial.NU;
                    matData.Kirchoff = smxMaterial.KIRCHOFF;
                    matData.LX = smxMaterial.LX;
                    matData.RO = smxMaterial.RO;
                    matData.RE = smxMaterial.RE;
                    matData.RT = smxMaterial.RT;
                    matData.CS = smxMaterial.CS;
                    matData.DumpCoef = smxMaterial.DAMPCOEF;
                    matData.RE_Bending = smxMaterial.RE_BENDING;
                    matData.RE_Shear = smxMaterial.RE_SHEAR;
                    matData.RE_AxTens = smxMaterial.RE_AXTENS;
                    matData.RE_TrTens = smxMaterial.RE_TRTENS;
                    matData.RE_AxCompr = smxMaterial.RE_AXCOMP;
                    matData.RE_TrCompr = smxMaterial.RE_TRCOMPR;
                    matData.GMean = smxMaterial.GMEAN;
                    break;
                case MaterialType.Composite:
                case MaterialType.User:
                    matData.E = smxMaterial.E;
                    matData.NU = smxMaterial.NU;
                    matData.Kirchoff = smxMaterial.KIRCHOFF;
                    matData.LX = smxMaterial.LX;
                    matData.RO = smxMaterial.RO;
                    matData.RE = smxMaterial.RE;
                    matData.CS = smxMaterial.CS;
                    matData.DumpCoef = smxMaterial.DAMPCOEF;
                    break;
            }
            // The label is written to the structure only after all of its data has been filled in,
            // so edits made to matData after this point would not be included.
            Import.Structure.Labels.Store(label);

            return label.Name;
        }

        private bool GetMappedRsaMaterialFor(Material smxMaterial, out string rsaMaterialLabelName)
        {
            SessionData sessionData = Import.SessionData;
            rsaMaterialLabelName = "";

            // The out value is reset to an empty string first, and on a miss it holds whatever
            // TryGetBySmx returns.
            return sessionData.MaterialsMap.TryGetBySmx(smxMaterial.Id, out rsaMaterialLabelName);
        }

        private void SetMappedRsaMaterialFor(Material smxMaterial, string rsaMaterialLabelName)
        {
            SessionData sessionData = Import.SessionData;

            sessionData.MaterialsMap.AddMap(smxMaterial.Id, rsaMaterialLabelName);
        }

        /// <summary>
        /// Matching uses the trimmed name because labels created here are stored under the trimmed
        /// name. Only labels whose data is material data of the same Robot type are considered,
        /// names are compared ignoring case, and the first match wins. On a miss the out value is
        /// null and false is returned.
        /// </summary>
        private bool FindRsaMaterialWhichMatchesSmxMaterial(Material smxMaterial, out string rsaMaterialLabelName)
        {
            string trimmedSmxMaterialName = TrimMaterialNameForRsa(smxMaterial.Name);
            IRobotMaterialType rsaWantedMaterialType = SmxMaterialType2Rsa(smxMaterial.MaterialType);

            IEnumerable<String> rsaMaterialsOfWantedType = RobotBaseUtil.RobotCollection2Enumerable<IRobotLabel>(Import.Structure.Labels.GetMany(IRobotLabelType.I_LT_MATERIAL))
                .Where(l => l.Data != null && l.Data is IRobotMaterialData && ((IRobotMaterialData)l.Data).Type == rsaWantedMaterialType)
                .Select(l => l.Name);

            rsaMaterialLabelName = rsaMaterialsOfWantedType.FirstOrDefault(m => String.Compare(m, trimmedSmxMaterialName, true) == 0);

            return rsaMaterialLabelName != null;
        }

        /// <summary>
        /// Composite has no case of its own and falls to default, so both Composite and User become
        /// I_MT_GENERIC.
        /// </summary>
        private IRobotMaterialType SmxMaterialType2Rsa(MaterialType smxMaterialType)
        {
            switch (smxMaterialType)
            {
                case MaterialType.Aluminium: return IRobotMaterialType.I_MT_ALUMINIUM;
                case MaterialType.RC: return IRobotMaterialType.I_MT_CONCRETE;
                case MaterialType.Steel: return IRobotMaterialType.I_MT_STEEL;
                case MaterialType.User:
                default: return IRobotMaterialType.I_MT_GENERIC;
            }
        }

        /// <summary>
        /// Generic maps back to Composite, so an SMX User material exported to Robot and read back
        /// returns as Composite; Robot types not listed become User.
        /// </summary>
        private MaterialType RsaMaterialType2Smx(IRobotMaterialType rsaMaterialType)
        {
            switch (rsaMaterialType)
            {
                case IRobotMaterialType.I_MT_ALUMINIUM: return MaterialType.Aluminium;
                case IRobotMaterialType.I_MT_GENERIC: return MaterialType.Composite;
                case IRobotMaterialType.I_MT_CONCRETE: return MaterialType.RC;
                case IRobotMaterialType.I_MT_STEEL: return MaterialType.Steel;
                default: return MaterialType.User;
            }
        }

        /// <summary>
        /// Names of 61 characters or fewer pass through unchanged. Longer ones keep (61 - 3) / 2 =
        /// 29 characters from each end joined by "___", giving exactly 29 + 3 + 29 = 61; for
        /// example, a 100-character name keeps characters 0–28 and 71–99.
        /// </summary>
        private static string TrimMaterialNameForRsa(string materialName)
        {
            const int robotMaxMaterialNameLength = 61;
            int incomingNameLength = materialName.Length;

            if (incomingNameLength <= robotMaxMaterialNameLength)
                return materialName;

            string glue = "___";
            int keepCharsCount = (robotMaxMaterialNameLength - glue.Length) / 2;

            return materialName.Substring(0, keepCharsCount) + glue + materialName.Substring(incomingNameLength - keepCharsCount, keepCharsCount);
        }


        /// <summary>
        /// Copies the same per-type property groups as CreateNewMaterial, but in the reverse
        /// direction; the type is converted first because it selects the branch, and the SMX Id is
        /// not set here.
        /// </summary>
        internal Material CreateSmxMaterial(IRobotLabel rsaMaterialLabel)
        {
            Material material = new Material();
            RobotMaterialData materialData = ((RobotMaterialData)(rsaMaterialLabel.Data));
            material.MaterialType = RsaMaterialType2Smx(materialData.Type);
            material.Name = materialData.Name;
            switch (material.MaterialType)
            {
                case MaterialType.Aluminium: //specials required for aluminum alloys
                    material.E = materialData.E;
                    material.NU = materialData.NU;
                    material.KIRCHOFF = materialData.Kirchoff;
                    material.LX = materialData.LX;
                    material.RO = materialData.RO;
                    material.RE = materialData.RE;
                    material.DAMPCOEF = materialData.DumpCoef;
                    break;
                case MaterialType.Steel:
                    material.E = materialData.E;
                    material.NU = materialData.NU;
                    material.KIRCHOFF = materialData.Kirchoff;
                    material.LX = materialData.LX;
                    material.RO = materialData.RO;
                    material.RE = materialData.RE;
                    material.RT = materialData.RT;
                    material.CS = materialData.CS;
                    material.DAMPCOEF = materialData.DumpCoef;
                    break;
                case MaterialType.RC:
                    material.E = materialData.E;
                    material.NU = materialData.NU;
                    material.KIRCHOFF = materialData.Kirchoff;
                    material.LX = materialData.LX;
                    material.RO = materialData.RO;
                    material.RE = materialData.RE;
                    material.RT = materialData.RT;
                    material.CS = materialData.CS;
                    material.DAMPCOEF = materialData.DumpCoef;
                    material.RE_BENDING = materialData.RE_Bending;
                    material.RE_SHEAR = materialData.RE_Shear;
                    material.RE_AXTENS = materialData.RE_AxTens;
                    material.RE_TRTENS = materialData.RE_TrTens;
                    material.RE_AXCOMP = materialData.RE_AxCompr;
                    material.RE_TRCOMPR = materialData.RE_TrCompr;
                    material.GMEAN = materialData.GMean;
                    break;
                case MaterialType.Composite:
                case MaterialType.User:
                    material.E = materialData.E;
                    material.NU = materialData.NU;
                    material.KIRCHOFF = materialData.Kirchoff;
                    material.LX = materialData.LX;
                    material.RO = materialData.RO;
                    material.RE = materialData.RE;
                    material.CS = materialData.CS;
                    material.DAMPCOEF = materialData.DumpCoef;
                    break;
            }
            return material;
        }

        /// <summary>
        /// Returns the SMX material id for a Robot label, or -1 when the label name is empty,
        /// meaning the element has no material.
        /// </summary>
        internal int EnsureSmxMaterial(IRobotLabel rsaMaterialLabel)
        {
            if (rsaMaterialLabel.Name == "")
                return -1; //no material asigned

            SessionData sessionData = Export.SessionData;
            Model smxModel = Export.SmxOutput;

            int smxMaterialId;
            // The lookup key is the Robot label name, so two labels with the same name share one
            // SMX material.
            if (sessionData.MaterialsMap.TryGetByRsa(rsaMaterialLabel.Name, out smxMaterialId) == false)
            {
                Material material = CreateSmxMaterial(rsaMaterialLabel);
                smxModel.Data.Materials.Add(material);
                // The id is read after the material has been added to the model, and that id is
                // what gets mapped and returned.
                sessionData.MaterialsMap.AddMap(material.Id, rsaMaterialLabel.Name);
                smxMaterialId = material.Id;
            }

            return smxMaterialId;
        }

    }
}
