using System;

namespace BralaNex
{
	/// <summary>
	/// Notice of the messenger service, shown as "[messageNumber] message".
	/// </summary>
	public class YahooIMSystemMessage : YahooIMMessage
	{
		private readonly int m_messageNumber;

		internal YahooIMSystemMessage(IChannel channel, IUser sender, int messageNumber, String message, DateTime time)
			: base(channel, sender, message, time)
		{
			m_messageNumber = messageNumber;
		}

		public int messageNumber
		{
			get { return m_messageNumber; }
		}
	}
}
