/*
 * Converts between Unity AudioClips and 16-bit PCM byte arrays, optionally with a 44-byte WAV
 * header in front. Clip-to-bytes reads the float samples and scales them to signed 16-bit values,
 * stored two bytes each in machine byte order. Bytes-to-clip reverses this into a new mono 16 kHz
 * clip. Add_wav_header fills a WAVE_Header struct, marshals it to bytes and prepends it to the
 * samples.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace SPVoiceAI
{ 
    public class AudioFormat
    {
        public AudioFormat()
        {

        }

        //音频片段转twav
        public byte[] ClipFormatToByte(AudioClip clip)
        {
            return FormatClipToByteArray(clip);
        }

        //音频片段转wav
        public byte[] ClipFormatToWav(AudioClip clip)
        {
            return Add_wav_header(FormatClipToByteArray(clip));
        }

        //byte转音频片段
        public AudioClip ByteFormatToClip(byte[] data)
        {
            // The bytes must be headerless 16 kHz mono 16-bit PCM, because any header bytes would
            // be decoded as samples.
            return FormatByteArraryToClip(data, false);
        }

        private AudioClip FormatByteArraryToClip(byte[] data, bool is3D = false)
        {
            if (data == null || data.Length <= 0)
                return null;

            // There is one sample per two bytes, so an odd trailing byte is ignored; for example,
            // 32000 bytes give 16000 samples, one second at 16000 Hz.
            AudioClip _clip = AudioClip.Create("QTTSClip",data.Length/ 2, 1, 16000, is3D, false);
            float[] sample = new float[data.Length / 2];
            for (int i = 0; i < data.Length / 2; ++i)
            {
                var _d = new byte[]{data[i * 2],data[i*2+1]};
                var _i = BitConverter.ToInt16(_d,0);
                // Dividing by 32768 maps the short range onto [-1, 1): -32768 becomes -1.0 and
                // 32767 about 0.99997.
                sample[i] = (float)(_i / 32768.0);
            }
            _clip.SetData(sample, 0);
            return _clip;
        }

        //音频片段转为字节
        private byte[] FormatClipToByteArray(AudioClip clip)
        {
            if(clip == null)
            {
                Debug.Log("audioclip is null");
                return null;
            }
            
            float[] _sample = new float[clip.samples];
            clip.GetData(_sample, 0);

            // Multiplying by 32767 maps 1.0 to 32767 and -1.0 to -32767; 0.5 becomes 16383 after
            // the cast truncates.
            int rescaleFactor = 32767;

            byte[] _byteData = new byte[_sample.Length * 2];

            for (int i = 0; i < _sample.Length; i++)
            {
                short sample = (short)(_sample[i] * rescaleFactor);

                byte[] byteArr = BitConverter.GetBytes(sample);
                _byteData[i * 2] = byteArr[0];
                _byteData[i * 2 + 1] = byteArr[1];
            }

            return _byteData;
        }

        //添加wav头
        private byte[] Add_wav_header(byte[] data)
        {
            byte[] _OriginalData = data;

            WAVE_Header _waveHeader = GetWave_Header(data.Length);
            byte[] _headBytes = StructToBytes(_waveHeader);

            data = new byte[_OriginalData.Length + _headBytes.Length];
            _headBytes.CopyTo(data, 0);
            _OriginalData.CopyTo(data, _headBytes.Length);

            return data;
        }

        //维持头数据
        private WAVE_Header GetWave_Header(int data_len)
        {
            WAVE_Header header = new WAVE_Header();
            header.RIFF_ID = 0x46464952;
            // The RIFF size counts everything after its own 8-byte id-and-size prefix, which is
            // the 36 remaining header bytes plus the data, so 32000 data bytes give 32036.
            header.File_Size = data_len + 36;
            header.RIFF_Type = 0x45564157;
            header.FMT_ID = 0x20746D66;
            header.FMT_Size = 16;
            header.FMT_Tag = 1;
            header.FMT_Channel = 1;
            header.FMT_SamplesPerSec = 16000;
            // 16000 samples/s × 2 bytes per block = 32000. The header always declares 16 kHz mono
            // 16-bit, whatever the source clip's own rate or channel count.
            header.AvgBytesPerSec = 32000;
            header.BlockAlign = 2;
            header.BitsPerSample = 16;
            header.DATA_ID = 0x61746164;
            header.DATA_Size = data_len;

            return header;
        }

        /// <summary>
        /// Field order and types fix the marshalled layout: the ints and the paired 16-bit fields
        /// leave no padding, so Marshal.SizeOf gives exactly the 44 header bytes.
        /// </summary>
        private struct WAVE_Header
        {
            public int RIFF_ID;       // RIFF标志 固定为"RIFF"
            public int File_Size;     // 文件大小
            public int RIFF_Type;     // RIFF类型 固定 "WAVE"

            /**************存储位数为十六位**************/

            public int FMT_ID;        //FMT ID 固定为 "FMT"
            public int FMT_Size;      //FMT 块大小
            public short FMT_Tag;      //FMT 编码方式 0001 == PCM
            public ushort FMT_Channel;  //FMT 声道数  0001 == mono
            public int FMT_SamplesPerSec;   //FMT 采样率 16000
            public int AvgBytesPerSec;      //FMT 平均传送速度 16bit*16k*1cah/8 = 32k
            public ushort BlockAlign;       //FMT 块对齐大小 每个采样需要的字节数 == 16bit/8 = 2
            public ushort BitsPerSample;    //FMT 采样bit数

            /******************分界线***************/
            public int DATA_ID;         //"data"标志
            public int DATA_Size;       //数据块的大小(byte)--不包括头的44byte
        }

        private byte[] StructToBytes(object structure)
        {
            int size = Marshal.SizeOf(structure);
            // The struct is marshalled into this unmanaged buffer before being copied out, and the
            // finally block frees it even if marshalling throws.
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structure, buffer, false);
                byte[] bytes = new byte[size];
                Marshal.Copy(buffer, bytes, 0, size);

                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
