/*
 * Synthesizes speech from text through MSCDLL, using one engine session for each text segment.
 * StartQTTS splits the text at punctuation with CorpText. The IEQTTSStart coroutine then handles
 * the segments in order: it opens a session, puts the text, polls QTTSAudioGet every 0.2 s, joins
 * the audio into one byte array and closes the session. The first segment is reported through
 * QTTSFirstEndHandle along with the segment count. When there are two or more segments, the last
 * one goes through QTTSAllEndHandle and those in between through QTTSClipEndHandle. QTTSPerpare
 * sets the voice parameters for later runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using IFlySDK;
using UnityEngine;

namespace SPVoiceAI
{
    public class QTTSBehaviour : MonoBehaviour
    {
        public EventHandler<TEventArgs> QTTSFirstEndHandle;//监听第一个短QTTS结束的委托
        public EventHandler<TEventArgs> QTTSClipEndHandle;//监听每个分段QTTS结束的委托
        public EventHandler<TEventArgs> QTTSAllEndHandle;//监听整段QTTS结束的委托

        /// <summary>
        /// This holds the joined audio bytes of the most recently finished segment.
        /// </summary>
        byte[] m_resultdata; //返回的音频流
        string m_sessionID; //QTTS会话引擎的会话id（由系统生成）
        List<string> m_InputTextList;//保存语音文本的列表
        Thread m_Thread; //QTTS执行语音合成的线程


        string m_InputText = string.Empty;//语音文本
        /// <summary>
        /// These defaults are inserted as written into the session parameter string.
        /// </summary>
        string m_speaker = string.Empty, m_volume = "100", m_pitch = "60", m_rdn = "1", m_speed = "60";//语音合成的参数


        /// <summary>
        /// This is false while a run is active. A new StartQTTS then ends the current session
        /// before it starts over.
        /// </summary>
        bool m_isDone = true;

        public QTTSBehaviour()
        {
        }

        //对QTTS合成声音参数进行预设置
        public void QTTSPerpare(string speaker, string pitch, string volume, string speed)
        {
            m_speaker = speaker;
            m_pitch = pitch;
            m_volume = volume;
            m_speed = speed;
        }

        //QTTS开始·公开版
        //参数：text——提供一段字符串让系统合成语音
        public void StartQTTS(string text)
        {
            m_InputText = text;
            StartQTTS();
        }

        //开始QTTS
        void StartQTTS()
        {
            if (string.IsNullOrEmpty(m_InputText))
            {
                // Null or empty text opens no session. It is reported as a first end with null
                // audio and a count of "0".
                QTTSFirstEndHandle(this, new TEventArgs(null, "0"));
                return;
            }
            if (!m_isDone)
            {
                MSCDLL.QTTSSessionEnd(m_sessionID, "normal end");
            }
            // Stopping the running coroutine here means segments of the earlier text are not
            // synthesized or reported after the new text starts.
            StopAllCoroutines();
            if (m_Thread != null && m_Thread.IsAlive)
            {
                m_Thread.Abort();
            }
            m_isDone = false;
            // The text is not empty at this point, so CorpText returns a list, though it can be an
            // empty one.
            m_InputTextList = CorpText(m_InputText);
            StartCoroutine(IEQTTSStart());

        }

        void QTTSEnd(byte[] data)
        {
            QTTSAllEndHandle(this, new TEventArgs(data));
        }

        IEnumerator IEQTTSStart()
        {


            int errorCode = 0;//uint——错误码用于检验执行是否成功
            // The parameters are built once per run, so a QTTSPerpare call during a run only
            // affects the next run.
            string session_begin_params = "voice_name = " + m_speaker + ", text_encoding = UTF8, sample_rate = 16000, speed = " + m_speed + ", volume = " + m_volume + ", pitch = " + m_pitch + ", rdn = " + m_rdn;
            // The total is fixed before the list shrinks. Comparing it with the remaining count
            // below tells which segment has just finished.
            int segmentCount = m_InputTextList.Count;
            while (m_InputTextList.Count > 0)
            {
                m_sessionID = MSCDLL.QTTSSessionBegin(session_begin_params, out errorCode);//创建会话
                if (!MSPLOG.Debug("QTTSSesionBegin", errorCode))
                {
                    // On an error the coroutine stops without raising an end event, and m_isDone
                    // stays false.
                    yield break;
                }
                // The length is given in UTF-8 bytes, not characters. For example, "你好" is 2
                // characters but 6 bytes.
                errorCode = MSCDLL.QTTSTextPut(m_sessionID, m_InputTextList[0], (uint)Encoding.UTF8.GetByteCount(m_InputTextList[0]), null);//输入语音文本
                if (!MSPLOG.Debug("QTTSTextPut", errorCode))
                {
                    yield break;
                }
                byte[] _resultdata = new byte[0];
                byte[] resultdata = new byte[0];
                while (true)//循环检查语音合成结果
                {
                    uint audio_len = 0;//音频长度
                    int SysthStatus = 0;//合成音频的状态

                    IntPtr data_ptr = MSCDLL.QTTSAudioGet(m_sessionID, out audio_len, out SysthStatus, out errorCode);//获取语音合成的音频 
                    // On an error, polling for this segment stops, but the audio gathered so far
                    // is still closed and reported below.
                    if (!MSPLOG.Debug("QTTSAudioGet", errorCode))
                    {
                        break;
                    }
                    byte[] data = new byte[audio_len];
                    if (audio_len > 0)
                    {
                        // The audio is copied out of the pointer the engine returned into a
                        // managed array before it is joined.
                        Marshal.Copy(data_ptr, data, 0, (int)audio_len);//将返回的值用data数组进行保存
                        _resultdata = resultdata;
                        // Each piece is appended by allocating a larger array and copying both
                        // parts. For example, 100 bytes followed by 60 gives a 160-byte array with
                        // the new bytes at offsets 100 to 159.
                        resultdata = new byte[data.Length + _resultdata.Length];
                        for (int i = 0; i < _resultdata.Length; i++)
                        {
                            resultdata[i] = _resultdata[i];
                        }
                        for (int i = 0; i < data.Length; i++)
                        {
                            resultdata[i + _resultdata.Length] = data[i];
                        }//同样：将返回值保存到resultdata数组中
                    }
                    // Polling stops only when the engine flags the end of the data, or on an
                    // error. Any other status waits 0.2 s.
                    if (SysthStatus == (int)_SynthStatus.MSP_TTS_FLAG_DATA_END)//合成完成则退出循环
                    {
                        break;
                    }
                    yield return new WaitForSeconds(0.2f);
                }

                errorCode = MSCDLL.QTTSSessionEnd(m_sessionID, "end");//结束会话引擎
                MSPLOG.Debug("QTTSSessionEnd", errorCode);
                m_resultdata = resultdata;
                // With 3 segments, the first reports while the count is 3 (First), the second at 2
                // (Clip) and the third at 1 (All). With a single segment the count equals
                // segmentCount, so only First is raised.
                if (m_InputTextList.Count == segmentCount)
                {
                    QTTSFirstEndHandle(this, new TEventArgs(resultdata, segmentCount.ToString()));
                }
                else if (segmentCount > 1 && m_InputTextList.Count == 1)
                {
                    QTTSEnd(m_resultdata);
                }
                else
                {
                    QTTSClipEndHandle(this, new TEventArgs(resultdata));
                }
                // The segment is removed only after it is reported, so the count checks above
                // include the current segment.
                m_InputTextList.RemoveAt(0);
            }
            // Text of separators only gives no segment: it is reported as empty text is.
            if (segmentCount == 0)
            {
                QTTSFirstEndHandle(this, new TEventArgs(null, "0"));
            }
            m_isDone = true;
        }

        //分割字符
        List<string> CorpText(string text)
        {
            // Null input returns null rather than an empty list.
            if (text == null)
            {
                return null;
            }
            List<string> Splitted = new List<string>();
            List<int> TheSplitPointList = new List<int>();
            // Each loop finds every position of one separator. i jumps to the match and i++
            // resumes the search just past it. Both ASCII and full-width forms are searched for.
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf(",", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf("，", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf("！", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf("!", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf("？", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf("?", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf("。", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf(".", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf("、", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf("；", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf(";", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            for (int i = 0; i < text.Length; i++)
            {
                i = text.IndexOf("~", i);
                if (i == -1)
                {
                    break;
                }
                TheSplitPointList.Add(i);
            }
            // With no separator, the whole text becomes a single segment.
            if (TheSplitPointList.Count <= 0)
            {
                Splitted.Add(text);
                return Splitted;
            }
            // Positions were collected one separator at a time, so they are sorted to put them in
            // text order.
            TheSplitPointList.Sort();
            int lastpoint = 0;
            for (int i = 0; i < TheSplitPointList.Count; i++)
            {
                int startpoint = 0;
                if (i == 0)
                {
                    startpoint = 0;
                }
                else
                {
                    // Each segment starts just after the previous separator, so separators are
                    // left out of the segments.
                    startpoint = TheSplitPointList[i - 1] + 1;
                }
                int endpoint = TheSplitPointList[i];
                // A leading separator or two adjacent separators would give an empty segment,
                // which is skipped. For "ab,,cd." the positions are 2, 3 and 6, which give "ab"
                // and "cd".
                if (endpoint - startpoint < 1)
                {
                    continue;
                }
                Splitted.Add(text.Substring(startpoint, endpoint - startpoint));
                lastpoint = endpoint;
            }
            // Text after the last kept separator becomes a final segment, so "ab,cd" gives "ab"
            // and "cd". Text made only of separators, such as ",", gives an empty list.
            if (lastpoint < text.Length - 1)
            {
                Splitted.Add(text.Substring(lastpoint + 1, text.Length - lastpoint - 1));
            }
            return Splitted;
        }
    }
}
