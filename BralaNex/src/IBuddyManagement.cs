using System;

namespace BralaNex
{
	/// <summary>
	/// Contact list changes; each answer to a contact list operation arrives as one of these events.
	/// </summary>
	public interface IBuddyManagement
	{
		event EventHandler<BuddyAddedArgs> BuddyAdded;
		event EventHandler<BuddyAddErrorArgs> BuddyAddError;
		event EventHandler<BuddyRemovedArgs> BuddyRemoved;
		event EventHandler<BuddyRemoveErrorArgs> BuddyRemoveError;
		event EventHandler<BuddyMovedArgs> BuddyMoved;
	}
}
