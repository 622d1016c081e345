/*
 * Holds a structural cross-section's properties (area, second moments, torsion constant, shear
 * areas, moduli and radii) and an optional cached GeomXsect geometry, and builds these objects
 * from IFC profile definitions, IFC JSON, catalogue entries or free-text section codes. Parse
 * tries IFC STEP text, then JSON, then one-word section codes matched by prefix, then multi-word
 * descriptions sent to ParseVariant, the catalogue or GeoSect parsing; Create maps each
 * IfcProfileDef type to a subclass. Geometry accessors either build mGeom lazily through
 * genGeomXSect, which clamps the tolerance and calls the overridable worker, or return null when
 * it is absent. The base class's virtual hooks return null or false, so subclasses supply scaling,
 * outlines, meshes and Robot shape values. Export runs the other way through structDetails for
 * IFC, ParamCharacteristics and ApplyToRobotSection.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using ZenviNia.Ifc ;
using ZenviNia.SectionCatalogue;
using Rhino.Geometry;
using Newtonsoft.Json.Linq;
namespace ZenviNia.Structure.Props
{
	public partial class StructBaseProperties
	{
		/// <summary>
		/// Cached section geometry. Face, Profile and getOuterProfileCurveSI build it on demand
		/// through genGeomXSect; most other geometry members return null or false while it is null,
		/// but getWidth and getDepth dereference it directly.
		/// </summary>
		public GeomXsect mGeom=null;
		/// <summary>
		/// Set by the copy constructor, and by Parse's STEP branch when the catalogue also holds a
		/// section under the profile's name.
		/// </summary>
		public bool mIsCatalogue = false;
		internal double mHeight = 0, mWidth = 0 ;
		public double ShearLength_y, ShearLength_z ;
		public double Asy = 0, Asz = 0;
		public double weight, A = 0, Iyy = 0, Welyy, Wplyy, RadiusGyrationY, ShearAreaVz ;
		public double Izz = 0, Welzz, PlasticSectionModulusZ, RadiusGyrationZ, ShearCoefficient, TorsionConstant = 0, WarpingConstant ;
		/// <summary>
		/// Read only by ApplyToRobotSection: when true, Robot's shape-based values are skipped and
		/// the stored moduli and radii are written instead.
		/// </summary>
		public bool mIsExplicit = false;
		protected GeomXsect xSectionGeom = null;
		public double IOmega, PolarRadiusY, PolarRadiusZ, SectionModulusX, SectionModulusY, SectionModulusZ;
		/// <summary>
		/// Shares mName with ToString, so renaming a section changes its displayed text.
		/// </summary>
		public string Title { get { return mName ; } set { mName = value ; } }
		/// <summary>
		/// Copies the name, the six basic values, the moduli, radii, weight and warping constant;
		/// ShearLength_y/z, mIsExplicit, IOmega, the polar radii, SectionModulusX/Y/Z and
		/// CatagogueGroup keep their defaults. mTransform is taken only when valid, otherwise it
		/// stays Identity, and mGeom gets its own GeomXsect instance through that type's copy
		/// constructor.
		/// </summary>
		protected StructBaseProperties(StructBaseProperties bp)
			: this(bp.mName)
		{
			Asy = bp.Asy;
			Asz = bp.Asz;
			mIsCatalogue = bp.mIsCatalogue;
			weight = bp.weight; A = bp.A; Iyy = bp.Iyy; Welyy = bp.Welyy; Wplyy = bp.Wplyy ; RadiusGyrationY = bp.RadiusGyrationY; ShearAreaVz = bp.ShearAreaVz;
			Izz = bp.Izz; Welzz = bp.Welzz; PlasticSectionModulusZ = bp.PlasticSectionModulusZ; RadiusGyrationZ = bp.RadiusGyrationZ; ShearCoefficient = bp.ShearCoefficient; TorsionConstant = bp.TorsionConstant; WarpingConstant = bp.WarpingConstant ;
			if (bp.mTransform.IsValid)
				mTransform = bp.mTransform;
			if (bp.mGeom != null)
				mGeom = new GeomXsect(bp.mGeom);
		}
		/// <summary>
		/// Builds geometry on first use with forceSecCentroid false, takes the brep at the
		/// requested cardinal point and scales it by mScaleToCAD. Null is returned when generation
		/// leaves mGeom null or when GetBrepSect gives null.
		/// </summary>
		public Brep Face(double tol, IfcCardinalPointReference IP, bool fillets)
		{
			if (mGeom == null)
				genGeomXSect(false, tol);
			if (mGeom != null)
			{
				Brep myResult = mGeom.GetBrepSect(IP, fillets);
				if (myResult != null)
					myResult.Scale(GGRhino.GGRhino.mScaleToCAD);
				return myResult;
			}
			return null ;
		}
		/// <summary>
		/// Same lazy build as Face, but returns the outer profile curve, scaled by mScaleToCAD into
		/// CAD units.
		/// </summary>
		public Curve Profile(double tol, IfcCardinalPointReference IP, bool fillets)
		{
			if (mGeom == null)
				genGeomXSect(false, tol);
			if (mGeom == null)
				return null;
			Curve myResult = mGeom.GetOuterProfileCurve(IP, fillets);
			myResult.Scale(GGRhino.GGRhino.mScaleToCAD);
			return myResult;
		}
		/// <summary>
		/// Identity unless copied from a valid transform or set by Create from an
		/// IfcDerivedProfileDef operator.
		/// </summary>
		internal Transform mTransform = Rhino.Geometry.Transform.Identity;

		public string CatagogueGroup = "";
		protected string mName = "";
		internal StructBaseProperties(string name) { Title = name; }
		/// <summary>
		/// All six basic section values start at zero; A stays 0, so structDetails and
		/// ParamCharacteristics leave this section's area unset.
		/// </summary>
		public StructBaseProperties() : base() { A = 0; Iyy = 0; Izz = 0; TorsionConstant = 0; Asy = 0; Asz = 0; }
		/// <summary>
		/// Arguments fill A, Iyy, Izz, TorsionConstant, Asy and Asz in that order, with no scaling.
		/// </summary>
		internal StructBaseProperties(string name, double a, double iy, double iz, double t, double asy, double asz) : this(name) {  A = a; Iyy = iy; Izz = iz; TorsionConstant = t;  Asy = asy; Asz = asz; }

		/// <summary>
		/// Returns the first successful interpretation, or null for empty input or when nothing
		/// matches. Dispatch is on the first character ('#' STEP instance, '{' JSON), then on the
		/// word count of the trimmed text; catalogue hits return the catalogue object itself, while
		/// parsed codes return new objects with an empty title. Single-word dimensions are read as
		/// millimetres and multiplied by 0.001.
		/// </summary>
		public static StructBaseProperties Parse(string def)
		{
			if (string.IsNullOrEmpty(def))
				return null;
			if (def[0] == '#')
			{
				// The STEP line is always parsed as IFC2x3.
				IfcProfileDef pEF = ParserIfc.jqr(def, ReleaseVersion.IFC2x3, null) as IfcProfileDef;
				if (pEF != null)
				{
					StructBaseProperties bp = StructBaseProperties.Create(pEF);
					// Create gives SI values and scale converts from CAD units; the base class's
					// scale returns null, so a plain StructBaseProperties from Create falls back
					// to the catalogue entry of the same name, itself rescaled.
					bp = bp.scale(GGRhino.GGRhino.mScaleFromCAD);
					if (bp == null)
					{
						bp = StructureModel.mCatalogue.FindProperties(pEF.Name);
						if (bp == null)
							return null;
						bp = bp.scale(GGRhino.GGRhino.mScaleFromCAD);
					}
					else
					{
						// A parsed section keeps its own values; a catalogue match on the name
						// only flags it.
						StructBaseProperties bp2 = StructureModel.mCatalogue.FindProperties(pEF.Name);
						if (bp2 != null)
							bp.mIsCatalogue = true;
					}
					bp.Title = pEF.Name;
					return bp;
				}
			}
			else if (def[0] == '{')
			{
				JObject parsed = JObject.Parse(def);
				if(parsed != null)
				{
					// A throwaway database is created only to host the deserialised profile.
					DatabaseIfc db = new DatabaseIfc(false, ModelView.Ifc4NotAssigned);
					IfcProfileDef pEF = db.ParseJsonObject<IfcProfileDef>(parsed);
					if(pEF != null)
					{
						StructBaseProperties bp = StructBaseProperties.Create(pEF);
						// Unlike the STEP branch, a catalogue match on the name replaces the
						// parsed section, and a fallback catalogue entry is returned without
						// rescaling.
						bp = bp.scale(GGRhino.GGRhino.mScaleFromCAD);
						if (bp == null)
						{
							bp = StructureModel.mCatalogue.FindProperties(pEF.Name);
							if (bp == null)
								return null;
						}
						else
						{
							StructBaseProperties bp2 = StructureModel.mCatalogue.FindProperties(pEF.Name);
							if (bp2 != null)
								bp = bp2;
						}
						bp.Title = pEF.Name;
						return bp;
					}
				}
			}
            // def2 is the compacted code used by the single-word path: "EA" and "ROR" become 'x',
            // and spaces, quotes and "^o" are removed, so "L100 EA 10" would become "L100x10".
            // words, by contrast, splits the untouched text on single spaces.
            string def2 = def.Replace("EA", "x").Replace("ROR", "x").Replace(" ", "").Replace("'", "").Replace("\"", "").Replace("^o", "");
            string[] words = def.Trim().Split(" ".ToCharArray());
			double scale = 0.001;
			// A single word is a section code, read from def2 with its dimension pairs; several
			// words are a description such as "Generic Box-mm 100 200 10 10".
			if (words.Length == 1)
			{
				// A catalogue name wins over every pattern below.
				StructBaseProperties bp2 = StructureModel.mCatalogue.FindProperties(def2);
				if (bp2 != null)
					return bp2;
				// A plain "height x breadth" pair makes a solid rectangle: "200x100" gives h 200
				// and b 100, then StructRectProperties("", 0.1, 0.2) with breadth first. In an
				// active Rhino document using inches, mScaleFromCAD replaces the millimetre
				// factor.
				int index = def2.IndexOf('x');
				if (index > 0)
				{
					double h = 0, b = 0;
					if (double.TryParse(def2.Substring(0, index), out h))
					{
						if (double.TryParse(def2.Substring(index + 1), out b))
						{
							double factor = 0.001;
							Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
							if (doc != null && doc.ModelUnitSystem == Rhino.UnitSystem.Inches)
								factor = GGRhino.GGRhino.mScaleFromCAD;
							return new StructRectProperties("", b * factor, h * factor);
						}
					}
				}
				if (def2.ToUpper().EndsWith("mm"))
				{
					double d = 0;
					if (double.TryParse(def2.Substring(0, def2.Length - 5).Trim(), out d))
						return new StructCircProperties("", d * 0.001);
				}
				double rf = 0;
				// A leading 'Ø' marks a diameter in mm: "Ø50" gives a solid circle of diameter
				// 0.05.
				if (def2.ToUpper().StartsWith("Ø"))
				{
					if (double.TryParse(def2.Substring(1), out rf))
						return new StructCircProperties("", rf * 0.001);
				}
				double od = 0;
				// ToUpper lets 'd' match too; "D60" gives diameter 0.06. "dia60" also enters here,
				// but "ia60" fails to parse and the "dia" branch below takes it.
				if (def2.ToUpper().StartsWith("D"))
				{
					if (double.TryParse(def2.Substring(1).Trim(), out od))
						return new StructCircProperties("", od * 0.001);
				}
				double fi;
				if (def2.StartsWith("dia"))
				{
					if (double.TryParse(def2.Substring(3), out fi))
						return new StructCircProperties("", fi * 0.001);
				}
				// The later tests index def2[1] and beyond, so codes of one or two characters skip
				// straight to the "SEC" retry.
				if (def2.Length > 2)
				{
					char c = ' ';
					int index2 = 3;
					// Digit runs only, so decimals stop the scan: "R200x100" gives ss "200", c
					// 'x', h 200, ss2 "100", w 100, and StructRectProperties("", 0.1, 0.2).
					if (def2[0] == 'R')
					{
						index2 = 1;
						if (char.IsDigit(def2[index2]))
						{
							string ss = "";
							string ss2 = "";
							for (; index2 < def2.Length; index2++)
							{
								c = def2[index2];
								if (!char.IsDigit(c))
									break;
								ss += c.ToString();
							}
							if (c == 'x')
							{
								index2++;
								if (int.TryParse(ss, out int h))
								{
									for (; index2 < def2.Length; index2++)
									{
										c = def2[index2];
										if (!char.IsDigit(c))
											break;
										ss2 += c.ToString();
									}
									if (int.TryParse(ss2, out int w))
										return new StructRectProperties("", w * 0.001, h * 0.001);
								}
							}
						}
					}
					// index2 marks where the digits start after each prefix; RHS keeps the default
					// 3. The first two digit runs are read as width then height and a solid
					// rectangle is returned; any third field is not read here.
					bool parsePair = false;
					if (def2.StartsWith("SHS"))
					{
						parsePair = true;
						index2 = 5;
					}
					else if (def2.StartsWith("CHS"))
					{
						parsePair = true;
						index2 = 4;
					}
					else if (def2.StartsWith("PIP") || def2.StartsWith("PHS"))
					{
						parsePair = true;
						index2 = 2;
					}
					else if (def2.StartsWith("RHS"))
						parsePair = true;
					else if (def2.StartsWith("SHS"))
					{
						parsePair = true;
						index2 = 6;
					}
					// The digit check makes codes whose dimensions do not begin exactly at index2
					// fall through to the fuller parsers below.
					if (parsePair && index2 < def2.Length && char.IsDigit(def2[index2]))
					{
						string ss = "";
						string ss2 = "";
						for (; index2 < def2.Length; index2++)
						{
							c = def2[index2];
							if (!char.IsDigit(c))
								break;
							ss += c.ToString();
						}
						if (c == 'x')
						{
							index2++;
							if (int.TryParse(ss, out int w))
							{
								for (; index2 < def2.Length; index2++)
								{
									c = def2[index2];
									if (!char.IsDigit(c))
										break;
									ss2 += c.ToString();
								}
								if (int.TryParse(ss2, out int h))
									return new StructRectProperties("", w * 0.001, h * 0.001);
							}
						}
					}
					if (def2.StartsWith("SPFC"))
					{
						string[] words4 = def2.Substring(2).Split("x".ToCharArray());
						if (words4.Length == 4 || (words4.Length > 4 && words4[4] == "US"))
							return new StructRHSProperties("", double.Parse(words4[0], ggBasic.ni) * 0.001, double.Parse(words4[3], ggBasic.ni) * 0.001, double.Parse(words4[1], ggBasic.ni) * 0.001, double.Parse(words4[3], ggBasic.ni) * 0.001);
					}
					if (def2[0] == 'D')
					{
						if (char.IsDigit(def2[1]))
						{
							double diameter = 0;
							if (double.TryParse(def2.Substring(1), out diameter))
								return new StructCircProperties("", diameter * 0.001);
						}
					}

					if (def2.StartsWith("CHS") || def2.StartsWith("CHS") || def2.StartsWith("CHS"))
					{
						words = def2.Substring(2).Split("x".ToCharArray());
						if (words.Length > 1)
						{
							double w = 0, t = 0;
							if (double.TryParse(words[0], out w) && double.TryParse(words[1], out t))
								return new StructCHSProperties("", w, t);
						}
					}
					// Three fields width x height x thickness, with the one thickness used for
					// both plates: "U100x50x6" gives 0.1, 0.05, 0.006, 0.006.
					if (def2[0] == 'U')
					{
						if (char.IsDigit(def2[1]))
						{
							string[] words3 = def2.Substring(1).Split(((string)"x").ToCharArray());
							if (words3.Length == 3)
							{
								double w = 0, h = 0, t = 0;
								if (double.TryParse(words3[0], out w) && double.TryParse(words3[1], out h) && double.TryParse(words3[2], out t))
									return new StructChannelProperties("", w * 0.001, h * 0.001, t * 0.001, t * 0.001);
							}
						}
					}
					// Two fields make an equal-leg angle ("L100x10" gives legs 0.1 and 0.1,
					// thickness 0.01); three make an unequal one ("L100x75x8").
					if (def2[0] == 'L')
					{
						if (char.IsDigit(def2[1]))
						{
							string[] words2 = def2.Substring(1).Split("x".ToCharArray());
							if (words2.Length == 2)
							{
								double dim = 0, t = 0;
								if (double.TryParse(words2[0], out dim) && double.TryParse(words2[1], out t))
									return new StructAngleProperties("", dim * 0.001, dim * 0.001, t * 0.001, t * 0.001);
							}
							else if (words2.Length == 3)
							{
								double h, d, t;
								if (double.TryParse(words2[0], out h) && double.TryParse(words2[1], out d) && double.TryParse(words2[2], out t))
									return new StructAngleProperties("", h * 0.001, d * 0.001, t * 0.001, t * 0.001);
							}
						}
					}
					// Case-insensitive prefix; the first three characters are skipped before the
					// three fields are read.
					if (def2.StartsWith("L", true, System.Globalization.CultureInfo.CurrentCulture))
					{
						string[] words2 = def2.Substring(3).Split("x".ToCharArray());
						if (words2.Length == 3 )
						{
							double h, d, t;
							if (double.TryParse(words2[0], out h) && double.TryParse(words2[1], out d) && double.TryParse(words2[2], out t))
								return new StructAngleProperties("", h * 0.001, d * 0.001, t * 0.001, t * 0.001);
						}
					}
					if (def2.EndsWith("skew", true, System.Globalization.CultureInfo.CurrentCulture))
					{
						string[] words2 = def2.Substring(0, def2.Length - 2).Split("x".ToCharArray());
						if (words2.Length == 2)
						{
							double d = 0, t = 0;
							if (double.TryParse(words2[0], out d) && double.TryParse(words2[1], out t))
								return new StructAngleProperties(def2, d * 0.001, d * 0.001, t * 0.001, t * 0.001);
						}
					}

					// The first three characters are dropped, "grd" and "mu" also act as
					// separators, and the four fields are clear depth, web thickness, width and
					// flange thickness. The overall depth adds both flanges: fields 200, 8, 150,
					// 10 give 0.2 + 2 × 0.01 = 0.22 m.
					if (def2.StartsWith("UC"))
					{
						words = def2.Substring(3).Replace("grd", "x").Replace("mu", "x").Split("x".ToCharArray());
						if (words.Length == 4)
						{
							double h = double.Parse(words[0], ggBasic.ni) * 0.001, w = double.Parse(words[2], ggBasic.ni) * 0.001;
							double th = double.Parse(words[3], ggBasic.ni) * 0.001, tw = double.Parse(words[1], ggBasic.ni) * 0.001;
							return new StructIProperties("", h + 2 * (th), w, tw, th, 0);
						}
					}
					// Same splitting as UC but field order height, width, web, flange, and the
					// height is used as given.
					if (def2.StartsWith("UBP"))
					{
						words = def2.Substring(3).Replace("grd", "x").Replace("mu", "x").Split("x".ToCharArray());
						if (words.Length == 4)
						{
							double h = double.Parse(words[0], ggBasic.ni) * 0.001, w = double.Parse(words[1], ggBasic.ni) * 0.001;
							double th = double.Parse(words[3], ggBasic.ni) * 0.001, tw = double.Parse(words[2], ggBasic.ni) * 0.001;
							return new StructIProperties("", h, w, tw, th, 0);
						}
					}
					if (def2.StartsWith("PFC"))
					{
						words = def2.Substring(3).Replace("grd", "x").Replace("mu", "x").Split("x".ToCharArray());
						if (words.Length == 4)
						{
							double h = double.Parse(words[0], ggBasic.ni) * 0.001, w = double.Parse(words[3], ggBasic.ni) * 0.001;
							double th = double.Parse(words[2], ggBasic.ni) * 0.001, tw = double.Parse(words[1], ggBasic.ni) * 0.001;
							return new StructIProperties("", h, w, tw, th, 0);
						}
					}
					// A code starting with a digit and having four fields: the fourth goes to the
					// argument the UC branch fills with the web thickness and the third to its
					// flange-thickness argument, so "300x150x7x10" passes 0.3, 0.15, 0.01, 0.007.
					if (char.IsDigit(def2[0]))
					{
						words = def2.Split("x".ToCharArray());
						if (words.Length == 4)
							return new StructIProperties("", double.Parse(words[0], ggBasic.ni) * 0.001, double.Parse(words[1], ggBasic.ni) * 0.001, double.Parse(words[3], ggBasic.ni) * 0.001, double.Parse(words[2], ggBasic.ni) * 0.001, 0);
					}
					// From here on double.Parse is used, so malformed or missing fields throw
					// instead of falling through to later patterns.
					if (def2.StartsWith("SHS"))
					{
						words = def2.Substring(7).Split("x".ToCharArray());
						double h = double.Parse(words[0], ggBasic.ni) * 0.001, w = double.Parse(words[1], ggBasic.ni) * 0.001;
						double th = double.Parse(words[2], ggBasic.ni) * 0.001;
						return new StructRHSProperties("", h, w, th, th);
					}
					if (def2.StartsWith("RHS"))
					{
						words = def2.Substring(7).Split("x".ToCharArray());
						double h = double.Parse(words[0], ggBasic.ni) * 0.001, w = double.Parse(words[1], ggBasic.ni) * 0.001;
						double th = double.Parse(words[2], ggBasic.ni) * 0.001;
						return new StructRHSProperties("", h, w, th, th);
					}
					if (def2.StartsWith("SC"))
					{
						words = def2.Substring(2).Split("x".ToCharArray());
						double h = double.Parse(words[0], ggBasic.ni) * 0.001, w = double.Parse(words[1], ggBasic.ni) * 0.001;
						double th = double.Parse(words[2], ggBasic.ni) * 0.001;
						return new StructRHSProperties("", h, w, th, th);
					}
					// Diameter and wall thickness, parsed with NumberStyles.Any and ggBasic.ni so
					// decimals are read independently of the current culture.
					if (def2.StartsWith("CHS"))
					{
						words = def2.Substring(4).Split("x".ToCharArray());
						if (words.Length > 1)
						{
							double h, w;
							if (double.TryParse( words[0], System.Globalization.NumberStyles.Any, ggBasic.ni, out h) && double.TryParse(words[1], System.Globalization.NumberStyles.Any, ggBasic.ni, out w))
								return new StructCHSProperties("", h * 0.001, w * 0.001);
						}
					}
					// "C114.3x6" gives a tube of diameter 0.1143 and wall 0.006.
					if (def2.StartsWith("C", true, System.Globalization.CultureInfo.CurrentCulture) && char.IsDigit(def2[1]))
					{
						words = def2.Substring(1).Split("x".ToCharArray());
						if(words.Length > 1)
						{
							double h = 0, w = 0;
							if(double.TryParse(words[0], System.Globalization.NumberStyles.Any, ggBasic.ni, out h) && double.TryParse(words[1], System.Globalization.NumberStyles.Any, ggBasic.ni, out w))
								return new StructCHSProperties("", h * 0.001, w * 0.001);
						}
					}
					// Fields are separated by '/', read as h, l, h2, and passed to
					// StructTaperProperties in the order h, h2, l.
					if (def2.StartsWith("PG"))
					{
						words = def2.Substring(5).Split("/".ToCharArray());
						double h = double.Parse(words[0], ggBasic.ni) * 0.001, l = double.Parse(words[1], ggBasic.ni) * 0.001;
						double h2 = double.Parse(words[2], ggBasic.ni) * 0.001;
						return new StructTaperProperties("", h, h2, l);
					}
					// Five 'x' fields: the second is w2, the fourth w1, the fifth t. The welded
					// box's third argument is w1 - 2(t + w2): fields 400x10x12x300x5 give 0.3 - 2
					// × (0.005 + 0.01) = 0.27.
					if (def2.StartsWith("SMO") || def2.StartsWith("SOX") || def2.StartsWith("SOY") || def2.StartsWith("SPFC") || def2.StartsWith("MHNCHW"))
					{
						int i = 2;
						while (!char.IsDigit(def2[i]))
							i++;
						words = def2.Substring(i).Split("x".ToCharArray());
						if (words.Length == 5)
						{
							double t = double.Parse(words[4], ggBasic.ni) * 0.001, w2 = double.Parse(words[1], ggBasic.ni) * 0.001, w1 = double.Parse(words[3], ggBasic.ni) * 0.001;
							if (c == 0)
								return new StructRHSProperties("", double.Parse(words[0], ggBasic.ni) * 0.001, w1, w2, double.Parse(words[2], ggBasic.ni) * 0.001);
							return new StructWeldedBox("", double.Parse(words[0], ggBasic.ni) * 0.001, w1, w1 - 2.0 * (t + w2), w2, double.Parse(words[2], ggBasic.ni) * 0.001);
						}
					}
					// Two fields with an "MM2" suffix become a tube; parse errors are swallowed so
					// the code falls through to the "SEC" retry.
					if (def2.EndsWith("MM2"))
					{
						words = def2.Substring(0, def2.Length - 3).Split("x".ToCharArray());
						if (words.Length > 1)
						{
							try
							{
								double h = double.Parse(words[0], ggBasic.ni);
								double w = double.Parse(words[1], ggBasic.ni);
								return new StructCHSProperties("", h * 0.001, w * 0.001);
							}
							catch (Exception)
							{
							}
						}
					}
				}
				// Retries with "SEC" turned into 'x'. Replace is case-sensitive, so each retry
				// removes an occurrence and the recursion ends once none is left.
				string def3 = def2.Replace("SEC", "x");
				if (string.Compare(def3, def2, true) != 0)
					return Parse(def3);
				return null;
			}
			// Unit checks on the second word, later ones taking precedence: mm gives 0.001, ft
			// 0.3048, in 0.0254, imperial 0.3048.
			if (words[1].IndexOf("mm", StringComparison.CurrentCultureIgnoreCase) >= 0)
				scale = 0.001;
			if (words[1].IndexOf("ft", StringComparison.CurrentCultureIgnoreCase) >= 0)
				scale = 0.3048;
			if (words[1].IndexOf("in", StringComparison.CurrentCultureIgnoreCase) >= 0)
				scale = 0.0254;
			if (words[1].IndexOf("imperial", StringComparison.CurrentCultureIgnoreCase) >= 0)
				scale = 0.3048;
			// The variant is the part of the second word before any '-': "Box-mm" gives "Box",
			// whose unit suffix was already read above.
			string[] variants = words[1].Split("-".ToCharArray());
			string varient = variants[0];
			// With one ':' in the compacted text, the part after it describes the end section. It
			// is split on spaces and 'x', then prefixed with two placeholders so ParseVariant
			// reads its dimensions from index 2, like the start array. "Generic Box-mm 200 100 10
			// 10 : 300x100x10x10" gives end words "General", "Box", "300", "100", "10", "10".
			if (string.Compare("Generic", words[0], true) == 0)
			{
				string[] words6 = def2.Split(":".ToCharArray());
				if (words6.Length == 2)
				{
					string[] words2 = words6[1].Trim(" ".ToCharArray()).Split(" x".ToCharArray());
					string[] words7 = new string[words2.Length + 2];
					int count = 0;
					words7[count++] = "General";
					words7[count++] = varient;
					foreach (string s in words2)
						words7[count++] = s;
					return new StructNonPrismaticProperties(ParseVariant(varient, words, scale), ParseVariant(varient, words7, scale));
				}
				return ParseVariant(varient, words, scale);

			}
			// GeoSect descriptions are handed to StructGeomProperties.Parse with the unit scale.
			if (string.Compare("GeoSect", words[0], true) == 0)
				return StructGeomProperties.Parse(def2, scale);
			// Needs at least three words; the second and third are the catalogue lookup keys, and
			// the third alone is retried as a section code when the lookup fails.
			if (string.Compare("Catalogue", words[0], true) == 0)
			{
				StructBaseProperties bp2 = StructureModel.mCatalogue.LookupProperties(words[1], words[2]);
				if (bp2 != null)
					return bp2;
				return Parse(words[2]);
			}
			StructBaseProperties bp7 = StructureModel.mCatalogue.FindProperties(def2);
			if (bp7 != null)
				return bp7;
			string s2 = def2.Replace("EA", "x");
			if (string.Compare(s2, def2, true) != 0)
				return Parse(s2);
			// A "UKB" prefix is stripped and the remainder reparsed as a section code.
			s2 = def2.Replace("UKB", "");
			if (string.Compare(s2, def2, true) != 0)
				return Parse(s2);
			return null;
		}
		/// <summary>
		/// Dimensions start at word[2] (word[0] and word[1] hold the kind and variant) and each is
		/// multiplied by scale; double.Parse throws on bad text and too few words throw an index
		/// error. "I", "DblAngle" and unknown names give null; matching ignores case.
		/// </summary>
		private static StructBaseProperties ParseVariant(string def, string[] word, double scale)
		{

			// "Generic" is a solid rectangle from the first two dimensions.
			if (string.Compare(def, "Generic", true) == 0)
				return new StructRectProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale);
			// "Box-mm 200 100 10 8" gives StructRHSProperties("", 0.2, 0.1, 0.01, 0.008).
			if (string.Compare(def, "Box", true) == 0)
				return new StructRHSProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale);
			if (string.Compare(def, "WeldedBox", true) == 0)
				return new StructWeldedBox("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale, double.Parse(word[6], ggBasic.ni) * scale);
			if (string.Compare(def, "Circular", true) == 0)
				return new StructCircProperties("", double.Parse(word[2], ggBasic.ni) * scale);
			if (string.Compare(def, "Tubular", true) == 0)
				return new StructCHSProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale);

			if (string.Compare(def, "H", true) == 0)
				return new StructIProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale, 0);
			if (string.Compare(def, "I", true) == 0)
				return null ;
			// word[4] is passed twice, for both thickness arguments.
			if (string.Compare(def, "Tee", true) == 0)
				return new StructTapTeeProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale);
			if (string.Compare(def, "Channel", true) == 0)
				return new StructChannelProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale);
			if (string.Compare(def, "DblChannel", true) == 0)
				return new StructIProperties("", double.Parse(word[2], ggBasic.ni) * scale * 2, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale * 2, double.Parse(word[5], ggBasic.ni) * scale, 0);
			if (string.Compare(def, "L", true) == 0)
				return new StructAngleProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale);
			if (string.Compare(def, "DblAngle", true) == 0)
				return null ;
			if (string.Compare(def, "Angle", true) == 0)
				return new StructAngleProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale);
			if (string.Compare(def, "TaperFlangeChannel", true) == 0)
				return new StructTaperProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale);
			// word[4] is parsed as an integer flag without scale; 1 selects StructDiamProperties,
			// anything else an ellipse.
			if (string.Compare(def, "Ellipse", true) == 0)
			{
				if (int.Parse(word[4]) == 1)
					return new StructDiamProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale);
				return new StructEllipseProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale);
			}
			// word[5] is passed twice and the section uses seven arguments, so at least eight
			// words are needed.
			if (string.Compare(def, "Cee", true) == 0)
				return new StructTapIProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale, double.Parse(word[6], ggBasic.ni) * scale, double.Parse(word[7], ggBasic.ni) * scale);
			if (string.Compare(def, "Zed", true) == 0)
				return new StructTapTeeProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale, double.Parse(word[6], ggBasic.ni) * scale);
			if (string.Compare(def, "HatSect", true) == 0)
				return new StructTapAngProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale, double.Parse(word[6], ggBasic.ni) * scale);
			if (string.Compare(def, "DiaPhrag", true) == 0)
				return new StructTapIProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale, double.Parse(word[4], ggBasic.ni) * scale, double.Parse(word[5], ggBasic.ni) * scale, double.Parse(word[6], ggBasic.ni) * scale, double.Parse(word[7], ggBasic.ni) * scale, double.Parse(word[8], ggBasic.ni) * scale);
			if (string.Compare(def, "Rectangular", true) == 0)
				return new StructRectCircProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale);
			if (string.Compare(def, "Oval", true) == 0)
				return new StructEllipseProperties("", double.Parse(word[2], ggBasic.ni) * scale, double.Parse(word[3], ggBasic.ni) * scale);
			return null;
		}

		internal static string MatchCatalogueSection(Curve c, double modelTol, double tol, StructCatalogueCollection.Region r, out StructBaseProperties bp)
		{
			string catagogueGroup = "";
			Plane pln;
			bool b = c.TryGetPlane(out pln, modelTol);
			if (b)
			{
				Curve c2 = c.DuplicateCurve();
				c2.Transform(Rhino.Geometry.Transform.ChangeBasis(Plane.WorldXY, pln));
				AreaMassProperties mass = AreaMassProperties.Compute(c2);
				PolyCurve pc = c2 as PolyCurve;
				if (pc == null)
				{
					Curve c3 = CurveApproximation.ConvertCurveWithRadius(c2, modelTol, modelTol, tol, false, double.NaN);
					ArcCurve ac = c3 as ArcCurve;
					if (ac != null)
					{
						bp = null;
						return "";
					}
					pc = c3 as PolyCurve;
				}
				List<Vector3d> parallelTo = new List<Vector3d>();
				for (int i = 0; i < pc.SegmentCount; i++)
				{
					Curve cv = pc.SegmentCurve(i);
					if (cv.IsLinear(modelTol))
					{
						Vector3d v = cv.PointAtEnd - cv.PointAtStart;
						v.Unitize();
						bool newV = true;
						for (int k = 0; k < parallelTo.Count; k++)
						{
							// IsParallelTo returns non-zero for both parallel and antiparallel
							// directions, so opposite edges of a box are tried once.
							if (v.IsParallelTo(parallelTo[k], tol) != 0)
							{
								newV = false;
								break;
							}
						}
						if (newV)
						{
							Vector3d v2 = Vector3d.CrossProduct(Vector3d.ZAxis, v);
							pln = new Plane(mass.Centroid, v, v2);
							PolyCurve pc2 = pc.DuplicatePolyCurve();
							pc2.Transform(Rhino.Geometry.Transform.ChangeBasis(Plane.WorldXY, pln));
							BoundingBox bb = pc2.GetBoundingBox(true);
							// Depth is the extent across the segment and width the extent along
							// it; the 0.005 plate thicknesses are fixed. A 300 × 150 outline whose
							// first edge runs along X is tried as depth 150, width 300, and then,
							// through its vertical edge, as depth 300, width 150.
							StructIProperties xsect = new StructIProperties("", bb.Max.Y - bb.Min.Y, bb.Max.X - bb.Min.X, 0.005, 0.005, 0);
							// The first non-empty group name ends the search and the trial section
							// is handed back through bp; a miss records the direction so it is not
							// tested again.
							catagogueGroup = StructureModel.mCatalogue.LookupNameInRegion(xsect, modelTol, r);
							if (!string.IsNullOrEmpty(catagogueGroup))
							{
								bp = xsect;
								return catagogueGroup;
							}
							else
								parallelTo.Add(v);
						}
					}
				}
			}
			bp = null;
			return "";
		}
		public override string ToString()
		{
			return mName;
		}
		/// <summary>
		/// The first matching type test wins and calls that type's copy constructor. An object
		/// matching none of the listed types, such as the plain StructBaseProperties returned by
		/// Create's fallback, clones to null.
		/// </summary>
		internal StructBaseProperties Clone()
		{
			StructBaseProperties myResult = null;
			if (this is StructAngleProperties)
				myResult = new StructAngleProperties((StructAngleProperties)this);
			else if (this is StructChannelProperties)
				myResult = new StructChannelProperties((StructChannelProperties)this);
			else if (this is StructCHSProperties)
				myResult = new StructCHSProperties((StructCHSProperties)this);
			else if (this is StructCircProperties)
				myResult = new StructCircProperties((StructCircProperties)this);
			else if (this is StructCProperties)
				myResult = new StructCProperties((StructCProperties)this);
			else if (this is StructDiamProperties)
				myResult = new StructDiamProperties((StructDiamProperties)this);
			else if (this is StructEllipseProperties)
				myResult = new StructEllipseProperties((StructEllipseProperties)this);
			else if (this is StructINUFlange)
				myResult = new StructINUFlange((StructINUFlange)this);
			else if (this is StructIProperties)
				myResult = new StructIProperties((StructIProperties)this);
			else if (this is StructRectCircProperties)
				myResult = new StructRectCircProperties((StructRectCircProperties)this);
			else if (this is StructRectProperties)
				myResult = new StructRectProperties((StructRectProperties)this);
			else if (this is StructRHSProperties)
				myResult = new StructRHSProperties((StructRHSProperties)this);
			else if (this is StructTapAngProperties)
				myResult = new StructTapAngProperties((StructTapAngProperties)this);
			else if (this is StructTaperProperties)
				myResult = new StructTaperProperties((StructTaperProperties)this);
			else if (this is StructTapIProperties)
				myResult = new StructTapIProperties((StructTapIProperties)this);
			else if (this is StructTapTeeProperties)
				myResult = new StructTapTeeProperties((StructTapTeeProperties)this);
			else if (this is StructUserCurveProperties)
				myResult = new StructUserCurveProperties((StructUserCurveProperties)this);
			else if (this is StructGeoPerim)
				myResult = new StructGeoPerim((StructGeoPerim)this);
			else if (this is StructGenericProperties)
				myResult = new StructGenericProperties((StructGenericProperties)this);
			else if (this is StructZProperties)
				myResult = new StructZProperties((StructZProperties)this);
			return myResult;
		}
		
		
		/// <summary>
		/// Copies only the six values used for analysis export; geometry, name and moduli are
		/// untouched.
		/// </summary>
		internal void CopySectionValues(StructBaseProperties sp)
		{
			A = sp.A;
			Iyy = sp.Iyy;
			Izz = sp.Izz;
			TorsionConstant = sp.TorsionConstant;
			Asy = sp.Asy;
			Asz = sp.Asz;
		}
		public virtual StructBaseProperties extrapSect2d(StructBaseProperties sect2, double scale)
		{
			return null;
		}
		public virtual StructBaseProperties extrapSect2d(double scale)
		{
			return null;
		}
		/// <summary>
		/// Parse relies on subclasses returning a scaled copy; the base null sends Parse's STEP
		/// branch to the catalogue.
		/// </summary>
		public virtual StructBaseProperties scale(double scale)
		{
			return null;
		}
		internal virtual SectionOutline CreateProfileGeometry()
		{
			return null;
		}
		public virtual void computeAttributes()
		{
		}
		/// <summary>
		/// Forwards to mGeom.dae and reports whether geometry existed; unlike Face it never builds
		/// geometry on demand.
		/// </summary>
		public bool Rotate(double radAng, bool setVectors, bool forceSecCentroid, double tol)
		{
			if(mGeom != null)
			{
				mGeom.dae(radAng, setVectors, forceSecCentroid, tol);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Forwards the transform to mGeom.dak; false when no geometry is cached.
		/// </summary>
		public bool Transform(Transform xform)
		{
			if (mGeom != null)
			{
				mGeom.dak(xform);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Neither builds geometry nor applies mScaleToCAD, so the result stays in the section's
		/// own units; the three accessors below behave the same way.
		/// </summary>
		public Brep GetBrepSect(IfcCardinalPointReference ip, bool fillets)
		{
			if (mGeom == null)
				return null;
			return mGeom.GetBrepSect(ip, fillets);
		}
		public Brep GetBrep(IfcCardinalPointReference ip, bool cap, bool fillets)
		{
			if (mGeom == null)
				return null;
			return mGeom.GetBrep(ip, cap, fillets);
		}
		public Mesh getMesh(IfcCardinalPointReference ip, bool cap, bool fillets)
		{
			if (mGeom == null)
				return null;
			return mGeom.GetMesh(ip, cap, fillets);
		}
		public List<Curve> getProfileCurvesSI(IfcCardinalPointReference ip, bool fillets)
		{
			if (mGeom != null)
				return mGeom.getProfileCurves(ip, fillets);
			return null;
		}
		/// <summary>
		/// Builds geometry on demand with tolerance 0.001, which genGeomXSect lowers to 0.0001.
		/// </summary>
		public Curve getOuterProfileCurveSI(IfcCardinalPointReference ip, bool fillets)
		{
			if (mGeom == null)
				genGeomXSect(false, 0.001);
			if (mGeom != null)
				return mGeom.GetOuterProfileCurve(ip, fillets);
			return null;
		}

		internal virtual SectionOutline CreateOutline()
		{
			return null;
		}
		internal virtual bool TryTransform(Transform t, double tol)
		{
			return false;
		}
		internal virtual bool TryMatch(StructBaseProperties other, double full)
		{
			return false;
		}

		/// <summary>
		/// The tolerance used is never coarser than 0.0001: 0.001 becomes 0.0001, while 1e-6 is
		/// kept.
		/// </summary>
		public void genGeomXSect(bool forceSecCentroid, double tol)
		{
			double tol2 = Math.Min(0.0001, tol);
			genGeomXSectWorker(forceSecCentroid, tol2);
		}
		protected virtual void genGeomXSectWorker(bool forceSecCentroid, double tol)
		{
		}
		/// <summary>
		/// Requires mGeom to be built; a null mGeom throws here unless a subclass overrides this.
		/// </summary>
		public virtual double getWidth()
		{
			return mGeom.dag();
		}
		public virtual double getDepth()
		{
			return mGeom.dah();
		}

		internal virtual bool TryBuildMeshes(double maxAR, ref Mesh mySoil, ref Mesh flange, ref Mesh fillet, ref Mesh tip)
		{
			return false;
		}

		/// <summary>
		/// The base TryBuildMeshes returns false and leaves all four meshes null, so a subclass
		/// without meshes hands nulls to GeomXsect before mGeom.dac processes the curves.
		/// </summary>
		protected internal GeomXsect calcXSectFromCurve(List<Curve> curves, List<Curve> noFillets, bool forceSecCentroid, double tol)
		{
			Mesh m1 = null, m2 = null, m3 = null, m4 = null;
			TryBuildMeshes(1.0, ref m1, ref m2, ref m3, ref m4);
			GeomXsect xg = new GeomXsect(mName, m1, m2, m3, m4);
			xg.dac(curves, noFillets, forceSecCentroid, tol);
			return xg;
		}
		/// <summary>
		/// Converts an IFC profile into SI values by multiplying every length by the unit's
		/// ScaleSI, or by 1 when the profile has none. Type tests check IfcCircleHollowProfileDef
		/// before IfcCircleProfileDef and the hollow and rounded rectangles before
		/// IfcRectangleProfileDef, since IFC derives those from the plainer types; a profile
		/// matching no test falls back to explicit properties below.
		/// </summary>
		internal static StructBaseProperties Create(IfcProfileDef pd)
		{
			double scale = pd.ehg == null ? 1 : pd.ehg.ScaleSI;
			double tol = pd.Database == null ? 1e-5 : pd.Database.Tolerance;
			string title = pd.Name;
			if (pd is IfcCircleHollowProfileDef)
			{
				IfcCircleHollowProfileDef circ = (IfcCircleHollowProfileDef)pd;
				// IFC stores radii, so the diameter is twice the radius.
				return new StructCHSProperties(title, 2.0 * circ.mRadius * scale, circ.mWallThickness * scale);
			}
			if (pd is IfcCircleProfileDef)
			{
				IfcCircleProfileDef circ = (IfcCircleProfileDef)pd;
				return new StructCircProperties(title, 2.0 * circ.mRadius * scale);
			}
			if (pd is IfcCShapeProfileDef)
			{
				IfcCShapeProfileDef channel = (IfcCShapeProfileDef)pd;
				return new StructCProperties(title, channel.Depth * scale, channel.Width * scale, channel.Girth * scale, channel.WallThickness * scale, channel.InternalFilletRadius * scale);

			}
			if (pd is IfcEllipseProfileDef)
			{
				IfcEllipseProfileDef ellipse = (IfcEllipseProfileDef)pd;
				return new StructEllipseProperties(title, ellipse.mSemiAxis1 * scale, ellipse.mSemiAxis2 * scale);
			}

			if (pd is IfcAsymmetricIShapeProfileDef)
			{
				IfcAsymmetricIShapeProfileDef i = (IfcAsymmetricIShapeProfileDef)pd;
				// A NaN top-flange width or thickness falls back to the bottom-flange value,
				// giving a symmetric flange pair.
				StructAsymmetricIProperties bp = new StructAsymmetricIProperties(title, i.mOverallDepth * scale, (double.IsNaN(i.mTopFlangeWidth) ? i.mBottomFlangeWidth : i.mTopFlangeWidth) * scale, i.mBottomFlangeWidth * scale, i.mWebThickness * scale, (double.IsNaN(i.mTopFlangeThickness) ? i.mBottomFlangeThickness : i.mTopFlangeThickness) * scale, i.mBottomFlangeThickness * scale);
				if (!double.IsNaN(i.BottomFlangeEdgeRadius))
					bp.dco = i.BottomFlangeEdgeRadius * scale;
				return bp;
			}
			if (pd is IfcIShapeProfileDef)
			{
				IfcIShapeProfileDef i = (IfcIShapeProfileDef)pd;
				return new StructIProperties(title, i.mOverallDepth * scale, i.mOverallWidth * scale, i.mWebThickness * scale, i.mFlangeThickness * scale, i.mFilletRadius * scale);
			}

			if (pd is IfcLShapeProfileDef)
			{
				IfcLShapeProfileDef l = (IfcLShapeProfileDef)pd;
				StructAngleProperties bp = new StructAngleProperties(title, l.mDepth * scale, l.mWidth * scale, l.mThickness * scale, l.mThickness * scale);
				bp.dbs = l.mFilletRadius * scale;
				bp.dbt = l.mEdgeRadius * scale;
				return bp;
			}
			if (pd is IfcRectangleHollowProfileDef)
			{
				IfcRectangleHollowProfileDef rhs = (IfcRectangleHollowProfileDef)pd;
				// Both thicknesses start at the wall thickness; the "InnerFilletRadius" property
				// replaces t2 and "OuterFilletRadius" replaces t1, and a value that cannot be cast
				// to double leaves the previous one.
				double t1 = rhs.mWallThickness, t2 = t1;
				foreach (IfcProfileProperties pp in rhs.HasProperties)
				{
					IfcProperty val1, val2;
					if (pp.Properties.TryGetValue("InnerFilletRadius", out val1))
					{
						IfcPropertySingleValue psv = val1 as IfcPropertySingleValue;
						if (psv != null)
						{
							try
							{
								t2 = (double)psv.NominalValue.Value;
							}
							catch { }
						}
					}
					if (pp.Properties.TryGetValue("OuterFilletRadius", out val2))
					{
						IfcPropertySingleValue psv = val2 as IfcPropertySingleValue;
						if (psv != null)
						{
							try
							{
								t1 = (double)psv.NominalValue.Value;
							}
							catch { }
						}
					}
				}
				return new StructRHSProperties(title, rhs.mYDim * scale, rhs.mXDim * scale, t2 * scale, t1 * scale, rhs.mOuterFilletRadius * scale, rhs.mInnerFilletRadius * scale);
			}
			if (pd is IfcRoundedRectangleProfileDef)
			{
				IfcRoundedRectangleProfileDef rrp = (IfcRoundedRectangleProfileDef)pd;
				return new StructRectCircProperties(title, rrp.mYDim * scale, rrp.mXDim * scale, rrp.mRoundingRadius * scale);
			}
			if (pd is IfcRectangleProfileDef)
			{
				IfcRectangleProfileDef rect = (IfcRectangleProfileDef)pd;
				// YDim is passed before XDim, the same order as the hollow and rounded rectangles
				// above.
				return new StructRectProperties(title, rect.mYDim * scale, rect.mXDim * scale);
			}
			if (pd is IfcTrapeziumProfileDef)
			{
				IfcTrapeziumProfileDef tpz = (IfcTrapeziumProfileDef)pd;
				return new StructTaperProperties(title, tpz.mYDim * scale, tpz.mTopXDim * scale, tpz.mBottomXDim * scale);
			}
			if (pd is IfcTShapeProfileDef)
			{
				IfcTShapeProfileDef tshp = (IfcTShapeProfileDef)pd;
				return new StructTapTeeProperties(title, tshp.mDepth * scale, tshp.mFlangeWidth * scale, tshp.mWebThickness * scale, tshp.mWebThickness * scale, tshp.mFlangeThickness * scale);
			}
			if (pd is IfcUShapeProfileDef)
			{
				IfcUShapeProfileDef u = (IfcUShapeProfileDef)pd;
				return new StructChannelProperties(title, u.mDepth * scale, u.mFlangeWidth * scale, u.mWebThickness * scale, u.mFlangeThickness * scale, u.mFilletRadius * scale, u.mEdgeRadius * scale);
			}
			if (pd is IfcZShapeProfileDef)
			{
				IfcZShapeProfileDef z = (IfcZShapeProfileDef)pd;
				// The width argument is 2(FlangeWidth - WebThickness/2): flange 60 and web 4 give
				// 2 × 58 = 116 before scaling.
				return new StructZProperties(title, z.mDepth * scale, 2 * (z.mFlangeWidth - z.mWebThickness / 2.0) * scale, z.mWebThickness * scale, z.mFlangeThickness * scale, z.mFilletRadius * scale, z.mEdgeRadius * scale);
			}
			if (pd is IfcArbitraryClosedProfileDef)
			{
				// A name that Parse recognises, as a catalogue entry or a section code, is used in
				// place of the drawn curve.
				StructBaseProperties bpCatalogue = Parse(pd.Name);
				if (bpCatalogue != null)
					return bpCatalogue;
				IfcArbitraryClosedProfileDef acpd = (IfcArbitraryClosedProfileDef)pd;
				IfcCurve ccv = acpd.OuterCurve;
				Curve c = ccv.fre(new IfcRepresentationItem.GeometryGenerateOptions(ccv.Database), null);
				if (c == null)
				{
					ggBasic.printMessage("Failed to generat outerCurve for for " + title + " unsupported type");
					return null;
				}
				// The generated outline is re-expressed against a frame whose axes are world Y and
				// Z before it becomes a user-curve section.
				Transform xform = Rhino.Geometry.Transform.ChangeBasis(new Plane(new Point3d(0, 0, 0), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1)), Plane.WorldXY);
				c.Transform(xform);
				return new StructUserCurveProperties(title, new List<Curve>() { c });
			}
			if (pd is IfcArbitraryOpenProfileDef)
			{
				IfcArbitraryOpenProfileDef acpd = (IfcArbitraryOpenProfileDef)pd;
				IfcBoundedCurve ccv = acpd.Curve;
				Curve c = ccv.fre(new IfcRepresentationItem.GeometryGenerateOptions(ccv.Database), null);
				if (c == null)
				{
					ggBasic.printMessage("Failed to generat curve for " + title + " unsupported type");
					return null;
				}
				Transform xform = Rhino.Geometry.Transform.ChangeBasis(new Plane(new Point3d(0, 0, 0), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1)), Plane.WorldXY);
				c.Transform(xform);
				return new StructUserCurveProperties(title, new List<Curve>() { c});
			}
			if(pd is IfcDerivedProfileDef)
			{
				IfcDerivedProfileDef ddp = (IfcDerivedProfileDef)pd ;
				// The parent profile is converted recursively and the derived profile's operator
				// becomes its mTransform.
				StructBaseProperties bp = StructBaseProperties.Create(ddp.ParentProfile);
				bp.mTransform = ddp.Operator.Transform() ;
				return bp ;
			}
			double A = 0, Iyy = 0, Izz = 0, It = 0, Asy = 0, Asz = 0;
			bool specifiedParams = false;
			// Only a property set named exactly "Structural Section Properties" is read, and each
			// value is matched by exact name and measure type.
			foreach(IfcProfileProperties item in pd.mHasProperties)
			{
				if(string.Compare(item.Name, "Structural Section Properties") == 0)
				{
					specifiedParams = true;
					foreach(IfcProperty p in item.Properties.Values)
					{
						IfcPropertySingleValue psv = p as IfcPropertySingleValue ;
						if(psv != null)
						{
							if(string.Compare(psv.Name, "CrossSectionArea") == 0)
							{
								IfcAreaMeasure myA = psv.NominalValue as IfcAreaMeasure ;
								if (myA != null)
									A = myA.Measure;
							}
							else if (string.Compare(psv.Name, "Strong@X-XAxis") == 0)
							{
								IfcMomentOfInertiaMeasure myA = psv.NominalValue as IfcMomentOfInertiaMeasure;
								if (myA != null)
									Iyy = myA.Measure;
							}
							else if (string.Compare(psv.Name, "Weak@Y-YAxis") == 0)
							{
								IfcMomentOfInertiaMeasure myA = psv.NominalValue as IfcMomentOfInertiaMeasure;
								if (myA != null)
									Izz = myA.Measure;
							}
							else if(string.Compare(psv.Name, "TorsionalConstantX") == 0)
							{
								IfcMomentOfInertiaMeasure myA = psv.NominalValue as IfcMomentOfInertiaMeasure;
								if (myA != null)
									It = myA.Measure;
							}
							else if(string.Compare( psv.Name,"SectionWeigth") == 0)
							{
								IfcMassPerLengthMeasure myA = psv.NominalValue as IfcMassPerLengthMeasure ;
								if (myA != null)
									Asy = myA.Measure*9.806;
							}
						}
					}
				}
			}
			// With no such set, A is set to 1 so that A > 0 holds for structDetails and the Robot
			// export.
			if (!specifiedParams )
				A = 1;
			return new StructBaseProperties(title, A, Iyy, Izz, It, 0, 0);
		}
		public IfcProfileDef GetIFC(DatabaseIfc db, double scale)
		{
			// A new list collects the ids of attached property sets and is discarded, so only the
			// profile is returned.
			return CreateIfcProfile(db, "", scale, new List<int>());
		}
		internal virtual IfcProfileDef CreateIfcProfile(DatabaseIfc db, string name, double scale, List<int> properties)
		{
			// For IFC2x3 the base class gives no profile; for later releases a bare IfcProfileDef
			// carries the section properties.
			if (db != null && db.Release == ReleaseVersion.IFC2x3)
				return null;
			IfcProfileDef myResult = new IfcProfileDef(db,name);
			return structDetails(myResult, scale, properties);
		}
		internal IfcProfileDef structDetails(IfcProfileDef pd, double scale, List<int> properties)
		{
			// Values are attached only when A is positive: Pset_ProfileMechanical for IFC4 and
			// later, IfcStructuralProfileProperties otherwise, including when ehg is null. Each
			// new set's StepId is added to properties.
			if (A > 0)
			{
				if (pd.ehg != null && pd.ehg.Release >= ReleaseVersion.IFC4)
					properties.Add((new Pset_ProfileMechanical(pd) { CrossSectionArea = A, MomentOfInertiaY = Iyy, MomentOfInertiaZ = Izz, TorsionalConstantX = TorsionConstant, ShearAreaY = Asy, ShearAreaZ = Asz}.StepId));
				else
					properties.Add(new IfcStructuralProfileProperties(pd) { CrossSectionArea = A, MomentOfInertiaY = Iyy, MomentOfInertiaZ = Izz, TorsionalConstantX = TorsionConstant, ShearDeformationAreaY = Asy, ShearDeformationAreaZ = Asz }.StepId);
			}
			return pd;
		}
		/// <summary>
		/// Only positive A, Iyy and Izz are copied, so zero or unset values leave the new object's
		/// defaults.
		/// </summary>
		internal Autodesk.SMX.Core.Schema.SectionParamCharacteristics ParamCharacteristics
		{
			get
			{
				Autodesk.SMX.Core.Schema.SectionParamCharacteristics myResult = new Autodesk.SMX.Core.Schema.SectionParamCharacteristics();
				if (A > 0)
					myResult.A = A;
				if (Iyy > 0)
					myResult.IY = Iyy;
				if (Izz > 0)
					myResult.IZ = Izz;
				return myResult;
			}
		}
		internal virtual void ApplyToSectionParam(Autodesk.SMX.Core.Schema.SectionParam sp, double sca)
		{
		}

		/// <summary>
		/// Face points with face and side connectivity lists; the lists are stored as given, not
		/// copied.
		/// </summary>
		public class StructSectMesh
		{
			public List<Point3d> mFacePoints;
			public List<int> mFaceConns, mSideConns;
			public StructSectMesh(List<Point3d> facePoints, List<int> faceConn, List<int> sideConn)
			{
				mFacePoints = facePoints;
				mFaceConns = faceConn;
				mSideConns = sideConn;
			}
			/// <summary>
			/// Point3d is a struct, so each transformed copy has to be written back into the list.
			/// </summary>
			public void Transform(Transform xform)
			{
				for (int i = 0; i < mFacePoints.Count; i++)
				{
					Point3d p = mFacePoints[i];
					p.Transform(xform);
					mFacePoints[i] = p;
				}
			}
		}
		/// <summary>
		/// Resets the section type first, then, unless explicit, lets the subclass write shape
		/// dimensions, with a non-prismatic section writing its start section as index 0 and its
		/// end section as index 1. CalcNonstdGeometry runs only when shape values were written, and
		/// afterwards each positive stored property overwrites Robot's computed value, so zero
		/// means "keep Robot's value".
		/// </summary>
		internal void ApplyToRobotSection(RobotOM.RobotBarSection section, double scale)
		{
			RobotOM.RobotBarSectionData data = (RobotOM.RobotBarSectionData)section.Data;
			ResetRobotSectionData(data);
			if (!mIsExplicit)
			{
				if (this is StructNonPrismaticProperties)
				{
					StructNonPrismaticProperties snp = (StructNonPrismaticProperties)this;
					snp.ddw.SetRobotSectionValue(data, 0, scale);
					snp.ddx.SetRobotSectionValue(data, 1, scale);
					data.CalcNonstdGeometry();
				}
				else if (SetRobotSectionValue(data, 0, scale))
					data.CalcNonstdGeometry();
			}
			if (A > 0)
				data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_AX, A);
			if (Asy > 0)
				data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_AY, Asy);
			if (Asz > 0)
				data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_AZ, Asz);
			if (TorsionConstant > 0)
				data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_IX, TorsionConstant);
			if(Iyy > 0)
				data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_IY, Iyy);
			if (Izz > 0)
				data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_IZ, Izz);
			// Explicit sections also supply moduli, warping and radii of gyration, again only when
			// positive.
			if (mIsExplicit)
			{
				if (SectionModulusX > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_WX, SectionModulusX);
				if (SectionModulusY > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_WY, SectionModulusY);
				if (SectionModulusZ > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_WZ, SectionModulusZ);
				if (Wplyy > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_ZY, Wplyy);
				if (PlasticSectionModulusZ > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_ZZ, PlasticSectionModulusZ);
				if (IOmega > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_IOMEGA, IOmega);
				if (RadiusGyrationY > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_VY, RadiusGyrationY);
				if (RadiusGyrationZ > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_VZ, RadiusGyrationZ);
				if (PolarRadiusY > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_VPY, PolarRadiusY);
				if (PolarRadiusZ > 0)
					data.SetValue(RobotOM.IRobotBarSectionDataValue.I_BSDV_VPZ, PolarRadiusZ);
			}
		}

		/// <summary>
		/// Subclasses override to set their own Robot section and shape types.
		/// </summary>
		internal virtual void ResetRobotSectionData(RobotOM.RobotBarSectionData data)
		{
			data.Type = RobotOM.IRobotBarSectionType.I_BST_STANDARD;
			data.ShapeType = RobotOM.IRobotBarSectionShapeType.I_BSST_UNKNOWN;
		}
		/// <summary>
		/// Returning true tells ApplyToRobotSection that shape values were written and geometry
		/// must be recalculated; the base writes nothing.
		/// </summary>
		internal virtual bool SetRobotSectionValue(RobotOM.RobotBarSectionData data, int i, double sca)
		{
			return false;
		}
	}
}
