namespace BralaNex
{
	/// <summary>
	/// What another user's client can take part in.
	/// </summary>
	public enum Capabilities
	{
		CAPABILITY_FILE_TRANSFER,
		FileTransfer = CAPABILITY_FILE_TRANSFER,
		/// <summary>
		/// Named after the error text shown when it is missing; callers test it before offering smileys.
		/// </summary>
		Recipient_does_not_have_text_conferencing_enabled
	}
}
