/*
 * Peer connection state: not established, established or unavailable, valued 0 to 2.
 */
namespace BralaNex
{
	public enum P2PConnectionState
	{
		NotEstablished,
		Established,
		Unavailable
	}
}
