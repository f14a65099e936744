using System;

namespace BralaNex
{
	/// <summary>
	/// Message the server stored while we were signed out; timestamp is the server's time of it.
	/// </summary>
	public class YahooIMOfflineMessage : YahooIMMessage
	{
		internal YahooIMOfflineMessage(IChannel channel, IUser sender, String message, DateTime time)
			: base(channel, sender, message, time)
		{
		}
	}
}
