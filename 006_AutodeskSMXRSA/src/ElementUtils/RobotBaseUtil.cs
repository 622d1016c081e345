namespace Autodesk.SMX.RSA.ElementUtils
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Windows.Media.Media3D;
    using Autodesk.SMX.Core;
    using Autodesk.SMX.Core.Schema;
    using RobotOM;

    // Contains helpers used by all translation code.  Protected methods are the pure RSA interface helpers unchanged across Import and Export
    // methods.  For performance, methods specific to Import and Export are included in those derived classes, but undesireable overwriting
    // of helpers across all classes can be worked around by qualifying the Typename.MethodName instead of using the method directly.
    internal class RobotBaseUtil
    {
        public const double FEET2METERS = 0.3048;

        // This must not be called RsaStrategy as sub-classes need to use the "new" keyword to allow them to accept their own strategy type as a member.
        internal SMXStrategy _strategy;

        // Typed access to the strategy member.
        internal SMXImportStrategy Import
        {
            get { return (SMXImportStrategy)_strategy; }
        }

        internal SMXExportStrategy Export
        {
            get { return (SMXExportStrategy)_strategy; }
        }

        public RobotBaseUtil(SMXStrategy strategy)
        {
            this._strategy = strategy;
        }

        // returns RSA friendly object name suitable for use as Attribute.UniqueId, must pass StartVersion and then EndVersion tests.
        // Reduce the given string to alphabets, numbers, underscore or period.  This deliberatly allows object names to resolve to "" or ".", and for leading periods, which translators
        // are not allowed to exchange, but COMEX and difference method normalization must tolerate.
        public static string TrimNameToId(string str)
        {
            return Regex.Replace(str, @"[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
        }

        private int declaredTransferElementsCount;
        private const int PROGRESS_STEP_INTERVAL = 1000;
        private int curTickValue;
        private int skippedSteps;

        public void MessageStartElementsProcess(Type elementType, int count)
        {
            this.declaredTransferElementsCount = count;
            // Starting one interval in the past makes the first MessageProcessElement call after
            // this report at once instead of waiting a full interval.
            this.curTickValue = Environment.TickCount - PROGRESS_STEP_INTERVAL;
            this.skippedSteps = 0;
            
            // Cancellation is checked before the start message, so an abort can happen even when
            // count is zero and nothing would be reported.
            if (_strategy.Observer != null && !_strategy.Observer.ShouldContinue())
            {
                throw new ExceptionProcessAbort();
            }

            // A count of zero or less sends no start message, and MessageEndElementsProcess then
            // sends no end message either, keeping the pair balanced.
            if (_strategy.Observer != null && this.declaredTransferElementsCount > 0)
            {
                ProgressMessage pm = ProgressMessage.MessageStartElementsProcess(elementType, count, MessageOriginContext.IMPORT);
                this._strategy.Observer.Message(pm);
            }
        }
        
        public void MessageProcessElement(Type elementType, int id)
        {
            if (_strategy.Observer != null)
            {
                if (!_strategy.Observer.ShouldContinue())
                {
                    throw new ExceptionProcessAbort();
                }

                // Progress is throttled to at most one message per PROGRESS_STEP_INTERVAL
                // milliseconds; calls in between are only counted, but cancellation is still
                // checked on every call.
                if (Environment.TickCount < this.curTickValue + PROGRESS_STEP_INTERVAL)
                {
                    this.skippedSteps++;
                    return;
                }
                this.curTickValue = Environment.TickCount;

                // The step count covers this element plus the ones skipped since the last message,
                // so the observer's running total stays right; for example 249 skipped calls give
                // a step of 250.
                ProgressMessage pm = ProgressMessage.MessageProcessElement(elementType, "id=" + id, this.skippedSteps + 1);
                _strategy.Observer.Message(pm);
                this.skippedSteps = 0;
            }
        }

        public void MessageProcessElement(Type elementType, string name)
        {
            if (_strategy.Observer != null)
            {
                if (!_strategy.Observer.ShouldContinue())
                {
                    throw new ExceptionProcessAbort();
                }

                // Same throttling as the id overload; both overloads share curTickValue and
                // skippedSteps, so mixing them within one element type still counts every element
                // once.
                if (Environment.TickCount < this.curTickValue + PROGRESS_STEP_INTERVAL)
                {
                    this.skippedSteps++;
                    return;
                }
                this.curTickValue = Environment.TickCount;

                ProgressMessage pm = ProgressMessage.MessageProcessElement(elementType, name, this.skippedSteps + 1);
                _strategy.Observer.Message(pm);
                this.skippedSteps = 0;
            }
        }

        public void MessageEndElementsProcess(Type elementType)
        {
            if (_strategy.Observer != null)
            {
                if (!_strategy.Observer.ShouldContinue())
                {
                    throw new ExceptionProcessAbort();
                }

                // Resetting the tick value to zero makes the next throttled call report at once if
                // no new start message sets it first.
                this.curTickValue = 0;
                this.skippedSteps = 0;

                // Uses the count stored by the last MessageStartElementsProcess, so an end message
                // is only sent for a block that also sent a start message.
                if (_strategy.Observer != null && this.declaredTransferElementsCount > 0)
                {
                    ProgressMessage pm = ProgressMessage.MessageEndElementsProcess(elementType);
                    _strategy.Observer.Message(pm);
                }
            }
        }

        #region RSA data protocol methods

        internal static Point3D Node2Point3D(RobotOM.IRobotNode rsaNode)
        {
            return new Point3D(rsaNode.X, rsaNode.Y, rsaNode.Z);
        }

        internal static Point3D RobotGeoPoint3D2Point3D(RobotOM.RobotGeoPoint3D robotGeoPoint3D)
        {
            return new Point3D(robotGeoPoint3D.X, robotGeoPoint3D.Y, robotGeoPoint3D.Z);
        }

        public static IEnumerable<T> RobotCollection2Enumerable<T>(RobotOM.IRobotCollection robotCollection)
        {
            List<T> list = new List<T>();
            // Robot collections are 1-based, so the loop runs from 1 to Count inclusive.
            for (int i = 1; i <= robotCollection.Count; i++)
            {
                object obj = robotCollection.Get(i);
                // Items that are not of type T are skipped, so the result can be shorter than
                // Count.
                if (obj is T)
                {
                    T casted = (T)obj;
                    list.Add(casted);
                }
            }
            return list;
        }

        public static IEnumerable<Tuple<T, int>> RobotCollection2EnumerableWithIndex<T>(RobotOM.IRobotCollection robotCollection)
        {
            List<Tuple<T, int>> list = new List<Tuple<T, int>>();
            for (int i = 1; i <= robotCollection.Count; i++)
            {
                object obj = robotCollection.Get(i);
                if (obj is T)
                {
                    T casted = (T)obj;
                    // The stored index is the 1-based Robot index, not the position in the
                    // returned list, so it stays valid for a later Get on the same collection.
                    list.Add(new Tuple<T, int>(casted, i));
                }
            }
            return list;
        }

        public static IEnumerable<string> RobotNamesArray2Enumerable(RobotOM.RobotNamesArray robotNamesArray)
        {
            List<string> names = new List<string>();
            for (int i = 1; i <= robotNamesArray.Count; i++)
            {
                names.Add(robotNamesArray.Get(i));
            }
            return names;
        }

        #endregion

        #region Misc helpers

        public static bool OffsetWithVector(Object xyz, Point3D offsetVector, ref double[] offsetedXYZ)
        {
            bool converted = false;

            // Returns false and leaves offsetedXYZ unchanged when xyz is neither a Point3D nor a
            // Node; the caller must supply an array of at least three elements.
            if (xyz is Point3D)
            {
                Point3D p3dXYZ = (Point3D)xyz;
                // The offset is subtracted, so the result is the point relative to offsetVector;
                // for example point (5,2,0) with offset (1,1,0) gives (4,1,0).
                offsetedXYZ[0] = p3dXYZ.X - offsetVector.X;
                offsetedXYZ[1] = p3dXYZ.Y - offsetVector.Y;
                offsetedXYZ[2] = p3dXYZ.Z - offsetVector.Z;
                converted = true;
            }
            else if (xyz is Node)
            {
                Node nXYZ = (Node)xyz;
                offsetedXYZ[0] = nXYZ.X - offsetVector.X;
                offsetedXYZ[1] = nXYZ.Y - offsetVector.Y;
                offsetedXYZ[2] = nXYZ.Z - offsetVector.Z;
                return true;
            }
            return converted;
        }

        #endregion
    }
}
