/*
 * Checks that CloudID follows the typed UserID while AutoSetCloudID is on, stays as set once it is
 * turned off, and that Clear restores YAHOO and an empty id.
 */
using Xunit;
using Yahoo.Messenger.Skins;
using Yahoo.Messenger.YmCore;

namespace Skins.Tests
{
	public class AddContactDataTests
	{
		[Fact]
		public void NetworkFollowsTheTypedIdUntilChosenByHand()
		{
			AddContactData data = new AddContactData();

			// An id with a domain part selects the Live network, and a plain id selects YAHOO.
			data.UserID = "bob@hotmail.com";
			Assert.Equal(BuddyNetworkID.NetworkLive, data.CloudID);
			data.UserID = "bob";
			Assert.Equal(BuddyNetworkID.YAHOO, data.CloudID);

			data.AutoSetCloudID = false;
			data.CloudID = BuddyNetworkID.NetworkLive;
			data.UserID = "carol";
			Assert.Equal(BuddyNetworkID.NetworkLive, data.CloudID);

			data.Clear();
			Assert.Equal(BuddyNetworkID.YAHOO, data.CloudID);
			Assert.Equal("", data.UserID);
		}
	}
}
