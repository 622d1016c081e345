// Namespaces that files import but that hold nothing this tree uses: one empty marker each, so
// the imports resolve. (ZenviNia.DSTV also holds the one type StructElem takes from it.)
namespace ZenviNia.DSTV { internal enum ElementTypeEnum { BEAM } }
namespace ZenviNia.Utilities { internal static class DrawingUtilities { } }
namespace ZenviNia.SolviFen { internal static class SolviFenNamespace { } }
namespace ZenviNia.IfcUtilities { internal static class IfcUtilitiesNamespace { } }
namespace ZenviNia.Licensing { internal static class LicensingNamespace { } }
namespace ZenviNia.Structure.Analytical { internal static class AnalyticalNamespace { } }
// Imported only by the Grasshopper plug-in (010).
namespace ZenviNia.Engineering { internal static class EngineeringNamespace { } }
namespace ZenviNia.Export { internal static class ExportNamespace { } }
namespace ZenviNia.GH.Commands { internal static class CommandsNamespace { } }
namespace ZenviNia.GH.Structure.Karamba.Results { internal static class ResultsNamespace { } }
namespace ZenviNia.GH.Types { internal static class TypesNamespace { } }
namespace ZenviNia.GHS { internal static class GHSNamespace { } }
namespace ZenviNia.Serialization { internal static class SerializationNamespace { } }
namespace ZenviNia.Structure.FEM { internal static class FEMNamespace { } }
namespace ZenviNia.Structure.Karamba { internal static class KarambaNamespace { } }
namespace ZenviNia.Structure.Limits { internal static class LimitsNamespace { } }
namespace ZenviNia.Structure.Loading { internal static class LoadingNamespace { } }
namespace ZenviNia.Structure.ROB { internal static class ROBNamespace { } }
namespace ZenviNia.Structure.ROBOT.Timber { internal static class TimberNamespace { } }
namespace ZenviNia.Structure.StructData { internal static class StructDataNamespace { } }
namespace ZenviNia.Utility { internal static class UtilityNamespace { } }
namespace ZenviNia.Structure.ROBOT2025 { internal static class ROBOT2025Namespace { } }
namespace ZenviNia.Structure.ROBOT2017 { internal static class ROBOT2017Namespace { } }
namespace ggRhinoRobot { internal static class ggRhinoRobotNamespace { } }
namespace ggRhinoRobot.Helpers { internal static class HelpersNamespace { } }
namespace ggRobot2025 { internal static class ggRobot2025Namespace { } }
namespace ggRobot2017 { internal static class ggRobot2017Namespace { } }
