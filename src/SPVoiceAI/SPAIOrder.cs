/*
 * Turns calls on the command interface into events. Each public method raises its matching event
 * with the same arguments, and does nothing when nothing is subscribed. The constructor also
 * stores the newest instance in the static Instance property. Subscribers attach handlers to these
 * events to carry out recording, recognition, semantic and synthesis requests.
 */
using SPVoiceAIInterface;
using UnityEngine;

namespace SPVoiceAI
{
    public class SPAIOrder : ISPVoiceAIOrderInterface 
    {

        public delegate void RecordSoundStartDelegate(bool isGetWavResult, bool isOpenQSIR);
        public event RecordSoundStartDelegate RecordStartEvent;

        public delegate void RecordEndDelegate();
        public event RecordEndDelegate RecordEndEvent;

        public delegate void QISRPerpareDelegate(string language,bool isOpenSemantic);
        public event QISRPerpareDelegate QISRPerpareEvent;

        public delegate void QISRStartDelegate(AudioClip clip);
        public event QISRStartDelegate QISRStartEvent;

        public delegate void SelectSemanticTypeDelegate(string type);
        public event SelectSemanticTypeDelegate SelectSemanticTypeEvent;

        public delegate void SceneSemanticStartDelegate(string Scene);
        public event SceneSemanticStartDelegate SceneSemanticStartEvent;

        public delegate void QASemanticStartDelegate(string type,string text);
        public event QASemanticStartDelegate QASemanticStartEvent;

        public delegate void QTTSPerpareDelegate(string speaker, string pitch, string volume, string speed);
        public event QTTSPerpareDelegate QTTSPerpareEvent;

        public delegate void QTTSStartDelegate(bool isGetWavResult, string texts);
        public event QTTSStartDelegate QTTSStartEvent;

        /// <summary>
        /// This holds the most recently constructed SPAIOrder, because each constructor overwrites
        /// it.
        /// </summary>
        public static SPAIOrder Instance
        {
            get;
            private set;
        }
        public SPAIOrder()
        {
            SPAIOrder.Instance = this;
        }
        /// <summary>
        /// Both flags are passed through unchanged. What they control is decided by whoever
        /// subscribed to RecordStartEvent.
        /// </summary>
        public void RecordSoundStart(bool isGetWavResult,bool isOpenQISR)
        {
            if (RecordStartEvent != null)
            {
                RecordStartEvent(isGetWavResult,isOpenQISR);
            }
        }

        public void RecordEnd()
        {
            if (RecordEndEvent != null)
            {
                RecordEndEvent();
            }
        }

        /// <summary>
        /// The parameter is named isStartSemantic here but arrives at subscribers as the
        /// isOpenSemantic argument of the delegate.
        /// </summary>
        public void QISRPerpare(string language, bool isStartSemantic)
        {
            if(QISRPerpareEvent != null)
            {
                QISRPerpareEvent(language, isStartSemantic);
            }
        }

        public void QISRStart(AudioClip clip)
        {
            if (QISRStartEvent != null)
            {
                QISRStartEvent(clip);
            }
        }

        public void SelectSemanticType(string type)
        {
            if (SelectSemanticTypeEvent != null)
            {
                SelectSemanticTypeEvent(type);
            }
        }

        /// <summary>
        /// The one-argument overload raises SceneSemanticStartEvent. The two-argument overload
        /// below raises QASemanticStartEvent.
        /// </summary>
        public void SemanticStart(string Scene)
        {
            if (SceneSemanticStartEvent != null)
            {
                SceneSemanticStartEvent(Scene);
            }
        }

        public void SemanticStart(string type, string text)
        {
            if(QASemanticStartEvent != null)
            {
                QASemanticStartEvent(type,text);
            }
        }

        public void QTTSPerpare(string speaker, string pitch, string volume, string speed)
        {
            if(QTTSPerpareEvent != null)
            {
                QTTSPerpareEvent(speaker, pitch, volume, speed);
            }
        }

        /// <summary>
        /// The text is passed as one string. Any splitting into segments is left to the subscriber.
        /// </summary>
        public void QTTSStart(bool isGetWavResult, string text)
        {
            if(QTTSStartEvent != null)
            {
                QTTSStartEvent(isGetWavResult, text);
            }
        }
    }
}
