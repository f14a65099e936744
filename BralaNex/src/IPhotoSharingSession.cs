/*
 * File transfer session holding a set of photos: callers add, remove and select photos and place a
 * pointer, each call reporting through a ref YCPError, while four events announce photo additions,
 * removals and selections.
 */
using System;
using System.Runtime.InteropServices;

namespace BralaNex
{
	public interface IPhotoSharingSession : IFileTransferSession
	{
		event EventHandler<PhotoEventArgs> PhotoAdded;
		event EventHandler<PhotoEventArgs> PhotoRemoved;
		event EventHandler<PhotoEventArgs> PhotoSelected;
		event EventHandler<PhotoEventArgs> PhotoSelectedRemotely;

		PhotoCollection getPhotos();
		IPhotoSharingPhoto getPhotoUsingId( String objectId ); 
		IPhotoSharingPhoto addPhoto( String photoPath, String thumbnailPath, ref YCPError error );
		void removePhoto( IPhotoSharingPhoto photo, ref YCPError error );
		void selectPhoto( IPhotoSharingPhoto photo, ref YCPError error );
		/// <summary>
		/// The visible flag is marshalled as one byte; x and y are signed.
		/// </summary>
		void setPointer( IPhotoSharingPhoto photo, 
						 [MarshalAs(UnmanagedType.U1)] bool visible, 
						 int x, 
						 int y,
						 ref YCPError error );

		// Native Functions
		unsafe HandleVq* getNativeIPhotoSharingSessionPtr( HandleVq* p0 );
	}
}
