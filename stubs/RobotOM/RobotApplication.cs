// Stand-in for Autodesk Robot Structural Analysis (RobotOM COM interop): application, project, preferences, views,
// calculation engine, and the project file (SaveAs writes the in-memory model as JSON text, Open reads it back).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RobotOM
{
    public interface IRobotApplication
    {
        RobotProject Project { get; }
        int Visible { get; set; }
        int Interactive { get; set; }
        string ProgramVersion { get; }
        RobotComponentFactory CmpntFactory { get; }
        RobotPreferences Preferences { get; }
    }
    public class RobotApplication : IRobotApplication
    {
        // One Robot runs at a time: every application object reaches its project, as Robot's COM server does.
        static readonly RobotProject Running = new RobotProject();
        public RobotProject Project => Running;
        public int Visible { get; set; }
        public int Interactive { get; set; } = 1;
        /// <summary>
        /// A fixed text in this stub, whereas Robot reports the version of the program that is
        /// running.
        /// </summary>
        public string ProgramVersion => "0.0 (stand-in)";
        public RobotComponentFactory CmpntFactory { get; } = new RobotComponentFactory();
        public RobotPreferences Preferences { get; } = new RobotPreferences();
    }
    public class RobotApplicationClass : RobotApplication { }

    public class RobotPreferences
    {
        /// <summary>
        /// The directory kind passed in is ignored. This stub always gives the folder its own
        /// assembly was loaded from, whereas Robot gives the folder that the requested kind names.
        /// </summary>
        public string GetDirectory(IRobotDirectory dir) => Path.GetDirectoryName(typeof(RobotPreferences).Assembly.Location);
    }

    public interface IRobotCalcEngine { }
    // No solver: results come from StandInResults.
    public class RobotCalcEngine : IRobotCalcEngine { public int Calculate() => 1; }

    public class RobotProject
    {
        class ProjectFile { public IRobotProjectType Type; public RobotStructure Structure; public RobotProjectPreferences Preferences; }
        public RobotStructure Structure { get; private set; } = new RobotStructure();
        public RobotCalcEngine CalcEngine { get; } = new RobotCalcEngine();
        public RobotProjectPreferences Preferences { get; private set; } = new RobotProjectPreferences();
        public RobotViewMngr ViewMngr { get; } = new RobotViewMngr();
        // COM boolean: -1 while a project is open, 0 otherwise.
        public int IsActive { get; private set; }
        public string FileName { get; private set; } = "";
        public string Name => string.IsNullOrEmpty(FileName) ? "" : Path.GetFileNameWithoutExtension(FileName);
        public void New(IRobotProjectType type)
        {
            Structure.Take(new RobotStructure { Type = type });
            Preferences = new RobotProjectPreferences();
            FileName = ""; IsActive = -1;
        }
        public void Open(string fileName)
        {
            var f = JsonConvert.DeserializeObject<ProjectFile>(File.ReadAllText(fileName), Settings);
            Structure.Take(f.Structure); Structure.Type = f.Type; Preferences = f.Preferences;
            FileName = fileName; IsActive = -1;
        }
        public void SaveAs(string fileName)
        {
            File.WriteAllText(fileName, JsonConvert.SerializeObject(new ProjectFile { Type = Structure.Type, Structure = Structure, Preferences = Preferences }, Settings));
            FileName = fileName;
        }
        public void Close() { Structure.Take(new RobotStructure()); Preferences = new RobotProjectPreferences(); FileName = ""; IsActive = 0; }

        // Every stand-in object is written field by field (private ones too), with shared objects kept shared.
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new FieldResolver(),
            Formatting = Formatting.Indented,
            Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() },
        };
        class FieldResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                if (type.Namespace != "RobotOM") return base.CreateProperties(type, memberSerialization);
                var list = new List<JsonProperty>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized) continue;
                        var p = CreateProperty(f, memberSerialization);
                        string n = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
                        p.PropertyName = t == type ? n : t.Name + "." + n;
                        p.Readable = p.Writable = true;
                        list.Add(p);
                    }
                return list;
            }
            protected override JsonContract CreateContract(Type objectType)
            {
                var c = base.CreateContract(objectType);
                if (c is JsonObjectContract oc && objectType.Namespace == "RobotOM" && oc.DefaultCreator == null)
                    oc.DefaultCreator = () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
                return c;
            }
        }
    }

    public interface IRobotProjectPreferences
    {
        RobotPrefMaterials Materials { get; }
        RobotMeshParams MeshParams { get; }
    }
    public class RobotProjectPreferences : IRobotProjectPreferences
    {
        public RobotPrefMaterials Materials { get; set; } = new RobotPrefMaterials();
        public RobotMeshParams MeshParams { get; set; } = new RobotMeshParams();
        public RobotUnitMngr Units { get; set; } = new RobotUnitMngr();
    }
    public class RobotPrefMaterials
    {
        public Dictionary<IRobotMaterialType, string> Defaults = new Dictionary<IRobotMaterialType, string>();
        /// <summary>
        /// A material type with no default set gives an empty name in this stub, whereas Robot
        /// answers from the default materials of the project's preferences.
        /// </summary>
        public string GetDefault(IRobotMaterialType type) => Defaults.TryGetValue(type, out var n) ? n : "";
    }
    public interface IRobotMeshParams { RobotMeshSurfaceParams SurfaceParams { get; } }
    public class RobotMeshParams : IRobotMeshParams { public RobotMeshSurfaceParams SurfaceParams { get; set; } = new RobotMeshSurfaceParams(); }
    public class RobotMeshSurfaceParams
    {
        public RobotMeshCoonsParams Coons { get; set; } = new RobotMeshCoonsParams();
        public RobotMeshDelaunayParams Delaunay { get; set; } = new RobotMeshDelaunayParams();
        public RobotMeshGeneration Generation { get; set; } = new RobotMeshGeneration();
        public RobotMeshMethod Method { get; set; } = new RobotMeshMethod();
    }
    // The callers assign enums of their own to some parameters: any enum is taken and kept as its code.
    public interface IRobotMeshCoonsParams { Enum ForcingRatio { get; set; } Enum PanelDivisionType { get; set; } }
    public class RobotMeshCoonsParams : IRobotMeshCoonsParams
    {
        public int ForcingRatioCode, PanelDivisionCode;
        public Enum ForcingRatio { get => (IRobotMeshForcingRatio)ForcingRatioCode; set => ForcingRatioCode = Convert.ToInt32(value); }
        public Enum PanelDivisionType { get => (IRobotMeshPanelDivType)PanelDivisionCode; set => PanelDivisionCode = Convert.ToInt32(value); }
    }
    public interface IRobotMeshDelaunayParams
    {
        bool EmittersSmoothing { get; set; }
        double H0 { get; set; }
        double H_max { get; set; }
        int NumberOfLevels { get; set; }
        double Q { get; set; }
        bool RegularMesh { get; set; }
        Enum Type { get; set; }
    }
    public class RobotMeshDelaunayParams : IRobotMeshDelaunayParams
    {
        public bool EmittersSmoothing { get; set; }
        public double H0 { get; set; }
        public double H_max { get; set; }
        public int NumberOfLevels { get; set; }
        public double Q { get; set; }
        public bool RegularMesh { get; set; }
        public int TypeCode;
        public Enum Type { get => (IRobotMeshDelaunayType)TypeCode; set => TypeCode = Convert.ToInt32(value); }
    }
    public class RobotMeshGeneration { public IRobotMeshGenerationType Type { get; set; } public double ElementSize { get; set; } }
    public class RobotMeshMethod { public IRobotMeshMethodType Method { get; set; } = IRobotMeshMethodType.IRMMT_DELAUNAY; }

    public interface IRobotUnitData { string Name { get; set; } bool E { get; set; } int Precision { get; set; } }
    public interface IRobotUnitComplexData : IRobotUnitData { string Name2 { get; set; } }
    public class RobotUnitData : IRobotUnitComplexData
    {
        public string Name { get; set; } = "";
        public string Name2 { get; set; } = "";
        public bool E { get; set; }
        public int Precision { get; set; } = 2;
    }
    public class RobotUnitMngr
    {
        public Dictionary<IRobotUnitType, RobotUnitData> Units = new Dictionary<IRobotUnitType, RobotUnitData>();
        public RobotUnitData Get(IRobotUnitType type)
        {
            // A unit type that was never set gives a blank unit with precision 2 in this stub,
            // whereas Robot has a unit in place for every type.
            if (!Units.TryGetValue(type, out var d)) return new RobotUnitData();
            return new RobotUnitData { Name = d.Name, Name2 = d.Name2, E = d.E, Precision = d.Precision };
        }
        public void Set(IRobotUnitType type, IRobotUnitData data)
            => Units[type] = new RobotUnitData { Name = data.Name, Name2 = (data as IRobotUnitComplexData)?.Name2 ?? "", E = data.E, Precision = data.Precision };
        public void Refresh() { }
    }

    public interface IRobotView { IRobotViewProjection Projection { get; set; } int Visible { get; set; } void Redraw(int all); }
    public interface IRobotView2 : IRobotView { }
    public class RobotView : IRobotView2
    {
        public IRobotViewProjection Projection { get; set; }
        public int Visible { get; set; }
        /// <summary>
        /// Redraw repaints nothing in this stub, whereas Robot redraws the view.
        /// </summary>
        public void Redraw(int all) { }
    }
    public class RobotViewMngr
    {
        readonly Dictionary<int, RobotView> views = new Dictionary<int, RobotView>();
        public RobotView GetView(int index) { if (!views.TryGetValue(index, out var v)) views[index] = v = new RobotView(); return v; }
        public int ViewCount => views.Count;
        public void Refresh() { }
    }
}
