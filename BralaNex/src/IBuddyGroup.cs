/*
 * Contract for a named contact group that lists its buddies.
 */
using System;

namespace BralaNex
{
	public interface IBuddyGroup : IPropertyContainer
	{
		String GroupName{ get; }
		UserCollection getBuddiesInGroup();
	}
}
