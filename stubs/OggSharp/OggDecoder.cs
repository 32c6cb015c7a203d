// Stand-in for OggSharp's decoder (not available on NuGet): the decoding is handed to NVorbis.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using NVorbis;

namespace OggSharp
{
    /// <summary>
    /// A piece of decoded sound: 16-bit little-endian PCM, channels interleaved.
    /// </summary>
    public class PCMChunk
    {
        public byte[] Bytes;
        public int Length;
    }

    /// <summary>
    /// Reads an Ogg Vorbis stream: its comments ("KEY=value"), length in seconds, channels and rate,
    /// and, enumerated, its sound as PCM chunks. Uninitialized or disposed, it yields nothing.
    /// </summary>
    public class OggDecoder : IEnumerable<PCMChunk>, IDisposable
    {
        VorbisReader reader;
        public float Length;
        public bool Stereo;
        public int SampleRate;
        public IEnumerable<string> comments = new string[0];

        public void Initialize(Stream stream, string name)
        {
            reader = new VorbisReader(stream, true);
            Length = (float)reader.TotalTime.TotalSeconds;
            Stereo = reader.Channels == 2;
            SampleRate = reader.SampleRate;
            comments = reader.Comments;
        }

        public IEnumerator<PCMChunk> GetEnumerator()
        {
            float[] samples = new float[4096 * 2];
            int count;
            while (reader != null && (count = reader.ReadSamples(samples, 0, samples.Length)) > 0)
            {
                PCMChunk chunk = new PCMChunk { Bytes = new byte[count * 2], Length = count * 2 };
                for (int i = 0; i < count; i++)
                {
                    short value = (short)(MathHelper.Clamp(samples[i], -1f, 1f) * 32767);
                    chunk.Bytes[i * 2] = (byte)value;
                    chunk.Bytes[i * 2 + 1] = (byte)(value >> 8);
                }
                yield return chunk;
            }
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose()
        {
            if (reader != null)
                reader.Dispose();
            reader = null;
        }
    }
}
