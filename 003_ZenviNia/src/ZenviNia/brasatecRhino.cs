/*
 * Hosts the plug-in's working logic inside Rhino. GGRhinoUtil is constructed at load and records
 * itself in the static Instance that other code reaches. Initialize prepares options and the event
 * watcher and copies support files out of the assembly's folder. Its command methods check the
 * license before converting between Robot projects, IFC files and Rhino models, and its settings
 * accessors read and write the host plug-in's persistent settings. BRASATECScript is the
 * COM-visible object handed to scripts, and it opens models into the active document.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.PlugIns;


namespace ZenviNia
{
	public class GGRhinoUtil
	{
		/// <summary>
		/// Shared structural model; openModel replaces it with a fresh instance on every call, so
		/// an earlier model is dropped even when the new import fails.
		/// </summary>
		internal StructureAnalysisModel analysisModel = new StructureAnalysisModel();
		/// <summary>
		/// Cleared and enabled by InitEventWatcher during Initialize; ReadDocument and
		/// disableEventWatcher stop its model views through Instance.
		/// </summary>
		internal ZenviNia.GGRhino.RHINOEventWatcher eventWatcher = new ZenviNia.GGRhino.RHINOEventWatcher();
		/// <summary>
		/// Set by the constructor, so the most recently constructed object is the one static
		/// callers see.
		/// </summary>
		public static GGRhinoUtil Instance { get; private set; }
		readonly PlugIn plugin = null;
		/// <summary>
		/// When no plug-in is passed, the host plug-in is looked up by id; if that object is not a
		/// PlugIn, plugin stays null and every settings accessor falls back to its default.
		/// </summary>
		public GGRhinoUtil(PlugIn rcPlugin)
		{
			Instance = this;
			if (rcPlugin != null)
				this.plugin = rcPlugin;
			else
			{
				object p = RhinoApp.GetPlugInObject(PluginIds.PlugInId);
				this.plugin = p as PlugIn;
			}
			// The created object is not kept here; it is built only for whatever its constructor
			// does.
			new LicenseManager();
		}
		/// <summary>
		/// Returns Success when every step completes. Any exception, including a malformed version
		/// string at the date parse, becomes ErrorShowDialog with the exception text in
		/// errorMessage.
		/// </summary>
		public LoadReturnCode Initialize(ref string errorMessage)
		{
			try
			{
				// Options must exist first because the version check below reads
				// geomGymOptions.binary.
				OptionsHolder.mGeomGymSetup = new OptionsHolder();
				OptionsHolder.mGeomGymSetup.geomGymOptions = new GeomGymOptions();
				brasatecUtilListApply.commandsEnabled = true;
				InitEventWatcher();
				SetupFiles();
				DateTime modelDate = DateTime.Today;
				String na = DateCodec.getDllVersion(OptionsHolder.mGeomGymSetup.geomGymOptions.binary);
				// The version string is split 4+2+2 into year, month and the remaining characters
				// as day. A string shorter than six characters makes Substring throw, and the
				// catch below reports that as a load failure.
				DateTime expDate = new DateTime(Int32.Parse(na.Substring(0, 4)), Int32.Parse(na.Substring(4, 2)), Int32.Parse(na.Substring(6)));
				// Only when today is strictly later than that date is binary recomputed from
				// today's year, month and day, each formatted with a table string.
				if (modelDate.CompareTo(expDate) > 0)
					OptionsHolder.mGeomGymSetup.geomGymOptions.binary = DateCodec.getGGDllVersion(modelDate.Year.ToString(StringTable.qtp(25366)) + modelDate.Month.ToString(StringTable.qtp(27383)) + modelDate.Day.ToString(StringTable.qtp(27383)));
				return LoadReturnCode.Success;

			}
			catch (System.Exception ex)
			{
				
				errorMessage = ex.Message;
			}
			
			return LoadReturnCode.ErrorShowDialog;
		}

		public bool IsRunningOnOSX() 
		{
			return Rhino.Runtime.HostUtils.RunningOnOSX;
		}

		/// <summary>
		/// Copies two files found beside the executing assembly into a folder under common
		/// application data whose name includes Rhino's major version, overwriting older copies.
		/// Each copy has its own try, so one failure does not stop the other, and every error is
		/// swallowed, so a failed copy never stops loading.
		/// </summary>
		private void SetupFiles()
		{
			try
			{
				string commonFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
				string targetFolder = System.IO.Path.Combine(commonFolder, StringTable.qtp(27272), StringTable.qtp(27326) + Rhino.RhinoApp.Version.Major.ToString());
				String fileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
				String fileLocalName = System.IO.Path.GetFileNameWithoutExtension(fileName);
				String fileDirectory = System.IO.Path.GetDirectoryName(fileName);
				// Source file paths
				string sourceName = fileLocalName + StringTable.qtp(26948);
				// The first file is copied under a different name from its source; the menu file
				// keeps its own name.
				string destPath = fileLocalName + StringTable.qtp(26953);
				string menuName = fileLocalName + StringTable.qtp(26958);
				string sourcePath = System.IO.Path.Combine(fileDirectory, sourceName);
				string sourceMenuPath = System.IO.Path.Combine(fileDirectory, menuName);
				// If the menu file is missing, a second name is tried, formed by removing one
				// table string from the menu name.
				if (!System.IO.File.Exists(sourceMenuPath))
					sourceMenuPath = System.IO.Path.Combine(fileDirectory, menuName.Replace(StringTable.qtp(27326), ""));
				if (System.IO.File.Exists(sourcePath))
				{
					try
					{
						if (!System.IO.Directory.Exists(targetFolder))
							System.IO.Directory.CreateDirectory(targetFolder);
						System.IO.File.Copy(sourcePath, System.IO.Path.Combine(targetFolder, destPath), true);
					}
					catch  {}
				}
				if (System.IO.File.Exists(sourceMenuPath))
				{
					try
					{
						if (!System.IO.Directory.Exists(targetFolder))
							System.IO.Directory.CreateDirectory(targetFolder);
						System.IO.File.Copy(sourceMenuPath, System.IO.Path.Combine(targetFolder, menuName), true);
					}
					catch  {}
				}
			}
			catch  {}
		
		}
		/// <summary>
		/// Failures are printed to the command line rather than thrown, so unload always proceeds.
		/// </summary>
		public void SaveAppSettings()
		{
			try
			{
			    String filePath = OptionsHolder.mGeomGymSetup.geomGymOptions.SaveAppSettingsFile(ProductInfo.ProductName);
			    ggBasic.printMessage("Settings Saved to:"+filePath);
			}
			catch (Exception ex) 
			{
			  ggBasic.printMessage("ZenviNia: Failed to save global settings "+ex.Message+", "+ex.StackTrace); 
			}
		}
		/// <summary>
		/// Called from plug-in shutdown; always returns true after trying to save settings.
		/// </summary>
		public bool unload()
		{
			SaveAppSettings();
			return true;
		}

		public bool openModel(Rhino.RhinoDoc rhinoDoc, string filename, bool showDialogs)
		{
		    bool readMultiple = true;
		    // The shared model is replaced before importing, and multiple-model reading is
		    // switched on.
		    analysisModel = new StructureAnalysisModel();
		    return analysisModel.ImportAndDraw(rhinoDoc, readMultiple, showDialogs, filename);
		}

		/// <summary>
		/// Loads a Robot project, asks for a save path and writes the model as IFC4 design transfer
		/// with default options. Returns false when both license checks fail, nothing is read or no
		/// path is given; otherwise it returns the result of WriteFile.
		/// </summary>
		public bool ConvertToIFC()
		{
			LicenseManager.VALIDATE status = LicenseManager.Instance.ValidateAndLog();
			if (status != LicenseManager.VALIDATE.VALID)
			{
				// A failed validation is retried once with the current-license check before giving
				// up.
				status = LicenseManager.Instance.ValidateCurrentAndLog();
				if (status != LicenseManager.VALIDATE.VALID)
					return false;
			}
            ggBasic.printMessage("Converting to IFC...");

            StructureAnalysisModel model = new StructureAnalysisModel();
		    bool read = model.LoadRobotProject("");
			if (read)
			{
                string fileName = UtilityIFC.SeekSavePath();
                if (string.IsNullOrEmpty(fileName))
                    return false;
                StructureAnalysisModel.ConvertToIfcOptions convertOptions = new StructureAnalysisModel.ConvertToIfcOptions();
                DatabaseIfc ifcDatabase = model.ConvertToIfc(ModelView.Ifc4DesignTransfer, convertOptions);
                return ifcDatabase.WriteFile(fileName); 
			}
			return false;
		}

		/// <summary>
		/// Reads an IFC file chosen by the user and locates a structural analysis model in it. It
		/// lets the user choose whether to convert only analysis members, then bakes the result
		/// into a newly created Robot application.
		/// </summary>
		public bool convertFromIFC()
		{
			LicenseManager.VALIDATE status = LicenseManager.Instance.ValidateAndLog();
			if (status != LicenseManager.VALIDATE.VALID)
			{
				status = LicenseManager.Instance.ValidateCurrentAndLog();
				if (status != LicenseManager.VALIDATE.VALID)
					return false;
			}
            ggBasic.printMessage("Opening IFC File...");
            string filename = UtilityIFC.SeekOpenPath();
            if (String.IsNullOrEmpty(filename))
                return false;
		    DatabaseIfc database = new DatabaseIfc(filename);
		    IfcContext context = database.Context;
		    if (context == null)
            {
                ggBasic.printMessage("File contains no IFC context information");
                return false;
            }
		    // Lengths in the file are scaled to SI with the database's own factor.
		    IfcStructuralAnalysisModel.ConvertFromIfcOptions converOptions = new IfcStructuralAnalysisModel.ConvertFromIfcOptions(database.ScaleSI);
            IfcProject project = context as IfcProject;
            if (project == null)
            {
                ggBasic.printMessage("File contains no IFC project information");
                return false;
            }
		    IfcStructuralAnalysisModel sam = null;
		    // Lookup order is: the analysis model found from the project's root spatial element;
		    // if there is no root element, the first analysis model among the definitions the
		    // project declares; and finally the root element's direct children.
		    IfcSpatialElement spatial = project.RootElement();
		    if (spatial != null)
		        sam = spatial.FindStructAnalysisModel(false);
		    else
		        sam = project.Declares.SelectMany(x => x.RelatedDefinitions).OfType<IfcStructuralAnalysisModel>().FirstOrDefault();

		    if (sam == null && spatial != null)
		    {
		        foreach (BaseClassIfc def in spatial.ChildElements)
		        {
		            sam = def as IfcStructuralAnalysisModel;
		            if (sam != null)
		                break;
		        }
		    }
            
            // Defaults to on when an analysis model was found; with none, no prompt is shown and
            // AnalysisMembersOnly ends up false.
            OptionToggle key = new OptionToggle(sam != null, StringTable.qtp(26723), StringTable.qtp(26731));
            if (sam != null)
            {
                GetOption go = new GetOption();
                go.AcceptNothing(true);
                go.SetCommandPrompt("Select IFC-Products IFC Set");
                if (sam != null)
                    go.AddOptionToggle("AnalysisModel", ref key);
                // Each click on the toggle returns Option and prompts again; Enter or any other
                // result ends the loop, keeping the toggle's last value.
                while (go.Get() == Rhino.Input.GetResult.Option)
                    continue;
            }
		    converOptions.AnalysisMembersOnly = key.CurrentValue;

		    StructureAnalysisModel structModel = new StructureAnalysisModel();
			project.extractStructureAnalysis(structModel, converOptions);
			string str = "";
            RobotOM.RobotApplication robApp = new RobotOM.RobotApplicationClass();
            StructureAnalysisModel.BakeOptions bOpts = new StructureAnalysisModel.BakeOptions() { ProjectType = ProjectType.BUILDING };
            structModel.BakeWithApplication(true, robApp, bOpts);
			if (!string.IsNullOrEmpty(str))
			{
				ggBasic.printMessage(str);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Parses the XML into the shared command-line options. A zero point tolerance becomes
		/// 0.001, and multiple-model mode stops every watched view. On any exception the options
		/// are rebuilt from an empty string, and every path returns false.
		/// </summary>
		public bool ReadDocument(String xmlString)
		{
			try
			{
				if (!string.IsNullOrEmpty(xmlString))
				{
					StructureModel.commandLineOpts = new StructDocOptions(xmlString);
					double tol = StructureModel.commandLineOpts.pointTol;
					if (tol == 0)
					{
						StructureModel.commandLineOpts.pointTol = 0.001;
					}
                    if (StructureModel.commandLineOpts.optMultipleModel)
                    {
                        Instance.eventWatcher.stopAllModelViews();
                    }
				}
			}
			catch (System.Exception) 
			{ 
				StructureModel.commandLineOpts = new StructDocOptions("");
			}
			return false;
		}
		/// <summary>
		/// Returns the shared options as XML, or an empty string if serialising throws.
		/// </summary>
		public string writeDoc()
		{
			try
			{
				return StructureModel.commandLineOpts.getXMLString();
			}
			catch  {}
			return "";
		}
		/// <summary>
		/// Returns 0 on success and 3 when the license file import fails; disableEventWatcher uses
		/// the same codes.
		/// </summary>
		public int updateLicense()
		{
			if (!LicenseManager.Instance.ImportLicenseFile())
				return 3;
			return 0;
		}
		/// <summary>
		/// Gathers Rhino's executable version, service release, build date and version into a body
		/// text. It wraps that text with the product name and version into one string, appends the
		/// string to a base address and starts the result as a process. An exception from Start is
		/// not caught here.
		/// </summary>
		public Result requestSupport()
		{
			string exeVersion = Rhino.RhinoApp.ExeVersion.ToString();
			string serviceRelease = Rhino.RhinoApp.ExeServiceRelease.ToString();
			string ggVer = Rhino.RhinoApp.BuildDate.ToString("yyyy-MM-dd");
			string rhinoVer = Rhino.RhinoApp.Version.ToString();
			String bodymsg = String.Format(StringTable.qtp(26849), exeVersion, serviceRelease, rhinoVer, ggVer);
			string messageSubject = "";

			messageSubject += "ZenviNia: ";
			messageSubject += StringTable.qtp(26789) + ProductInfo.ProductName + ProductInfo.ProductVersion.ToString() + StringTable.qtp(28487);
			messageSubject += StringTable.qtp(28495) + bodymsg + StringTable.qtp(28512);
			messageSubject += StringTable.qtp(28534);
			messageSubject += StringTable.qtp(28590);
		    System.Diagnostics.Process rhinoProcess = new System.Diagnostics.Process();
		    string supportURL = StringTable.qtp(28190);
		    supportURL += StringTable.qtp(28377) + messageSubject;
		    rhinoProcess.StartInfo.FileName = supportURL;
		    rhinoProcess.Start();
		    return Result.Success;
		}

		public Result requestLicense()
		{
			LicenseManager.ShowLicenseRequest();
			return Result.Success;
		}
        public int disableEventWatcher()
        {
            if (!Instance.eventWatcher.stopAllModelViews())
                return 3;
            return 0;
        }
        /// <summary>
        /// Previously tracked views are cleared before enabling, so a repeated Initialize starts
        /// from an empty set.
        /// </summary>
        internal bool InitEventWatcher()
        {
            eventWatcher.clearModelViews();
            eventWatcher.enableWatcher(true);
            return true;
        }

        // Target .NET interface. This is how plug-ins are shared with
        // script editors and other .NET language applications.
        public static object GetPlugInObjectInterface(ref Guid iid)
        {	
        	// The requested interface id is ignored, and each call returns a new script object.
        	return new BRASATECScript();
        }

		#region PropertySettings: Reading&Persisting
		/// <summary>
		/// A missing key is written back with the default, so the default becomes the stored value
		/// from then on. Without a plug-in or settings object, the default is returned and nothing
		/// is stored.
		/// </summary>
		public string GetSetting(string key, string defaultValue)
		{
			PersistentSettings settings = (plugin!=null) ? plugin.Settings : null;
			if (settings != null)
			{
			    if (settings.TryGetString(key, out string value))
			        return value;
			    settings.SetString(key, defaultValue);
			}

			return defaultValue;
		}


		public void SetSetting(string key, string value)
		{
			PersistentSettings settings = (plugin!=null) ? plugin.Settings : null;
			if (settings != null)
				settings.SetString(key, value);
		}


		/// <summary>
		/// Uses the same read-or-store-default pattern as the string overload, for doubles.
		/// </summary>
		public double GetSetting(string key, double defaultValue)
		{
			PersistentSettings settings = (plugin!=null) ? plugin.Settings : null;
			if (settings != null)
			{
			    if (settings.TryGetDouble(key, out double value))
			        return value;
			    settings.SetDouble(key, defaultValue);
			}
			return defaultValue;
		}

		public void SetSetting(string key, double value)
		{
			PersistentSettings settings = (plugin!=null) ? plugin.Settings : null;
			if (settings != null)
				settings.SetDouble(key, value);
		}

		/// <summary>
		/// Uses the same read-or-store-default pattern, for booleans.
		/// </summary>
		public bool GetSetting(string key, bool defaultValue)
		{
			PersistentSettings settings = (plugin!=null) ? plugin.Settings : null;
			if (settings != null)
			{
			    if (settings.TryGetBool(key, out bool val))
			        return val;
			    settings.SetBool(key, defaultValue);
			}
			return defaultValue;
		}


		public void SetSetting(string key, bool value)
		{
			PersistentSettings settings = (plugin!=null) ? plugin.Settings : null;
			if (settings != null)
				settings.SetBool(key, value);
		}
        #endregion
	}

     /// <summary>
     /// COM-visible object returned to scripts by GetPlugInObjectInterface.
     /// </summary>
     [System.Runtime.InteropServices.ComVisible(true)]
	public class BRASATECScript
	{
		public BRASATECScript() { 
		}

		/// <summary>
		/// Imports into the active document with multiple-model reading on and dialogs off; the
		/// model is local and not stored in GGRhinoUtil's shared field.
		/// </summary>
		public bool openModel(string filepath)
		{
			StructureAnalysisModel structModel = new StructureAnalysisModel();
		    return structModel.ImportAndDraw(Rhino.RhinoDoc.ActiveDoc, true, false, filepath);
		}
	}

}
