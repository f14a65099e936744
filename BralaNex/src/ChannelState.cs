namespace BralaNex
{
	/// <summary>
	/// A Closed channel carries nothing more; the provider hands out a new one on next use.
	/// </summary>
	public enum ChannelState
	{
		Active,
		Closed
	}
}
