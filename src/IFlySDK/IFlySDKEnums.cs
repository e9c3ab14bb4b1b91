namespace IFlySDK
{
    /// <summary>
    /// The iFly MSC SDK's error codes (msp_errors.h) that the scripts and the service stand-in use.
    /// </summary>
    public enum MSPErrorCode
    {
        MSP_SUCCESS = 0,
        MSP_ERROR_INVALID_PARA = 10106,
        MSP_ERROR_INVALID_HANDLE = 10108,
        MSP_ERROR_NOT_INIT = 10111
    }

    //QISRAudioWrite写入的录音分片状态
    public enum AudioStatus
    {
        ISR_AUDIO_SAMPLE_FIRST = 1,
        ISR_AUDIO_SAMPLE_CONTINUE = 2,
        ISR_AUDIO_SAMPLE_LAST = 4
    }

    //端点检测状态
    public enum EpStatus
    {
        ISR_EP_LOOKING_FOR_SPEECH = 0,
        ISR_EP_IN_SPEECH = 1,
        ISR_EP_AFTER_SPEECH = 3
    }

    //识别状态
    public enum RecogStatus
    {
        ISR_REC_NULL = -1,
        ISR_REC_STATUS_SUCCESS = 0,
        ISR_REC_STATUS_INCOMPLETE = 2,
        ISR_REC_STATUS_SPEECH_COMPLETE = 5
    }

    //QTTSAudioGet的合成状态
    public enum _SynthStatus
    {
        MSP_TTS_FLAG_STILL_HAVE_DATA = 1,
        MSP_TTS_FLAG_DATA_END = 2
    }
}
