/*
 * Base for objects exposing named string properties and XML output, with change notifications that
 * can be switched on and off.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace BralaNex
{
	public interface IPropertyContainer : INotifyPropertyChanged
	{
		String getStringProperty( String propertyName );
		String toXML();
		[return: MarshalAs(UnmanagedType.U1)] bool getPropertyNotificationsOn();
		void disablePropertyNotifications();
		void enablePropertyNotifications();
	}
}
