/*
 * Voice session contract built on an invite session, adding call charge figures, speaker and
 * microphone volume, hold, mute, tone sending and a media state.
 */
using System;
using System.Runtime.InteropServices;

namespace BralaNex
{
	public interface IMediaSession : IInviteSession
	{
		uint PSTNChargeRate{ get; }
		bool PSTNIsCallCharged{ [return: MarshalAs(UnmanagedType.U1)] get; }
		uint PSTNMinutesRemaining{ get; }
		uint PSTNSessionLimit{ get; }
		/// <summary>
		/// Returns void, so no volume comes back from this call itself.
		/// </summary>
		void getSpeakerVolumeAsync();
		uint speakerVolume{ get; set; }
		uint currentMicrophoneVolume{ get; }
		uint currentSpeakerVolume{ get; }
		String callStats{ get; }
		void setOnHoldAsync( [MarshalAs(UnmanagedType.U1)] bool onHold );
		bool isOnHold { [return: MarshalAs(UnmanagedType.U1)] get; }
		/// <summary>
		/// Both the getter and the setter marshal the flag as a single byte.
		/// </summary>
		bool isMicrophoneMuted{ [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
		void sendDtmf( DtmfKey key );
		MediaSessionState mediaSessionState{ get; }

		// Native Functions
		unsafe CountedSlotTj* getNativeIMediaSessionPtr( CountedSlotTj* p0 );
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
	}
}
