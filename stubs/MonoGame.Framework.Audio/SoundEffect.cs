// Stand-in for the MonoGame fork's audio types: skeleton, to be handed on to MonoGame's audio.
using System;
using System.IO;
using OggSharp;

namespace MonoGame.Framework.Audio
{
    public enum SoundState { Playing, Paused, Stopped, Initial }

    public class SoundEffect : IDisposable
    {
        public string Name;
        public static SoundEffect FromStream(Stream stream) { return new SoundEffect(); }
        public void Dispose() { }
    }

    public class SoundEffectInstance : IDisposable
    {
        public SoundEffectInstance(SoundEffect effect) { }
        public SoundEffectInstance(SoundEffect effect, int start, int loopStart, int loopEnd) { }
        public SoundEffectInstance(OggDecoder decoder, int start, int loopStart, int loopEnd) { }
        public bool IsLooped;
        public SoundState State = SoundState.Stopped;
        public float Volume;
        public float Pitch;
        public void Play() { }
        public void Pause() { }
        public void Resume() { }
        public void Stop() { }
        public void Dispose() { }
    }
}
