using Rhino;
using Rhino.Display;
using System;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.Geometry;
using System.Windows.Forms;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.FileIO;
using ZenviNia.Ifc;
using RO = ZenviNia.Structure.ROBOT;
namespace ZenviNia.Structure
{
    /// <summary>
    /// Class that describes the sequence of application to be followed by the analyser
    /// </summary>
    public class StructStage : StructObj
    {
        #region Properties

        #endregion



        #region Constructors
        /// <summary>
        /// Constructs a new StructStage()
        /// </summary>
        public StructStage() : base()
        { }
        /// <summary>
        /// Constructs a new StructStage()
        /// </summary>
        /// <param name="ID" > staging ID.</param>
        /// <param name="Name" > staging Name.</param>
        public StructStage(int ID, string Name) : base(ID, Name)
        {}
        /// <summary>
        /// Constructs a new StructStage()
        /// </summary>
        /// <param name="ID" > staging ID.</param>
        /// <param name="Name" > staging Name.</param>
        /// <param name="color" > Colour whereby view should use to render this object. </param>
        /// <param name="ListDef" > Staging definitions list. </param>
        /// <param name="phi" > Maximum relative error measured on nodes</param>
        /// <param name="time" > Time since last stage in hours</param>
        /// <param name="listLock" ></param>
        public StructStage(int ID, string Name, Color color, string ListDef, double phi, int time, string listLock) : base(ID, Name)
        {
            mColor = color;
            ListDefinition = ListDef;
            Phi = phi;
            ListLock = listLock;
            Time = time;
        }
        #endregion



        #region Methods
        /// <summary>
        /// Holds the listLock value from the full constructor. It is an empty string when that
        /// constructor is not used.
        /// </summary>
        internal string ListLock = "";
        internal static StructStage Parse(string str)
        { return CreateFromFields(StructObj.getFields(str)); }
        /// <summary>
        /// Returns null for a null list, for a tag other than the stage tag, and also for a
        /// matching tag, because no stage is built from the fields.
        /// </summary>
        internal static StructStage CreateFromFields(List<string> fields)
        {
            if (fields == null)
                return null;
            // The tag may be numeric, so it is normalised before the case-insensitive comparison.
            string s = ed.toDecimalIfPossible(fields[0]);
            if (string.Compare(s, TO_STAGE, true) != 0)
                return null;
            StructStage ret = null;
            return ret;
        }
        /// <summary>
        /// The name is placed after the index and the query separator.
        /// </summary>
        public override string ToString()
        {  return _IDENT[RSA_ID] + mIndex.ToString() + _queryIndex + mName;        }

        internal string ListDefinition;
        internal double Phi;
        internal int Time;
        #endregion
    }

    /// <summary>
    /// Class that describes the property per stage of <see cref="ElementProperty"/> per <see cref="StructStage"/>
    /// </summary>
    public class StructStageProp : StructObj
    {
        #region Properties
        internal Type StageType;
        internal int StageProperty;
        internal int Stage;
        internal int ElementProperty;
        /// <summary>
        /// <see cref="StructStageProp.Type"/> options available per StructStageProp.
        /// </summary>
        public enum Type
        {
            BEAM = 0,
            SPRING = 1,
            MASS = 2,
            TWOD = 3,
            LINK = 4,
            CABLE = 5
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new StructStageProp()
        /// </summary>
        public StructStageProp() : base()
        { }

        /// <summary>
        /// Constructs a StructStageProp()
        /// </summary>
        /// <param name="stage" > StructStage </param>
        /// <param name="type" > StructStageProp.Type </param>
        /// <param name="elemProp"> Element properties </param>
        /// <param name="StageProp">StageProp</param>
        public StructStageProp(int stage, Type type, int elemProp, int StageProp)
        {
            Stage = stage;
            StageType = type;
            ElementProperty = elemProp;
            StageProperty = StageProp;
        }
        #endregion



        #region Methods
        internal static StructStageProp Parse(string str)
        { return CreateFromFields(StructObj.getFields(str)); }
        internal static StructStageProp CreateFromFields(List<string> fields)
        {
            if (fields == null)
                return null;
            string s = ed.toDecimalIfPossible(fields[0]);
            if (string.Compare(s, TO_STAGEPROPERTY, true) != 0)
                return null;
            // A cable type name is rewritten to the link name before parsing, so a cable record
            // always becomes LINK. The CABLE value is then only reached through the constructor.
            Type t = (Type) Enum.Parse(typeof(Type), fields[2].Replace(ed._Cable, ed._Link));

            // Field order is tag, stage, type, element property, stage property. Missing fields or
            // bad integers throw.
            return new StructStageProp( int.Parse(fields[1]), t, int.Parse(fields[3]), int.Parse(fields[4]));
        }


        #endregion
    }
}
