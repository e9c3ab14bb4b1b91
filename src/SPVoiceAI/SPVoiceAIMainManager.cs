/*
 * Connects command events to the engine components and sends engine callbacks back to the result
 * sender. The constructor creates the command and result objects and passes them, with itself, to
 * InterfaceManager. Awake then adds the recorder, login, recognition, synthesis and QA components
 * to the same GameObject and subscribes in both directions. If requested, recording feeds
 * recognition: each recorded chunk is converted to bytes and written to the recognizer, and the
 * end of recording ends the recognition session. The WAV flags set when a request starts decide
 * whether results are re-encoded as WAV.
 */
using UnityEngine;
using SPVoiceAIInterface;
using System.Collections.Generic;

namespace SPVoiceAI
{
    public class SPVoiceAIMainManager : MonoBehaviour
    {
        SPAIOrder Order;
        SPAIResultPushSender Sender;

        //录音器绑定
        RecordSoundBehaviour m_Recorder;
        bool m_IsGetRecordWavResult;



        //QISR绑定
        bool m_IsRecordWithQISR;
        QISRBehaviour m_QISRer;

        //语义绑定
        IFlyQABehaviour m_QAer;


        //QTTS绑定
        QTTSBehaviour m_QTTSer;
        bool m_IsGetQTTSWavResult;

        //讯飞登陆绑定
        MSPLoginBehaviour m_Loginer;


        AudioFormat m_audioFormater = new AudioFormat();

        /// <summary>
        /// This runs before Awake, so commands that arrive before Awake find no subscribers and do
        /// nothing.
        /// </summary>
        public SPVoiceAIMainManager()
        {
            Order = new SPAIOrder();
            Sender = new SPAIResultPushSender();
            InterfaceManager.Init(Order, Sender, this);
        }

        void Awake()
        {

            // All components share this GameObject, so they live and are destroyed together with
            // the manager.
            m_Recorder = this.gameObject.AddComponent<RecordSoundBehaviour>();
            m_Loginer = this.gameObject.AddComponent<MSPLoginBehaviour>();
            m_QISRer = this.gameObject.AddComponent<QISRBehaviour>();
            m_QTTSer = this.gameObject.AddComponent<QTTSBehaviour>();
            m_QAer = this.gameObject.AddComponent<IFlyQABehaviour>();
            OrderPerpare();
            PerprareSender();

        }
        void OrderPerpare()
        {
            Order.RecordStartEvent += StartRecord;
            Order.RecordEndEvent += EndRecord;

            Order.QISRPerpareEvent += QISRPerpare;

            Order.QASemanticStartEvent += StartQASemantic;

            Order.QTTSPerpareEvent += QTTSPerpare;
            Order.QTTSStartEvent += StartQTTS;
        }

        #region      方法执行

        void StartRecord(bool isGetWavResult,bool isOpenQSIR)
        {
            // Assigning null removes every earlier subscriber, so recognition hooks from a
            // previous recording do not stay attached when isOpenQSIR is false.
            m_Recorder.StartRecordHandle = null;
            m_Recorder.DropRecordClipHandle = null;
            m_Recorder.CallQISREndHanle = null;
            if (isOpenQSIR)
            {
                // The recorder raises its start event before the first chunk, so the session is
                // open before any write.
                m_Recorder.StartRecordHandle+= QISRStart;
                m_Recorder.DropRecordClipHandle+= QISRAudioWrite;
                m_Recorder.CallQISREndHanle+= EndQISR;
            }
            // RecordEnd reads this flag when recording finishes.
            m_IsGetRecordWavResult = isGetWavResult;

            m_Recorder.StartPlay();
        }

        void EndRecord()
        {
            m_Recorder.EndPlay();
        }

        void QISRStart(object o,TEventArgs e)
        {
            m_QISRer.InitQISR();
        }

        void QISRAudioWrite(object o, TEventArgs e)
        {
            // Each chunk is a new clip created by the recorder, so it is destroyed here once it
            // has been converted to bytes.
            m_QISRer.StartAudioWrite(m_audioFormater.ClipFormatToByte(e.Obj as AudioClip));
            GameObject.DestroyImmediate((e.Obj as AudioClip), true);
        }

        void EndQISR(object o, TEventArgs e)
        {
            // This only starts the recognizer's end coroutine. The text arrives later through
            // QISREnd.
            m_QISRer.EndQISR();
        }

        void QISRPerpare(string language, bool isOpenSemantic)
        {
            m_QISRer.QISRPerpare(language,isOpenSemantic);
        }

        void StartQASemantic(string type,string text)
        {
            m_QAer.StartIFlyQA(type,text);
        }

        void QTTSPerpare(string speaker, string pitch, string volume, string speed)
        {
            m_QTTSer.QTTSPerpare(speaker, pitch, volume, speed);
        }

        void StartQTTS(bool isGetWavResult,string text)
        {
            // All three synthesis callbacks read this flag, so a new StartQTTS also changes how
            // any later reports from the earlier run are encoded.
            m_IsGetQTTSWavResult = isGetWavResult;
            m_QTTSer.StartQTTS(text);
        }

        #endregion

        #region    监听结束

        void PerprareSender()
        {
            m_Recorder.RecordEndHanle += RecordEnd;
            m_Recorder.RecordingClipEndHandle += Recording;

            m_QISRer.QISREndHandle+= QISREnd;
            
            m_QAer.QAEndHanle+= SemanticEnd;

            m_QTTSer.QTTSFirstEndHandle+= QTTSFirstEnd;
            m_QTTSer.QTTSClipEndHandle+= QTTSClipEnd;
            m_QTTSer.QTTSAllEndHandle+= QTTSAllEnd;
        }

        void RecordEnd(object o, TEventArgs e)
        {
            byte[] WavByte = null;
            AudioClip clip = e.Obj as AudioClip;
            if (m_IsGetRecordWavResult)
            {
                // If WAV was not requested, WavByte stays null.
                WavByte = m_audioFormater.ClipFormatToWav(clip);
            }
            Sender.RecordSoundEnd(clip, WavByte);
        }

        void Recording(object o, TEventArgs e)
        {
            Sender.Recording(e.Obj as int[]);
        }

        void QISREnd(object o, TEventArgs e)
        {
            Sender.QISREnd(e.Obj as string);
        }

        void SemanticEnd(object o, TEventArgs e)
        {
            // For QA results, Arg carries the input text and Obj carries the dictionary.
            Sender.SemanticsEnd(e.Arg, e.Obj as Dictionary<string, string>);
        }

        void QTTSFirstEnd(object o, TEventArgs e)
        {
            byte[] WavByte = e.Obj as byte[];
            AudioClip clip = null;

            // Empty input gives null audio and therefore a null clip.
            if (WavByte != null)
            {
                clip = m_audioFormater.ByteFormatToClip(WavByte);
            }
            if (m_IsGetQTTSWavResult)
            {
                // When WAV is requested, the engine bytes are replaced by a WAV encoding of the
                // clip. Otherwise the raw engine bytes are passed on as they are.
                WavByte = m_audioFormater.ClipFormatToWav(clip);
            }
            // Arg holds the segment count as text, and "0" for empty input.
            Sender.QTTSFirstEnd(clip,WavByte,int.Parse(e.Arg));
        }

        void QTTSClipEnd(object o, TEventArgs e)
        {
            byte[] WavByte = e.Obj as byte[];
            AudioClip clip = null;

            if (WavByte != null)
            {
                clip = m_audioFormater.ByteFormatToClip(WavByte);
            }

            if (m_IsGetQTTSWavResult)
            {
                WavByte = m_audioFormater.ClipFormatToWav(clip);
            }
            Sender.QTTSClipEnd(clip,WavByte);
        }

        void QTTSAllEnd(object o, TEventArgs e)
        {
            byte[] WavByte = e.Obj as byte[];
            AudioClip clip = null;

            if (WavByte != null)
            {
                clip = m_audioFormater.ByteFormatToClip(WavByte);
            }
            if (m_IsGetQTTSWavResult)
            {
                WavByte = m_audioFormater.ClipFormatToWav(clip);
            }
            Sender.QTTSAllEnd(clip, WavByte);
        }

        #endregion
    }
}
