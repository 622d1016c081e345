/*
 * Builds command lines for the plug-in's list command and runs them through Rhino's script runner,
 * so a list of nodes or elements can be selected, displayed or cleared from outside a command.
 */
using System;
using Rhino;
using Rhino.UI;
using System.Windows.Forms;
using Rhino.Commands;
namespace  ZenviNia
{
	public class brasatecUtilListApply
	{
		static public string mCmdName; 
		static public string mMode; // MODE
		static public string mSelect; 
		static public string mView; 
		static public string mNodes; 
		static public string mElements; 
		static public string mType;  // TYPE
		static public string mTrue; 
		public static string mFalse; 
		public static string mResetHidden; 
		static public string mClear; 
		static public string mListDef;
		internal static bool commandsEnabled = true;
    static brasatecUtilListApply() {
              mCmdName = PluginIds.CommandPrefix + StringTable.qtp(25140);
              mMode = "MODE";
              mSelect = "SELECT";
              mView = "DISPLAY";
              mNodes = "NODES";
              mElements = "ELEMENTS";
              mType = "TYPE";
              mTrue = "TRUE";
              mFalse = "FALSE";
              mResetHidden = "RESETHIDDEN";
							mClear = "CLEAR";
							mListDef = "";
							commandsEnabled = true;
		}
		/// <summary>
		/// With nodes and select true and list "1 2", the script is the command name followed by
		/// TYPE NODES MODE SELECT "1 2". Nothing runs while commands are disabled or another
		/// command is active.
		/// </summary>
		static public void applyListCmd(bool nodes, bool select, string list) {
			if (!commandsEnabled)
                return;
				if (Command.InCommand())
					return;
		        String command = mCmdName +" "+mType+" ";
				if (nodes==true) 
					command +=  mNodes;
				else
					command +=  mElements;
		        command +=   " "+ mMode +" ";
				if (select == true)
					command += mSelect;
                else
					command += mView;
				// mListDef holds the list only while the script runs, then is reset to empty.
				mListDef = list;
		        command +=   " \"" + list + "\""; 
				RhinoApp.RunScript(command, false);
				mListDef = "";
			}
		static public void clearListCmd() {
			if (!commandsEnabled)
                return;
			if (Command.InCommand())
				return;
			String command = mCmdName + " " + mClear; 
			RhinoApp.RunScript(command, false);
			}
		}
	}
