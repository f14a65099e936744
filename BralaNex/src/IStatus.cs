/*
 * Read-only contract for a user's away status, its text and the user it belongs to.
 */
using System;

namespace BralaNex
{
	public interface IStatus : IPropertyContainer
	{
		UserAwayStatus status{ get; }
		String statusText{ get; }
		IUser user{ get; }

		// Native Functions
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
		unsafe NativeStatus* getNativeIStatusPtr( NativeStatus* p0 );
	}
}
