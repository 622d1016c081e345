/*
 * Works out which Karamba release is installed and maps it to a KarambaReference for the export
 * and import components. Detection runs once per process: detectKaramba sets mCheckedVersion at
 * its start and caches its result in mKarambaVersion, which CheckKaramba and getKarambaVersion
 * return from then on. It tries, in order, loaded assemblies carrying Karamba's Guid attribute,
 * loaded .gha assemblies whose product is Karamba3D, the version of a Rhino plug-in looked up by
 * id, and a Karamba.gha file in fixed folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using Rhino;
using Grasshopper.Kernel;
using Grasshopper;
using Ifc = ZenviNia.Ifc;
using ggic = ZenviNia.Structure;
using ZenviNia.GH;

namespace ZenviNia {
  internal static class ggKarambaDetect {
    /// <summary>
    /// Only v2_3_0, v2_2_0, v2_1_0 and v1_1_5 are accepted, and these clear log so callers can
    /// treat any text as an error. Other versions, such as v2_0_0 or v1_1_0, give None with an
    /// incompatible-version message. For NONE the message is put before the incoming log, which
    /// holds the search details only on the call that ran detection.
    /// </summary>
    internal static KarambaReference CheckKaramba(ref string log) {
      if (!mCheckedVersion)
        mKarambaVersion = detectKaramba(ref log);
      if (mKarambaVersion == KarambaVersion.NONE) {
        log = "v" + ggAssemblyInfo.Version + " Can't locate Karamba Installation, please install or contact support@plugin-vendor.example " + log;
        return KarambaReference.None;
      } else if (mKarambaVersion == KarambaVersion.v2_3_0) {
        log = "";
        return KarambaReference.Latest;
      } else if (mKarambaVersion == KarambaVersion.v2_2_0) {
        log = "";
        return KarambaReference.Penultimate;
      } else if (mKarambaVersion == KarambaVersion.v2_1_0) {
        log = "";
        return KarambaReference.Antepenultimate;
      } else if (mKarambaVersion == KarambaVersion.v1_1_5) {
        log = "";
        return KarambaReference.Preantepenultimate;
      } else {
        log = "Incompatible Karamba Installed " + mKarambaVersion.ToString() + ", please contact support@plugin-vendor.example";
        return KarambaReference.None;
      }
    }

    internal static KarambaVersion getKarambaVersion(ref string log) {
      if (!mCheckedVersion)
        mKarambaVersion = detectKaramba(ref log);
      return mKarambaVersion;
    }
    private static bool mCheckedVersion = false;
    private static KarambaVersion mKarambaVersion = KarambaVersion.NONE;

    private static KarambaVersion detectKaramba(ref string log) {
      try {
        // Set before the search, so a failed or throwing search is not repeated.
        mCheckedVersion = true;
        string strVersion = "";
        Guid karamba_guid = new Guid("bc862cda-098e-4d35-b817-d7a4f8ff0e3d");

        // The first pass compares each assembly's GuidAttribute with Karamba's id. Errors on one
        // assembly are swallowed so the loop moves on, and an exception while reading the version
        // is logged before the search continues.
        System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach (var asm in assemblies) {
          try {
            var gas = asm.GetCustomAttributes(typeof(GuidAttribute), true);
            if (gas != null && gas.Length > 0) {
              GuidAttribute ga = gas[0] as GuidAttribute;
              if (ga != null) {
                try {
                  Guid gid = new Guid(ga.Value);
                  if (karamba_guid == gid) {
                    try {
                      KarambaVersion karambaVersion = getKarambaVersion(asm, ref strVersion);
                      log = "Sourcing Karamba version at " + asm.CodeBase + " " + strVersion;
                      return karambaVersion;
                    } catch (Exception e) {
                      log = "gha Exception " + asm.CodeBase + " " + e.Message;
                    }
                  }
                } catch {
                }
              }
            }
          } catch {
          }
        }
        foreach (var asm in assemblies) {
          try {
            // The second pass skips dynamic assemblies because they have no CodeBase, and it
            // compares the product name ignoring case.
            if (asm.IsDynamic)
              continue;
            if (asm.CodeBase.ToLower().EndsWith(".gha")) {
              var gas = asm.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
              if (gas != null && gas.Length > 0) {
                AssemblyProductAttribute ga = gas[0] as AssemblyProductAttribute;
                if (ga != null) {
                  if (string.Compare(ga.Product, "Karamba3D", true) == 0) {
                    KarambaVersion karambaVersion = getKarambaVersion(asm, ref strVersion);
                    if (karambaVersion == KarambaVersion.NONE)
                      log = "Sourcing Karamba version at " + asm.CodeBase + " " + strVersion;
                    return karambaVersion;
                  }
                }
              }
            }
          } catch {
          }
        }
        Rhino.PlugIns.PlugInInfo pluginInfo = Rhino.PlugIns.PlugIn.GetPlugInInfo(new Guid("06bb1e79-5456-47a1-ad6d-111118cd894b"));
        if (pluginInfo != null) {
          try {
            string strV = pluginInfo.Version;
            if (strV.EndsWith("."))
              strV = strV.Substring(0, strV.Length - 1);// not sure why but there is a fullstop at the end
            log = "Found Rhino plugin v" + strV;
            KarambaVersion ret = KarambaVersion.NONE;
            // Worked example: "2.3.0." loses its dot, becomes "v2_3_0" and parses directly. If
            // that fails, the string is cut before its second dot, so "3.1.2" is retried as
            // "v3_1". A string with fewer than two dots is retried whole.
            if (Enum.TryParse<KarambaVersion>("v" + strV.Replace('.', '_'), out ret))
              return ret;
            int n = strV.IndexOf('.');
            if (n > 0) {
              n = strV.IndexOf('.', n + 1);
              if (n > 0)
                strV = strV.Substring(0, n);
            }
            ret = KarambaVersion.NONE;
            if (Enum.TryParse<KarambaVersion>("v" + strV.Replace('.', '_'), out ret))
              return ret;

          } catch {
          }
        }

        var pathsChecked = new HashSet<string>();
        // The last source is Karamba.gha in four folders, tried in order. Each missing path except
        // the last is remembered for the log, and the path is emptied when none exists.
        string gha_file = Path.Combine(Rhino.ApplicationSettings.FileSettings.InstallFolder.FullName, "Plug-ins", "Karamba", "Karamba.gha");
        if (!File.Exists(gha_file)) {
          pathsChecked.Add(gha_file);
          gha_file = Path.Combine(Rhino.ApplicationSettings.FileSettings.InstallFolder.FullName, "Plug-ins", "Karamba.gha");
          if (!File.Exists(gha_file)) {
            pathsChecked.Add(gha_file);
            gha_file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Grasshopper", "Libraries", "Karamba.gha");
            if (!File.Exists(gha_file)) {
              pathsChecked.Add(gha_file);
              gha_file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Grasshopper", "Libraries", "Karamba.gha");
              if (!File.Exists(gha_file))
                gha_file = "";
            }
          }
        }
        if (!string.IsNullOrEmpty(gha_file)) {
          try {
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(gha_file);
            string fileVersion = myFileVersionInfo.FileVersion;
            // Only a file version starting with "1.15" is recognised, giving v1_1_5; any other
            // file that is found falls through to NONE.
            if (fileVersion.StartsWith("1.15")) {
              return KarambaVersion.v1_1_5;
            }
          } catch (Exception exc) {
            log = "Problem extracting version from " + gha_file + " " + exc.Message;
          }
        }
        // Set whenever the first folder was missing, replacing earlier log text, including a
        // version-extraction problem.
        if (pathsChecked.Count > 0) {
          log = "Paths checked when searching for Karamba : " + string.Join(", ", pathsChecked);
        }
      } catch (Exception x) {
        log = x.Message;
      }
      return KarambaVersion.NONE;
    }
    /// <summary>
    /// Maps the assembly's major.minor version to a KarambaVersion. 1.0, 1.1 and 1.2 give v1_1_0,
    /// v1_1_1 and v1_1_2, and any other 1.x gives v1_1_5. 2.0 and 2.1 print an update notice and
    /// give v2_0_0, while other 2.x give v2_1_0. 3.0 gives v2_2_0 and other 3.x give v2_3_0.
    /// </summary>
    private static KarambaVersion getKarambaVersion(Assembly a, ref string versionString) {
      AssemblyName an = a.GetName();
      int v0 = an.Version.Major;
      int v1 = an.Version.Minor;
      if (v0 == 1) {
        if (v1 == 0)
          return KarambaVersion.v1_1_0;
        else if (v1 == 1)
          return KarambaVersion.v1_1_1;
        else if (v1 == 2)
          return KarambaVersion.v1_1_2;
        else if (v1 == 3)
          return KarambaVersion.v1_1_5;
        else
          return KarambaVersion.v1_1_5;
      }
      else if (v0 == 2) {
        if (v1 < 2) {
          ggBasic.printMessage("!!! Please update to Karamba v2.2 or newer");
          return KarambaVersion.v2_0_0;
        } else
          return KarambaVersion.v2_1_0;
      } else if (v0 == 3) {
        if (v1 == 0)
          return KarambaVersion.v2_2_0;
        else return KarambaVersion.v2_3_0;
      } else {
        // Any other major version, for example 4.1, is written to versionString as "4.1" and also
        // resets the cached mKarambaVersion to NONE.
        versionString = v0 + "." + v1;
        return mKarambaVersion = KarambaVersion.NONE;
      }
    }
    /// <summary>
    /// subcategory is the ribbon subcategory used by ggGHExportKaramba and
    /// ggGHExportKarambaSS2_OBSOLETE.
    /// </summary>
    internal static string category = "MelmeBexAnalysis", subcategory = "Karamba",
      subcategoryImport = "Karamba";


  }
}
