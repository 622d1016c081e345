/*
 * Contract for a serializable, disposable IStructObj with a settable list type and read-only Def.
 */
using System;
using System.Runtime.Serialization;
using ZenviNia.Structure;

namespace ZenviNia.Structure.StructLists
{
	public interface IStructList : IStructObj, ISerializable, IDisposable
	{
		StructListType Type { get; set; }
		string Def { get; }
	}
}
