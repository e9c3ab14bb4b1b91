/*
 * Event data that pairs a voice text with its AudioClip and raw bytes. Its read-only properties
 * are set only by the constructor.
 */
using System;
using UnityEngine;

namespace WelsaBex.Voice
{
    public class VoiceEventArgs : EventArgs
    {
        public VoiceEventArgs(string text, AudioClip clip, byte[] data)
        {
            Text = text;
            Clip = clip;
            Data = data;
        }

        public string Text { get; private set; }
        public AudioClip Clip { get; private set; }
        public byte[] Data { get; private set; }
    }
}
