/*
 * User contract extended with setters for away status and default visibility, each returning a
 * YCPError.
 */
using System.Runtime.InteropServices;

namespace BralaNex
{
	public interface IMyself: IUser
	{
		YCPError setStatus( UserAwayStatus awayStatus );
		YCPError setDefaultVisibility( [MarshalAs(UnmanagedType.U1)] bool visibility );

		// Native Functions
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
		unsafe NativeMyself* getNativeIMyselfPtr( NativeMyself* p0 );
	}
}
