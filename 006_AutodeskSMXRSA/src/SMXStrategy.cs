/*
 * Base for SMX transfer strategies. It holds the RobotAccess and the observer and builds one
 * helper object per Robot element kind, each given a reference to this strategy. It also reads SMX
 * data back from Robot project parameters. The import strategy writes the session data and the
 * imported model under the parameter names defined here.
 */
using SMX = Autodesk.SMX.Core.Schema;
using RobotOM;
using Autodesk.SMX.Core;
using System;
using Autodesk.SMX.RSA.ElementUtils;

namespace Autodesk.SMX.RSA
{
   internal class SMXStrategy
   {
      /// <summary>
      /// Protected so derived strategies use it directly; outside code gets it read-only through
      /// RobotAccess.
      /// </summary>
      protected RobotAccess _robotAccess;

      public const string SchemaNameSMX = "SMXParametersSchema";

      /// <summary>
      /// Parameter keys under which session data and the last imported SMX model are stored as XML
      /// strings.
      /// </summary>
      public const string SchemaParamNameSessionData = "SessionData";
      public const string SchemaParamNameImportedSmx = "ImportedSmx";
      public IObserver Observer { get; private set; }
      public RobotAccess RobotAccess { get { return _robotAccess; } }
      public Autodesk.SMX.RSA.ElementUtils.RobotNodes Nodes { get; private set; }
      public Autodesk.SMX.RSA.ElementUtils.RobotBars Bars { get; private set; }
      public Autodesk.SMX.RSA.ElementUtils.RobotPanels Panels { get; private set; }
      public Autodesk.SMX.RSA.ElementUtils.RobotLevels Levels { get; private set; }
      public Autodesk.SMX.RSA.ElementUtils.RobotLabels Labels { get; private set; }
      public Autodesk.SMX.RSA.ElementUtils.RobotSupports Supports { get; private set; }
      public Autodesk.SMX.RSA.ElementUtils.RobotSections Sections { get; private set; }
      public Autodesk.SMX.RSA.ElementUtils.RobotMaterials Materials { get; private set; }
      public Autodesk.SMX.RSA.ElementUtils.RobotLoads Loads { get; private set; }
      public Autodesk.SMX.RSA.ElementUtils.RobotRigidLinks RigidLinks { get; private set; }

      /// <summary>
      /// _robotAccess and Observer are assigned before the helpers are built, so both are already
      /// set if a helper reads them during construction.
      /// </summary>
      public SMXStrategy( RobotAccess robotAccess, IObserver observer )
      {
         _robotAccess = robotAccess;
         Observer = observer;
         Nodes = new Autodesk.SMX.RSA.ElementUtils.RobotNodes(this);
         Bars = new Autodesk.SMX.RSA.ElementUtils.RobotBars( this );
         Panels = new Autodesk.SMX.RSA.ElementUtils.RobotPanels( this );
         Levels = new Autodesk.SMX.RSA.ElementUtils.RobotLevels(this);
         Labels = new Autodesk.SMX.RSA.ElementUtils.RobotLabels(this);
         Supports = new Autodesk.SMX.RSA.ElementUtils.RobotSupports(this);
         Sections = new Autodesk.SMX.RSA.ElementUtils.RobotSections(this);
         Materials = new Autodesk.SMX.RSA.ElementUtils.RobotMaterials(this);
         Loads = new Autodesk.SMX.RSA.ElementUtils.RobotLoads(this);
         RigidLinks = new Autodesk.SMX.RSA.ElementUtils.RobotRigidLinks(this);
      }
      /// <summary>
      /// Not cached: each read asks _robotAccess again, so it reflects whatever structure that
      /// object holds at the time.
      /// </summary>
      internal IRobotStructure Structure
      {
         get
         {
            return _robotAccess.Structure;
         }
      }
      internal IRobotComponentFactory CmpntFactory
      {
         get
         {
            return _robotAccess.CmpntFactory;
         }
      }

      /// <summary>
      /// Returns null when the parameter is missing, empty, or does not parse as an SMX model; any
      /// parse exception is swallowed. ImportFromSMX replaces that null with an empty Model.
      /// </summary>
      public Model GetEmbededSmxFromParams()
      {
         string xml = _robotAccess.GetRobotParameter( SchemaParamNameImportedSmx );
         if( xml != null && xml.Length > 0 )
         {
            try
            {
               return Model.ImportFromXmlString( xml );
            }
            catch
            {
               return null;
            }
         }
         else
         {
            return null;
         }
      }

      /// <summary>
      /// Same rules as GetEmbededSmxFromParams: null for a missing, empty or unparsable value, with
      /// exceptions swallowed.
      /// </summary>
      internal SessionData GetSessionDataFromParams()
      {
         string xml = _robotAccess.GetRobotParameter( SchemaParamNameSessionData );
         if( xml != null && xml.Length > 0 )
         {
            try
            {
               return SessionData.ImportFromXml( xml );
            }
            catch
            {
               return null;
            }
         }
         else
         {
            return null;
         }
      }

   }
}
