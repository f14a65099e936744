/*
 * Combines the user domain, contact list and sign-in contracts.
 */
namespace BralaNex
{
	public interface IBuddyNetwork : IUserDomain, IBuddyManagement, IAuthenticationProvider
	{
	}
}
