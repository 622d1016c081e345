/*
 * Holds a 3D frame as three basis vectors plus an origin, each kept in its own three-element
 * double array. Vector2Global maps a local direction into global coordinates by combining the
 * basis vectors. It never reads the origin, so it turns directions rather than placing points.
 */
using System;
using SMX = Autodesk.SMX.Core.Schema;

namespace Autodesk.SMX.RSA.GeometryRsa
{
   internal class TransformDbl
   {
      public double[] BasisX
      {
         get;
         set;
      }
      public double[] BasisY
      {
         get;
         set;
      }
      public double[] BasisZ
      {
         get;
         set;
      }
      public double[] Origin
      {
         get;
         set;
      }

      /// <summary>
      /// Copies the first three entries of each input array into new arrays, so later changes to
      /// vx, vy or vz do not reach this transform; the origin starts at zero.
      /// </summary>
      public TransformDbl( double[] vx, double[] vy, double[] vz )
      {
         BasisX = new double[3];
         BasisY = new double[3];
         BasisZ = new double[3];
         Origin = new double[3];
         for( int i = 0; i < 3; i++ )
         {
            BasisX[i] = vx[i];
            BasisY[i] = vy[i];
            BasisZ[i] = vz[i];
            Origin[i] = 0;
         }
      }

      /// <summary>
      /// Deep copy: each array is new, so editing one transform's vectors leaves the other
      /// unchanged.
      /// </summary>
      public TransformDbl( TransformDbl transform )
      {
         BasisX = new double[3];
         BasisY = new double[3];
         BasisZ = new double[3];
         Origin = new double[3];
         transform.BasisX.CopyTo( BasisX, 0 );
         transform.BasisY.CopyTo( BasisY, 0 );
         transform.BasisZ.CopyTo( BasisZ, 0 );
         transform.Origin.CopyTo( Origin, 0 );
      }

      /// <summary>
      /// Result is vx·BasisX + vy·BasisY + vz·BasisZ. For example, (1,0,0) returns a copy of
      /// BasisX, and (0,2,0) returns BasisY scaled by 2.
      /// </summary>
      public double[] Vector2Global( double[] vector )
      {
         double vx = vector[0];
         double vy = vector[1];
         double vz = vector[2];
         double[] tx = BasisX;
         double[] ty = BasisY;
         double[] tz = BasisZ;
         double ax = vx * tx[0] + vy * ty[0] + vz * tz[0];
         double ay = vx * tx[1] + vy * ty[1] + vz * tz[1];
         double az = vx * tx[2] + vy * ty[2] + vz * tz[2];
         return new double[] { ax, ay, az };
      }
   }
}
