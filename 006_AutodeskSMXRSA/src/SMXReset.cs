/*
 * Thin wrapper over RobotAccess that reports whether SMX schema data is present in the Robot
 * project and removes it.
 */
using System;
using RobotOM;
using Autodesk.SMX.Core;

namespace Autodesk.SMX.RSA
{
   public class SMXReset : RobotAccess
   {
      public SMXReset( RobotApplication robotApp, IObserver observer ) : base( robotApp )
      {
      }

      public bool IsEmbededSMXData()
      {
         return IsSMXSchema();
      }
      public void RemoveEmbededSMXData()
      {
         RemoveSMXSchema();
      }
   }
}
