/*
 * Static helpers for Grasshopper components: fixed notice texts, enum names turned into parameter
 * hints and named integer values, and file-path resolution against the saved Grasshopper document.
 */
using System;
using System.IO;

namespace ZenviNia.GH
{
    public static class ggGHBasic
    {
        internal static string NotImplementedMsg()
        { return "XXX Feature not implemented. Please contact support@plugin-vendor.example"; }
        internal static string NewFeatureMsg()
        { return "XXX New Feature. Please contact support@plugin-vendor.example if experiencing unexcepected behaviour"; }
        internal static string summarizeEnum(string [] enumStrings)
        {
            // For {"A","B","C"} this gives "(0=A 1=B 2=C)". An empty array throws
            // IndexOutOfRangeException here.
            string ss = "(0=" + enumStrings[0];
            for (int i = 1; i < enumStrings.Length; i++)
                ss += " " + i.ToString() + "=" + enumStrings[i];
            return ss + ")";
        }
        internal static void setIntParameterWithEnum(Grasshopper.Kernel.Parameters.Param_Integer p, string [] enumStrings, bool addValueListExtract)
        {
            setIntParameterWithEnum(p, enumStrings);
            if (addValueListExtract)
            {

            }
        }
        internal static void setIntParameterWithEnum(Grasshopper.Kernel.Parameters.Param_Integer p, string [] enumStrings)
        {
            // Name i is given integer value i, the same position-as-value convention the picker
            // controls use.
            for (int i = 0; i < enumStrings.Length; i++)
                p.AddNamedValue(enumStrings[i], i);
        }
        /// <summary>The value named at this position of such a list (its names in Enum.GetNames order); throws outside it.</summary>
        internal static T enumAtPosition<T>(int position) { return (T)Enum.GetValues(typeof(T)).GetValue(position); }

        internal static string filePathInfo(string extension)
        { return "Provide direct FilePath (with extension " + extension + ") or folder directory OR just provide Name to save to Grasshopper File Directory."; }
        internal static string filePathExtensionRequirement(string extension)
        { return "FilePath to have extension(" + extension + ")"; }
        internal static bool checkPathExtension(string Filepath, string extension, bool checkIfExists)
        {
            bool rc = false;
            // The comparison ignores case and matches against Path.GetExtension, which includes
            // the dot. So ".xml" matches "C:\p\out.XML", but "xml" does not.
            rc = string.Compare(extension, Path.GetExtension(Filepath), true) == 0;
            if(rc & checkIfExists)
            {
                // A path counts as existing if it is either a directory or a file.
                rc = Directory.Exists(Filepath);
                if(!rc)
                    rc = File.Exists(Filepath);
            }
            return rc;
        }
        /// <summary>
        /// Fills in a path from the document's location. With doc "C:\p\model.gh" and extension
        /// ".xml", an empty path gives "C:\p\model.xml" and a bare "out.xml" gives "C:\p\out.xml".
        /// A path that includes a folder is kept as given. Both fallbacks throw while the document
        /// has never been saved.
        /// </summary>
        internal static string filePathWithGhDefault(string path, Grasshopper.Kernel.GH_Document doc, string extension, bool forceExtension)
        {
            string docPath = doc.FilePath;
            if(string.IsNullOrEmpty(path))
            {
                if (string.IsNullOrEmpty(docPath))
                    throw new System.Exception("GH Document not saved, please do so or define file path");
                path = Path.Combine(Path.GetDirectoryName(docPath), Path.GetFileNameWithoutExtension(docPath) + extension);
            }
            else
            {
                string sDir = Path.GetDirectoryName(path);
                if (string.IsNullOrEmpty(sDir))
                {
                    if (string.IsNullOrEmpty(docPath))
                        throw new System.Exception("GH Document not saved, please do so or define file path");
                    path = Path.Combine(Path.GetDirectoryName(docPath), path);
                }
            }
            // The check lowercases the path only, so "out" becomes "out.xml", while "out.XML" is
            // left unchanged.
            if (forceExtension && !path.ToLower().EndsWith(extension))
                path += extension;
            return path;
        }
    }
}
