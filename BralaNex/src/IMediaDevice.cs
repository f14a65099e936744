/*
 * Read-only contract describing a media device by its names, numeric ids and type.
 */
using System;
using System.Runtime.InteropServices;

namespace BralaNex
{
	public interface IMediaDevice : IPropertyContainer
	{
		String name{ get; }
		String pname{ get; }
		uint id{ get; }
		uint sysid{ get; }
		String type{ get; }
		/// <summary>
		/// Marshalled as a one-byte value across the native boundary.
		/// </summary>
		bool isDefault{ [return: MarshalAs(UnmanagedType.U1)] get; }

		// Native Functions
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
		unsafe NativeMediaDevice* getNativeIMediaDevicePtr( NativeMediaDevice* p0 );
	}
}
