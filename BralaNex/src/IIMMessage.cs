using System;

namespace BralaNex
{
	/// <summary>
	/// Text message of an IM channel.
	/// </summary>
	public interface IIMMessage : IMessage
	{
		String message{ get; }
		IUser sender{ get; }
	}
}
