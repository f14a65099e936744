/*
 * Defines the argument objects handed to event subscribers for incoming messages, buddy add
 * requests and replies, alerts, mail notices and address book updates. Each one is filled by its
 * internal constructor, which stores the given values without checking them. The values are then
 * exposed through read-only public properties that return the stored field on every access.
 */
using System;

namespace BralaNex
{
	#region Events

	public class IMReceivedArgs : EventArgs
	{
		/// <summary>
		/// The fields are internal and writable, so code in this assembly can change a value after
		/// construction, and the public getters would then return the changed value.
		/// </summary>
		internal YahooBuddyNetwork m_provider;
		internal YahooUser m_user;
		internal string m_message;

		/// <summary>
		/// No argument is checked, so a null user or message reaches subscribers as null.
		/// </summary>
		internal IMReceivedArgs(YahooBuddyNetwork providerIn, YahooUser userIn, string messageIn)
		{
			this.m_provider = providerIn;
			this.m_user = userIn;
			this.m_message = messageIn;
		}

		public YahooBuddyNetwork provider { get { return this.m_provider; } } 
		public YahooUser user { get { return this.m_user; } } 
		public string message { get { return this.m_message; } } 
	}

	public class OfflineIMReceivedArgs : EventArgs
	{
		internal YahooBuddyNetwork m_provider;
		internal YahooUser m_user;
		internal string m_message;
		/// <summary>
		/// The value is stored as given. The constructor has no default for it, so each caller must
		/// pass it explicitly.
		/// </summary>
		internal Boolean m_expectMore;

		internal OfflineIMReceivedArgs(YahooBuddyNetwork providerIn, YahooUser userIn, string messageIn, Boolean expectMoreIn)
		{
			this.m_provider = providerIn;
			this.m_user = userIn;
			this.m_message = messageIn;
			this.m_expectMore = expectMoreIn;
		}

		public YahooBuddyNetwork provider { get { return this.m_provider; } } 
		public YahooUser user { get { return this.m_user; } } 
		public string message { get { return this.m_message; } } 
		public Boolean expectMore { get { return this.m_expectMore; } } 
	}

	/// <summary>
	/// Carries the same provider, user and message as IMReceivedArgs, plus separate first-name and
	/// last-name strings.
	/// </summary>
	public class BuddyAddRequestedArgs : EventArgs
	{
		internal YahooBuddyNetwork m_provider;
		internal YahooUser m_user;
		internal string m_message;
		internal string m_firstName;
		internal string m_lastName;


		/// <summary>
		/// firstName and lastName are stored independently, so either one can be null or empty
		/// while the other is set.
		/// </summary>
		internal BuddyAddRequestedArgs(YahooBuddyNetwork providerIn, YahooUser userIn, string messageIn, string firstName, string lastName)
		{
			this.m_provider = providerIn;
			this.m_user = userIn;
			this.m_message = messageIn;
			this.m_firstName = firstName;
			this.m_lastName = lastName;
		}

		public YahooBuddyNetwork provider { get { return this.m_provider; } } 
		public YahooUser user { get { return this.m_user; } } 
		public string message { get { return this.m_message; } } 
		public string firstName { get { return this.m_firstName; } } 
		public string lastName { get { return this.m_lastName; } } 
	}

	/// <summary>
	/// Has the same three fields as IMReceivedArgs, but the two classes do not inherit from each
	/// other, so an instance of one is never an instance of the other.
	/// </summary>
	public class BuddyAddDeniedArgs : EventArgs
	{
		internal YahooBuddyNetwork m_provider;
		internal YahooUser m_user;
		internal string m_message;

		internal BuddyAddDeniedArgs(YahooBuddyNetwork providerIn, YahooUser userIn, string messageIn)
		{
			this.m_provider = providerIn;
			this.m_user = userIn;
			this.m_message = messageIn;
		}

		public YahooBuddyNetwork provider { get { return this.m_provider; } } 
		public YahooUser user { get { return this.m_user; } } 
		public string message { get { return this.m_message; } } 
	}

	/// <summary>
	/// Only the provider and user are carried; unlike the other add-related arguments, this one has
	/// no message.
	/// </summary>
	public class BuddyAddAcceptedArgs : EventArgs
	{
		internal YahooBuddyNetwork m_provider;
		internal YahooUser m_user;

		internal BuddyAddAcceptedArgs(YahooBuddyNetwork providerIn, YahooUser userIn)
		{
			this.m_provider = providerIn;
			this.m_user = userIn;
		}

		public YahooBuddyNetwork provider { get { return this.m_provider; } } 
		public YahooUser user { get { return this.m_user; } } 
	}

	/// <summary>
	/// The user is typed as IUser rather than YahooUser, so subscribers may receive any IUser
	/// implementation and must cast it to reach YahooUser members.
	/// </summary>
	public class MingleDataArgs : EventArgs
	{
		internal YahooBuddyNetwork m_provider;
		internal IUser m_user;
		/// <summary>
		/// The XML arrives as a raw string; nothing here parses or validates it.
		/// </summary>
		internal string m_xmlData;

		internal MingleDataArgs(YahooBuddyNetwork providerIn, IUser user, string xmlData)
		{
			this.m_provider = providerIn;
			this.m_user = user;
			this.m_xmlData = xmlData;
		}
		public YahooBuddyNetwork provider { get { return this.m_provider; } } 
		public IUser user { get { return this.m_user; } } 
		public string xmlData { get { return this.m_xmlData; } } 
	}

	/// <summary>
	/// alertId, time and data are plain values copied from the constructor. time is an int, and no
	/// unit or conversion is applied to it here.
	/// </summary>
	public class GenericAlertArgs : EventArgs
	{
		internal YahooBuddyNetwork m_provider;
		internal int m_alertId;
		internal int m_time;
		internal string m_data;

		internal GenericAlertArgs(YahooBuddyNetwork providerIn, int alertId, int time, string data)
		{
			this.m_provider = providerIn;
			this.m_alertId = alertId;
			this.m_time = time;
			this.m_data = data;
		}

		public YahooBuddyNetwork provider { get { return this.m_provider; } } 
		public int alertId { get { return this.m_alertId; } } 
		public int time { get { return this.m_time; } } 
		public string data { get { return this.m_data; } }

	}


	/// <summary>
	/// As in MingleDataArgs, the user is an IUser. flag is an int stored unchanged, so any meaning
	/// of its values lies with the code that raises the event.
	/// </summary>
	public class AddressBookChangedArgs : EventArgs
	{
		internal YahooBuddyNetwork m_provider;
		internal IUser m_user;
		internal string m_data;
		internal int m_flag;

		internal AddressBookChangedArgs(YahooBuddyNetwork providerIn, IUser user, string data, int flag)
		{
			this.m_provider = providerIn;
			this.m_user = user;
			this.m_data = data;
			this.m_flag = flag;
		}
		public YahooBuddyNetwork provider { get { return this.m_provider; } } 
		public IUser user { get { return this.m_user; } } 
		public string data { get { return this.m_data; } } 
		public int flag { get { return this.m_flag; } } 

	}

	public class MailAlertArgs : EventArgs
	{
		internal YahooBuddyNetwork m_provider;
		/// <summary>
		/// number is stored as given with no range check, so zero or negative values pass straight
		/// through.
		/// </summary>
		internal int m_number;
		internal string m_name;
		internal string m_email;
		internal string m_subject;
		/// <summary>
		/// bizText is kept separately from subject, and either one may be null because no argument
		/// is checked.
		/// </summary>
		internal string m_bizText;

		internal MailAlertArgs(YahooBuddyNetwork providerIn, int number, string name, string email, string subject, string bizText)
		{
			this.m_provider = providerIn;
			this.m_number = number;
			this.m_name = name;
			this.m_email = email;
			this.m_subject = subject;
			this.m_bizText = bizText;
		}

		public YahooBuddyNetwork provider { get { return m_provider; } }
		public int number { get { return m_number; } }
		public string name { get { return m_name; } }
		public string email { get { return m_email; } }
		public string subject { get { return m_subject; } }
		public string bizText { get { return m_bizText; } }
	}

	#endregion
}
