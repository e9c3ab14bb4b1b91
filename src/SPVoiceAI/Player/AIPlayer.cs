/*
 * Plays queued AudioClips one after another on the GameObject's AudioSource. Callers add clips,
 * then StartPlay runs the Playing coroutine. It plays the front clip, waits for it to end plus
 * half a second, then removes and destroys it, so the player owns every queued clip. StopPlay or
 * disabling pauses playback, and re-enabling while IsPlaying restarts the coroutine from the front
 * of the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using IFlySDK;
using System.Collections;

namespace SPVoiceAI.Player
{
    public class AIPlayer : MonoBehaviour
    {
        public bool IsPlaying { get; private set; }//是否正准备播放或在播放片段
        private AudioSource Player;//播放器
        private List<AudioClip> ClipList = new List<AudioClip>();//音频片段列表
        /// <summary>
        /// StopPlay clears this to end the playback loop, and StartPlay sets it again.
        /// </summary>
        private bool play = true;//控制是否播放


        void OnEnable()
        {
            if (IsPlaying)
            {
                StartCoroutine(Playing());
            }
        }

        void OnDisable()
        {
            // IsPlaying stays true so OnEnable can restart the queue; the current clip is paused,
            // not removed.
            if (IsPlaying)
            {
                StopAllCoroutines();
                Player.Pause();
            }
        }

        //播放前初始化
        void Init()
        {
            if (Player != null)
                Player.Stop();
            PlayerClear();
        }

        //添加音频片段到播放列表
        public void AddAudioIntoList(AudioClip clip, byte[] wavByte)
        {
            if (clip != null)
            {
                ClipList.Add(clip);
            }
        }
        public void AddAudioIntoList(AudioClip clip, byte[] wavByte, int segmentCount)
        {
            // This overload first stops playback and destroys every queued clip, so the new clip
            // starts a fresh queue, while the other overload only appends.
            Init();
            if (clip != null)
            {
                ClipList.Add(clip);
            }
        }

        //开始播放
        public void StartPlay()
        {
			// The AudioSource is only fetched here, so SetPitch, SetVolume and StopPlay do nothing
			// to it before the first StartPlay.
			Player = gameObject.GetComponent<AudioSource>();
			if (Player == null) {
				Player = gameObject.AddComponent<AudioSource>();
			}
			play = true;
            if (!IsPlaying)
                StartCoroutine(Playing());
        }

        //停止播放
        public void StopPlay()
        {
            StopAllCoroutines();
            play = false;
            IsPlaying = false;
            if (Player != null)
                Player.Pause();
        }

        //设置音调
        public void SetPitch(float pitch)
        {
            // Clamps the pitch to [-3, 3]; for example, 5 becomes 3.
            if (pitch > 3)
                pitch = 3;
            else if (pitch < -3)
                pitch = -3;
            if (Player != null)
                Player.pitch = pitch;
        }

        public void SetVolume(float volume)
        {
            // Only the upper bound is enforced here.
            if (volume > 1)
                volume = 1;
            if (Player != null)
                Player.volume = volume;
        }

        //释放音频资源
        public void DestroyAudioClip(AudioClip clip)
        {
            if (clip != null)
                GameObject.DestroyImmediate(clip, true);
        }

        //播放片段队列
        private IEnumerator Playing()
        {
            IsPlaying = true;
            // Clips added during playback are picked up on later passes of this loop.
            while (play && ClipList.Count > 0)
            {
                AudioClip _clip = ClipList[0];
                Player.clip = _clip;
                Player.Play();

                //等待播放结束
                while (Player.isPlaying && play)
                {
                    yield return 0;
                }

                //播放完后稍等一会
                yield return new WaitForSeconds(0.5f);
                Player.Stop();

                ClipList.Remove(_clip);
                // DestroyImmediate with true also destroys assets, so a caller must not reuse a
                // clip once it is queued.
                GameObject.DestroyImmediate(_clip, true);
            }
            IsPlaying = false;
        }

        //清空音频列表，释放资源
        void PlayerClear()
        {
            foreach (var clip in ClipList)
            {
                DestroyAudioClip(clip);
            }
            ClipList.Clear();
        }

    }
}
