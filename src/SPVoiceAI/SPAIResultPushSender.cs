/*
 * Sends results to the consumer side of the result interface. Each method raises its matching
 * event with the values it is given, and does nothing when nothing is subscribed. The manager's
 * engine callbacks call these methods once they have built the clip and the optional WAV bytes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using SPVoiceAIInterface;

namespace SPVoiceAI
{
    public class SPAIResultPushSender : ISPVoiceAIResultPushInterface
    {
        /// <summary>
        /// 录音中事件参数：int[] 时间分片 int为0~9
        /// </summary>
        public event Action<int[]> RecordingAction;
        /// <summary>
        /// 录音结束事件参数：AudioClip 录音的clip，byte[]语音的Wav格式保存，无WAV请求录音为空
        /// </summary>
        public event Action<AudioClip, byte[]> RecordEndAction;
        /// <summary>
        /// QISR结束语音参数：string 转换的字符串
        /// </summary>
        public event Action<string> QISREndAction;
        /// <summary>
        /// 语义分析结束事件参数：string 输入字符串，Dictonary<string,string> 各个类型的结果，如type},destination}
        /// </summary>
        public event Action<string, Dictionary<string, string>> SemanticsEndAction;
        /// <summary>
        /// 首次QTTS转换结束事件参数：AudioClip 语音合成内容Clip，byte[]语音合成Wav格式存储，int 输入语音合成文段分割成多少段
        /// </summary>
        public event Action<AudioClip, byte[], int> QTTSFirstEndAction;
        /// <summary>
        /// 语音合成结束事件参数：AudioClip 语音合成内容Clip，byte[]语音合成Wav格式存储
        /// </summary>
        public event Action<AudioClip, byte[]> QTTSClipEndAction;
        /// <summary>
        /// 语音合成结束事件参数：AudioClip 语音合成内容Clip，byte[]语音合成Wav格式存储
        /// </summary>
        public event Action<AudioClip, byte[]> QTTSAllDoneAciton;

        /// <summary>
        /// wavByte is null unless a WAV result was asked for when recording started.
        /// </summary>
        public void RecordSoundEnd(AudioClip clip, byte[] wavByte)
        {
            if(RecordEndAction != null)
            {
                RecordEndAction(clip, wavByte);
            }
        }

        /// <summary>
        /// The vector comes from the recorder's periodic volume summary of the latest chunk.
        /// </summary>
        public void Recording(int[] vector)
        {
            if (RecordingAction != null)
            {
                RecordingAction(vector);
            }
        }

        /// <summary>
        /// The text is whatever recognition gathered. It can be empty when nothing was recognized.
        /// </summary>
        public void QISREnd(string text)
        {
            if (QISREndAction != null)
            {
                QISREndAction(text);
            }
        }

        public void SemanticsEnd(string text, Dictionary<string, string> dic)
        {
            if(SemanticsEndAction != null)
            {
                SemanticsEndAction(text, dic);
            }
        }

        /// <summary>
        /// segmentCount is the number of segments the synthesized text was split into, and 0 when the
        /// text was empty.
        /// </summary>
        public void QTTSFirstEnd(AudioClip clip, byte[] wavByte, int segmentCount)
        {
            // Here the clip and bytes are those of the first segment only.
            if (QTTSFirstEndAction != null)
            {
                QTTSFirstEndAction(clip, wavByte, segmentCount);
            }
        }

        /// <summary>
        /// Raised for each middle segment. The clip is null when the segment produced no audio
        /// bytes.
        /// </summary>
        public void QTTSClipEnd(AudioClip clip, byte[] wavByte)
        {
            if (QTTSClipEndAction != null)
            {
                QTTSClipEndAction(clip, wavByte);
            }
        }

        /// <summary>
        /// Raised only for the last of two or more segments.
        /// </summary>
        public void QTTSAllEnd(AudioClip clip, byte[] wavByte)
        {
            if (QTTSAllDoneAciton != null)
            {
                QTTSAllDoneAciton(clip, wavByte);
            }
        }
    }
}
