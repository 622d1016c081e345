/*
 * Defines what an IObserver receives during a transfer: a base Message with a kind and a text,
 * progress messages for element processing, per-action transfer reports, an overflow warning and
 * an abort exception. Subclasses build their text in static factories or constructors through the
 * protected Data setter. Message equality depends on runtime type, Type and Data, so two reports
 * of the same class, kind and text count as one.
 */
using System;

namespace Autodesk.SMX.Core
{
    /// <summary>
    /// Message takes each report, ShouldContinue returns a bool with no arguments, and Confirm
    /// answers one of the ObserverConfirmationDesc questions with a bool.
    /// </summary>
    public interface IObserver
    {
        void Message(Message message);
        bool ShouldContinue();
        bool Confirm(ObserverConfirmationDesc request);
    }

    public enum ETransferResult { FAILED = 0, OK = 1, CANCELLED = 2 }

    public enum ObserverConfirmationDesc { IMPORT_USING_INSERT_E_SESSION_ISEMPTY, IMPORT_USING_DIFFERENCE }

    public enum MessageOriginContext { IMPORT, EXPORT }

    /// <summary>A report sent to an IObserver; two messages are equal when kind, type and text are.</summary>
    public class Message
    {
        public enum MessageType { Info, Progress, Warning, Fatal }

        public MessageType Type { get; set; }

        /// <summary>
        /// Null means no text has been set; Data and ToString each handle that case in their own
        /// way.
        /// </summary>
        string _data;
        /// <summary>The message text; without one set, what ToString gives.</summary>
        public string Data { get { return _data ?? ToString(); } protected set { _data = value; } }

        /// <summary>
        /// This reads _data, not Data, because Data falls back to ToString when _data is null, and
        /// reading Data here would recurse without end.
        /// </summary>
        public override string ToString() { return Type + ": " + (_data ?? GetType().Name); }
        /// <summary>
        /// Data is compared after its ToString fallback, so two text-less messages of one class and
        /// kind are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Message;
            // The runtime type check keeps a ProgressMessage from ever equaling a plain Message
            // that has the same kind and text.
            return other != null && other.GetType() == GetType() && other.Type == Type && other.Data == Data;
        }
        /// <summary>
        /// Uses the same three parts as Equals, so equal messages always hash alike.
        /// </summary>
        public override int GetHashCode() { return GetType().GetHashCode() ^ (int)Type ^ (Data ?? "").GetHashCode(); }
    }

    public class ProgressMessage : Message
    {
        public Type ElementType { get; private set; }
        public int Count { get; private set; }
        public int Steps { get; private set; }

        /// <summary>
        /// Sets Count and leaves Steps at 0. For example, IMPORT, typeof(Bar) and 12 give the text
        /// "IMPORT Bar 0/12".
        /// </summary>
        public static ProgressMessage MessageStartElementsProcess(Type elementType, int count, MessageOriginContext context)
        {
            return new ProgressMessage { Type = MessageType.Progress, ElementType = elementType, Count = count, Data = context + " " + elementType.Name + " 0/" + count };
        }
        /// <summary>
        /// Sets Steps and leaves Count at 0. For example, typeof(Bar), "B1" and 3 give "Bar B1 +3".
        /// </summary>
        public static ProgressMessage MessageProcessElement(Type elementType, string name, int steps)
        {
            return new ProgressMessage { Type = MessageType.Progress, ElementType = elementType, Steps = steps, Data = elementType.Name + " " + name + " +" + steps };
        }
        /// <summary>
        /// Count and Steps both stay 0; only the type and the word "done" are recorded.
        /// </summary>
        public static ProgressMessage MessageEndElementsProcess(Type elementType)
        {
            return new ProgressMessage { Type = MessageType.Progress, ElementType = elementType, Data = elementType.Name + " done" };
        }
    }

    /// <summary>Reports one plan action that could not be carried out (or was carried out with a warning).</summary>
    public class TransferActionMessage : Message
    {
        public TransferAction.ActionKind Kind { get; private set; }
        public ETable Table { get; private set; }
        public string ForeignId { get; private set; }
        public int SmxId { get; private set; }

        public TransferActionMessage(TransferPlan plan, TransferAction action, Exception ex)
            : this(plan, action, MessageType.Fatal)
        {
            // Data += reads the text built by the chained constructor and appends the exception
            // text, so the message reads "... foreign:X: reason".
            Data += ": " + ex.Message;
        }

        /// <summary>
        /// SmxId becomes -1 when the action has no incoming ids, and ForeignId stays null when it
        /// has no base ids; otherwise the first incoming id and the plan's native id of the base
        /// entity are used.
        /// </summary>
        public TransferActionMessage(TransferPlan plan, TransferAction action, MessageType type)
            : this(action.Kind, action.AffectedTable, action.IncomingSmxIds.Count > 0 ? action.IncomingSmxIds[0] : -1,
                   action.BaseSmxIds.Count > 0 ? plan.getBaseEntityNativeId(action) : null, type)
        {
        }

        public TransferActionMessage(TransferAction.ActionKind kind, ETable table, int smxId, string foreignId, MessageType type)
        {
            Kind = kind; Table = table; SmxId = smxId; ForeignId = foreignId; Type = type;
            // For example, kind K, table T, id 5 and foreign id "A1" give the text "K T smx:5
            // foreign:A1".
            Data = string.Format("{0} {1} smx:{2} foreign:{3}", kind, table, smxId, foreignId);
        }
    }

    public class TransferMessageOverflow : Message
    {
        /// <summary>
        /// No text is set, so Data reads "Warning: TransferMessageOverflow".
        /// </summary>
        public TransferMessageOverflow() { Type = MessageType.Warning; }
    }

    public class ExceptionProcessAbort : Exception
    {
        public ExceptionProcessAbort() { }
    }
}
