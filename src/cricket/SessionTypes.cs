/*
 * Session types use power-of-two values, and payload types carry fixed numeric codes.
 */
namespace cricket
{
	public enum AudioVideoSessionType
	{
		ENone = 0,
		EAudio = 1,
		EAudioSecure = 2,
		EAudioVideo = 4,
		EAudioVideoTV = 8
	}

	public enum PayloadType
	{
		H261_PAYLOAD = 31,
		H263_PAYLOAD = 98,
		H264_PAYLOAD = 97
	}
}
