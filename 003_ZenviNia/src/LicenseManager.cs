/*
 * Validates the plug-in's license from three sources: a cloud lease delivered to OnLeaseChanged, a
 * signed XML license file in a per-user license folder, and a license server that returns a
 * short-lived signed license in reply to a request document built by BuildLicenseXml.
 * InitializeLicensePaths must run first, because it resolves the license folder and file paths
 * held in static fields and decides IsFreshInstall. IsFreshInstall sends the Validate methods down
 * the lease path through RefreshLicenseStatus instead of the file path. File checks run through
 * ValidateUserLicense, which tries validateUserLicenseString (signature, MAC match, per-product
 * dates) and falls back to a server request. The static fields Status, mForceLicenseRUpdateTo and
 * mValidationLastWebCheck are shared by every path and throttle rechecks to about once a minute or
 * until a cached expiry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.ServiceModel;
using System.Xml;
using Rhino;
using Rhino.PlugIns;
using ZenviNia;
using ZenviNia.Forms;
using ZenviNia.GGWebServer;
using Icon = System.Drawing.Icon;
using Assembly = System.Reflection.Assembly;

/// <summary>
/// A single working instance is expected: the constructor publishes itself in Instance, and static
/// members such as BuildLicenseXml and ShowLicenseRequest dereference Instance, so one
/// LicenseManager must be constructed before they are called.
/// </summary>
internal class LicenseManager
{
	/// <summary>
	/// Set by OnLeaseChanged when the lease edition contains BASICRHINO7, and read by
	/// IsValidForRhino when a caller asks for the Rhino 7 check.
	/// </summary>
	private bool mRhino7User = false;
	private bool mRhino7WarningShown = false;
	/// <summary>
	/// True only when the Rhino version is supported and neither the license file nor the user
	/// license file exists; it routes validation to the cloud lease instead of the files.
	/// </summary>
	internal bool IsFreshInstall = false;
	internal static LicenseManager Instance = null;
	/// <summary>
	/// These four paths stay empty until InitializeLicensePaths fills them, so File.Exists checks
	/// on them are false before that call.
	/// </summary>
	private static string userLicenseDir = "";
	private static string licenseFile = "";
	private static string userLicenseFile = "";
	private static string softwareLicenseFile = "";
	private static string publicKey = StringTable.qtp(33457);
	/// <summary>
	/// While this moment lies in the future, ValidateUserLicense returns the cached Status without
	/// rechecking. It starts one day in the past so the first validation always runs.
	/// </summary>
	private static DateTime mForceLicenseRUpdateTo { get; set; } = DateTime.UtcNow.AddDays(-1);
	/// <summary>
	/// Starts two minutes back so the one-minute throttle in RefreshLicense and ValidateUserLicense
	/// lets the first check through.
	/// </summary>
	private static DateTime mValidationLastWebCheck = DateTime.UtcNow.AddMinutes(-2);
	/// <summary>
	/// Separate timestamp used only by ValidateWithFallback, which swaps it in so its own server
	/// fallback is throttled independently of normal checks.
	/// </summary>
	private static DateTime mValidationPreviousWebCheck = mValidationLastWebCheck;
	/// <summary>
	/// Overwritten by LoadPhysicalAddress with this machine's address and by
	/// validateUserLicenseString with each MAC read from a license file; MatchesPhysicalAddress
	/// compares against whatever value it holds at that moment.
	/// </summary>
	internal static string MacAddress = StringTable.qtp(33202);
	internal static string LicenseEntryTag = StringTable.qtp(37757);
	internal static string MacAddressTag = StringTable.qtp(37641);
	internal static string RootTag = StringTable.qtp(37645);
	internal static string ProductNameAttribute = StringTable.qtp(37662);
	internal static string ProductVersionAttribute = StringTable.qtp(37670);
	/// <summary>
	/// Shared validation result. TAMPER is sticky: RefreshLicense and ValidateUserLicense return
	/// immediately while it is set.
	/// </summary>
	internal static VALIDATE Status = VALIDATE.NOFILE;
	/// <summary>
	/// Set when a date entry is found expired and the day count grew since the last check;
	/// ValidateUserLicense then shows the message in a message box.
	/// </summary>
	internal static bool ShowWarning = false;
	private bool mFileSignatureMatched = false;
	/// <summary>
	/// Marks that the paths were resolved, making InitializeLicensePaths a no-op afterwards; reset
	/// to false only when the user cancels the folder dialog.
	/// </summary>
	private bool pAccess = false;
	internal string StatusMessage = "";

	internal LicenseManager()
	{
		Instance = this;
	}

	/// <summary>
	/// Lease callback handed to getLicense by RefreshLicense. A missing, expired, foreign-product
	/// or pre-build lease leaves Status not VALID; a good lease sets VALID and, at most once a
	/// minute, logs the edition and writes a text summary to softwareLicenseFile.
	/// </summary>
	public void OnLeaseChanged(LicenseLeaseChangedEventArgs args, out Icon icon)
	{
		icon = null;
		LicenseLease license = args.Lease;
		string noLeaseMessage = StringTable.qtp(28471);
		// A null lease only produces a status message when the summary file exists, meaning a
		// lease had been seen before; either way the license file is deleted and Status becomes
		// EXPIRED.
		if (license == null)
		{
			if (File.Exists(softwareLicenseFile))
				StatusMessage = noLeaseMessage;
			ClearLicenseState();
			return;
		}
		if (license.Expiration < DateTime.Now)
		{
			StatusMessage = "Expired on " + ZenviNia.GGRhino.CloudLicense.qxr;
			Instance.ClearLicenseState();
			return;
		}
		// The lease must carry this plug-in's product id; a mismatch sets INVALID but, unlike the
		// other failures, leaves the license file in place.
		Guid gid = new Guid(license.ProductId);
		if (gid != Constants.ajg)
		{
			StatusMessage = "License File Invalid";
			Status = VALIDATE.INVALID;
			return;
		}
		string productEdition = license.ProductEdition;
		DateTime dtCompilation = Timestamp.BuildAt;
		// The last ten characters of the edition are read as a date; a lease whose date is earlier
		// than this build's timestamp is treated as too old for this build. If those characters
		// don't parse, the check is skipped.
		string s2 = productEdition.Substring(productEdition.Length - 10, 10);
		DateTime flDate;
		if (DateTime.TryParse(s2, out flDate) && flDate < dtCompilation)
		{
			ClearLicenseState();
			StatusMessage = "Plugin license expired " + flDate.ToString("d/MMM/yyyy") + "  - please update";
			StatusMessage += StringTable.qtp(29425);
			return;
		}
		Status = VALIDATE.VALID;
		if (license.ProductEdition.Contains("BASICRHINO7"))
			mRhino7User = true;
		// Logging and the summary file are skipped when the last web check was under a minute ago,
		// so frequent lease callbacks don't rewrite the file.
		if (DateTime.UtcNow.AddMinutes(-1) <= mValidationLastWebCheck)
			return;
		ggBasic.printMessage(j.ahe + " Lic");
		ggBasic.printMessage(j.ahe + " Edition : " + license.ProductEdition + (license.ProductEdition.Contains("ZOONODE") ? " (Zoo)" : ""));
		try
		{
			string s = "UserID : " + (String.IsNullOrEmpty(license.UserId) ? "" : license.UserId) + "\nGroupID : " + (String.IsNullOrEmpty(license.GroupId) ? "" : license.GroupId) + "\nGroupName : " + (String.IsNullOrEmpty(license.GroupName) ? "" : license.GroupName) + "\nExpiration : " + license.Expiration.ToString("d-MMM-yyyy") + " | " + license.ProductTitle + " | " + license.ProductEdition;
			// The existence of this summary file later decides whether OnLeaseChanged and
			// RefreshLicense print their no-lease messages; write failures are ignored.
			File.WriteAllText(softwareLicenseFile, s);
		}
		catch { }
	}

	/// <summary>
	/// Opens the license folder in Finder via open on macOS or in Explorer on Windows; launch
	/// errors are swallowed. The folder is empty text until InitializeLicensePaths has run.
	/// </summary>
	internal void OpenUserFolder()
	{
		string message = "Opening directory : " + userLicenseDir;
		ggBasic.printMessage(message);
		bool mac = false;
		mac = Rhino.Runtime.HostUtils.RunningOnOSX;
		try
		{
			if (mac)
			{
				System.Diagnostics.ProcessStartInfo StartInformation = new System.Diagnostics.ProcessStartInfo("open", "\"" + userLicenseDir + "\"") { UseShellExecute = true };
				System.Diagnostics.Process.Start(StartInformation);
			}
			else
			{
				System.Diagnostics.ProcessStartInfo StartInformation = new System.Diagnostics.ProcessStartInfo("explorer", userLicenseDir) { UseShellExecute = true };
				System.Diagnostics.Process.Start(StartInformation);
			}
		}
		catch { }
	}

	/// <summary>
	/// Takes the first network adapter whose physical address text is non-empty. If every adapter
	/// reports an empty address, MacAddress ends up empty; if there are no adapters, the previous
	/// value is kept.
	/// </summary>
	static internal void LoadPhysicalAddress()
	{
		try
		{
			NetworkInterface[] mInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface adapter in mInterfaces)
			{
				MacAddress = adapter.GetPhysicalAddress().ToString();
				if (MacAddress != null && MacAddress != String.Empty)
					return;
			}
			ggBasic.printMessage("No MAC address found");
		}
		catch (Exception e)
		{
			ggBasic.printMessage("ggLic.mGetMAC() : " + e.StackTrace);
			ggBasic.printMessage(e.Message);
			ggBasic.printMessage("No MAC address found");
		}
	}

	/// <summary>
	/// PhysicalAddress.ToString yields hex digits without separators, such as 001A2B3C4D5E, so a
	/// license MAC must use that form; the comparison ignores case, so 001a2b3c4d5e also matches.
	/// Adapters with empty addresses are skipped, and any exception returns false.
	/// </summary>
	static internal bool MatchesPhysicalAddress()
	{
		try
		{
			NetworkInterface[] mInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface adapter in mInterfaces)
			{
				string macID = adapter.GetPhysicalAddress().ToString();
				if (macID != null && macID != string.Empty)
					if (String.Compare(MacAddress, macID, true) == 0)
						return true;
			}
		}
		catch (Exception e)
		{
			ggBasic.printMessage("ggLic.mValidateMac() : " + e.StackTrace);
			ggBasic.printMessage(e.Message);
			return false;
		}
		return false;
	}

	/// <summary>
	/// Returns true only when the license file existed and was deleted; a locked file is logged and
	/// gives false.
	/// </summary>
	static internal bool DeleteLicenseFile()
	{
		if (File.Exists(licenseFile))
		{
			try
			{
				File.Delete(licenseFile);
				ggBasic.printMessage("License cleaned");
				return true;
			}
			catch
			{
				ggBasic.printMessage("LeaseDir Delete failed - is file locked? : " + licenseFile);
			}
		}
		return false;
	}

	/// <summary>
	/// Deletes the user license file if present, logging a locked file instead of throwing.
	/// </summary>
	static internal bool DeleteLeaseFile()
	{
		if (File.Exists(userLicenseFile))
			try
			{
				File.Delete(userLicenseFile);
				ggBasic.printMessage("Signature license deleted");
			}
			catch
			{
				ggBasic.printMessage("LeaseDir Delete failed - is file locked? : " + userLicenseFile);
			}
		return false;
	}

	/// <summary>
	/// Public form: minsValid 0 requests the full scan of installed products, entries valid for 32
	/// days, and a copy of the XML on the clipboard.
	/// </summary>
	static internal string BuildLicenseXml(string appName, string version)
	{
		return BuildLicenseXml(appName, version, 0);
	}

	/// <summary>
	/// Builds the license request document: the root holds the machine name, an organisation or
	/// domain group, this machine's MAC, the current date and a Rhino release element, followed by
	/// one license entry per product. With minsValid above zero it returns a single entry for the
	/// requested product right away, with no scan and no clipboard copy; ValidateUserLicense uses
	/// this form for server requests.
	/// </summary>
	static private string BuildLicenseXml(string appName, string version, int minsValid)
	{
		Instance.InitializeLicensePaths();
		string productName = (String.IsNullOrEmpty(appName) ? j.ahe : appName);
		string productVersion = (String.IsNullOrEmpty(version) ? j.qxb : version);
		// Reloads the MAC from the hardware, because validateUserLicenseString may have left
		// MacAddress holding a value read from a license file.
		LoadPhysicalAddress();
		string requestFile = licenseFile;
		XmlDocument doc = new XmlDocument();
		XmlDeclaration xmldecl = doc.CreateXmlDeclaration(StringTable.qtp(30985), null, null);
		doc.AppendChild(xmldecl);
		XmlElement root = doc.CreateElement(RootTag);
		doc.AppendChild(root);
		XmlElement userId = doc.CreateElement("userID");
		userId.InnerText = "Unknown";
		try
		{
			userId.InnerText = Environment.MachineName;
		}
		catch (Exception)
		{
		}
		root.AppendChild(userId);
		string sOrg = "";
		sOrg = RhinoApp.LicenseUserOrganization;
		// An organisation name from Rhino's license is sent as groupName; otherwise the Windows
		// user domain is sent as groupID.
		if (!String.IsNullOrEmpty(sOrg))
		{
			XmlElement groupId = doc.CreateElement("groupName");
			groupId.InnerText = sOrg;
			root.AppendChild(groupId);
		}
		else
		{
			XmlElement groupId = doc.CreateElement("groupID");
			groupId.InnerText = Environment.UserDomainName;
			root.AppendChild(groupId);
		}

		XmlElement retMac = doc.CreateElement(MacAddressTag);
		retMac.InnerText = MacAddress;
		root.AppendChild(retMac);
		DateTime dtCompilation = DateTime.UtcNow;
		// Default validity is 32 days from now; a positive minsValid replaces it, so 25 gives now
		// plus 25 minutes.
		DateTime dtValidUntil = dtCompilation.AddDays(32);
		if (minsValid > 0)
			dtValidUntil = dtCompilation.AddMinutes(minsValid);
		XmlElement retDate = doc.CreateElement(dn.bns(StringTable.qtp(31158)));
		retDate.InnerText = ggBasic.ggDateToString(dtCompilation, false);
		root.AppendChild(retDate);
		XmlElement iqssRel = doc.CreateElement("iqssRhinoVersion");
		iqssRel.SetAttribute("Release", RhinoApp.Version.Major.ToString() + "." + RhinoApp.Version.Minor.ToString());
		if (RhinoApp.IsCloudZooNode)
			iqssRel.SetAttribute("ZooCPS", "1");
		if (Rhino.Runtime.HostUtils.RunningOnOSX)
			iqssRel.SetAttribute("Mac", "1");
		root.AppendChild(iqssRel);
		// addedProducts keeps each product name to a single entry, so the first source that finds
		// a name wins: the requested product, then package files, then the search folders, then
		// the product folder scan.
		HashSet<string> addedProducts = new HashSet<string>();
		Dictionary<string, Guid> pluginIds = new Dictionary<string, Guid>();
		if (minsValid > 0)
		{
			string validity = StringTable.qtp(30838) + ggBasic.ggDateToString(dtValidUntil, true);
			XmlElement entry = doc.CreateElement(LicenseEntryTag);
			entry.SetAttribute(ProductNameAttribute, productName);
			entry.SetAttribute(ProductVersionAttribute, j.qxb);
			entry.InnerText = validity;
			root.AppendChild(entry);
			StringWriter stringWriter = new StringWriter();
			XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
			xmlWriter.Formatting = Formatting.Indented;
			doc.WriteTo(xmlWriter);
			xmlWriter.Flush();
			xmlWriter.Close();
			return stringWriter.ToString();
		}
		// Maps each installed plug-in name to its id so GetPluginVersion can ask Rhino for the
		// registered version.
		Dictionary<Guid, string> installedPlugIns = PlugIn.GetInstalledPlugIns();
		foreach (KeyValuePair<Guid, string> installed in installedPlugIns)
			pluginIds[installed.Value] = installed.Key;
		// When the license file exists, a sibling file named from it plus a suffix is deleted if
		// present; the license file itself stays.
		if (File.Exists(requestFile))
		{
			requestFile += StringTable.qtp(17531);
			if (File.Exists(requestFile))
				File.Delete(requestFile);
		}
		string expiry = ggBasic.ggDateToString(dtValidUntil, false);
		if (!String.IsNullOrEmpty(productName) && !addedProducts.Contains(productName))
		{
			XmlElement entry = doc.CreateElement(LicenseEntryTag);
			entry.SetAttribute(ProductNameAttribute, productName);
			entry.SetAttribute(ProductVersionAttribute, productVersion);
			// One product name, matched case-insensitively against a table entry, gets a fixed
			// text in place of the validity prefix plus expiry date; the same rule repeats in the
			// scans below.
			entry.InnerText = (string.Compare(productName, StringTable.qtp(17420), true) == 0 ? StringTable.qtp(17604) : StringTable.qtp(30838) + expiry);
			root.AppendChild(entry);
			addedProducts.Add(productName);
		}
		// Search folders are this assembly's own folder plus every subfolder of the install roots
		// whose lowercase name starts with a given prefix; the set drops duplicate paths.
		HashSet<string> searchDirs = new HashSet<string>();
		string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		searchDirs.Add(dir);
		List<string> installDirs = new List<string>();
		installDirs.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringTable.qtp(22365)));
		installDirs.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), StringTable.qtp(22365)));
		string packageDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.qtp(22385), StringTable.qtp(22290));
		installDirs.Add(packageDir);
		if (Directory.Exists(packageDir))
			installDirs.AddRange(Directory.GetDirectories(packageDir));
		foreach (string installDir in installDirs)
		{
			if (Directory.Exists(installDir))
			{
				DirectoryInfo installInfo = new DirectoryInfo(installDir);
				foreach (DirectoryInfo subDir in installInfo.GetDirectories())
				{
					if (subDir.Name.ToLower().StartsWith(StringTable.qtp(22465)))
						searchDirs.Add(subDir.FullName);
				}
			}
		}
		string packagesDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.qtp(22506), StringTable.qtp(22262));
		if (Directory.Exists(packagesDir))
		{
			DirectoryInfo packagesInfo = new DirectoryInfo(packagesDir);
			// Package files are ordered by full path, descending, then split so those inside a
			// folder for the running Rhino major version come first, letting the current version's
			// copy of a plug-in claim its name before copies for other versions.
			IOrderedEnumerable<FileInfo> packageFiles = packagesInfo.GetFiles(StringTable.qtp(21758), SearchOption.AllDirectories).OrderByDescending(fi => fi.FullName);
			string versionDir = RhinoApp.Version.Major.ToString() + StringTable.qtp(21647);
			versionDir = Path.DirectorySeparatorChar.ToString() + versionDir + Path.DirectorySeparatorChar.ToString();
			List<FileInfo> currentFiles = new List<FileInfo>();
			List<FileInfo> otherFiles = new List<FileInfo>();
			foreach (FileInfo fi in packageFiles)
			{
				if (fi.FullName.Contains(versionDir))
					currentFiles.Add(fi);
				else
					otherFiles.Add(fi);
			}
			currentFiles.AddRange(otherFiles.OrderByDescending(fi => fi.FullName));
			foreach (FileInfo fi in currentFiles)
			{
				string name = Path.GetFileNameWithoutExtension(fi.Name);
				if (string.Compare(productName, name, true) != 0 && !addedProducts.Contains(name))
				{
					// From packages only names with the given prefix or the special product name
					// are listed; the search-folder scan below accepts any file matching the
					// pattern.
					if (name.StartsWith(StringTable.qtp(21654)) || string.Compare(name, StringTable.qtp(17420), true) == 0)
					{
						XmlElement entry = doc.CreateElement(LicenseEntryTag);
						entry.SetAttribute(ProductNameAttribute, name);
						entry.SetAttribute(ProductVersionAttribute, GetPluginVersion(name, fi.FullName, pluginIds));
						entry.InnerText = (string.Compare(name, StringTable.qtp(17420), true) == 0 ? StringTable.qtp(17604) : StringTable.qtp(30838) + expiry);
						root.AppendChild(entry);
						addedProducts.Add(name);
					}
				}
			}
		}
		foreach (string searchDir in searchDirs)
		{
			DirectoryInfo searchInfo = new DirectoryInfo(searchDir);
			if (searchInfo != null)
			{
				foreach (FileInfo fi in searchInfo.GetFiles(StringTable.qtp(21758)))
				{
					string name = Path.GetFileNameWithoutExtension(fi.Name);
					if (string.Compare(productName, name, true) != 0 && !addedProducts.Contains(name))
					{
						XmlElement entry = doc.CreateElement(LicenseEntryTag);
						entry.SetAttribute(ProductNameAttribute, name);
						entry.SetAttribute(ProductVersionAttribute, GetPluginVersion(name, fi.FullName, pluginIds));
						entry.InnerText = (string.Compare(name, StringTable.qtp(17420), true) == 0 ? StringTable.qtp(17604) : StringTable.qtp(30838) + expiry);
						root.AppendChild(entry);
						addedProducts.Add(name);
					}
				}
			}
		}
		// Subfolders are tried in descending name order, and the break stops at the first one that
		// yields an assembly, so only one entry is added from this block.
		string programDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringTable.qtp(21670));
		if (Directory.Exists(programDir))
		{
			DirectoryInfo programInfo = new DirectoryInfo(programDir);
			DirectoryInfo[] programSubDirs = programInfo.GetDirectories();
			foreach (DirectoryInfo subDir in programSubDirs.OrderByDescending(d => d.Name))
			{
				if (subDir.Name.ToLower().Contains(StringTable.qtp(23371)))
				{
					dir = Path.Combine(programInfo.FullName, StringTable.qtp(23382), StringTable.qtp(23416));
					if (!Directory.Exists(dir))
						dir = Path.Combine(programInfo.FullName, StringTable.qtp(23382), StringTable.qtp(23304));
					if (Directory.Exists(dir))
					{
						string assemblyPath = Path.Combine(dir, StringTable.qtp(23324));
						if (!File.Exists(assemblyPath))
							assemblyPath = Path.Combine(dir, StringTable.qtp(23346));
						if (File.Exists(assemblyPath))
						{
							XmlElement entry = doc.CreateElement(LicenseEntryTag);
							entry.SetAttribute(ProductNameAttribute, StringTable.qtp(23416));
							try
							{
								// The version comes from loading the assembly; if loading fails, a
								// fixed table string is used as the version.
								Assembly assembly = Assembly.LoadFrom(assemblyPath);
								entry.SetAttribute(ProductVersionAttribute, assembly.GetName().Version.ToString());
							}
							catch (Exception)
							{
								entry.SetAttribute(ProductVersionAttribute, StringTable.qtp(23491));
							}
							entry.InnerText = StringTable.qtp(30838) + expiry;
							root.AppendChild(entry);
							break;
						}
					}
				}
			}
		}
		// Falls back to a fixed folder path when the folder under Program Files is missing.
		dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringTable.qtp(23499));
		if (!Directory.Exists(dir))
			dir = StringTable.qtp(23528);
		if (Directory.Exists(dir))
		{
			DirectoryInfo dirInfo = new DirectoryInfo(dir);
			foreach (FileInfo fi in dirInfo.GetFiles(StringTable.qtp(8944)))
			{
				if (fi.Name.StartsWith(StringTable.qtp(21654), true, CultureInfo.CurrentCulture))
				{
					// Drops the last four characters of the file name, the extension; if the next
					// last four are digits they are dropped too, so a file named Pack0123 with its
					// extension becomes Pack. A name too short for these substrings throws and
					// that file is skipped.
					string name = fi.Name.Substring(0, fi.Name.Length - 4);
					try
					{
						string stem = name.Substring(0, name.Length - 4);
						string suffix = name.Substring(name.Length - 4, 4);
						int number;
						if (int.TryParse(suffix, out number))
							name = stem;
						// HashSet.Add returns false for a name already listed, so a product found
						// earlier is not added twice.
						if (addedProducts.Add(name))
						{
							XmlElement entry = doc.CreateElement(LicenseEntryTag);
							entry.SetAttribute(ProductNameAttribute, name);
							try
							{
								Assembly assembly = Assembly.LoadFrom(fi.FullName);
								entry.SetAttribute(ProductVersionAttribute, assembly.GetName().Version.ToString());
							}
							catch (Exception)
							{
								entry.SetAttribute(ProductVersionAttribute, StringTable.qtp(23491));
							}
							entry.InnerText = StringTable.qtp(30838) + expiry;
							root.AppendChild(entry);
						}
					}
					catch { }
				}
			}
		}
		// The full request is copied to the clipboard and returned; on a write failure the
		// exception message is returned instead, so callers can receive text that is not XML.
		try
		{
			StringWriter stringWriter = new StringWriter();
			XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
			xmlWriter.Formatting = Formatting.Indented;
			doc.WriteTo(xmlWriter);
			string request = stringWriter.ToString();
			ggBasic.SetClipboardText(request);
			return request;
		}
		catch (Exception e)
		{
			ggBasic.printMessage(StringTable.qtp(8521) + e.StackTrace);
			ggBasic.printMessage(e.Message);
			return e.Message;
		}
	}

	/// <summary>
	/// Prefers the version Rhino reports for a registered plug-in id; otherwise loads the file as
	/// an assembly and reads its version. Any failure, or an empty version, yields a fixed table
	/// string.
	/// </summary>
	static private string GetPluginVersion(string name, string path, Dictionary<string, Guid> pluginIds)
	{
		string version = "";
		try
		{
			Guid id;
			if (pluginIds.TryGetValue(name, out id))
			{
				PlugInInfo info = PlugIn.GetPlugInInfo(id);
				if (info != null)
					return info.Version;
			}
			if (string.IsNullOrEmpty(version))
			{
				Assembly assembly = Assembly.LoadFrom(path);
				version = assembly.GetName().Version.ToString();
			}
		}
		catch { }
		if (string.IsNullOrEmpty(version))
			return StringTable.qtp(11366);
		return version;
	}

	/// <summary>
	/// The request form is created before the paths are resolved; if path setup failed, for example
	/// because the user cancelled the folder dialog, the method returns without showing it.
	/// </summary>
	static internal void ShowLicenseRequest()
	{
		ggBasic.printMessage("Opening License Window ...");
		requestLicense f = new requestLicense();
		Instance.InitializeLicensePaths();
		if (!Instance.pAccess)
			return;
		f.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
	}

	static internal bool CanRun()
	{
		return true;
	}

	/// <summary>
	/// Full validation with server access and the default product; any message is printed, not
	/// returned.
	/// </summary>
	internal VALIDATE ValidateAndLog()
	{
		string s = "";
		VALIDATE v = Validate(true, "", ref s);
		if (!String.IsNullOrEmpty(s))
			ggBasic.printMessage(s);
		return v;
	}

	internal VALIDATE ValidateCurrentAndLog()
	{
		string s = "";
		VALIDATE v = ValidateCurrentLicense(ref s);
		if (!String.IsNullOrEmpty(s))
			ggBasic.printMessage(s);
		return v;
	}

	/// <summary>
	/// Checks the current license without the Rhino 7 restriction. On a fresh install the lease
	/// status decides. Otherwise a user license file is checked for a fixed product; a failure that
	/// carries a message marks Status EXPIRED and may trigger a second, forced server attempt.
	/// Without a user license file only the local license file is checked, with no server call.
	/// </summary>
	internal VALIDATE ValidateCurrentLicense(ref string message)
	{
		InitializeLicensePaths();
		if (IsFreshInstall)
		{
			if (Status != VALIDATE.VALID)
				RefreshLicenseStatus();
			if (Status == VALIDATE.VALID && IsValidForRhino(false, ref message))
				return Status;
			message = StatusMessage;
			return Status;
		}
		VALIDATE v = VALIDATE.VALID;
		if (File.Exists(userLicenseFile))
		{
			v = ValidateUserLicense(true, StringTable.qtp(11393), ref message);
			if (v == VALIDATE.VALID)
			{
				message = "";
				return v;
			}
			// A failure with no message is returned as is; only failures that explain themselves
			// go on to the forced retry below.
			if (v != VALIDATE.VALID && !String.IsNullOrEmpty(message))
				Status = VALIDATE.EXPIRED;
			else
				return v;
			StreamReader sr = new StreamReader(userLicenseFile, System.Text.Encoding.UTF8);
			string s = sr.ReadToEnd();
			sr.Close();
			XmlDocument InFile = new XmlDocument();
			InFile.LoadXml(s);
			XmlNodeList nodeList = InFile.GetElementsByTagName(StringTable.qtp(11407));
			if (nodeList.Count > 0)
			{
				// When the first matching element carries the given attribute value, the web-check
				// time is reset to MinValue so the next ValidateUserLicense call is allowed to
				// contact the server at once.
				XmlAttribute attribute = nodeList[0].Attributes[StringTable.qtp(49816)];
				if (attribute != null && string.Compare(attribute.Value, StringTable.qtp(49824), true) == 0)
				{
					mValidationLastWebCheck = DateTime.MinValue;
					v = ValidateUserLicense(true, StringTable.qtp(11393), ref message);
					if (v != VALIDATE.VALID && !String.IsNullOrEmpty(message))
					{
						Status = VALIDATE.EXPIRED;
						ggBasic.printMessage(message);
					}
					return v;
				}
			}
			return v;
		}
		v = ValidateUserLicense(false, j.ahe, ref message);
		if (v != VALIDATE.VALID && !string.IsNullOrEmpty(message))
			ggBasic.printMessage(message);
		return v;
	}

	internal VALIDATE ValidateWithFallbackAndLog()
	{
		string s = "";
		VALIDATE v = ValidateWithFallback(ref s);
		if (!String.IsNullOrEmpty(s))
			ggBasic.printMessage(s);
		return v;
	}

	/// <summary>
	/// With checkRhino7 set and a Rhino 7 lease, the first call prints the warning and returns
	/// false; later calls fall through and return true while Status is VALID, so the restriction
	/// blocks once per instance.
	/// </summary>
	private bool IsValidForRhino(bool checkRhino7, ref string message)
	{
		if (Status != VALIDATE.VALID)
			return false;
		if (checkRhino7 && mRhino7User)
		{
			message = StringTable.qtp(49461);
			if (!mRhino7WarningShown)
			{
				mRhino7WarningShown = true;
				ggBasic.printMessage(message);
				return false;
			}
		}
		return Status == VALIDATE.VALID;
	}

	/// <summary>
	/// Validation used when a normal check may fail. Fresh installs use the lease and report
	/// INCAPABLE on the first Rhino 7 warning. Otherwise a VALIDIFC result from the file check
	/// counts as VALID. Failing that, a server check is tried for a fixed product, with the cache
	/// window cleared.
	/// </summary>
	internal VALIDATE ValidateWithFallback(ref string message)
	{
		InitializeLicensePaths();
		if (IsFreshInstall)
		{
			if (Status != VALIDATE.VALID)
				RefreshLicenseStatus();
			if (Status == VALIDATE.VALID)
			{
				if (IsValidForRhino(true, ref message))
					return VALIDATE.VALID;
				return VALIDATE.INCAPABLE;
			}
			message = StatusMessage;
			return Status;
		}
		VALIDATE v = ValidateUserLicense(true, "", ref message);
		if (v == VALIDATE.VALID)
			return v;
		if (v == VALIDATE.VALIDIFC)
		{
			message = "";
			return VALIDATE.VALID;
		}
		message = "";
		// Pushing the cache window into the past makes the following Validate recheck instead of
		// returning the cached Status.
		mForceLicenseRUpdateTo = DateTime.UtcNow.AddMinutes(-1);
		DateTime lastWebCheck = mValidationLastWebCheck;
		// The last-web-check time is swapped for the previous fallback's time and restored
		// afterwards, so this fallback can reach the server at most once a minute without
		// disturbing the throttle of ordinary checks.
		mValidationLastWebCheck = mValidationPreviousWebCheck;
		if (Validate(true, StringTable.qtp(49582), ref message) == VALIDATE.VALID)
		{
			// A success here is recorded as VALIDIFC so later Validate calls can tell it came from
			// the fallback.
			Status = VALIDATE.VALIDIFC;
			v = VALIDATE.VALID;
		}
		mValidationLastWebCheck = lastWebCheck;
		mValidationPreviousWebCheck = DateTime.UtcNow;
		return v;
	}

	/// <summary>
	/// Builds a path in the system temp folder from a table string.
	/// </summary>
	internal string GetTempLicenseFile()
	{
		return Path.Combine(Path.GetTempPath(), dn.bns(StringTable.qtp(49224)));
	}

	/// <summary>
	/// True only when Rhino runs inside another host process whose name contains a given table
	/// string.
	/// </summary>
	internal bool IsRhinoInsideProcess()
	{
		string processName = "";
		Version processVersion;
		Rhino.Runtime.HostUtils.GetCurrentProcessInfo(out processName, out processVersion);
		if (Rhino.Runtime.HostUtils.RunningAsRhinoInside && processName.ToLower().Contains(StringTable.qtp(49156)))
			return true;
		return false;
	}

	/// <summary>
	/// Inside that host process any name counts as a match. Otherwise the folder of fn is compared
	/// case-insensitively with the path from GetTempLicenseFile, and the result is kept in
	/// mFileSignatureMatched.
	/// </summary>
	internal bool IsInTempDirectory(string fn)
	{
		if (IsRhinoInsideProcess())
			return true;
		if (string.IsNullOrEmpty(fn))
			return false;
		string dir = Path.GetDirectoryName(fn);
		string dir2 = GetTempLicenseFile();
		mFileSignatureMatched = 0 == string.Compare(dir2, dir, true);
		return mFileSignatureMatched;
	}

	internal VALIDATE Validate(ref string message)
	{
		return Validate(true, "", ref message);
	}

	/// <summary>
	/// Fresh installs use the lease status and message; other installs use the file check. A
	/// VALIDIFC result, left by ValidateWithFallback, is downgraded to EXPIRED and the check is run
	/// again, so if the cache window is still open the rerun returns EXPIRED.
	/// </summary>
	private VALIDATE Validate(bool checkWebServer, string product, ref string message)
	{
		InitializeLicensePaths();
		if (IsFreshInstall)
		{
			if (Status != VALIDATE.VALID)
				RefreshLicenseStatus();
			if (Status == VALIDATE.VALID)
				return Status;
			message = StatusMessage;
			return Status;
		}
		VALIDATE v = ValidateUserLicense(checkWebServer, product, ref message);
		if (v == VALIDATE.VALIDIFC)
		{
			Status = VALIDATE.EXPIRED;
			v = ValidateUserLicense(checkWebServer, product, ref message);
		}
		return v;
	}

	internal void RefreshLicenseStatus()
	{
		RefreshLicense(false);
	}

	/// <summary>
	/// Asks the cloud lease for the current license; force skips the one-minute throttle and the
	/// missing-summary message.
	/// </summary>
	internal void RefreshLicense(bool force)
	{
		// A forced refresh on a Rhino version below 8.30 only prints a message and changes
		// nothing.
		bool supported = IsRhinoVersionSupported();
		if (!supported && force)
		{
			ggBasic.printMessage(StringTable.qtp(49169));
			return;
		}
		if (Status == VALIDATE.TAMPER)
			return;
		// Status is set to EXPIRED before the throttle test, so an unforced call within a minute
		// of the last check leaves it EXPIRED until a later lease callback sets it again.
		Status = VALIDATE.EXPIRED;
		DateTime dt = DateTime.UtcNow.AddMinutes(-1);
		if (!force && !(dt > mValidationLastWebCheck))
			return;
		StatusMessage = "";
		if (!force && !File.Exists(softwareLicenseFile))
		{
			StatusMessage = StringTable.qtp(49389) + Constants.ajo + StringTable.qtp(51016);
			ggBasic.printMessage(StatusMessage);
		}
		// The lease is delivered to OnLeaseChanged, which sets Status and StatusMessage; the
		// web-check time is updated after the call returns.
		ggPlugin.mPlugin.getLicense(new OnLeaseChangedDelegate(OnLeaseChanged));
		mValidationLastWebCheck = DateTime.UtcNow;
	}

	/// <summary>
	/// A folder is usable only when it exists and does not carry the read-only attribute; errors
	/// reading the attributes count as unusable.
	/// </summary>
	bool validDir(string name)
	{
		if (string.IsNullOrEmpty(name))
			return false;
		if (!Directory.Exists(name)) return false;
		DirectoryInfo di = new DirectoryInfo(name);
		try
		{
			if (!di.Exists) return false;
			if ((di.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) return false;
			return true;
		}
		catch { }
		return false;
	}

	/// <summary>
	/// Supported means Rhino 9 or later, or 8 with a minor version above 29: 8.30 and 9.0 pass,
	/// 8.29 does not.
	/// </summary>
	internal bool IsRhinoVersionSupported()
	{
		bool supported = false;
		Version version = RhinoApp.Version;
		if (version.Major > 8)
			supported = true;
		else if (version.Major == 8 && version.Minor > 29)
			supported = true;
		return supported;
	}

	/// <summary>
	/// Resolves the license folder once per instance. It uses the first usable of common
	/// application data, roaming application data and local application data. If none is usable, it
	/// takes the saved licenseDir setting or asks the user for a folder and saves it; cancelling
	/// returns false and leaves pAccess false so the next call asks again.
	/// </summary>
	internal bool InitializeLicensePaths()
	{
		if (pAccess) return true;
		try
		{
			bool supported = IsRhinoVersionSupported();
			// pAccess is set before the work, so if an exception occurs later this call returns
			// false but later calls return true with whatever paths were set.
			pAccess = true;
			string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			bool bR = validDir(dir);
			if (!bR)
			{
				dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				bR = validDir(dir);
				if (!bR)
				{
					dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					bR = validDir(dir);
					if (!bR)
					{
						string settingDir = GGRhinoUtil.Instance.GetSetting("licenseDir", "");
						if (string.IsNullOrEmpty(settingDir) || !Directory.Exists(settingDir))
						{
							string msg = StringTable.qtp(50875);
							Rhino.UI.Dialogs.ShowMessage(msg, "Level 6 License Not Found", Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Information);
							System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
							System.Windows.Forms.DialogResult result = fbd.ShowDialog();
							if (result == System.Windows.Forms.DialogResult.OK)
							{
								userLicenseDir = fbd.SelectedPath;
								GGRhinoUtil.Instance.SetSetting("licenseDir", userLicenseDir);
							}
							else
							{
								pAccess = false;
								return false;
							}
						}
						else
						{
							userLicenseDir = settingDir;
						}
					}
				}
			}
			// userLicenseDir is static, so a folder chosen by the user or set by an earlier
			// instance is kept and the computed default only fills an empty value.
			if (string.IsNullOrEmpty(userLicenseDir))
				userLicenseDir = Path.Combine(dir, StringTable.qtp(50487));
			string licAppDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.qtp(50487));
			// If the folder cannot be created, the roaming application data location is used
			// instead.
			if (!Directory.Exists(userLicenseDir))
			{
				try
				{
					Directory.CreateDirectory(userLicenseDir);
				}
				catch (Exception)
				{
					userLicenseDir = licAppDir;
					if (!Directory.Exists(userLicenseDir))
					{
						try
						{
							Directory.CreateDirectory(userLicenseDir);
						}
						catch { }
					}
				}
			}
			licenseFile = Path.Combine(userLicenseDir, StringTable.qtp(50627));
			// When no license file is found in the chosen folder but either license file exists in
			// the roaming location, that location is adopted so an existing license is still
			// found.
			if (!File.Exists(licenseFile))
			{
				if (File.Exists(Path.Combine(licAppDir, StringTable.qtp(50627))) || File.Exists(Path.Combine(licAppDir, StringTable.qtp(50662))))
				{
					userLicenseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.qtp(50487));
					licenseFile = Path.Combine(userLicenseDir, StringTable.qtp(50627));
				}
			}
			userLicenseFile = Path.Combine(userLicenseDir, StringTable.qtp(50662));
			softwareLicenseFile = Path.Combine(userLicenseDir, StringTable.qtp(50573));
			// On unsupported Rhino versions IsFreshInstall is never set here, so validation stays
			// on the file path.
			if (supported)
				IsFreshInstall = !File.Exists(userLicenseFile) && !File.Exists(licenseFile);
		}
		catch (Exception e)
		{
			ggBasic.printMessage("License Check Error : " + e.Message + "\n" + e.StackTrace);
			return false;
		}
		return true;
	}

	/// <summary>
	/// File-based validation with an optional server fallback. TAMPER and an open cache window
	/// return Status unchanged. The local file is checked first; if it fails, a user license file
	/// exists, server access is allowed and more than a minute has passed since the last web check,
	/// a request is sent and the reply is validated in memory.
	/// </summary>
	private VALIDATE ValidateUserLicense(bool checkWebServer, string product, ref string message)
	{
		InitializeLicensePaths();
		if (Status == VALIDATE.TAMPER)
			return Status;
		if (mForceLicenseRUpdateTo > DateTime.UtcNow)
			return Status;
		ShowWarning = false;
		VALIDATE v = validateUserLicenseString("", product, ref message);
		if (v == VALIDATE.VALID)
			return v;
		try
		{
			DateTime nextWebCheck = mValidationLastWebCheck.AddMinutes(1);
			if (File.Exists(userLicenseFile) & checkWebServer && nextWebCheck < DateTime.UtcNow)
			{
				// The check time is recorded before contacting the server, so a failed request
				// also waits a minute before the next attempt.
				mValidationLastWebCheck = DateTime.UtcNow;
				StreamReader file = new StreamReader(userLicenseFile, System.Text.Encoding.UTF8);
				string InFileContents = file.ReadToEnd();
				file.Close();
				XmlDocument InFile = new XmlDocument();
				InFile.LoadXml(InFileContents);
				XmlNodeList nodeList = InFile.GetElementsByTagName(StringTable.qtp(50256));
				// The server name defaults to a table value and can be overridden by the first
				// matching element in the user license file; url is used only in the log message,
				// while s is what is sent.
				string s = StringTable.qtp(50282);
				if (nodeList.Count > 0)
					s = nodeList[0].InnerText;
				string url = s;
				nodeList = InFile.GetElementsByTagName(StringTable.qtp(50180));
				if (nodeList.Count > 0) url = nodeList[0].InnerText;
				System.Net.ServicePointManager.Expect100Continue = false;
				try
				{
					// The endpoint address is a fixed table value; the user license file does not
					// change it.
					EndpointAddress endpoint = new EndpointAddress(StringTable.qtp(50364));
					BasicHttpBinding bind = new BasicHttpBinding();
					bind.UseDefaultWebProxy = true;
					using (ServiceGGServerClient client = new ServiceGGServerClient(bind, endpoint))
					{
						if (client != null)
						{
							ggBasic.printMessage("Obtaining license request from " + url + " ...");
							// The requested license lasts 25 minutes unless the user license file
							// gives a count; a non-numeric count throws and is caught by the
							// handler below as a WebClient exception.
							int minutes = 25;
							nodeList = InFile.GetElementsByTagName(StringTable.qtp(51792));
							if (nodeList.Count > 0)
								minutes = int.Parse(nodeList[0].InnerText);
							string request = BuildLicenseXml(product, "", minutes);
							try
							{
								string userName = j.ahe;
								string pOutput = client.LicenseRequest(s, request, userName, Environment.UserName);
								try
								{
									client.Close();
								}
								catch (Exception) { client.Abort(); }
								// A reply starting with a given prefix is treated as a signed
								// license and validated directly, without being saved to disk; an
								// empty message after a failure gets a fixed explanation.
								if (pOutput.StartsWith(StringTable.qtp(51228)))
								{
									v = validateUserLicenseString(pOutput, product, ref message);
									if (v == VALIDATE.VALID)
										ggBasic.printMessage("Request Queued, listing license file for " + minutes.ToString() + " minutes...");
									else if (string.IsNullOrEmpty(message))
										message = StringTable.qtp(51413);
								}
								else if (pOutput.ToUpper().Contains("IN USE"))
								{
									v = VALIDATE.INUSE;
									message = pOutput;
								}
							}
							catch (Exception e)
							{
								ggBasic.printMessage("Licensing : -->" + e.Message + "\n" + e.StackTrace);
								client.Abort();
							}
						}
						else
							ggBasic.printMessage("WebClient Inactive");
					}
				}
				catch (Exception e)
				{
					ggBasic.printMessage("WebClient Exception : -->" + e.Message + "\n" + e.StackTrace);
				}
			}
			else
			{
				if (ShowWarning)
				{
					string caption = "License Solution";
					System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OK);
				}
				// When no server call is made, an EXPIRED result deletes the license file and
				// resets the cached state.
				if (v == VALIDATE.EXPIRED)
					ClearLicenseState();
			}
		}
		catch (Exception e)
		{
			message = "LicenseF : " + e.Message + "\n" + e.StackTrace + StringTable.qtp(53227);
			ggBasic.printMessage(message);
		}
		return v;
	}

	/// <summary>
	/// Verifies the first XML-DSig Signature element with the RSA public key loaded from publicKey.
	/// A missing signature makes the indexer return null, so LoadXml throws and the catch reports
	/// it; a failing check reports the file as not valid.
	/// </summary>
	private bool VerifyXmlSignature(XmlDocument xmlDoc, ref string message)
	{
		RSACryptoServiceProvider key = new RSACryptoServiceProvider();
		key.FromXmlString(publicKey);
		SignedXml signedXml = new SignedXml(xmlDoc);
		try
		{
			XmlNode signatureNode = xmlDoc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0];
			signedXml.LoadXml((XmlElement)signatureNode);
		}
		catch
		{
			message = "LicenseF Signature cannot be found";
			return false;
		}
		if (signedXml.CheckSignature(key))
			return true;
		message = "LicenseF File NOT Valid";
		return false;
	}

	/// <summary>
	/// Validates license XML from output, or from the license file when output is empty. Order:
	/// cached VALID shortcut, clock check, empty text gives NOFILE, bad signature gives NOSIG, then
	/// a MAC and product match, then the dates of the matching entry. Any exception gives NOFILE.
	/// </summary>
	private VALIDATE validateUserLicenseString(string output, string product, ref string message)
	{
		InitializeLicensePaths();
		try
		{
			string productName = string.IsNullOrEmpty(product) ? j.ahe : product;
			DateTime dtNow = DateTime.UtcNow;
			string contactMessage = string.Concat(StringTable.qtp(52508), Constants.ajo, StringTable.qtp(52732));
			if (Status == VALIDATE.VALID && dtNow < mForceLicenseRUpdateTo)
				return VALIDATE.VALID;
			string licenseXml = output;
			if (string.IsNullOrEmpty(output) && File.Exists(licenseFile))
			{
				// A license folder whose creation time is more than a minute in the future shows
				// the clock has been set back, so the file is reported EXPIRED.
				if (Directory.GetCreationTime(userLicenseDir).ToUniversalTime() > dtNow.Add(new TimeSpan(0, 1, 0)))
				{
					message = string.Concat(message, StringTable.qtp(52735), contactMessage);
					return VALIDATE.EXPIRED;
				}
				StreamReader sr = new StreamReader(licenseFile, System.Text.Encoding.UTF8);
				licenseXml = sr.ReadToEnd();
				sr.Close();
			}
			if (string.IsNullOrEmpty(licenseXml))
			{
				message = string.Concat(message, contactMessage);
				return VALIDATE.NOFILE;
			}
			XmlDocument licensedXml = new XmlDocument();
			licensedXml.LoadXml(licenseXml);
			bool flag = VerifyXmlSignature(licensedXml, ref message);
			if (!flag)
			{
				message = string.Concat(message, StringTable.qtp(52732), contactMessage);
				return VALIDATE.NOSIG;
			}
			DateTime dtExpiry = DateTime.UtcNow;
			XmlNodeList nodeList = licensedXml.GetElementsByTagName(MacAddressTag);
			if (nodeList != null)
			{
				// Each MAC in the file is tried in turn; the first one that matches this machine
				// decides the outcome, and MacAddress is left holding the last MAC tried.
				for (int i = 0; i < nodeList.Count; i++)
				{
					MacAddress = nodeList[i].InnerText;
					if (MatchesPhysicalAddress())
					{
						nodeList = licensedXml.GetElementsByTagName(LicenseEntryTag);
						if (nodeList != null)
						{
							for (int k = 0; k < nodeList.Count; k++)
							{
								XmlNode node = nodeList[k];
								// The stored day count holds the value from the previous check and
								// is compared with the new one to decide whether to warn.
								int daysOld = ApplicationState.ahn.aho.daysLicenseLeft;
								string name = node.Attributes[ProductNameAttribute].Value;
								if (string.Compare(name, productName, true) == 0)
								{
									// An entry with a build attribute whose date is earlier than
									// this build's timestamp is too old for this build: the file
									// is deleted and EXPIRED returned.
									XmlAttribute buildAttribute = node.Attributes[StringTable.qtp(52639)];
									if (buildAttribute != null)
									{
										DateTime validTo = DateTime.Now.AddDays(5);
										ggBasic.parseBRASATECDate(buildAttribute.Value, ref validTo);
										DateTime dtCompilation = Timestamp.BuildAt;
										if (validTo < dtCompilation)
										{
											ClearLicenseState();
											DeleteLicenseFile();
											message = string.Concat(StringTable.qtp(53854), validTo.ToString(StringTable.qtp(56095)), StringTable.qtp(56119));
											message = string.Concat(message, StringTable.qtp(56302));
											return VALIDATE.EXPIRED;
										}
									}
									string text = node.InnerText;
									// A SITE entry is valid with no date, and the result is cached
									// for one day.
									if (string.Compare(text, "SITE", true) == 0)
									{
										Status = VALIDATE.VALID;
										mForceLicenseRUpdateTo = dtNow.AddDays(1);
										return VALIDATE.VALID;
									}
									string[] dates = text.Split(",".ToCharArray());
									int upper = dates.GetUpperBound(0);
									// Every branch in this loop returns, so only the first
									// comma-separated entry is evaluated; its pipe-separated
									// second field is the expiry date.
									for (int m = 0; m <= upper; m++)
									{
										string[] dt = dates[m].Split("|".ToCharArray());
										string part = dt[1];
										ggBasic.parseBRASATECDate(part, ref dtExpiry);
										TimeSpan ts = dtExpiry - dtNow;
										// TimeSpan.Days truncates toward zero, so an expiry 2.5
										// days ahead gives 2 and then days 3; the days < 0 branch
										// needs ts.Days of -2 or less, that is at least two whole
										// days past the expiry.
										int days = ts.Days + 1;
										if (days >= 0)
										{
											// A third field gives an exact cutoff time as hhmm, so
											// 0930 means 09:30 on the expiry day; past it the file
											// is deleted, otherwise the cached result lasts until
											// one minute after the cutoff.
											if (dt.GetUpperBound(0) > 1)
											{
												string partB = dt[2];
												dtExpiry = new DateTime(dtExpiry.Year, dtExpiry.Month, dtExpiry.Day, int.Parse(partB.Substring(0, 2)), int.Parse(partB.Substring(2, 2)), 0);
												if (dtNow > dtExpiry)
												{
													DeleteLicenseFile();
													ClearLicenseState();
													return VALIDATE.EXPIRED;
												}
												mForceLicenseRUpdateTo = dtExpiry.AddMinutes(1);
												Status = VALIDATE.VALID;
												return VALIDATE.VALID;
											}
											// Within the last seven days a warning appears when
											// the day count did not grow: the same count as last
											// time is only printed, a smaller one opens a message
											// box.
											if (days < 8 && daysOld >= days)
											{
												string expiryMessage = string.Concat(j.ahe, " licences.   Please update.  ", days.ToString());
												if (days == daysOld)
													ggBasic.printMessage(expiryMessage);
												else
													System.Windows.Forms.MessageBox.Show(expiryMessage, "Licence Expiry", System.Windows.Forms.MessageBoxButtons.OK);
											}
											ApplicationState.ahn.aho.daysLicenseLeft = days;
											// A dated license is rechecked after 25 minutes.
											mForceLicenseRUpdateTo = DateTime.UtcNow.AddMinutes(25);
											Status = VALIDATE.VALID;
											return VALIDATE.VALID;
										}
										message = string.Concat(message, j.ahe, StringTable.qtp(56002));
										if (daysOld < days)
											ShowWarning = true;
										ApplicationState.ahn.aho.daysLicenseLeft = days;
										return VALIDATE.EXPIRED;
									}
								}
							}
							// A matching MAC with no entry for the product gives INVALID; no
							// matching MAC at all gives INVALID after the message below.
							message = string.Concat(message, product, StringTable.qtp(55938));
							return VALIDATE.INVALID;
						}
					}
				}
				ggBasic.printMessage(string.Concat("License File Invalid as MAC cannot be authenticated", Constants.ajo, StringTable.qtp(55615)));
				return VALIDATE.INVALID;
			}
		}
		catch (Exception e)
		{
			ggBasic.printMessage(StringTable.qtp(55780));
			ggBasic.printMessage(e.Message);
			ggBasic.printMessage(e.StackTrace.ToString());
		}
		return VALIDATE.NOFILE;
	}

	/// <summary>
	/// Deletes the license file, marks Status EXPIRED and ends the cache window so the next
	/// validation rechecks from scratch.
	/// </summary>
	internal bool ClearLicenseState()
	{
		DeleteLicenseFile();
		Status = VALIDATE.EXPIRED;
		mForceLicenseRUpdateTo = DateTime.UtcNow.AddMinutes(-1);
		return true;
	}

	/// <summary>
	/// Imports a license chosen by the user. The file's lines from the third on, skipping leading
	/// lines that start with a given prefix and all empty lines, are joined after a fixed header.
	/// The result is written to the user license file when it contains a given element, otherwise
	/// to the license file, and then validated.
	/// </summary>
	internal bool ImportLicenseFile()
	{
		InitializeLicensePaths();
		Rhino.UI.OpenFileDialog dialog = new Rhino.UI.OpenFileDialog();
		dialog.Filter = StringTable.qtp(57147);
		if (!dialog.ShowOpenDialog())
			return false;
		string failMessage = string.Concat(StringTable.qtp(57341), userLicenseDir, StringTable.qtp(56909));
		// Importing the license file itself would lose it when the old copy is deleted below, so
		// it is first renamed with a suffix and read from there.
		if (string.Compare(dialog.FileName, licenseFile, true) == 0)
		{
			string movedFile = string.Concat(licenseFile, StringTable.qtp(56957));
			if (File.Exists(movedFile))
				File.Delete(movedFile);
			File.Move(dialog.FileName, movedFile);
			dialog.FileName = movedFile;
		}
		if (!Directory.Exists(userLicenseDir))
		{
			Directory.CreateDirectory(userLicenseDir);
			if (!Directory.Exists(userLicenseDir))
			{
				System.Windows.Forms.MessageBox.Show(failMessage, StringTable.qtp(56833), System.Windows.Forms.MessageBoxButtons.OK);
				return false;
			}
		}
		if (File.Exists(licenseFile))
		{
			// If the existing license file cannot be deleted, for example because it is locked,
			// the import stops.
			DeleteLicenseFile();
			if (File.Exists(licenseFile))
				return false;
		}
		StreamReader sr = new StreamReader(dialog.FileName, System.Text.Encoding.UTF8);
		string content = sr.ReadToEnd();
		sr.Close();
		string[] lines = content.Split(StringTable.qtp(56839).ToCharArray());
		string licenseXml = StringTable.qtp(56841);
		int i = 2;
		int count = lines.GetUpperBound(0) + 1;
		while (i < count && (lines[i].Trim().StartsWith(StringTable.qtp(56874)) || lines[i] == ""))
			i++;
		for (; i < count; i++)
		{
			if (lines[i] != "")
				licenseXml = string.Concat(licenseXml, lines[i], StringTable.qtp(56839));
		}
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(licenseXml);
			XmlNodeList nodeList = doc.GetElementsByTagName(StringTable.qtp(56879));
			string target = (nodeList == null || nodeList.Count == 0) ? licenseFile : userLicenseFile;
			XmlTextWriter writer = new XmlTextWriter(target, System.Text.Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			doc.WriteTo(writer);
			writer.Flush();
			writer.Close();
			if (File.Exists(target))
			{
				VALIDATE v = VALIDATE.EXPIRED;
				// IsFreshInstall is cleared for the call so the just-written file is checked
				// instead of the lease, then restored.
				bool freshInstall = IsFreshInstall;
				IsFreshInstall = false;
				// content is reused as the message buffer, so after this call it holds the file
				// text with any validation messages appended, or a message that replaced it, and
				// that is what gets printed or copied.
				v = ValidateUserLicense(true, j.ahe, ref content);
				IsFreshInstall = freshInstall;
				if (v == VALIDATE.VALID)
				{
					Rhino.UI.Dialogs.ShowMessage(StringTable.qtp(56884), StringTable.qtp(57044), Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Information);
					return true;
				}
				if (!string.IsNullOrEmpty(content))
					ggBasic.printMessage(content);
			}
		}
		catch (Exception)
		{
			// On a parse or write failure the text is copied to the clipboard and an error dialog
			// is shown.
			if (!string.IsNullOrEmpty(content))
			{
				ggBasic.SetClipboardText(content);
				Rhino.UI.Dialogs.ShowMessage(StringTable.qtp(57052), StringTable.qtp(56833), Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Error);
			}
			return false;
		}
		System.Windows.Forms.MessageBox.Show(StringTable.qtp(57023), StringTable.qtp(56833));
		return false;
	}

	/// <summary>
	/// Builds a text report of the user license file followed by the result of a full Validate,
	/// whose messages are appended to the same report; a missing file is reported with its path.
	/// </summary>
	internal string DescribeLicenseFile()
	{
		ShowWarning = false;
		string report = "";
		try
		{
			if (File.Exists(userLicenseFile))
			{
				StreamReader sr = new StreamReader(userLicenseFile, System.Text.Encoding.UTF8);
				string content = sr.ReadToEnd();
				report = report + content + StringTable.qtp(56742);
				sr.Close();
				VALIDATE v = Validate(true, "", ref report);
				report = report + StringTable.qtp(56753) + v.ToString() + StringTable.qtp(56742);
			}
			else
				report = report + StringTable.qtp(41905) + userLicenseFile + StringTable.qtp(56742);
		}
		catch (Exception e)
		{
			report = report + StringTable.qtp(41565) + e.Message + StringTable.qtp(56742);
		}
		return report;
	}

	internal string GetLicenseReport()
	{
		string report = StringTable.qtp(41580) + DateTime.Now.ToString(StringTable.qtp(41719)) + StringTable.qtp(41601);
		// GetTempFileName creates an empty file; deleting it leaves a free name to move the
		// license file to.
		string tempFile = Path.GetTempFileName();
		try
		{
			File.Delete(tempFile);
		}
		catch { }
		if (File.Exists(userLicenseFile))
		{
			// With both files present, the license file is reported and validated by itself, then
			// moved aside so the DescribeLicenseFile call checks the user license and server path
			// without it, and moved back afterwards.
			if (File.Exists(licenseFile))
			{
				StreamReader sr = new StreamReader(licenseFile, System.Text.Encoding.UTF8);
				string content = sr.ReadToEnd();
				sr.Close();
				report = report + StringTable.qtp(47737) + licenseFile + StringTable.qtp(47830);
				report += content;
				report += StringTable.qtp(47851);
				VALIDATE v = validateUserLicenseString(content, "", ref report);
				report = report + StringTable.qtp(47761) + v.ToString();
				try
				{
					File.Move(licenseFile, tempFile);
				}
				catch { }
			}
			report = report + StringTable.qtp(47790) + userLicenseFile;
			report += DescribeLicenseFile();
			if (File.Exists(tempFile))
			{
				try
				{
					File.Move(tempFile, licenseFile);
				}
				catch { }
			}
		}
		return report;
	}

	/// <summary>
	/// Results of the Validate methods. VALIDIFC marks a success found only by
	/// ValidateWithFallback's server check, INUSE comes from a server reply, INCAPABLE from the
	/// Rhino 7 restriction, and TAMPER blocks further checks while set.
	/// </summary>
	internal enum VALIDATE
	{
		EXPIRED = 0,
		VALID = 1,
		VALIDIFC = 2,
		INVALID = 3,
		NOFILE = 4,
		NOSIG = 5,
		TAMPER = 6,
		INUSE = 7,
		INCAPABLE = 8,
	}
}
