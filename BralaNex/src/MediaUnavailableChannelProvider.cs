using System;

namespace BralaNex
{
	/// <summary>
	/// Channel provider for media (voice) messages. There is no voice server or audio device to
	/// reach, so it hands out no channel and answers that media is not available.
	/// </summary>
	public class MediaUnavailableChannelProvider : IChannelProvider
	{
		public virtual event EventHandler<NewChannelArgs> NewChannel
		{
			add { }
			remove { }
		}

		public virtual event EventHandler<NewChannelErrorArgs> NewChannelError
		{
			add { }
			remove { }
		}

		public virtual IChannel findOrCreateChannel(IUser participant, ref YCPError error)
		{
			error = new YCPError(YCPErrorCode.PELRAREX_NotImplemented, "YMSG.MediaNotAvailable");
			return null;
		}
	}
}
