// Stand-in for OggSharp's decoder (not available on NuGet): skeleton, to be filled over NVorbis.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace OggSharp
{
    public class PCMChunk
    {
        public byte[] Bytes;
        public int Length;
    }

    public class OggDecoder : IEnumerable<PCMChunk>, IDisposable
    {
        public float Length;
        public bool Stereo;
        public int SampleRate;
        public IEnumerable<string> comments = new string[0];
        public void Initialize(Stream stream, string name) { }
        public IEnumerator<PCMChunk> GetEnumerator() { yield break; }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public void Dispose() { }
    }
}
