/*
 * Domain of users that hands out user objects by unique id and raises an event when a user's
 * property changes.
 */
using System;

namespace BralaNex
{
	public interface IUserDomain
	{
		event EventHandler<UserPropertyChangedArgs> UserPropertyChanged;
		String getUserDomainId();
		IUser getUserObject( String uniqueUserId );

		// Native Functions
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
		unsafe NativeUserDomain* getNativeIUserDomainPtr( NativeUserDomain* p0 );
	}
}
