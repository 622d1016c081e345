using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace ZenviNia.GGRhino
{
	/// <summary>
	/// Rhino glue: the scale and transform between the CAD document's units and the model's
	/// metres, layers, lofts, block definitions.
	/// </summary>
	public static class GGRhino
	{
		public static double mScaleToCAD = 1, mScaleFromCAD = 1;
		public static Transform mXformToCAD = Transform.Identity, mXformFromCAD = Transform.Identity;

		public static void setScales(RhinoDoc doc)
		{
			if (doc != null)
				setScales(doc.ModelUnitSystem);
		}
		public static void setScales(UnitSystem units)
		{
			if (units == UnitSystem.None)
				return;
			mScaleFromCAD = RhinoMath.UnitScale(units, UnitSystem.Meters);
			mScaleToCAD = RhinoMath.UnitScale(UnitSystem.Meters, units);
			mXformFromCAD = Transform.Scale(Point3d.Origin, mScaleFromCAD);
			mXformToCAD = Transform.Scale(Point3d.Origin, mScaleToCAD);
		}
		/// <summary>Length factor from CAD units to model units.</summary>
		internal static double alx() => mScaleFromCAD;

		/// <summary>Layer by full path ("A::B"); missing levels are added with the colour when create is set.</summary>
		internal static Layer findLayer(RhinoDoc doc, string name, Color color, bool create)
		{
			if (doc == null || string.IsNullOrEmpty(name))
				return null;
			int index = doc.Layers.FindByFullPath(name, -1);
			if (index < 0 && create)
			{
				string path = "";
				Guid parent = Guid.Empty;
				foreach (string part in name.Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries))
				{
					path = path.Length == 0 ? part : path + "::" + part;
					index = doc.Layers.FindByFullPath(path, -1);
					if (index < 0)
					{
						Layer layer = new Layer { Name = part, Color = color };
						if (parent != Guid.Empty)
							layer.ParentLayerId = parent;
						index = doc.Layers.Add(layer);
					}
					if (index < 0)
						return null;
					parent = doc.Layers[index].Id;
				}
			}
			return index < 0 ? null : doc.Layers[index];
		}
		/// <summary>
		/// Gives the layers still in the default colour (only sub-layers when subOnly) a spread of
		/// contour colours from t0 to t1.
		/// </summary>
		internal static void contourSubLayers(RhinoDoc doc, Color defaultColor, bool subOnly, double t0, double t1)
		{
			List<Layer> layers = new List<Layer>();
			foreach (Layer layer in doc.Layers)
				if (!layer.IsDeleted && layer.Color.ToArgb() == defaultColor.ToArgb() && (!subOnly || layer.ParentLayerId != Guid.Empty))
					layers.Add(layer);
			for (int i = 0; i < layers.Count; i++)
			{
				double t = layers.Count == 1 ? t0 : t0 + (t1 - t0) * i / (layers.Count - 1);
				layers[i].Color = ggBasic.contourColour(t);
				doc.Layers.Modify(layers[i], layers[i].Index, true);
			}
		}
		/// <summary>Loft through the profiles, capped where the ends are planar.</summary>
		internal static Brep LoftSections(List<Curve> profiles, double tol)
		{
			Brep[] breps = Brep.CreateFromLoft(profiles, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
			if (breps == null || breps.Length == 0)
				return null;
			return breps[0].CapPlanarHoles(tol) ?? breps[0];
		}
		/// <summary>The brep's naked edges joined into border curves.</summary>
		internal static List<Curve> duplicateBrepBorders(Brep brep)
		{
			Curve[] edges = brep?.DuplicateNakedEdgeCurves(true, false);
			if (edges == null || edges.Length == 0)
				return null;
			return new List<Curve>(Curve.JoinCurves(edges));
		}
		/// <summary>Defines the block blockName from the object's geometry on the given layer.</summary>
		internal static void amf(RhinoDoc doc, RhinoObject obj, string blockName, int layerIndex)
		{
			ObjectAttributes atts = obj.Attributes.Duplicate();
			atts.LayerIndex = layerIndex;
			doc.InstanceDefinitions.Add(blockName, "", Point3d.Origin, new[] { obj.Geometry }, new[] { atts });
		}
	}

	/// <summary>
	/// Watches the Rhino documents: while enabled (aol) it notes the documents whose objects are
	/// deleted (a replaced object is deleted first); aoq/aop and Suspend/Resume pause and restore it around the code's own
	/// edits.
	/// </summary>
	public class RHINOEventWatcher
	{
		readonly HashSet<uint> mModelViews = new HashSet<uint>();
		bool mHooked;
		internal bool aol { get; set; }

		internal void enableWatcher(bool enable)
		{
			if (enable && !mHooked)
			{
				RhinoDoc.DeleteRhinoObject += OnObjectChanged;
				RhinoDoc.CloseDocument += OnCloseDocument;
			}
			else if (!enable && mHooked)
			{
				RhinoDoc.DeleteRhinoObject -= OnObjectChanged;
				RhinoDoc.CloseDocument -= OnCloseDocument;
			}
			mHooked = enable;
			aol = enable;
		}
		internal void clearModelViews() => mModelViews.Clear();
		internal bool stopAllModelViews()
		{
			enableWatcher(false);
			clearModelViews();
			return true;
		}
		/// <summary>Pauses the watcher; returns whether it was running.</summary>
		internal bool aoq()
		{
			bool was = aol;
			aol = false;
			return was;
		}
		internal void aop(bool enable) => aol = enable;
		internal void aoz() => mModelViews.Clear();
		internal void Suspend() => aoq();
		internal void Resume(bool keepViews)
		{
			if (!keepViews)
				aoz();
			aol = mHooked;
		}
		void OnObjectChanged(object sender, RhinoObjectEventArgs e)
		{
			if (aol && e.TheObject?.Document != null)
				mModelViews.Add(e.TheObject.Document.RuntimeSerialNumber);
		}
		void OnCloseDocument(object sender, DocumentEventArgs e)
		{
			if (e.Document != null)
				mModelViews.Remove(e.Document.RuntimeSerialNumber);
		}
	}

	/// <summary>Cloud-lease text shown in the licence messages; nothing sets it here.</summary>
	internal static class CloudLicense
	{
		internal static string qxr = "";
	}
}
