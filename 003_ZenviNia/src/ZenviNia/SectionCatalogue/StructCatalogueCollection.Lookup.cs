/*
 * Builds and queries an in-memory catalogue of structural section profiles, grouped by region
 * title in catalogueCollections. LoadCatalogueDirectory reads IFC library files and then 3dm
 * drawings from one folder (by default the roaming profile folder). Each file becomes a
 * StructRegCollection holding named StructPropCollection groups of StructBaseProperties. The
 * lookup methods normalise a region name or profile title and search those collections.
 * FindRegCollection, LookupProperties and LookupNameInRegion call fillCatalogueCollection first
 * when the dictionary is still null. FindProperties splits a title into a category and delegates
 * to LookupProperties, while PopulateMenu and WriteLibraryFiles walk Regions to build menu items
 * or write one IFC file per region.
 */
using System.Linq;

namespace ZenviNia.SectionCatalogue
{
    public partial class StructCatalogueCollection
    {
        /// <summary>
        /// Static, so the default catalogue folder can be resolved without an instance;
        /// LoadCatalogueDirectory falls back to it when given a null or empty path.
        /// </summary>
        public static string getUserProfDir()
        {
            // Profile catalogues live under the roaming application data folder in
            // ZenviNia\Profiles.
            string pstrDirectory = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ZenviNia", "Profiles");
            return pstrDirectory;
        }
        /// <summary>
        /// Returns false only when the folder does not exist, and true otherwise, even if no file
        /// yields a profile. IFC files are handled first, each inside its own try block. Then 3dm
        /// files are read, and only those that produce at least one group are stored.
        /// </summary>
        internal bool LoadCatalogueDirectory(string pstrDirectory)
        {
            string strDir = string.IsNullOrEmpty(pstrDirectory) ? StructCatalogueCollection.getUserProfDir() : pstrDirectory;
            if (!System.IO.Directory.Exists(strDir))
            {
                return false;
            }
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(strDir);
            // GetFiles with only a pattern matches the top folder alone, so subfolders are not
            // scanned.
            System.IO.FileInfo[] ifcFiles = dirInfo.GetFiles("*.ifc");
            foreach (System.IO.FileInfo cvFile in ifcFiles)
            {
                string strFileName = System.IO.Path.Combine(strDir, cvFile.Name);
                // The file title is the default region and category for the flat profile scan
                // further down.
                string strFileTitle = System.IO.Path.GetFileNameWithoutExtension(cvFile.Name);
                try
                {
                    ZenviNia.Ifc.DatabaseIfc db = new ZenviNia.Ifc.DatabaseIfc(strFileName);
                    // When the file's context is not a project library, library stays null,
                    // matProfileSets stays empty and the structured pass below is skipped.
                    ZenviNia.Ifc.IfcProjectLibrary library = db.Context as ZenviNia.Ifc.IfcProjectLibrary;
                    StructRegCollection newCat = null;
                    string strLibraryAlias = cvFile.Name;
                    bool blnDone = false;
                    System.Collections.Generic.List<ZenviNia.Ifc.IfcElementType> matProfileSets = new System.Collections.Generic.List<ZenviNia.Ifc.IfcElementType>();
                    if (library != null)
                    {
                        // This list is only used to test whether the library declares any element
                        // types at all.
                        matProfileSets.AddRange(library.Declares.SelectMany(x => x.RelatedDefinitions).OfType<ZenviNia.Ifc.IfcElementType>());
                    }
                    if (matProfileSets.Count > 0)
                    {
                        newCat = new StructRegCollection(library.Name);
                        // The region is keyed by the library name and replaces any region already
                        // stored under that title.
                        catalogueCollections[newCat.mStrTitle] = newCat;
                        foreach (ZenviNia.Ifc.IfcRelDeclares declared in library.Declares)
                        {
                            foreach (ZenviNia.Ifc.IfcElementType set in declared.RelatedDefinitions.OfType<ZenviNia.Ifc.IfcElementType>())
                            {
                                // A type that nests other types becomes a group named after the
                                // outer type. Each nested type with a material profile adds one
                                // property to that group.
                                if (set.IsNestedBy.Count() > 0)
                                {
                                    foreach (ZenviNia.Ifc.IfcRelNests nt in set.IsNestedBy)
                                    {
                                        // The group is looked up again for every nest, so several
                                        // nests of the same type fill one group.
                                        StructPropCollection fm = newCat.findCatProfile(set.Name);
                                        if (fm == null)
                                        {
                                            fm = new StructPropCollection(set.Name, "");
                                            newCat.addProfileSet(fm);
                                        }
                                        foreach (ZenviNia.Ifc.IfcElementType et in nt.RelatedObjects.OfType<ZenviNia.Ifc.IfcElementType>())
                                        {
                                            ZenviNia.Ifc.IfcMaterialProfile matProfile = et.MaterialSelect as ZenviNia.Ifc.IfcMaterialProfile;
                                            if (matProfile != null)
                                            {
                                                // Set as soon as a material profile is found, even
                                                // if create returns null, which is enough to skip
                                                // the flat scan for this file.
                                                blnDone = true;
                                                ZenviNia.Ifc.IfcProfileDef ifcProfile = matProfile.Profile;
                                                ZenviNia.Structure.Props.StructBaseProperties prop = ZenviNia.Structure.Props.StructBaseProperties.create(ifcProfile);
                                                if (prop != null)
                                                {
                                                    prop.mIsCatalogue = true;
                                                    fm.addProperty(prop);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Types without nesting are filed into a single group named
                                    // after the library itself.
                                    ZenviNia.Ifc.IfcMaterialProfile matProfile = set.MaterialSelect as ZenviNia.Ifc.IfcMaterialProfile;
                                    if (matProfile != null)
                                    {
                                        blnDone = true;
                                        ZenviNia.Ifc.IfcProfileDef ifcProfile = matProfile.Profile;
                                        ZenviNia.Structure.Props.StructBaseProperties prop = ZenviNia.Structure.Props.StructBaseProperties.create(ifcProfile);
                                        if (prop != null)
                                        {
                                            StructPropCollection fm = newCat.findCatProfile(library.Name);
                                            if (fm == null)
                                            {
                                                fm = new StructPropCollection(library.Name, "");
                                                newCat.addProfileSet(fm);
                                            }
                                            prop.mIsCatalogue = true;
                                            fm.addProperty(prop);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    // If the structured pass produced nothing, every IfcProfileDef in the file is
                    // filed instead. Example: "Foo.ifc" with no library, holding a profile without
                    // external references, files that profile under region "Foo", category "Foo".
                    if (blnDone)
                        continue;
                    System.Collections.Generic.List<ZenviNia.Ifc.IfcProfileDef> profDefs = db.OfType<ZenviNia.Ifc.IfcProfileDef>().ToList();
                    foreach (ZenviNia.Ifc.IfcProfileDef prof in profDefs)
                    {
                        strLibraryAlias = strFileTitle;
                        string strCategory = strFileTitle;
                        // The first external reference supplies the region name. A classification
                        // reference's Sort becomes the category; any other reference contributes
                        // the name of its own first external reference.
                        if (prof.HasExternalReference.Count > 0)
                        {
                            var reference = prof.HasExternalReference.First().RelatingReference;
                            if (reference != null)
                            {
                                strLibraryAlias = reference.Name;
                                if (reference is ZenviNia.Ifc.IfcClassificationReference)
                                {
                                    strCategory = ((ZenviNia.Ifc.IfcClassificationReference)reference).Sort;
                                }
                                else if (reference.HasExternalReference.Count > 0)
                                {
                                    var reference2 = reference.HasExternalReference.First().RelatingReference;
                                    if (reference2 != null)
                                        strCategory = reference2.Name;
                                }
                            }
                        }
                        // An existing region with the same alias is reused, so profiles from
                        // several files can merge into one region.
                        if (!catalogueCollections.TryGetValue(strLibraryAlias, out newCat))
                        {
                            newCat = new StructRegCollection(strLibraryAlias);
                            catalogueCollections[strLibraryAlias] = newCat;
                        }
                        StructPropCollection catCollection = newCat.findCatProfile(strCategory);
                        if (catCollection == null)
                        {
                            catCollection = new StructPropCollection(strCategory, "");
                            // The new group is written straight into profileList under
                            // strCategory, the same key findCatProfile is asked for above.
                            newCat.profileList[strCategory] = catCollection;
                        }
                        ZenviNia.Structure.Props.StructBaseProperties newProf = ZenviNia.Structure.Props.StructBaseProperties.create(prof);
                        if (newProf != null)
                        {
                            newProf.mIsCatalogue = true;
                            catCollection.addProperty(newProf);
                        }
                    }
                }
                catch (System.Exception)
                {
                    continue;
                }
            }
            // The second pass reuses the same array variable for 3dm files.
            ifcFiles = dirInfo.GetFiles("*.3dm");
            foreach (System.IO.FileInfo theFileInfo in ifcFiles)
            {
                // Drops the last four characters, the ".3dm" extension, so "Region.3dm" gives
                // region "Region".
                string strRegionName = theFileInfo.Name.Substring(0, theFileInfo.Name.Length - 4);
                string strFileName = System.IO.Path.Combine(strDir, theFileInfo.Name);
                Rhino.FileIO.File3dm db = Rhino.FileIO.File3dm.Read(strFileName);
                // UnitScale gives the factor from the model's units to metres; a millimetre model
                // gives 0.001. The scale is uniform about the world origin.
                double dblScale = Rhino.RhinoMath.UnitScale(db.Settings.ModelUnitSystem, Rhino.UnitSystem.Meters);
                Rhino.Geometry.Transform unitScaleTransform = Rhino.Geometry.Transform.Scale(Rhino.Geometry.Plane.WorldXY, dblScale, dblScale, dblScale);
                // A fresh region for each file; it is stored at the end only if it received
                // groups, and it then replaces any entry with the same title.
                StructRegCollection newCat = new StructRegCollection(strRegionName);
                Rhino.Geometry.Plane plane = Rhino.Geometry.Plane.Unset;
                foreach (Rhino.FileIO.File3dmObject file3dmObject in db.Objects)
                {
                    // The object's layer name is the category. The group's title and description
                    // drop a " section profiles" suffix, so "UB section profiles" becomes "UB".
                    string strCategory = db.Layers[file3dmObject.Attributes.LayerIndex].Name;
                    StructPropCollection catCollection = newCat.findCatProfile(strCategory);
                    if (catCollection == null)
                    {
                        string strTitle = strCategory.Replace(" section profiles", "");
                        catCollection = new StructPropCollection(strTitle, strTitle);
                        newCat.addProfileSet(catCollection);
                    }
                    // Underscores become spaces and percent signs become hyphens: "UB_200%30"
                    // gives "UB 200-30".
                    string strProfileTitle = file3dmObject.Attributes.Name.Replace('_', ' ');
                    strProfileTitle = strProfileTitle.Replace('%', '-');
                    // Unnamed objects are reported and skipped, but the group for their layer has
                    // already been created.
                    if (strProfileTitle == "")
                    {
                        ggBasic.printMessage("Unnamed curve for profile category " + strCategory + " in file " + strRegionName + ", not added to catalogue");
                        continue;
                    }
                    Rhino.Geometry.Curve curveGeometry = file3dmObject.Geometry as Rhino.Geometry.Curve;
                    if (curveGeometry != null)
                    {
                        // The copy keeps the transforms below from changing the geometry held by
                        // the file object.
                        curveGeometry = curveGeometry.DuplicateCurve();
                        if (!curveGeometry.IsPlanar())
                        {
                            ggBasic.printMessage("Profile " + strProfileTitle + " is non planar profile in " + theFileInfo.Name + ", not added to catalogue");
                            continue;
                        }
                        // IsParallelTo returns 1 or -1 for a normal along world Z and 0 otherwise.
                        // A curve drawn in the XY plane is therefore re-expressed in the YZ plane,
                        // which is the section plane these profiles use.
                        if (curveGeometry.TryGetPlane(out plane))
                        {
                            if (plane.ZAxis.IsParallelTo(Rhino.Geometry.Vector3d.ZAxis) != 0)
                            {
                                curveGeometry.Transform(Rhino.Geometry.Transform.ChangeBasis(Rhino.Geometry.Plane.WorldYZ, Rhino.Geometry.Plane.WorldXY));
                            }
                        }
                        // The uniform scale about the origin commutes with the basis change, so
                        // scaling after it here and before it in the brep branch gives the same
                        // result.
                        curveGeometry.Transform(unitScaleTransform);
                        ZenviNia.Structure.Props.StructUserCurveProperties newProf = new ZenviNia.Structure.Props.StructUserCurveProperties(strProfileTitle, new System.Collections.Generic.List<Rhino.Geometry.Curve>(new Rhino.Geometry.Curve[] { curveGeometry }));
                        if (newProf != null)
                        {
                            catCollection.addProperty(newProf);
                        }
                        // Skips the brep test; geometry that is neither a curve nor a brep adds
                        // nothing.
                        continue;
                    }

                    Rhino.Geometry.Brep brepGeometry = file3dmObject.Geometry as Rhino.Geometry.Brep;
                    if (brepGeometry != null)
                    {
                        brepGeometry = brepGeometry.DuplicateBrep();
                        brepGeometry.Transform(unitScaleTransform);
                        // The brep's border curves become the profile. The first border decides
                        // planarity and orientation, and all borders are then rotated together.
                        var curves = ZenviNia.GGRhino.GGRhino.duplicateBrepBorders(brepGeometry);
                        if (curves != null)
                        {
                            Rhino.Geometry.Curve complianceCurve = curves[0];
                            if (!complianceCurve.IsPlanar())
                            {
                                ggBasic.printMessage("Profile " + strProfileTitle + " is non planar profile in " + theFileInfo.Name + ", not added to catalogue");
                                continue;
                            }
                            if (complianceCurve.TryGetPlane(out plane))
                            {
                                if (plane.ZAxis.IsParallelTo(Rhino.Geometry.Vector3d.ZAxis) != 0)
                                {
                                    for (int j = 0; j < curves.Count; j++)
                                        curves[j].Transform(Rhino.Geometry.Transform.ChangeBasis(Rhino.Geometry.Plane.WorldYZ, Rhino.Geometry.Plane.WorldXY));
                                }
                            }
                            ZenviNia.Structure.Props.StructUserCurveProperties newProf = new ZenviNia.Structure.Props.StructUserCurveProperties(strProfileTitle, curves);
                            if (newProf != null)
                            {
                                catCollection.addProperty(newProf);
                            }
                        }
                        continue;
                    }
                }
                if (newCat.profileList.Count > 0)
                    catalogueCollections[newCat.mStrTitle] = newCat;
            }
            return true;
        }
        /// <summary>
        /// Returns null for a null or empty name or for an unknown region. A name ending
        /// "_asic_imperial_sections" is mapped to the "_ASIC_Imperial" key first.
        /// </summary>
        internal StructRegCollection FindRegCollection(string strRegion)
        {
            if (string.IsNullOrEmpty(strRegion))
                return null;
            string strName = strRegion.Replace("_asic_imperial_sections", "_ASIC_Imperial");
            if (catalogueCollections == null)
                fillCatalogueCollection();
            StructRegCollection ret = null;
            if (catalogueCollections.TryGetValue(strName, out ret))
                return ret;
            return null;
        }
        internal System.Collections.Generic.List<ZenviNia.Structure.Props.StructBaseProperties> FindPropertiesByPattern(string strRegion, string regex)
        {
            // The wildcard text is turned into a regular expression by ggBasic.RegexPattern and
            // matched case-insensitively.
            string strWildCard = ggBasic.RegexPattern(regex);
            System.Text.RegularExpressions.Regex pattern = new System.Text.RegularExpressions.Regex(strWildCard, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Collections.Generic.List<ZenviNia.Structure.Props.StructBaseProperties> ret = new System.Collections.Generic.List<ZenviNia.Structure.Props.StructBaseProperties>();
            // An empty region searches every catalogue and concatenates the matches; a named
            // region that is not loaded throws instead of returning an empty list.
            if (string.IsNullOrEmpty(strRegion))
            {
                foreach (StructRegCollection catReg in catalogueCollections.Values)
                    ret.AddRange(catReg.findCatProfileRegEx(pattern));
                return ret;
            }
            StructRegCollection catReg2;
            if (!catalogueCollections.TryGetValue(strRegion, out catReg2))
                throw new System.Exception("Catalogue not found: " + strRegion);
            ret.AddRange(catReg2.findCatProfileRegEx(pattern));
            return ret;
        }
        /// <summary>
        /// Normalises a section title, derives a category from it and asks LookupProperties.
        /// Several fallback names are tried before returning null, and exceptions raised during the
        /// lookups are swallowed.
        /// </summary>
        internal ZenviNia.Structure.Props.StructBaseProperties FindProperties(string title)
        {
            if (title == "")
                return null;
            // Titles shorter than two characters are rejected, which also keeps the strTitle[1]
            // and index-1 reads below in range.
            if (title.Length < 2)
                return null;
            string strTitle = title;
            // Rewrites a few title shapes. "45DEG" becomes "DEG45", and "U203" becomes "UKP203".
            // "210-40" becomes "210_115_5.-40_HD", because Substring(3) keeps the hyphen.
            if (strTitle.EndsWith("DEG"))
                strTitle = "DEG" + strTitle.Substring(0, strTitle.Length - 3);
            else if (strTitle.EndsWith("DEG/M"))
                strTitle = "DEG/M" + strTitle.Substring(0, strTitle.Length - 5);
            else if (strTitle.EndsWith("DEG/M"))
                strTitle = "DEG/M" + strTitle.Substring(0, strTitle.Length - 5);
            else if (strTitle[0] == 'U' && char.IsDigit(strTitle[1]))
                strTitle = "UKP" + strTitle.Substring(1);
            else if (strTitle.StartsWith("210-"))
                strTitle = "210_115_5." + strTitle.Substring(3) + "_HD";
            else if (strTitle.StartsWith("180-"))
                strTitle = "210_115_5." + strTitle.Substring(3) + "_UB";
            else if (strTitle.StartsWith("152-"))
                strTitle = "210_115_5." + strTitle.Substring(3) + "_UC";
            // "STS" and "G50" prefixes name their own category. Otherwise any leading digits are
            // skipped, and the letters up to the next digit form the category: "150UB14" gives
            // "UB", and "UB150" gives "UB".
            string strCat = "";
            if (strTitle.StartsWith("STS"))
                strCat = "STS";
            else if (strTitle.StartsWith("G50"))
                strCat = "G50";
            else
            {
                int j = 0;
                if (char.IsDigit(strTitle[0]))
                { //Size
                    j = 1;
                    // The break stops at the end of the string, so a title made only of digits
                    // yields an empty category.
                    while (char.IsDigit(strTitle[j]))
                    {
                        ++j;
                        if (j == strTitle.Length)
                            break;
                    }
                }
                // now find start of section
                int k = j;
                for (; k < strTitle.Length; ++k)
                {
                    if (char.IsDigit(strTitle[k]))
                        break;
                }
                strCat = strTitle.Substring(j, k - j);
            }
            if (strTitle.StartsWith("ASIC"))
            {
                // "ASIC"-prefixed titles are first tried under the "ASIC" category and fall
                // through to the general search if not found.
                ZenviNia.Structure.Props.StructBaseProperties prof2 = this.LookupProperties("ASIC", strTitle);
                if (prof2 != null)
                    return prof2;
            }
            if (strTitle.StartsWith("AU"))
            {
                // "AU"-prefixed titles drop their first three characters and gain an "AU" suffix,
                // so "AU_100" is looked up as "100AU".
                ZenviNia.Structure.Props.StructBaseProperties prof2 = this.LookupProperties("AU", strTitle.Substring(3) + "AU");
                if (prof2 != null)
                    return prof2;
            }
            try
            {
                ZenviNia.Structure.Props.StructBaseProperties prof = this.LookupProperties(strCat, strTitle);
                if (prof != null)
                {
                    // The found profile's Title is reset to the caller's original text, so the
                    // normalised name is not shown.
                    prof.Title = title;
                    return prof;
                }
                // A single hard-coded alias retried through a recursive call.
                if (string.Compare(strTitle, "TS65X4.5LHR", true) == 0)
                    return FindProperties("TS65X4.5LHR10");
                if (strTitle.StartsWith("SPCH") || strTitle.StartsWith("UCL") || strTitle.StartsWith("CCH") || strTitle.StartsWith("CCS"))
                {
                    // For these prefixes the first two characters form the category and the rest
                    // is split on - / . or \. For example, "CCH100-5" is looked up as "H100CC5"
                    // under "XCC".
                    string strCat2 = strTitle.Substring(0, 2);
                    string[] parts = strTitle.Substring(2).Split("-/.\\".ToCharArray());
                    if (parts.Length == 2)
                    {
                        prof = this.LookupProperties("X" + strCat2, parts[0] + strCat2 + parts[1]);
                        if (prof != null)
                            return prof;
                    }
                }
                // Last attempt: the same title under the derived category with an "X" prefix.
                prof = this.LookupProperties("X" + strCat, strTitle);
                if (prof != null)
                    return prof;
            }
            catch (System.Exception)
            { }
            return null;
        }
        /// <summary>
        /// Searches every loaded catalogue for a category and title after remapping some category
        /// names. It then tries rewritten titles and builds parametric sections for known category
        /// names. Finally it repeats the search by name alone, with an empty category.
        /// </summary>
        internal ZenviNia.Structure.Props.StructBaseProperties LookupProperties(string strCat, string strTitle)
        {
            // SHS requests are redirected to CHS. A leading "SHS" is dropped ("SHS100x5" becomes
            // "CHS100x5"); otherwise the last three characters are dropped ("100x5SHS" becomes
            // "CHS100x5").
            if (strCat == "SHS")
                return LookupProperties("CHS", "CHS" + (strTitle.ToUpper().StartsWith("SHS") ? strTitle.Substring(3) : strTitle.Substring(0, strTitle.Length - 3)));
            // The "AS1163_" prefix is removed from both category and title, and a bare "AS1163"
            // category is spelled "AS/NZS1163".
            string strCat2 = strCat.Replace("AS1163_", "");
            if (strCat2 == "AS1163")
                strCat2 = "AS/NZS1163";
            string strTitle2 = strTitle.Replace("AS1163_", "");
            if (catalogueCollections == null)
            {
                fillCatalogueCollection();
            }
            // find in catalogue
            if (strCat2 == "AS/NZS1163")
            {
                // A title that splits on parentheses into exactly two non-empty pieces, such as
                // "250UB(300)", is searched under "AS/NZS3679" instead. Note that the split uses
                // the untouched strTitle.
                string[] parts = strTitle.Split("()".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                if (parts != null)
                {
                    if (parts.Length == 2)
                        strCat2 = "AS/NZS3679";
                    else
                        strCat2 = "AS/NZS1163";
                }
            }
            // Dictionary order decides which catalogue wins when several hold a match; the first
            // hit is flagged as a catalogue section.
            foreach (StructRegCollection theCatalogue in catalogueCollections.Values)
            {
                ZenviNia.Structure.Props.StructBaseProperties ret = theCatalogue.findCatProfile(strCat2, strTitle2);
                if (ret != null)
                {
                    ret.mIsCatalogue = true;
                    return ret;
                }
            }
            // Retries with a lower-cased title. At most one suffix from each of the two chains
            // below is rewritten, and the second chain covers the ".5" endings. The result is
            // searched in upper case, and a hit takes the unrewritten title.
            if (string.Compare(strCat2, "AS/NZS1163", true) == 0)
            {
                string newTitle = strTitle2.ToLower();
                if (newTitle.EndsWith("_1_1_1"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 5) + "_1_1";
                else if (newTitle.EndsWith("_0_9_1_1"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 6) + "_0_9_1";
                else if (newTitle.EndsWith("_0_9_1"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 4) + "_1";
                else if (newTitle.EndsWith("_0_9_0_9"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 6) + "_0_9";
                else if (newTitle.EndsWith("_0_8_0_8"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 5) + "_0_8";
                else if (newTitle.EndsWith("_0_5_0_5"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 3) + "_5";
                else if (newTitle.EndsWith("_0_4_0_4"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 5) + "_4";

                if (newTitle.EndsWith("_1_1_1.5"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 4) + "_1_1";
                else if (newTitle.EndsWith("_0_9_1_1.5"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 4) + "_0_9_1";
                else if (newTitle.EndsWith("_0_9_1.5"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 4) + "_1";
                else if (newTitle.EndsWith("_0_9_0_9.5"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 4) + "_0_9";
                else if (newTitle.EndsWith("_0_8_0_8.5"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 4) + "_0_8";
                else if (newTitle.EndsWith("_0_5_0_5.5"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 4) + "_5";
                else if (newTitle.EndsWith("_0_4_0_4.5"))
                    newTitle = newTitle.Substring(0, newTitle.Length - 4) + "_4";

                foreach (StructRegCollection theCatalogue in catalogueCollections.Values)
                {
                    ZenviNia.Structure.Props.StructBaseProperties ret = theCatalogue.findCatProfile(strCat2, newTitle.ToUpper());
                    if (ret != null)
                    {
                        ret.mIsCatalogue = true;
                        ret.Title = strTitle;
                        return ret;
                    }
                }
            }
            // Parametric fallbacks test the original strCat, not the remapped strCat2, ignoring
            // case. These RHS and SHS names build a rectangular hollow section from the title and
            // never fall through.
            if (string.Compare(strCat, "RHS", true) == 0 || string.Compare(strCat, "AS/NZS_RHS", true) == 0 || string.Compare(strCat, "700_RHS", true) == 0 ||
                string.Compare(strCat, "350RHS", true) == 0 || string.Compare(strCat, "AS1163", true) == 0 || string.Compare(strCat, "AS/NZS1163", true) == 0 || string.Compare(strCat, "AS/NZS 1163", true) == 0)
            {
                ZenviNia.Structure.Props.StructRHSProperties sec = new ZenviNia.Structure.Props.StructRHSProperties(strTitle);
                sec.mIsCatalogue = true;
                sec.Title = strTitle;
                return sec;
            }
            else if (string.Compare(strCat, "SHS", true) == 0 || string.Compare(strCat, "G50_SHS", true) == 0 || string.Compare(strCat, "HOLLOW_SECTIONS", true) == 0 || string.Compare(strCat, "Australian_SHS", true) == 0 || string.Compare(strCat, "British_HSS_EN10210", true) == 0 || string.Compare(strCat, "SQUARE_HOLLOW_SECTIONS", true) == 0)
            {
                ZenviNia.Structure.Props.StructRHSProperties sec = new ZenviNia.Structure.Props.StructRHSProperties(strTitle);
                sec.mIsCatalogue = true;
                sec.Title = strTitle;
                return sec;
            }
            // The circular hollow names try to parse the title; a null from TryParse falls through
            // to the remaining checks.
            if (string.Compare(strTitle, strCat, true) != 0 && string.Compare(strCat, "CHS", true) == 0 || string.Compare(strCat, "G50_Tube", true) == 0 || string.Compare(strCat, "Circular_Hollow_Sections", true) == 0 || string.Compare(strCat, "Hollow_Circular", true) == 0)
            {
                ZenviNia.Structure.Props.StructCHSProperties sec = ZenviNia.Structure.Props.StructCHSProperties.TryParse(strTitle);
                if (sec != null)
                {
                    sec.mIsCatalogue = true;
                    sec.Title = strTitle;
                    return sec;
                }
            }
            // "ASIC_Codes" always yields an angle section built from the title.
            if (string.Compare(strCat, "ASIC_Codes", true) == 0)
            {
                ZenviNia.Structure.Props.StructAngleProperties sec = new ZenviNia.Structure.Props.StructAngleProperties(strTitle);
                sec.mIsCatalogue = true;
                sec.Title = strTitle;
                return sec;
            }
            // Moves a leading three-character "DEG" back to the end ("DEG45" becomes "45DEG") and
            // searches with no category.
            if (string.Compare(strCat, "DEG_Code", true) == 0)
                return LookupProperties("", strTitle.Substring(3) + "DEG");
            // Lastly, name match only
            if (!string.IsNullOrEmpty(strCat))
                return LookupProperties("", strTitle);
            // An empty category never recurses again, so the name-only search adds at most one
            // extra level of recursion.
            return null;
        }
        /// <summary>
        /// Returns the material name reported by the chosen catalogue, or "" when the region is
        /// None, the section is null, the region is not loaded or nothing matches. Region.All
        /// returns the first non-empty answer from any catalogue.
        /// </summary>
        internal string LookupNameInRegion(ZenviNia.Structure.Props.StructIProperties section, double thkFlange, StructCatalogueCollection.Region mRegion)
        {
            if (mRegion == StructCatalogueCollection.Region.None)
                return "";
            if (section == null)
                return "";
            if (catalogueCollections == null)
                fillCatalogueCollection();
            if (mRegion == StructCatalogueCollection.Region.All)
            {
                foreach (StructRegCollection theCatalogue in catalogueCollections.Values)
                {
                    string strMaterial = theCatalogue.getSteelMaterial(section, thkFlange);
                    if (strMaterial != "")
                        return strMaterial;
                }
                return "";
            }
            // The enum name is used as the dictionary key, so each enum member must match a loaded
            // region title exactly.
            string strRegionKey = mRegion.ToString().Replace("_imperial", "_Imperial");
            StructRegCollection catalogueCollection = null;
            if (!catalogueCollections.TryGetValue(strRegionKey, out catalogueCollection))
                return "";
            string strMat = catalogueCollection.getSteelMaterial(section, thkFlange);
            if (strMat == "")
                return "";
            return strMat;
        }
        /// <summary>
        /// Adds one item per region to the drop-down in a single AddRange, all wired to the same
        /// click handler through getItem.
        /// </summary>
        internal void PopulateMenu(System.Windows.Forms.ToolStripMenuItem add, System.EventHandler btnClicked)
        {
            System.Collections.Generic.List<System.Windows.Forms.ToolStripMenuItem> items = new System.Collections.Generic.List<System.Windows.Forms.ToolStripMenuItem>();
            System.Collections.Generic.List<StructRegCollection> regions = this.Regions.Values.ToList();
            foreach (StructRegCollection theCatalogue in regions)
            {
                items.Add(theCatalogue.getItem(btnClicked));
            }

            add.DropDownItems.AddRange(items.ToArray());
        }
        internal void WriteLibraryFiles(string directory)
        {
            foreach (StructRegCollection theCatalogue in this.Regions.Values)
            {
                ZenviNia.Ifc.DatabaseIfc db = new ZenviNia.Ifc.DatabaseIfc(false, ZenviNia.Ifc.ModelView.Ifc4NotAssigned);
                // A region titled "AISC", in any case, is written in inches and passes factor 25.4
                // to addToProject. Every other region uses millimetres with factor 1.
                ZenviNia.Ifc.IfcUnitAssignment.Length lengthUnit = string.Compare("AISC", theCatalogue.mStrTitle, true) == 0 ? ZenviNia.Ifc.IfcUnitAssignment.Length.Inch : ZenviNia.Ifc.IfcUnitAssignment.Length.Millimetre;
                ZenviNia.Ifc.IfcProjectLibrary library = new ZenviNia.Ifc.IfcProjectLibrary(db, theCatalogue.mStrTitle, lengthUnit);
                theCatalogue.addToProject(library, lengthUnit == ZenviNia.Ifc.IfcUnitAssignment.Length.Inch ? 25.4 : 1);
                // Each region gets its own fresh IFC4 database and a file named after its title.
                db.WriteFile(System.IO.Path.Combine(directory, theCatalogue.mStrTitle + ".ifc"));
            }
        }
        /// <summary>
        /// All and None are handled specially by LookupNameInRegion. The other member names double
        /// as catalogueCollections keys through ToString.
        /// </summary>
        public enum Region : int
        {
            All = 0,
            None = 1,
            ASIC_Imperial = 2,
            ASIC_Metric = 3,
            British = 4,
            EuroProfile = 5,
            Ruggan = 6,
            Finland = 7,
        }
    }
}
