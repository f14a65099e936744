/*
 * Invitation message that also exposes the media session it refers to.
 */
namespace BralaNex
{
	public interface IMediaMessage : IInviteMessage
	{
		IMediaSession mediaSession{ get; }

		// Native Functions
		unsafe CountedSlotYj* getNativeIMediaMessagePtr( CountedSlotYj* p0 );
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
	}
}
