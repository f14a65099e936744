/*
 * Channel contract that starts a voice session with a user, reporting problems through a ref
 * error.
 */
namespace BralaNex
{
	public interface IMediaChannel : IChannelWithInvitation
	{
		IMediaSession beginVoiceSession( IUser user, ref YCPError error );

		// Native Functions
		unsafe HandleTd* getNativeIMediaChannelPtr( HandleTd* p0 );
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
	}
}
