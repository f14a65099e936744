/*
 * Shared photo as a file transfer file, with an object id, local and remote selection flags, its
 * sender and a pointer position.
 */
using System;
using System.Runtime.InteropServices;

namespace BralaNex
{
	public interface IPhotoSharingPhoto : IFileTransferFile
	{
		String objectId{ get; }
		bool selected{ [return: MarshalAs(UnmanagedType.U1)] get; }
		bool selectedRemotely{ [return: MarshalAs(UnmanagedType.U1)] get; }
		IUser sender{ get; }
		bool pointerVisible{ [return: MarshalAs(UnmanagedType.U1)] get; }
		int pointerX{ get; }
		int pointerY{ get; }

		// Native Functions
		unsafe HandleTy* getNativeIPhotoSharingPhotoPtr( HandleTy* p0 );
	}
}
