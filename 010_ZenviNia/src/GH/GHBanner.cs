/*
 * Registers the plugin's identity with Grasshopper: icon, description and author fields are fixed
 * literals, while the name and version are read from ggAssemblyInfo each time they are requested.
 */
using ZenviNia.GGRhino;
using Grasshopper.Kernel;
using System.Drawing;
namespace ZenviNia.GH
{
    public class GHBanner : GH_AssemblyInfo
	{
		public override Bitmap Icon { get { return Properties.Resources.robot_101; } }
        public override string Description { get { return "Components  to generate Robot Structural Analysis Data"; } }
        public override string Name { get => ggAssemblyInfo.mName; }
		public override string Version { get => ggAssemblyInfo.Version; }
		public override string AuthorContact { get { return "support@vendor.example"; } }
		public override string AuthorName { get { return "ZenviNia Pty Ltd"; } }
	}
}
