namespace BralaNex
{
	/// <summary>
	/// Three groups with their own numbering, so the numeric ranges overlap: TokenAuth values start
	/// at 39, the same as YCP_threadInsufficientResources.
	/// </summary>
	public enum YCPErrorCode
	{
		YCP_none,
		YCP_commonUnknownError,
		YCP_commonInvalidParameter,
		YCP_commonOutOfMemory,
		YCP_commonIndexOutOfRange,
		YCP_commonArithmeticOverflow,
		YCP_commonArithmeticUnderflow,
		YCP_commonDivideByZero,
		YCP_commonNotSupported,
		YCP_commonIllegalBase64CharInInput,
		YCP_commonTruncatedBase64Input,
		YCP_fileNotFound,
		YCP_filePathInvalid,
		YCP_fileNotWritable,
		YCP_fileReadPastEndOfFile,
		YCP_fileStatusError,
		YCP_netDNSLookupFailure,
		YCP_netInvalidNetworkAddress,
		YCP_netConnectionRefused,
		YCP_netConnectionTimeout,
		YCP_netConnectionFailure,
		YCP_netProtocolError,
		YCP_netConnectionClosed,
		YCP_netNetworkInterfaceFailure,
		YCP_netInvalidConnectionString,
		YCP_netAddressInUse,
		YCP_netSocketManagerFailure,
		YCP_netMessageSizeTooLong,
		YCP_netFailedToConnectToProxy,
		YCP_netInvalidConnectionState,
		YCP_localeInvalidSpecification,
		YCP_uuidGenerationFailure,
		YCP_streamUnsupportedOperation,
		YCP_streamClosed,
		YCP_streamSeekError,
		YCP_streamReadError,
		YCP_streamWriteError,
		YCP_streamBufferSizeMismatch,
		YCP_threadInsufficientResources,
		/// <summary>
		/// Starts at 53, leaving a gap after the YCP group.
		/// </summary>
		PELRAREX_UnknownError = 53,
		PELRAREX_NotImplemented,
		PELRAREX_InvalidArguments,
		PELRAREX_InvalidState,
		PELRAREX_Timeout,
		PELRAREX_AlreadyExists,
		PELRAREX_FileNotFound,
		PELRAREX_UnableToWrite,
		PELRAREX_UnableToRead,
		PELRAREX_InvalidXML,
		PELRAREX_ContentManager_Unknown_ContentType,
		PELRAREX_ContentManager_Invalid_Signature,
		PELRAREX_ContentManager_Invalid_Data,
		PELRAREX_ContentManager_HTTPError,
		PELRAREX_ContentManager_Existing_ContentType,
		PELRAREX_ContentManager_NotInitialized,
		PELRAREX_ContentManager_AlreadyInitialized,
		PELRAREX_Communications_TooManyParticipants,
		PELRAREX_Communications_InvalidParticipant,
		PELRAREX_Communications_NotEnoughParticipants,
		/// <summary>
		/// Restarts at 39, so TokenAuth_UnknownStatus and YCP_threadInsufficientResources share a
		/// value and cannot be told apart by number alone.
		/// </summary>
		TokenAuth_UnknownStatus = 39,
		TokenAuth_GeneralError,
		TokenAuth_UDBIsDown,
		TokenAuth_InvalidPassword,
		TokenAuth_Antibot,
		TokenAuth_Antibot_Max,
		TokenAuth_AccountIsLocked,
		TokenAuth_InvalidChallenge,
		TokenAuth_IdDoesNotExist,
		TokenAuth_SystemIsDown,
		TokenAuth_AccountSuspended,
		TokenAuth_AccountKids,
		TokenAuth_UnverifiedAccount,
		TokenAuth_PartnerSSLSubmit
	}
}
