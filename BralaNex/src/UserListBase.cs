namespace BralaNex
{
	/// <summary>
	/// Ordered store of the users of a UserCollection; only the engine changes it.
	/// </summary>
	public class UserListBase : ListBase<IUser>
	{
	};

	public class UserEnumerator : ListEnumerator<IUser>
	{
		public UserEnumerator( UserListBase list, int index ) : base(list, index)
		{
		}
	};
}
