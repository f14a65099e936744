/*
 * Base message contract giving its type, owning channel and timestamp.
 */
using System;
using System.Runtime.InteropServices;

namespace BralaNex
{
	public interface IMessage : IPropertyContainer
	{
		String getType();
		/// <summary>
		/// The result crosses to native code as a one-byte bool.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)] bool isType( String type );
		IChannel channel{ get; }
		DateTime timestamp{ get; }

		// Native Functions
		unsafe CountedSlotWz* getNativeIMessagePtr( CountedSlotWz* p0 );
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
	}
}
