using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Rhino;
using Rhino.DocObjects;
using ZenviNia.Ifc;
using ZenviNia.SectionCatalogue;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Base of the analysis model: the model store (Data) and the shared settings, layers and
    /// section catalogue.
    /// </summary>
    public class StructureModel
    {
        internal static StructDocOptions Settings = new StructDocOptions();
        internal static StructDocOptions commandLineOpts = new StructDocOptions();
        internal static StructDocOptions mConfig => Settings;
        /// <summary>Cosine threshold for near-parallel tests.</summary>
        internal static double cgt = Math.Cos(0.0010471975511965976);
        internal static StructureDisplay mStructureDisplay = new StructureDisplay();
        internal static StructureDisplay Current => mStructureDisplay;
        internal static StructureDisplay Layers => mStructureDisplay;
        internal static StructureDisplay Defaults => mStructureDisplay;
        internal static StructCatalogueCollection mCatalogue = new StructCatalogueCollection();

        internal ModelData Data;
        internal ModelData mData => Data;
        internal ModelData Model => Data;
        internal ModelData robotModel => Data;
        internal ModelData RobotModel => Data;
        internal ModelData robM => Data;
        internal double mTol => cgt;
        internal StructureArrayAdvanced<ZenviNia.Structure.ROBOT.ROBOTNode> mNodes => Data.RobotNodes;
        internal StructureArray<ZenviNia.Structure.ROBOT.RobotPanel> mPanels => Data.Panels;
        internal IDMapping mIDmapping = new IDMapping();
        /// <summary>Names given to exported items in place of their own (none: the name is kept).</summary>
        internal class IDMapping
        {
            internal Dictionary<string, string> mMap = new Dictionary<string, string>();
            internal string mapID(string id) => id != null && mMap.TryGetValue(id, out string m) ? m : id;
        }
        internal ulong cgw;
        /// <summary>Point tolerance of the options in force when the model was made.</summary>
        internal double cgu = 0.001;
        internal DatabaseIfc chf, chg;

        internal StructureModel(double abstol)
        {
            Data = new ModelData((StructureAnalysisModel)this);
            Data.PointTolerance = abstol;
            Data.ResetArrays(true);
        }
        /// <summary>Opens a reference IFC file; null for an empty path or a file that is missing.</summary>
        internal DatabaseIfc cjz(string path, bool required)
        {
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                return null;
            return new DatabaseIfc(path);
        }

        /// <summary>Unit factors applied while reading text records.</summary>
        public class ScaleFactors
        {
            internal double mLength = 1, mForce = 1, mMass = 1, mTemperature = 1;
        }
        /// <summary>IFC objects already written in one export, shared between elements.</summary>
        internal class ModelInfo
        {
            internal Dictionary<string, IfcMaterial> mMaterials = new Dictionary<string, IfcMaterial>();
        }
        internal class IFCObejcts : ModelInfo
        {
            internal new Dictionary<int, IfcStyleAssignmentSelect> mMaterials = new Dictionary<int, IfcStyleAssignmentSelect>();
            internal Dictionary<int, IfcBeamType> mBeamTypes = new Dictionary<int, IfcBeamType>();
            internal Dictionary<int, IfcColumnType> mColTypes = new Dictionary<int, IfcColumnType>();
            internal Dictionary<int, IfcSlabType> mSlabTypes = new Dictionary<int, IfcSlabType>();
            internal Dictionary<int, IfcWallType> mWallTypes = new Dictionary<int, IfcWallType>();
        }
        internal class eg : IFCObejcts
        {
            internal Dictionary<int, IfcSlabType> cia = new Dictionary<int, IfcSlabType>();
        }
    }

    /// <summary>Document layers of the model.</summary>
    internal class StructureDisplay
    {
        internal class ModelLayer
        {
            internal Layer Layer;
            internal int LayerIndex => Layer == null ? -1 : Layer.Index;
        }
        internal Layer cpn;
        /// <summary>Colour of the list layers.</summary>
        internal Color cpo = Color.DarkGray;
        internal ModelLayer cpp = new ModelLayer(), cpr = new ModelLayer(), cpu = new ModelLayer(), lines = new ModelLayer(), surfaces = new ModelLayer(), NodeLayer = new ModelLayer();
        internal ModelLayer ElementLayer => cpp;
        internal Color ListLayerColor => cpo;
        /// <summary>True once the layers have been made in the document.</summary>
        internal bool cpv;

        internal static Layer GetLayer(RhinoDoc doc, string name, Layer parent, Color c) => GGRhino.GGRhino.findLayer(doc, parent == null ? name : parent.FullPath + "::" + name, c, true);
        /// <summary>Index of the item's own layer under parent (the model layers are made first), in its colour or else fallback.</summary>
        internal int ItemLayer(RhinoDoc doc, StructObj item, ModelLayer parent, Color fallback)
        {
            if (doc == null)
                return -1;
            if (!cpv)
                cpw(doc, item.ModelContext, true, false);
            return GetLayer(doc, item.genName(), parent.Layer, item.mColor.IsEmpty ? fallback : item.mColor).Index;
        }
        /// <summary>Makes (or finds) the model layers in the document.</summary>
        internal void cpw(RhinoDoc doc, StructureAnalysisModel model, bool makeCurrent, bool reset)
        {
            if (doc == null)
                return;
            cpn = GetLayer(doc, StructureAnalysisModel.LayerName, null, Color.Black);
            NodeLayer.Layer = GetLayer(doc, "Nodes", cpn, Color.Red);
            cpp.Layer = GetLayer(doc, "Elements", cpn, Color.Blue);
            lines.Layer = GetLayer(doc, "Lines", cpn, Color.Green);
            surfaces.Layer = GetLayer(doc, "Surfaces", cpn, Color.Cyan);
            cpr.Layer = GetLayer(doc, "PolyLines", cpn, Color.Magenta);
            cpu.Layer = GetLayer(doc, "Grids", cpn, Color.Gray);
            cpv = true;
        }
        internal void AddModelAttributes(RhinoDoc doc, StructureAnalysisModel model, bool makeCurrent, bool reset) => cpw(doc, model, makeCurrent, reset);
        /// <summary>Deletes the model's objects on the named layer and its sublayers.</summary>
        internal void cpx(RhinoDoc doc, string name, bool deleteLayer)
        {
            int i = doc.Layers.FindByFullPath(name, -1);
            if (i >= 0)
                StructureModelUtils.DeleteLayerObjects(null, doc.Layers[i], doc);
        }
    }

    /// <summary>Drawing and tolerance options of a model document, stored as XML.</summary>
    internal class StructDocOptions
    {
        public double dNodeTol = 0.001, dLenTol = 0.001, pointTol = 0.001;
        public int defaultGroup = 1, defaultProperty = 1;
        public bool bConnCurves, optContourLayers, optDeleteExisting = true, optDraw2DCL, optDraw3D, optDraw3DbyLayer, optDrawArea = true, optDrawCL = true,
            optDrawCLon3dLayer, optDrawDummyNodes, optDrawDummy, optDrawLines = true, optDrawNodes = true, optDrawUnused, optExtrude2d, optExtrudeArea,
            optMultipleModel, optSimpleProfiles, optDrawMeshElements;
        internal StructDocOptions() { }
        /// <summary>Reads the options written by getXMLString; unknown or bad entries keep their defaults.</summary>
        internal StructDocOptions(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;
            XElement root = XElement.Parse(xml);
            foreach (FieldInfo f in GetType().GetFields())
            {
                XElement e = root.Element(f.Name);
                if (e == null)
                    continue;
                if (f.FieldType == typeof(double) && double.TryParse(e.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                    f.SetValue(this, d);
                else if (f.FieldType == typeof(int) && int.TryParse(e.Value, out int i))
                    f.SetValue(this, i);
                else if (f.FieldType == typeof(bool) && bool.TryParse(e.Value, out bool b))
                    f.SetValue(this, b);
            }
        }
        internal string getXMLString()
        {
            XElement root = new XElement("StructDocOptions");
            foreach (FieldInfo f in GetType().GetFields())
                root.Add(new XElement(f.Name, Convert.ToString(f.GetValue(this), CultureInfo.InvariantCulture)));
            return root.ToString();
        }
    }
}
