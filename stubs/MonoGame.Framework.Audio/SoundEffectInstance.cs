// Stand-in for the MonoGame fork's SoundEffectInstance (loop points, Ogg streaming; the fork is not on NuGet):
// the sound is held decoded in memory and handed to MonoGame's own DynamicSoundEffectInstance buffer by buffer,
// wrapping from the loop end back to the loop start. Ogg decoding is OggSharp's stand-in, over NVorbis.
using System;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using OggSharp;

namespace MonoGame.Framework.Audio
{
    public class SoundEffectInstance : IDisposable
    {
        const int BufferFrames = 4096;
        DynamicSoundEffectInstance sound;
        byte[] data;
        int frameSize, frames, start, loopStart, loopEnd, position;
        public bool IsLooped;

        public SoundEffectInstance(SoundEffect effect) : this(effect, 0, -1, -1) { }
        public SoundEffectInstance(SoundEffect effect, int start, int loopStart, int loopEnd)
        {
            Open(effect.Data, effect.Channels, effect.SampleRate, start, loopStart, loopEnd);
        }
        // Takes the decoder over: decodes it to the end and disposes it
        public SoundEffectInstance(OggDecoder decoder, int start, int loopStart, int loopEnd)
        {
            MemoryStream pcm = new MemoryStream();
            foreach (PCMChunk chunk in decoder)
                pcm.Write(chunk.Bytes, 0, chunk.Length);
            decoder.Dispose();
            Open(pcm.ToArray(), decoder.Stereo ? 2 : 1, decoder.SampleRate, start, loopStart, loopEnd);
        }

        void Open(byte[] pcm, int channels, int sample_rate, int start, int loopStart, int loopEnd)
        {
            data = pcm;
            frameSize = 2 * channels;
            frames = data.Length / frameSize;
            if (frames == 0)
                return; // nothing to play: stays Initial
            this.start = start;
            // Loop points outside the sound: the whole sound loops
            bool points = loopStart >= 0 && loopStart < loopEnd && loopEnd <= frames;
            this.loopStart = points ? loopStart : 0;
            this.loopEnd = points ? loopEnd : frames;
            try
            {
                sound = new DynamicSoundEffectInstance(sample_rate, (AudioChannels)channels);
            }
            catch (NoAudioHardwareException)
            {
                return; // no sound device: stays Initial, and the game runs silent
            }
            sound.BufferNeeded += Submit;
        }

        // The next frames from the current position: looped, they wrap from the loop end to the loop start;
        // not looped, they end with the sound, and the instance stops once the last buffer has played
        void Submit(object sender, EventArgs e)
        {
            if (sound.State == Microsoft.Xna.Framework.Audio.SoundState.Stopped)
                return;
            byte[] buffer = new byte[BufferFrames * frameSize];
            int filled = 0;
            while (filled < BufferFrames)
            {
                int end = IsLooped ? loopEnd : frames;
                if (position >= end)
                {
                    if (!IsLooped)
                        break;
                    position = loopStart;
                }
                int count = Math.Min(BufferFrames - filled, end - position);
                Buffer.BlockCopy(data, position * frameSize, buffer, filled * frameSize, count * frameSize);
                filled += count;
                position += count;
            }
            if (filled > 0)
                sound.SubmitBuffer(buffer, 0, filled * frameSize);
            else if (sound.PendingBufferCount == 0)
                sound.Stop();
        }

        // MonoGame's SoundState has the same first three values
        public SoundState State { get { return sound == null ? SoundState.Initial : (SoundState)sound.State; } }
        public float Volume
        {
            get { return sound == null ? 0 : sound.Volume; }
            set { if (sound != null) sound.Volume = value; }
        }
        // -1 (an octave down) to 1 (an octave up), as MonoGame takes it
        public float Pitch
        {
            get { return sound == null ? 0 : sound.Pitch; }
            set { if (sound != null) sound.Pitch = value; }
        }

        public void Play()
        {
            if (sound == null)
                return;
            position = start;
            sound.Play();
            Submit(null, null);
        }
        public void Pause()
        {
            if (State == SoundState.Playing)
                sound.Pause();
        }
        public void Resume()
        {
            if (State == SoundState.Paused)
                sound.Resume();
        }
        public void Stop()
        {
            if (sound != null)
                sound.Stop();
        }
        public void Dispose()
        {
            if (sound != null)
                sound.Dispose();
        }
    }
}
