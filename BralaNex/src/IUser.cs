/*
 * User contract with an id, a domain, an online flag, a status, a display name and type queries.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace BralaNex
{
	public interface IUser : IPropertyContainer
	{
		/// <summary>
		/// Redeclared with new to hide the inherited event of the same type; one public event on an
		/// implementer satisfies both.
		/// </summary>
		new event PropertyChangedEventHandler PropertyChanged;
		String getType();
		[return: MarshalAs(UnmanagedType.U1)] bool isType( String type );
		String uniqueUserId{ get; }
		IUserDomain userDomain { get; }
		bool isOnline{ [return: MarshalAs(UnmanagedType.U1)] get; }
		IStatus status{ get; }
		String displayName{ get; }

		// Native Functions
		unsafe NativeUser* getNativeIUserPtr( NativeUser* p0 );
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
	}
}
