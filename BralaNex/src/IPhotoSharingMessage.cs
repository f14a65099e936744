/*
 * File transfer message that also exposes its photo sharing session.
 */
namespace BralaNex
{
	public interface IPhotoSharingMessage : IFileTransferMessage
	{
		IPhotoSharingSession photoSharingSession{ get; }

		// Native Functions
		unsafe HandleXc* getNativeIPhotoSharingMessagePtr( HandleXc* p0 );
	}
}
