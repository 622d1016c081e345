/*
 * Holds an IFC model in memory and moves it to and from STEP text, JSON and XML. DatabaseIfc keeps
 * its entities in a list indexed by STEP id, and each BaseClassIfc records its database and id
 * when it is placed there. ReadFile works in three passes: it splits the records and builds an
 * entity per class name (or a raw one) at its file id, then has each entity parse its arguments
 * against a dictionary of every entity, then runs PostParse. FactoryIfc copies entities into its
 * database through a cache keyed by source step id, and ParserIfc converts GUIDs, logicals and
 * enums held in STEP fields.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    public enum ReleaseVersion { IFC2x3, IFC4, IFC4X1, IFC4X2, IFC4X3 }
    /// <summary>
    /// Some names share a value: Ifc2x3Coordination is 5, so Ifc2x3NotAssigned is 6, and
    /// DesignTransferView and CoordinationView_V2 are both 5, the 2x3 coordination value rather
    /// than the IFC4 design transfer one.
    /// </summary>
    public enum ModelView { Ifc4Reference, Ifc4DesignTransfer, Ifc4NotAssigned, Ifc2x3Coordination = 5, Ifc2x3NotAssigned, If2x3NotAssigned = Ifc2x3NotAssigned, Ifc4DesignTransferView = Ifc4DesignTransfer, DesignTransfer = Ifc4DesignTransfer, DesignTransferView = Ifc2x3Coordination, CoordinationView_V2 = Ifc2x3Coordination }

    public class DuplicateOptions
    {
        /// <summary>
        /// Both constructors assign Tolerance, so this 1e-5 initial value is always replaced.
        /// </summary>
        public double Tolerance = 1e-5;
        public bool DuplicateDownstream = true;
        public bool DuplicateHost = false;
        public bool DuplicatePresentationStyling = true;
        public bool DuplicateProperties = true;
        /// <summary>Shared geometry (face sets, composite curves) is reused in the target when equal.</summary>
        public bool CommonGeometry = false;
        /// <summary>
        /// Shared by reference: the copy constructor hands over this same object, so options copied
        /// from one another read and fill one cache.
        /// </summary>
        public Cache DuplicateCache = new Cache();
        /// <summary>Copies made so far (by source step id) and the shared geometry found in the target.</summary>
        public class Cache : Dictionary<int, BaseClassIfc>
        {
            public Dictionary<string, IfcCompositeCurve> CompositeCurves = new Dictionary<string, IfcCompositeCurve>();
            public Dictionary<string, IfcConnectedFaceSet> UniqueGeometry = new Dictionary<string, IfcConnectedFaceSet>();
        }
        /// <summary>
        /// Sets only the tolerance. The flags keep their field values: downstream, styling and
        /// properties on; host and common geometry off.
        /// </summary>
        public DuplicateOptions(double tolerance) { Tolerance = tolerance; }
        public DuplicateOptions(DuplicateOptions options)
        {
            Tolerance = options.Tolerance; DuplicateDownstream = options.DuplicateDownstream; DuplicateHost = options.DuplicateHost;
            DuplicatePresentationStyling = options.DuplicatePresentationStyling; DuplicateProperties = options.DuplicateProperties; DuplicateCache = options.DuplicateCache; CommonGeometry = options.CommonGeometry;
        }
    }

    /// <summary>
    /// Root of every IFC entity instance: its database, STEP id and the hooks by which the
    /// attributes are written to and read from STEP text, JSON and XML.
    /// </summary>
    [Serializable]
    public abstract partial class BaseClassIfc
    {
        public enum SetJsonOptions { All, Minimal }
        internal const string sAssignedToLayer = "AssignedToLayer", sStyledByItem = "StyledByItem";
        /// <summary>
        /// Binary serialization leaves out the database link, so a deserialized entity has no
        /// database until it is added to one.
        /// </summary>
        [NonSerialized] internal DatabaseIfc mDatabase = null;
        /// <summary>
        /// Zero until Add, the indexer or ReadFile places the entity. Slot 0 of a database is
        /// always empty, so a placed entity has an id of at least 1.
        /// </summary>
        internal int mStepId = 0;
        public DatabaseIfc Database { get { return mDatabase; } }
        public DatabaseIfc ehg { get { return mDatabase; } }
        public int StepId { get { return mStepId; } }
        public int Index { get { return mStepId; } }
        /// <summary>
        /// StringSTEP upper-cases this value. RawEntity overrides it to keep the class name it
        /// read.
        /// </summary>
        public virtual string StepClassName { get { return GetType().Name; } }

        protected BaseClassIfc() { }
        /// <summary>
        /// With a database, the entity is appended and takes the next free id. With null it stays
        /// unattached with id 0.
        /// </summary>
        protected BaseClassIfc(DatabaseIfc db) { if (db != null) db.Add(this); }
        protected BaseClassIfc(DatabaseIfc db, BaseClassIfc e) : this(db) { }
        /// <summary>
        /// Base constructors run before the derived body, so the copy is cached under the source id
        /// before the derived constructor copies anything. A later Duplicate of e into this
        /// database then returns this copy instead of making a second one.
        /// </summary>
        protected BaseClassIfc(DatabaseIfc db, BaseClassIfc e, DuplicateOptions options) : this(db) { if (e != null && options != null) options.DuplicateCache[e.StepId] = this; }

        // STEP
        protected virtual string BuildStringSTEP(ReleaseVersion release) { return ""; }
        /// <summary>
        /// An entity with id 12, class IfcFoo and arguments "#3,$" gives "#12= IFCFOO(#3,$);".
        /// </summary>
        internal string StringSTEP(ReleaseVersion release) { return "#" + mStepId + "= " + StepClassName.ToUpperInvariant() + "(" + BuildStringSTEP(release) + ");"; }
        public override string ToString() { return mDatabase == null ? StepClassName : StringSTEP(mDatabase.Release); }
        internal virtual void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { }
        internal virtual void ParseStep(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { ParseStepArguments(str, ref pos, release, len, dictionary); }
        /// <summary>
        /// Reading goes ReadStep, then ParseStep, then ParseStepArguments, and a subclass may
        /// override any level. pos moves through str up to len, and dictionary maps the file's step
        /// ids to its entities.
        /// </summary>
        internal virtual void ReadStep(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { ParseStep(str, ref pos, release, len, dictionary); }
        /// <summary>Called once every entity of a file has been read, to rebuild links kept on both sides.</summary>
        internal virtual void PostParse() { }
        internal virtual int ResolveStepId() { return mStepId; }
        /// <summary>
        /// An id of zero or less, an id missing from the dictionary, or an entity that is not a T
        /// all give null.
        /// </summary>
        protected static T Link<T>(ConcurrentDictionary<int, BaseClassIfc> dictionary, int id) where T : class { BaseClassIfc e; return id > 0 && dictionary.TryGetValue(id, out e) ? e as T : null; }
        /// <summary>
        /// Nulls are dropped, so the result can be shorter than ids and its positions need not
        /// match.
        /// </summary>
        protected static List<T> Links<T>(ConcurrentDictionary<int, BaseClassIfc> dictionary, List<int> ids) where T : class { return ids.Select(x => Link<T>(dictionary, x)).Where(x => x != null).ToList(); }
        /// <summary>
        /// "$" is STEP's unset value.
        /// </summary>
        protected static string Ref(BaseClassIfc e) { return e == null ? "$" : "#" + e.StepId; }
        /// <summary>
        /// Null items are skipped, and an empty collection gives "()".
        /// </summary>
        protected static string Refs<T>(IEnumerable<T> items) where T : BaseClassIfc { return "(" + string.Join(",", items.Where(x => x != null).Select(x => "#" + x.StepId)) + ")"; }
        protected static string Str(string s) { return ParserSTEP.StringToString(s); }
        protected static string Dbl(double d) { return ParserSTEP.DoubleOptionalToString(d); }

        // JSON
        internal virtual void ParseJObject(JObject job) { parseJSON(job); }
        /// <summary>
        /// JSON reading goes ParseJObject, then parseJSON, then _readJSON; the base reads nothing.
        /// </summary>
        internal virtual void parseJSON(JObject job) { _readJSON(job); }
        internal virtual void _readJSON(JObject job) { }
        protected virtual void setJSON(JObject obj, BaseClassIfc host, SetJsonOptions options)
        {
            obj["type"] = StepClassName;
            obj["id"] = mStepId;
        }
        public JObject getJson(BaseClassIfc host, SetJsonOptions options) { JObject obj = new JObject(); setJSON(obj, host, options); return obj; }
        /// <summary>
        /// When the list is empty the attribute is left out altogether, so a reader has to treat a
        /// missing key as an empty list.
        /// </summary>
        protected void createArray<T>(JObject obj, string attributeName, IEnumerable<T> list, BaseClassIfc host, SetJsonOptions options) where T : BaseClassIfc
        {
            JArray array = new JArray();
            foreach (T t in list) array.Add(t.getJson(host, options));
            if (array.Count > 0) obj[attributeName] = array;
        }

        // XML
        internal virtual void ReadXml(XmlElement xml) { ParseXml(xml); }
        internal virtual void ParseXml(XmlElement xml) { }
        internal virtual void WriteXml(XmlElement xml, BaseClassIfc host, Dictionary<string, XmlElement> dictionary) { }
        internal XmlElement WriteXml(XmlDocument doc, string name, BaseClassIfc host, Dictionary<string, XmlElement> dictionary) { return FinaliseXML(doc, name, host, dictionary); }
        /// <summary>
        /// The key is "i" followed by the step id, so id 7 gives "i7". The first write of an entity
        /// makes a full element with an id attribute. Any later write in the same dictionary makes
        /// an empty element that only carries a "ref" to it.
        /// </summary>
        internal XmlElement FinaliseXML(XmlDocument doc, string name, BaseClassIfc host, Dictionary<string, XmlElement> dictionary)
        {
            string key = "i" + mStepId;
            XmlElement existing;
            string ns = mDatabase == null ? "" : mDatabase.mXmlNamespace;
            if (dictionary.TryGetValue(key, out existing))
            {
                XmlElement r = doc.CreateElement(string.IsNullOrEmpty(name) ? StepClassName : name, ns);
                r.SetAttribute("ref", key);
                return r;
            }
            XmlElement element = doc.CreateElement(string.IsNullOrEmpty(name) ? StepClassName : name, ns);
            element.SetAttribute("id", key);
            // The element is recorded before its attributes are written. A reference cycle that
            // leads back to this entity therefore ends in a ref element and does not recurse
            // again.
            dictionary[key] = element;
            WriteXml(element, host, dictionary);
            return element;
        }
        /// <summary>
        /// Null or empty values write no attribute.
        /// </summary>
        protected void setAttribute(XmlElement element, string name, string value) { if (!string.IsNullOrEmpty(value)) element.SetAttribute(name, value); }

        // comparison
        internal virtual bool CompareTo(BaseClassIfc other, double tol) { return Compare(other, tol); }
        internal virtual bool Compare(BaseClassIfc other, double tol) { return isDuplicate(other, tol); }
        internal virtual bool isDuplicate(BaseClassIfc other, double tol) { return acceptElementForComparison(other, tol); }
        /// <summary>
        /// The comparison chain ends in an exact runtime type match; overrides compare attributes.
        /// </summary>
        internal virtual bool acceptElementForComparison(BaseClassIfc other, double tol) { return other != null && other.GetType() == GetType(); }

        // disposal
        public bool Dispose(bool children) { return DisposeWorker(children); }
        /// <summary>
        /// The base version frees only this entity's slot; the children flag is left to overrides.
        /// </summary>
        protected virtual bool DisposeWorker(bool children)
        {
            if (mDatabase != null) mDatabase.Remove(this);
            return true;
        }

        // traversal
        public List<T> Extract<T>() where T : IBaseClassIfc { return Extract<T>(typeof(T)); }
        /// <summary>
        /// The base returns just this entity when it is a T; overrides add nested entities.
        /// </summary>
        protected virtual List<T> Extract<T>(Type type) where T : IBaseClassIfc
        {
            List<T> result = new List<T>();
            if (this is T t) result.Add(t);
            return result;
        }
        /// <summary>
        /// Scans every entity in the database and rebuilds each one's STEP text, so the cost grows
        /// with model size. It returns the first T whose references include this entity.
        /// </summary>
        internal T GetInverse<T>() where T : BaseClassIfc
        {
            if (mDatabase == null) return null;
            return mDatabase.Objects.OfType<T>().FirstOrDefault(x => x.References().Contains(this));
        }
        /// <summary>Entities this one refers to by its attributes, read from its STEP text.</summary>
        internal IEnumerable<BaseClassIfc> References() { return Referenced(BuildStringSTEP(mDatabase == null ? ReleaseVersion.IFC4X3 : mDatabase.Release), mDatabase); }
        /// <summary>Entities of db named by #id in STEP text s.</summary>
        internal static IEnumerable<BaseClassIfc> Referenced(string s, DatabaseIfc db)
        {
            // For "#12,(#3,#45)" this yields db[12], db[3] and db[45], skipping ids with no
            // entity. A '#' with no digits after it fails TryParse and is passed over.
            int i = 0;
            while ((i = s.IndexOf('#', i)) >= 0)
            {
                int j = i + 1;
                while (j < s.Length && char.IsDigit(s[j])) j++;
                int id;
                if (int.TryParse(s.Substring(i + 1, j - i - 1), out id) && db != null && db[id] != null) yield return db[id];
                i = j;
            }
        }
        /// <summary>Puts replacement in this entity's place: it takes this step id, so every reference written to this entity now refers to it.</summary>
        internal void ReplaceDatabase(BaseClassIfc replacement)
        {
            // The replacement leaves its own slot if it holds one in this database. The indexer
            // then gives it this id and this database. This entity is detached but keeps its old
            // id. Object fields that still point to this entity are not changed here; only output
            // written by number names the replacement.
            if (mDatabase == null || replacement == null || replacement == this) return;
            DatabaseIfc db = mDatabase;
            int id = mStepId;
            db.Remove(replacement);
            db[id] = replacement;
            mDatabase = null;
        }
        internal XmlElement CreateXMLElement(XmlDocument doc, string name, BaseClassIfc host, Dictionary<string, XmlElement> dictionary) { return FinaliseXML(doc, name, host, dictionary); }
        /// <summary>
        /// Moving to another database frees the old slot and appends to the new one, so the step id
        /// usually changes.
        /// </summary>
        internal virtual void ReplaceDatabase(DatabaseIfc db) { if (mDatabase != db) { if (mDatabase != null) mDatabase.Remove(this); db.Add(this); } }
        /// <summary>
        /// The default copies through the factory, which tries a copy constructor first and falls
        /// back to STEP text.
        /// </summary>
        internal virtual BaseClassIfc CreateDuplicate(DatabaseIfc target, DuplicateOptions options) { return target.Factory.DuplicateByConstructor(this, options); }
    }
    /// <summary>Marker shared by entities and the SELECT interfaces, so Extract can collect either.</summary>
    public interface IBaseClassIfc { int StepId { get; } DatabaseIfc Database { get; } }
    public abstract partial class BaseClassIfc : IBaseClassIfc { }

    /// <summary>
    /// An IFC model: its entities by STEP id, its release and tolerances, and reading and writing
    /// of STEP (ISO 10303-21) files.
    /// </summary>
    public partial class DatabaseIfc : IEnumerable<BaseClassIfc>
    {
        /// <summary>
        /// Enumeration skips empty slots, including slot 0.
        /// </summary>
        public IEnumerator<BaseClassIfc> GetEnumerator() { return Objects.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
        /// <summary>
        /// Slot 0 holds null, so the first Add gives id 1. Removal only nulls a slot, so the ids of
        /// the other entities never shift.
        /// </summary>
        internal List<BaseClassIfc> mObjects = new List<BaseClassIfc>() { null };
        internal ReleaseVersion mRelease = ReleaseVersion.IFC4;
        internal ModelView mModelView = ModelView.Ifc4NotAssigned;
        /// <summary>
        /// The IFC4 ifcXML namespace; the ModelView constructor switches it for IFC2x3 views.
        /// </summary>
        internal string mXmlNamespace = "http://www.buildingsmart-tech.org/ifcXML/IFC4/final";
        public double Tolerance { get; set; } = 0.0001;
        /// <summary>
        /// π/1800 radians is 0.1 degree.
        /// </summary>
        public double ToleranceAngleRadians { get; set; } = Math.PI / 1800;
        public ReleaseVersion Release { get { return mRelease; } set { mRelease = value; } }
        public ModelView ModelView { get { return mModelView; } }
        public FactoryIfc Factory { get; private set; }
        public IfcContext Context { get { return mContext; } internal set { mContext = value; } }
        internal IfcContext mContext = null;
        public IfcProject Project { get { return mContext as IfcProject; } }
        public string FileName { get; internal set; } = "";
        public IEnumerable<BaseClassIfc> Objects { get { return mObjects.Where(x => x != null); } }
        /// <summary>Entity by step id; setting null removes the entity from the model.</summary>
        public BaseClassIfc this[int id]
        {
            // Ids outside the list, or zero or less, give null.
            get { return id > 0 && id < mObjects.Count ? mObjects[id] : null; }
            set
            {
                // Setting id 10 on a list of 3 slots first appends 8 nulls, so slots 3 to 10
                // exist. The next Add then gives id 11. Whatever entity sat in the slot before
                // keeps its own database and id fields.
                if (id <= 0) return;
                while (mObjects.Count <= id) mObjects.Add(null);
                mObjects[id] = value;
                if (value != null) { value.mDatabase = this; value.mStepId = id; }
            }
        }
        /// <summary>Length unit of the model in metres (0.001 for millimetres).</summary>
        public double ScaleSI
        {
            get
            {
                IfcUnitAssignment units = mContext == null ? null : mContext.UnitsInContext;
                // 1 when there is no context or no unit assignment.
                return units == null ? 1 : units.ScaleSI(IfcUnitEnum.LENGTHUNIT);
            }
        }

        public DatabaseIfc() : this(true, ReleaseVersion.IFC4) { }
        public DatabaseIfc(ModelView view) : this(true, view) { }
        /// <summary>
        /// The view follows the release: IFC2x3 gets Ifc2x3NotAssigned and every other release gets
        /// Ifc4NotAssigned.
        /// </summary>
        public DatabaseIfc(bool generate, ReleaseVersion release) { Factory = new FactoryIfc(this); mRelease = release; mModelView = release == ReleaseVersion.IFC2x3 ? ModelView.Ifc2x3NotAssigned : ModelView.Ifc4NotAssigned; }
        /// <summary>
        /// Only the two 2x3 view values select IFC2x3. Because of the enum aliases,
        /// DesignTransferView and CoordinationView_V2 select it as well.
        /// </summary>
        public DatabaseIfc(bool generate, ModelView view) : this(generate, (view == ModelView.Ifc2x3Coordination || view == ModelView.Ifc2x3NotAssigned) ? ReleaseVersion.IFC2x3 : ReleaseVersion.IFC4)
        {
            mModelView = view;
            if (mRelease == ReleaseVersion.IFC2x3) mXmlNamespace = "http://www.iai-tech.org/ifcXML/IFC2x3/FINAL";
        }
        /// <summary>Reads an IFC STEP file.</summary>
        public DatabaseIfc(string fileName) : this(false, ReleaseVersion.IFC4)
        {
            FileName = fileName;
            // The whole file is read into memory, and FILE_SCHEMA then sets the release.
            ReadFile(File.ReadAllText(fileName));
        }

        internal void Add(BaseClassIfc e)
        {
            e.mDatabase = this;
            e.mStepId = mObjects.Count;
            // Always appends at the end, even when earlier slots are empty. It does not free any
            // slot the entity already holds, so callers that move an entity remove it first, as
            // ReplaceDatabase does.
            mObjects.Add(e);
        }
        internal void Remove(BaseClassIfc e)
        {
            // Clears the slot only when it holds this very entity; the entity keeps its own
            // database and id fields.
            if (e.mStepId > 0 && e.mStepId < mObjects.Count && mObjects[e.mStepId] == e) mObjects[e.mStepId] = null;
        }

        // ---- STEP reading
        private static Type[] mIfcTypes = null;
        /// <summary>
        /// The classes of this namespace, read once. Only they are looked at, so types of other parts
        /// (which may need assemblies absent here) are never loaded.
        /// </summary>
        internal static Type[] IfcTypes()
        {
            if (mIfcTypes == null)
            {
                Type[] all;
                // If some types fail to load, the ones that did load are kept, so one broken type
                // does not stop reading.
                try { all = typeof(BaseClassIfc).Assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                mIfcTypes = all.Where(t => t.Namespace == typeof(BaseClassIfc).Namespace).ToArray();
            }
            return mIfcTypes;
        }
        private static Dictionary<string, Type> mTypes = null;
        internal static Type EntityType(string name)
        {
            if (mTypes == null)
            {
                Dictionary<string, Type> types = new Dictionary<string, Type>();
                // Keyed by upper-cased class name. Nested, abstract and generic classes are left
                // out, so RawEntity, which is nested in DatabaseIfc, is never built by name.
                foreach (Type t in IfcTypes())
                    if (!t.IsNested && !t.IsAbstract && !t.IsGenericType && t.IsSubclassOf(typeof(BaseClassIfc)))
                        types[t.Name.ToUpperInvariant()] = t;
                mTypes = types;
            }
            Type result;
            // The match ignores case, so "IfcWall" and "IFCWALL" find the same class.
            mTypes.TryGetValue(name.ToUpperInvariant(), out result);
            return result;
        }
        internal static BaseClassIfc Construct(string name)
        {
            Type t = EntityType(name);
            if (t == null) return null;
            // Needs a parameterless constructor, public or not. Without one this gives null, and
            // ReadFile falls back to RawEntity.
            ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ci == null ? null : ci.Invoke(null) as BaseClassIfc;
        }
        /// <summary>Splits STEP text into records ending with ';', ignoring ';' inside strings.</summary>
        internal static List<string> Records(string text)
        {
            List<string> records = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool inString = false, inComment = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Comments outside strings are dropped, delimiters included.
                if (inComment) { if (c == '*' && i + 1 < text.Length && text[i + 1] == '/') { inComment = false; i++; } continue; }
                if (!inString && c == '/' && i + 1 < text.Length && text[i + 1] == '*') { inComment = true; i++; continue; }
                // STEP writes a quote inside a string as two quotes. These toggle the flag twice,
                // so "'it''s'" is still read as one string.
                if (c == '\'') inString = !inString;
                // Line breaks outside strings are removed, so a record split across lines becomes
                // one line.
                if (!inString && (c == '\r' || c == '\n')) continue;
                // "#1=IFCX('a;b');" gives the single record "#1=IFCX('a;b')". Text after the last
                // ';' is dropped, and header lines also become records, which ReadFile ignores.
                if (!inString && c == ';') { records.Add(sb.ToString().Trim()); sb.Clear(); continue; }
                sb.Append(c);
            }
            return records;
        }
        internal void ReadFile(string text)
        {
            ConcurrentDictionary<int, BaseClassIfc> dictionary = new ConcurrentDictionary<int, BaseClassIfc>();
            List<Tuple<BaseClassIfc, string>> pending = new List<Tuple<BaseClassIfc, string>>();
            foreach (string record in Records(text))
            {
                if (record.StartsWith("FILE_SCHEMA", StringComparison.OrdinalIgnoreCase))
                {
                    string schema = record.ToUpperInvariant();
                    // IFC2X3 is checked first, then the IFC4 variants from the highest down, so
                    // "IFC4X3_ADD2" gives IFC4X3. Any other schema is read as IFC4.
                    mRelease = schema.Contains("IFC2X3") ? ReleaseVersion.IFC2x3 : schema.Contains("IFC4X3") ? ReleaseVersion.IFC4X3 : schema.Contains("IFC4X2") ? ReleaseVersion.IFC4X2 : schema.Contains("IFC4X1") ? ReleaseVersion.IFC4X1 : ReleaseVersion.IFC4;
                    mModelView = mRelease == ReleaseVersion.IFC2x3 ? ModelView.Ifc2x3NotAssigned : ModelView.Ifc4NotAssigned;
                    continue;
                }
                if (!record.StartsWith("#")) continue;
                int eq = record.IndexOf('=');
                int open = eq < 0 ? -1 : record.IndexOf('(', eq);
                // A record is skipped when it lacks '=', lacks '(' after it, or has no ')' after
                // that '('.
                if (eq < 0 || open < 0 || record.LastIndexOf(')') < open) continue;
                int id;
                if (!int.TryParse(record.Substring(1, eq - 1).Trim(), out id)) continue;
                string className = record.Substring(eq + 1, open - eq - 1).Trim();
                // An unknown class becomes a RawEntity, which keeps its arguments verbatim.
                BaseClassIfc e = Construct(className) ?? new RawEntity(className);
                // The entity goes straight to its file id rather than through Add, so the ids
                // match the file. If an id repeats, the later record takes the slot and the
                // dictionary entry, but both records are still parsed.
                e.mDatabase = this; e.mStepId = id;
                while (mObjects.Count <= id) mObjects.Add(null);
                mObjects[id] = e;
                dictionary[id] = e;
                // The arguments run from the first '(' after '=' to the last ')'.
                pending.Add(new Tuple<BaseClassIfc, string>(e, record.Substring(open + 1, record.LastIndexOf(')') - open - 1)));
            }
            // Arguments are parsed only after every record has been built, so a reference to a
            // later id, such as #5 pointing to #20, still resolves.
            foreach (Tuple<BaseClassIfc, string> p in pending)
            {
                int pos = 0;
                // A record that throws is skipped, and its entity keeps whatever it read before
                // the failure.
                try { p.Item1.ReadStep(p.Item2, ref pos, mRelease, p.Item2.Length, dictionary); }
                catch (Exception) { }
            }
            foreach (Tuple<BaseClassIfc, string> p in pending)
                p.Item1.PostParse();
            // An existing context is kept; otherwise the first project is chosen, else the first
            // context of any kind.
            if (mContext == null) mContext = Objects.OfType<IfcProject>().FirstOrDefault() ?? Objects.OfType<IfcContext>().FirstOrDefault();
        }
        /// <summary>Parses one STEP record (#n= IFCX(...) or IFCX(...)) into an entity of this database.</summary>
        internal BaseClassIfc ParseEntity(string def)
        {
            def = def.Trim().TrimEnd(';');
            // With no "#n=", eq is -1, so the search for '(' and the class name both start at the
            // beginning. Any id in the text is ignored, and the entity takes the next id through
            // Add.
            int eq = def.StartsWith("#") ? def.IndexOf('=') : -1;
            int open = def.IndexOf('(', eq + 1);
            if (open < 0) return null;
            BaseClassIfc e = Construct(def.Substring(eq + 1, open - eq - 1).Trim());
            // Unlike ReadFile, an unknown class gives null here and not a raw entity.
            if (e == null) return null;
            Add(e);
            string args = def.Substring(open + 1, def.LastIndexOf(')') - open - 1);
            int pos = 0;
            ConcurrentDictionary<int, BaseClassIfc> dictionary = new ConcurrentDictionary<int, BaseClassIfc>();
            // References are resolved against this database's own numbering: in "#5=
            // IFCFOO(#2,$);", #2 means this database's entity 2, if there is one.
            foreach (BaseClassIfc o in BaseClassIfc.Referenced(args, this)) dictionary[o.StepId] = o;
            e.ReadStep(args, ref pos, mRelease, args.Length, dictionary);
            return e;
        }

        /// <summary>An entity of a class this layer does not model, kept as read so it is written back unchanged.</summary>
        [Serializable]
        internal class RawEntity : BaseClassIfc
        {
            internal string mClassName, mArguments = "";
            internal RawEntity(string className) { mClassName = className; }
            public override string StepClassName { get { return mClassName; } }
            protected override string BuildStringSTEP(ReleaseVersion release) { return mArguments; }
            /// <summary>
            /// Takes all of the remaining argument text and moves pos to the end.
            /// </summary>
            internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mArguments = str.Substring(pos, len - pos); pos = len; }
        }

        // ---- STEP writing
        internal string SchemaName()
        {
            // Every release except IFC2x3 and IFC4X3 is written under the IFC4 schema name.
            switch (mRelease)
            {
                case ReleaseVersion.IFC2x3: return "IFC2X3";
                case ReleaseVersion.IFC4X3: return "IFC4X3_ADD2";
                default: return "IFC4";
            }
        }
        public string ToSTEP(string fileName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ISO-10303-21;\r\nHEADER;\r\n");
            // Only three views have names; every other value is written as NotAssigned.
            string view = mModelView == ModelView.Ifc4Reference ? "ReferenceView_V1.2" : mModelView == ModelView.Ifc4DesignTransfer ? "DesignTransferView_V1.0" : mModelView == ModelView.Ifc2x3Coordination ? "CoordinationView_V2.0" : "NotAssigned";
            sb.Append("FILE_DESCRIPTION(('ViewDefinition [" + view + "]'),'2;1');\r\n");
            // Only the file name, without its folder, is written. The time stamp is local time in
            // the sortable "s" form, with no zone.
            sb.Append("FILE_NAME(" + ParserSTEP.StringToString(Path.GetFileName(fileName)) + ",'" + DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + "',(''),(''),'','','');\r\n");
            sb.Append("FILE_SCHEMA(('" + SchemaName() + "'));\r\nENDSEC;\r\n\r\nDATA;\r\n");
            // Entities are written in step-id order; empty slots are skipped, so the ids can jump.
            foreach (BaseClassIfc e in Objects)
                sb.Append(e.StringSTEP(mRelease)).Append("\r\n");
            sb.Append("ENDSEC;\r\n\r\nEND-ISO-10303-21;\r\n");
            return sb.ToString();
        }
        public bool WriteFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return false;
            FileName = fileName;
            File.WriteAllText(fileName, ToSTEP(fileName));
            return true;
        }
        /// <summary>Writes to the file name set, else to the one the user is asked for (nothing is written when none is given).</summary>
        public bool WriteFile() { return WriteFile(string.IsNullOrEmpty(FileName) ? UtilityIFC.SeekSavePath() : FileName); }

        // ---- JSON / XML lookups used by the entity readers
        internal T ParseJsonObject<T>(JObject obj) where T : BaseClassIfc
        {
            if (obj == null) return null;
            JToken id = obj["id"];
            // An entity already at the same id and of type T is returned. Otherwise a new entity
            // is appended with the next id, so the JSON id is not kept as the step id.
            if (id != null && this[id.Value<int>()] is T existing) return existing;
            JToken type = obj["type"];
            T e = type == null ? null : Construct(type.Value<string>()) as T;
            if (e == null) return null;
            Add(e);
            e.ParseJObject(obj);
            return e;
        }
        internal List<T> ListFromArray<T>(JArray array) where T : BaseClassIfc
        {
            if (array == null) return null;
            // Tokens that are not objects, and objects that fail to build, are dropped.
            return array.OfType<JObject>().Select(x => ParseJsonObject<T>(x)).Where(x => x != null).ToList();
        }
        internal List<T> extractJArray<T>(JArray array) where T : BaseClassIfc { return ListFromArray<T>(array) ?? new List<T>(); }
        internal T ParseXml<T>(XmlElement xml) where T : BaseClassIfc
        {
            if (xml == null) return null;
            string rf = xml.GetAttribute("ref");
            // A ref to an element not yet read does not resolve and is handled like a new element.
            if (!string.IsNullOrEmpty(rf) && mXmlIds.TryGetValue(rf, out BaseClassIfc found)) return found as T;
            T e = Construct(xml.Name) as T;
            if (e == null) return null;
            Add(e);
            string id = xml.GetAttribute("id");
            // The id is recorded before ReadXml, so nested refs back to this element resolve to
            // it.
            if (!string.IsNullOrEmpty(id)) mXmlIds[id] = e;
            e.ReadXml(xml);
            return e;
        }
        internal T GetObject<T>(XmlElement xml) where T : BaseClassIfc { return ParseXml<T>(xml); }
        /// <summary>
        /// Kept for the life of the database, across separate XML reads.
        /// </summary>
        private Dictionary<string, BaseClassIfc> mXmlIds = new Dictionary<string, BaseClassIfc>();
    }

    /// <summary>Makes the shared entities of a database once (units, placements, contexts, conditions) and duplicates entities into it.</summary>
    public partial class FactoryIfc
    {
        internal readonly DatabaseIfc mDatabase;
        public FactoryOptions Options { get; } = new FactoryOptions();
        public class FactoryOptions { public bool GenerateOwnerHistory { get; set; } = true; public bool AngleUnitsInRadians { get; set; } = true; }
        internal FactoryIfc(DatabaseIfc db) { mDatabase = db; }

        /// <summary>
        /// The default options use the database tolerance and get a new cache on each call.
        /// </summary>
        public BaseClassIfc Duplicate(BaseClassIfc entity) { return Duplicate(entity, new DuplicateOptions(mDatabase.Tolerance)); }
        public BaseClassIfc Duplicate(BaseClassIfc entity, DuplicateOptions options)
        {
            if (entity == null) return null;
            BaseClassIfc done;
            // A cached copy in another database is ignored, and a new copy replaces it in the
            // cache.
            if (options.DuplicateCache.TryGetValue(entity.StepId, out done) && done.mDatabase == mDatabase) return done;
            BaseClassIfc result = entity.CreateDuplicate(mDatabase, options);
            if (result != null) options.DuplicateCache[entity.StepId] = result;
            return result;
        }
        public T Duplicate<T>(T entity, DuplicateOptions options) where T : BaseClassIfc { return Duplicate((BaseClassIfc)entity, options) as T; }
        public T Duplicate<T>(T entity) where T : BaseClassIfc { return Duplicate((BaseClassIfc)entity) as T; }
        public BaseClassIfc ForcedDuplicate(BaseClassIfc entity, DuplicateOptions options, string globalId)
        {
            // A fresh cache means every referenced entity is copied again instead of reused. The
            // other options are copied as they are.
            DuplicateOptions o = new DuplicateOptions(options) { DuplicateCache = new DuplicateOptions.Cache() };
            BaseClassIfc result = entity.CreateDuplicate(mDatabase, o);
            if (result is IfcRoot root) root.GlobalId = globalId;
            return result;
        }
        /// <summary>Copies through the type's (DatabaseIfc, T, DuplicateOptions) constructor, else by re-reading its STEP text.</summary>
        internal BaseClassIfc DuplicateByConstructor(BaseClassIfc entity, DuplicateOptions options)
        {
            Type t = entity.GetType();
            // Looks for a constructor taking exactly the entity's own runtime type.
            ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(DatabaseIfc), t, typeof(DuplicateOptions) }, null);
            if (ci != null) return ci.Invoke(new object[] { mDatabase, entity, options }) as BaseClassIfc;
            // Without that constructor, an entity already in this database is returned as it is,
            // not copied.
            if (entity.mDatabase == mDatabase) return entity;
            string args = entity.StringSTEP(mDatabase.Release);
            StringBuilder sb = new StringBuilder();
            // Copying starts after '=', so "#12= IFCFOO(#3,#4);" becomes " IFCFOO(#3,#4);" before
            // its references are rewritten.
            int i = args.IndexOf('=') + 1;
            while (i < args.Length)
            {
                char c = args[i];
                if (c == '#')
                {
                    int j = i + 1;
                    while (j < args.Length && char.IsDigit(args[j])) j++;
                    BaseClassIfc referenced = entity.mDatabase[int.Parse(args.Substring(i + 1, j - i - 1))];
                    BaseClassIfc copy = referenced == null ? null : Duplicate(referenced, options);
                    // With #3 copied to #20 and #4 to #21, the text becomes "IFCFOO(#20,#21);". A
                    // source id with no entity, or one that fails to copy, becomes "$".
                    sb.Append(copy == null ? "$" : "#" + copy.StepId);
                    i = j;
                    continue;
                }
                sb.Append(c); i++;
            }
            // Classes that cannot be built by name, such as raw entities, give null here.
            return mDatabase.ParseEntity(sb.ToString());
        }
    }

    internal static class IfcExtensions
    {
        public static T GetValue<T>(this JToken token) { return token.Value<T>(); }
        /// <summary>Full name of a method, for messages.</summary>
        public static string fqn(this MethodBase method) { return method == null ? "" : (method.DeclaringType == null ? "" : method.DeclaringType.FullName + ".") + method.Name; }
    }
    /// <summary>Names used as JSON attribute keys.</summary>
    public static class BaseClassIfcJson
    {
        public const string _JSON_PredefinedType = "PredefinedType", _JSON_Thickness = "Thickness";
    }
    public static class IfcJson
    {
        public const string Segments = "Segments", SelfIntersect = "SelfIntersect", CfsFaces = "CfsFaces";
    }
    public static class IfcXml
    {
        public const string Segments = "Segments", SelfIntersect = "SelfIntersect", CfsFaces = "CfsFaces";
    }
    /// <summary>Message texts by id; the texts are kept by the string table, only ids are known here.</summary>
    public static class MessageTable
    {
        public static string Get(int id) { return StringTable.Get(id); }
    }

    public enum IfcLogicalEnum { FALSE, TRUE, UNKNOWN }
    /// <summary>IFC-specific STEP field helpers.</summary>
    public static class ParserIfc
    {
        /// <summary>
        /// 64 characters, one for each 6-bit digit.
        /// </summary>
        private const string GuidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
        /// <summary>The 22-character IFC form of a GUID: its 128 bits (in text order) as 2 + 21 x 6 bits.</summary>
        public static string EncodeGuid(Guid guid)
        {
            // "N" gives the 32 hex digits in the Guid's own text order; they are split into two
            // 64-bit halves.
            string hex = guid.ToString("N");
            ulong hi = Convert.ToUInt64(hex.Substring(0, 16), 16), lo = Convert.ToUInt64(hex.Substring(16), 16);
            char[] result = new char[22];
            // 22 digits of 6 bits are 132 bits, so the first character only holds the top 4 of the
            // 128 bits. If the GUID's text ends in 0x41, the last digit is 0x41 & 63 = 1.
            for (int i = 21; i >= 0; i--)
            {
                int digit = (int)(lo & 63);
                // Shifts the 128-bit value right by 6, carrying the low 6 bits of hi into the top
                // of lo.
                lo = (lo >> 6) | ((hi & 63) << 58);
                hi >>= 6;
                result[i] = GuidChars[digit];
            }
            return new string(result);
        }
        public static Guid DecodeGuid(string id)
        {
            // Any length other than 22 falls back to the standard Guid text forms, and gives
            // Guid.Empty if they fail.
            if (string.IsNullOrEmpty(id) || id.Length != 22) { Guid g; return Guid.TryParse(id, out g) ? g : Guid.Empty; }
            ulong hi = 0, lo = 0;
            foreach (char c in id)
            {
                int digit = GuidChars.IndexOf(c);
                // A character outside the alphabet gives Guid.Empty.
                if (digit < 0) return Guid.Empty;
                // Shifts the 128-bit value left by 6. Bits pushed past the top of hi are lost, so
                // only the first character's low 4 bits count.
                hi = (hi << 6) | (lo >> 58);
                lo = (lo << 6) | (uint)digit;
            }
            return new Guid(hi.ToString("x16") + lo.ToString("x16"));
        }
        /// <summary>
        /// ".T.", ".F." and ".U." are STEP's true, false and unknown.
        /// </summary>
        public static string LogicalToString(IfcLogicalEnum l) { return l == IfcLogicalEnum.TRUE ? ".T." : l == IfcLogicalEnum.FALSE ? ".F." : ".U."; }
        public static IfcLogicalEnum StripLogical(string s, ref int pos, int len)
        {
            string f = ParserSTEP.StripField(s, ref pos, len).Trim('.').ToUpperInvariant();
            // Anything other than T or F, an empty field included, reads as UNKNOWN.
            return f == "T" ? IfcLogicalEnum.TRUE : f == "F" ? IfcLogicalEnum.FALSE : IfcLogicalEnum.UNKNOWN;
        }
        public static T StripEnum<T>(string s, ref int pos, int len, T fallback) where T : struct
        {
            T result;
            // The match ignores case, and a value that does not parse gives fallback.
            return Enum.TryParse(ParserSTEP.StripEnum(s, ref pos, len), true, out result) ? result : fallback;
        }
        /// <summary>Parses a single STEP entity record into a temporary database of that release.</summary>
        public static BaseClassIfc jqr(string def, ReleaseVersion release, DatabaseIfc db)
        {
            // Without a database, a new empty one of the release is made, so the entity gets id 1
            // there.
            if (db == null) db = new DatabaseIfc(false, release);
            return db.ParseEntity(def);
        }
    }
}
