// Stand-in for the MonoGame fork's audio types SoundState and SoundEffect (the fork is not on NuGet): a sound
// held as PCM in memory, played through SoundEffectInstance, which hands the playing to MonoGame's own audio.
using System;
using System.IO;

namespace MonoGame.Framework.Audio
{
    /// <summary>
    /// Initial: the instance has not started, or could not (no sound to play).
    /// </summary>
    public enum SoundState { Playing, Paused, Stopped, Initial }

    /// <summary>
    /// A sound read from a 16-bit PCM WAV stream.
    /// </summary>
    public class SoundEffect : IDisposable
    {
        public string Name;
        internal byte[] Data;
        internal int Channels, SampleRate;

        public static SoundEffect FromStream(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            SoundEffect effect = new SoundEffect();
            reader.ReadBytes(12); // "RIFF", size, "WAVE"
            while (effect.Data == null)
            {
                string id = new string(reader.ReadChars(4));
                int size = reader.ReadInt32();
                if (id == "data")
                    effect.Data = reader.ReadBytes(size);
                else if (id == "fmt ")
                {
                    reader.ReadInt16(); // PCM
                    effect.Channels = reader.ReadInt16();
                    effect.SampleRate = reader.ReadInt32();
                    reader.ReadBytes(size - 8);
                }
                else
                    reader.ReadBytes(size);
            }
            return effect;
        }

        // Instances keep their own reference to the data
        public void Dispose()
        {
            Data = null;
        }
    }
}
