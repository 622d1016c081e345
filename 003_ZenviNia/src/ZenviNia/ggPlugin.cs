/*
 * Defines the Rhino plug-in entry point. It loads at startup and fills its static descriptive
 * fields from the string table. On load it creates and initializes GGRhinoUtil, on shutdown it
 * saves settings through it, and it hands scripts the object that GGRhinoUtil provides.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using ZenviNia.Structure;

namespace ZenviNia
{
		public class ggPlugin : PlugIn
		{
				internal static string productPrefix;
				public static System.Guid mPlugInID;  
				internal static string displayName;
				internal static string companyName;
				internal static string supportUrl;
				internal static string contactName;
				internal static string contactAddress;
				internal static string helpAddress;
				internal static string documentationPath;
				internal static string feedbackUrl;
				internal static string logFilePath;
				internal static string assemblyVersion;
				internal static bool isEnabled;


				static public ggPlugin mPlugin { get; private set; }
				public ggPlugin()
				{
						mPlugin = this;
				}
                        /// <summary>
                        /// Requests a license that supports Rhino accounts; the product key
                        /// validator below rejects every key, returning null license data and a
                        /// hidden message.
                        /// </summary>
                        public bool getLicense(OnLeaseChangedDelegate leaseChangedDelegate)
                        {
                            LicenseCapabilities capabilities = LicenseCapabilities.SupportsRhinoAccounts;
                            return GetLicense(capabilities, null, ValidateProductKeyDelegate,leaseChangedDelegate);
                        }

                        public ValidateResult ValidateProductKeyDelegate(string productKey, out LicenseData licenseData)
                        {
                            licenseData = null;
                            return ValidateResult.ErrorHideMessage;
                        }

                        /// <summary>
                        /// The static constructor runs before the first instance constructor, so
                        /// its reset of mPlugin to null does not undo the assignment made there.
                        /// </summary>
                        static ggPlugin()
				{
                    productPrefix = StringTable.qtp(25156);
                    mPlugInID = new System.Guid("A6C69864-F167-4DFB-9D45-062B7A1F10D7");
						displayName = StringTable.qtp(25654);
						companyName = StringTable.qtp(25795);
						supportUrl = StringTable.qtp(25827);
						contactName = StringTable.qtp(25735);
						contactAddress = StringTable.qtp(25741);
						helpAddress = StringTable.qtp(25735);
						documentationPath = StringTable.qtp(25746);
						feedbackUrl = StringTable.qtp(25750) + contactName;
						logFilePath = productPrefix + StringTable.qtp(25753);
					assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
					isEnabled = true;
                    mPlugin = null;
				}
			override public Rhino.PlugIns.PlugInLoadTime LoadTime
			{
				get{ return Rhino.PlugIns.PlugInLoadTime.AtStartup; }
			}
			protected override LoadReturnCode OnLoad(ref string errorMessage)
			{
				try
				{
				    // Passing this lets GGRhinoUtil use this plug-in's settings instead of looking
				    // it up by id. Exceptions escaping construction or Initialize are reported
				    // with the display name.
				    return (new GGRhinoUtil(this)).Initialize(ref errorMessage);
				}
				catch (Exception exception)
				{
					errorMessage = "Failed to set up " + displayName + ", " + exception.Message;
				}
				return Rhino.PlugIns.LoadReturnCode.ErrorShowDialog;
			}
			protected override void OnShutdown()
			{
				// Relies on Instance having been set when OnLoad constructed GGRhinoUtil.
				GGRhinoUtil.Instance.unload();
			}
			//Return a plug-in object that can be accessed from scripts
			public override object GetPlugInObject()
			{
				// The callee ignores this empty interface id and returns a new script object each
				// time.
				Guid iid = Guid.Empty;
				return GGRhinoUtil.GetPlugInObjectInterface(ref iid);
			}
		}
	}
