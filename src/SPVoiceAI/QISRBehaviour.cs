/*
 * Runs one speech-recognition session through MSCDLL. InitQISR opens a session and resets the
 * status fields. StartAudioWrite writes each recorded chunk and appends any text that comes back.
 * EndQISR starts a coroutine that sends an empty last chunk, polls for the remaining text every
 * 0.2 s, closes the session and raises QISREndHandle with the collected text. The status fields
 * are passed to the engine by ref and are shared by the write path and the polling loop. InitQISR
 * must run before any chunk is written, because writes use m_sessionID and m_AudioStatus.
 */
using IFlySDK;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

namespace SPVoiceAI
{
    public class QISRBehaviour : MonoBehaviour
    {
        /// <summary>
        /// QISRBegin fills {0} with m_language and {1} with m_sch through string.Format.
        /// </summary>
        const string m_QISRGarama = "sub=iat , aue=speex-wb;7, result_type=plain, result_encoding=utf8, language={0}, accent=mandarin, sample_rate=16000, domain=iat, vad_bos=30000, vad_eos=30000,sch={1}";//<-QISRBegin需要的参数


        public EventHandler<TEventArgs> QISREndHandle;//监听QISR结束的委托

        string m_sessionID;//会话ID（每次调用QISR引擎都必须生成）

        bool m_isEnd = false; //讯飞是否结束接受录音分片


        //外部录音分片可用参数↓
        AudioStatus m_AudioStatus;
        EpStatus m_EpStatus;
        RecogStatus m_RecStatus;
        //外部录音分片可用参数↑


        string m_OuptutText = string.Empty;//回调语音转文字的最终结果

        string m_sch = string.Empty;

        string m_language = string.Empty;

        /// <summary>
        /// This is false while a session is open. InitQISR closes that session before it opens a
        /// new one.
        /// </summary>
        bool m_isDone = true;

        public QISRBehaviour()
        {

        }

        //对QISetting的参数进行设置
        public void QISRPerpare(string language, bool isOpenSemantic)
        {
            // The language takes effect at the next InitQISR, when the parameters are formatted.
            m_language = language;
        }


        //初始化函数
        public void InitQISR()
        {
            // This stops a pending EndHandle so it cannot close or report the new session. If it
            // was stopped partway, m_isDone is still false and the old session is ended just
            // below.
            StopAllCoroutines();
            if (!m_isDone)
            {
                MSCDLL.QISRSessionEnd(m_sessionID, "normal end");
            }
            // QISRBegin returns null when the engine reports an error.
            m_sessionID = QISRBegin();

            m_isDone = false;
            // The first chunk goes out flagged FIRST. StartAudioWrite switches to CONTINUE after
            // the first successful write.
            m_AudioStatus = AudioStatus.ISR_AUDIO_SAMPLE_FIRST;
            m_EpStatus = EpStatus.ISR_EP_LOOKING_FOR_SPEECH;
            m_RecStatus = RecogStatus.ISR_REC_NULL;
            m_OuptutText = string.Empty;
            m_isEnd = false;
        }

        //结束录音分片并结束
        public void EndQISR()
        {
            QISREnd(m_sessionID);
        }

        //过程：调用QISR引擎会话开始
        //返回：会话ID
        string QISRBegin()
        {
            int errorCode = 0;
            string sessionParams = string.Format(m_QISRGarama, m_language, m_sch);
            m_sessionID = MSCDLL.QISRSessionBegin(null, sessionParams, ref errorCode);
            if (MSPLOG.Debug("QISRBegin", errorCode))
            {
                return m_sessionID;
            }
            else
            {
                return null;
            }


        }

        //过程：调用QISR引擎会话结束
        void QISREnd(string sessionID)
        {
            // The ending runs as a coroutine, so this call returns at once and the result comes
            // later through QISREndHandle.
            StartCoroutine(EndHandle());
        }

        //过程：QISR引擎会话结束的协程
        IEnumerator EndHandle()
        {
            // m_isEnd is still false during this wait, so chunks that arrive in the next 0.2 s are
            // still written.
            yield return new WaitForSeconds(0.2f);
            m_AudioStatus = AudioStatus.ISR_AUDIO_SAMPLE_LAST;
            // A non-null empty array passes the null check in StartAudioWrite and carries the LAST
            // status to the engine with no audio.
            StartAudioWrite(new byte[0]);
            // Set right after the LAST marker so that later chunks are dropped by StartAudioWrite
            // instead of following it while the results are polled, or going to a closed session.
            m_isEnd = true;
            yield return StartCoroutine(StartGetResult());
            // The session closes only after polling stops, whether on a complete status or on an
            // error.
            int errorCode = MSCDLL.QISRSessionEnd(m_sessionID, "normal end");
            if (MSPLOG.Debug("QISREnd", errorCode))
            {

            }
            // Setting this stops the next InitQISR from ending this session a second time.
            m_isDone = true;
            QISREndHandle(this, new TEventArgs(m_OuptutText));
        }

        //过程：录音分片且向讯飞写入录音片段并获取结果
        //参数：byte——录音数据流
        public void StartAudioWrite(byte[] data)
        {
            // Null data is ignored. An empty array still makes one write and one result poll.
            if (data != null)
            {

                if (m_isEnd) { return; }
                int Audio_Length = data.Length;
                int errCode = 0;
                // The bytes are copied into unmanaged memory for the native call, and that memory
                // is freed straight after.
                IntPtr waveData = Marshal.AllocHGlobal(Audio_Length);
                Marshal.Copy(data, 0, waveData, Audio_Length);
                errCode = MSCDLL.QISRAudioWrite(m_sessionID, waveData, (uint)Audio_Length, m_AudioStatus, ref m_EpStatus, ref m_RecStatus);
                Marshal.FreeHGlobal(waveData);
                if (MSPLOG.Debug("AudioWirte", errCode))
                {
                    // Only a successful write moves the status to CONTINUE, so a failed first
                    // write is retried with FIRST.
                    m_AudioStatus = AudioStatus.ISR_AUDIO_SAMPLE_CONTINUE;
                }

                //获取监听结果·开始
                string result = MSCDLL.QISRGetResult(m_sessionID, out m_RecStatus, 0, out errCode);
                if (MSPLOG.Debug("GETResult", errCode))
                {

                }
                if (result != null)//如果有字符串返回
                {
                    m_OuptutText += result;//添加新返回的监听结果
                }

            }

        }

        //过程：获取监听结果
        IEnumerator StartGetResult()
        {
            while (true)
            {

                // The engine is polled only while the recognition status is non-negative.
                // Otherwise the loop just waits and checks again.
                if (m_RecStatus >= 0)
                {
                    int errorCode = 0;

                    string _result = MSCDLL.QISRGetResult(m_sessionID, out m_RecStatus, 0, out errorCode);

                    // On an error the loop stops and keeps the text gathered so far.
                    if (!MSPLOG.Debug("GETResult", errorCode))
                    {
                        break;
                    }
                    if (_result != null)
                    {

                        m_OuptutText += _result;
                    }

                    // A complete speech status ends the loop, as does any error code.
                    if (m_RecStatus >= RecogStatus.ISR_REC_STATUS_SPEECH_COMPLETE)
                    {
                        break;
                    }
                }
                // There is a 0.2 s pause between polls, so the loop yields to Unity instead of
                // spinning.
                yield return new WaitForSeconds(0.2f);
            }
        }

    }
}
