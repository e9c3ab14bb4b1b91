using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SPVoiceAI
{
    /// <summary>
    /// Records the default microphone into a looping 10 s clip and, every YieldretTime seconds,
    /// raises both a loudness vector and a cropped chunk.
    /// </summary>
    public class RecordSoundBehaviour : MonoBehaviour
    {
        AudioClip m_clip;//录音片段
        public EventHandler<TEventArgs> StartRecordHandle;//录音开始触发的委托
        public EventHandler<TEventArgs> DropRecordClipHandle;//获得录音分片触发的委托
        public EventHandler<TEventArgs> RecordingClipEndHandle;//录音中触发录音统计触发的委托
        public EventHandler<TEventArgs> RecordEndHanle;//录音结束的触发委托
        public EventHandler<TEventArgs> CallQISREndHanle;//调用QISR结束触发的委托

        bool m_stopRecord; // 停止录音的条件  


        public float threshold = 5;//用于在录音中获得声音强度的时间阈值
        public float YieldretTime = 0.2f;//获得录音分片的录音段大小

        int m_recordTime = 10; //设置录音时间


        public RecordSoundBehaviour()
        {

        }

        //过程：开始录音
        public void StartPlay()
        {
            if (Microphone.devices != null && Microphone.devices.Length > 0)
            {
                Debug.Log("[Unity] MicrophoneName:" + Microphone.devices[0]);
            }
            else
            {
                Debug.Log("[unity] No Microphone in this platform!");
                return;
            }
            if (m_clip != null)
            {
                DestroyImmediate(m_clip, true);//用于开启新录音时删除之前的录音内容
            }
            StopAllCoroutines();
            string[] devices = Microphone.devices;
            if (devices == null || devices.Length < 0)
            {
                return;
            }
            // The clip loops and is sampled at 16000 Hz; the recognizer parameters expect this
            // rate.
            m_clip = Microphone.Start(null, true, m_recordTime, 16000);
            if (StartRecordHandle != null)
            {
                StartRecordHandle(this, new TEventArgs(null));
            }
            m_stopRecord = false;

            StartCoroutine(Recording());
        }

        //公开版·结束录音
        public void EndPlay()
        {
            EndRecord();
        }

        //过程：协程·录音
        IEnumerator Recording()
        {
            // Waits until the microphone has actually begun writing samples, so the first crop
            // does not start before real data.
            while (Microphone.GetPosition(null) <= 0)//等待延迟录音
            {
                yield return 0;
            }

            float time = 0, deltaTime = Time.time;
            bool wrapped = false;
            AudioClip _clip = null;
            while (!m_stopRecord)
            {
                // Time goes back by the loop length once it passes it, keeping crop positions inside
                // the looping buffer and in step with the microphone.
                if (time >= m_recordTime)
                {
                    time -= m_recordTime;
                    wrapped = true;
                    deltaTime = Time.time;
                }
                yield return new WaitForSeconds(YieldretTime);
                deltaTime = Time.time - deltaTime;
                time += deltaTime;
                // Crops the real elapsed interval rather than YieldretTime, because frames can
                // stretch the wait.
                _clip = CropClip(m_clip, time - deltaTime, time);
                deltaTime = Time.time;
                if (RecordingClipEndHandle != null)
                {
                    RecordingClipEndHandle(this, new TEventArgs(ComputeClipVector(_clip)));
                }//录音中每YieldretTime触发ClipEndHandle委托
                if (DropRecordClipHandle != null)
                {

                    DropRecordClipHandle(this, new TEventArgs(_clip));
                }//获取录音分片

            }
            // Once stopped, one more YieldretTime span is cropped and sent as the final chunk; the
            // clip from 0, or the last loop length once the loop has wrapped, then goes to the end
            // events.
            time += YieldretTime;
            _clip = CropClip(m_clip, time - YieldretTime, time);
            yield return new WaitForSeconds(YieldretTime);
            if (DropRecordClipHandle != null)
            {
                DropRecordClipHandle(this, new TEventArgs(_clip));
            }//获取录音分片
            _clip = wrapped || time > m_recordTime ? CropClip(m_clip, time, time + m_recordTime) : CropClip(m_clip, 0, time);
            if (RecordEndHanle != null)
            {
                RecordEndHanle(this, new TEventArgs(_clip));
            }//触发录音结束委托
            if (CallQISREndHanle != null)
            {
                CallQISREndHanle(this, new TEventArgs(_clip));
            }//触发调用语音转文本结束委托

            // The microphone clip is destroyed here, so any handler that needs it must use the
            // cropped copies.
            DestroyImmediate(m_clip, true);//删除m_clip保存的录音内容
        }

        //过程：结束录音
        void EndRecord()
        {
            if (Microphone.IsRecording(null))
            {
                Microphone.End(null);
            }
            m_stopRecord = true;
        }

        //转换录音分片成整数数组
        int[] ComputeClipVector(AudioClip clip)
        {
            // Returns 10 buckets of average absolute amplitude scaled by 800. For example, samples
            // of 0.01 give a value of 8.
            int VectorLengh = 10;
            int[] vector = new int[VectorLengh];
            if (clip == null)
            {
                return vector;
            }
            float[] samples = new float[clip.samples];//定义一个等于音频采样数量大小的浮点数数组
            clip.GetData(samples, 0); // 使用GetData将音频数据放入samples里  

            int everyVolume = clip.samples / VectorLengh;
            for (int i = 0; i < VectorLengh; i++)
            {
                int Volume = 0;
                for (int j = i * everyVolume; j < everyVolume * (i + 1); j++)
                {
                    Volume += (int)(Math.Abs(samples[j]) * 400 * 2);
                }
                // Fewer than 10 samples make everyVolume 0 and this division then throws.
                vector[i] = Volume / (everyVolume);

            }
            return vector;
        }

        AudioClip CropClip(AudioClip sourceClip, float startTime, float endTime)
        {
            var data = new float[sourceClip.samples];
            sourceClip.GetData(data, 0);//获取录音的全部采样数据

            // A range past the clip's end wraps to its start, as the looping microphone clip does;
            // one longer than the clip, by more than a sample's rounding, gives null.
            if (endTime - startTime > sourceClip.length + 1f / sourceClip.frequency)
            {
                return null;
            }
            int startFreqPos = (int)(sourceClip.frequency * startTime); // The start position of the sample range
            if (startFreqPos != 0)
            {
                // Skips one sample at a non-zero start so the chunk does not repeat the last
                // sample of the previous chunk.
                startFreqPos++;
            }

            int endFreqPos = (int)(sourceClip.frequency * endTime);

            // Get range
            float[] clipSampleData = new float[endFreqPos - startFreqPos];
            for (int i = startFreqPos; i < endFreqPos; i++)
            {
                clipSampleData[i - startFreqPos] = data[i % data.Length];
            }

            var audioClip = AudioClip.Create("RecordSound", clipSampleData.Length, sourceClip.channels, sourceClip.frequency, false, false);
            audioClip.SetData(clipSampleData, 0);
            return audioClip;
        }



    }

}
