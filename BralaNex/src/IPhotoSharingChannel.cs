/*
 * Channel contract that starts a photo sharing session from untyped lists of files and thumbnails,
 * or returns the active one.
 */
using System.Collections;

namespace BralaNex
{
	public interface IPhotoSharingChannel: IChannelWithInvitation
	{
		IPhotoSharingSession beginNewPhotoSharingSession( ArrayList files, ArrayList thumbnails, ref YCPError error );
		IPhotoSharingSession getActiveSession();

		// Native Functions
		unsafe HandleUb* getNativeIPhotoSharingChannelPtr( HandleUb* p0 );
	}
}
