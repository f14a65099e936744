namespace BralaNex
{
	/// <summary>
	/// Ordered store of the groups of a BuddyGroupCollection; only the engine changes it.
	/// </summary>
	public class BuddyGroupListBase : ListBase<IBuddyGroup>
	{
	};

	public class BuddyGroupEnumerator : ListEnumerator<IBuddyGroup>
	{
		public BuddyGroupEnumerator( BuddyGroupListBase list, int index ) : base(list, index)
		{
		}
	};
}
