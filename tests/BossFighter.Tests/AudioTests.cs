using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MonoGame.Framework.Audio;
using Xunit;

/// <summary>
/// The game's audio service playing the placeholder sounds, at real speed on the silent OpenAL driver.
/// </summary>
[Collection("Game")]
public class AudioTests
{
    readonly GameFixture fixture;
    readonly IAudioService audio;

    public AudioTests(GameFixture fixture)
    {
        this.fixture = fixture;
        audio = ContentHolder.GetAudio();
    }

    // State kept where nothing public shows it
    static T Field<T>(object owner, string name)
    {
        // Reads a private instance field by name. A wrong name makes GetField return null, and the
        // call then throws.
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }
    T Manager<T>(string name)
    {
        // Fields of the service's game_sound_system, not of the service itself.
        return Field<T>(Field<object>(audio, "game_sound_system"), name);
    }

    // The sound part of a game frame: MonoGame's buffer requests (Game.Tick), then the service's update (Step)
    void Frames(int count, Func<bool> until)
    {
        // until is checked before each frame, so the loop stops as soon as it holds; count caps
        // the frames.
        for (int i = 0; i < count && !until(); i++)
        {
            // Sleeping about one 60 fps frame lets real-time playback move on between updates.
            Thread.Sleep(16);
            FrameworkDispatcher.Update();
            audio.update();
        }
    }

    [Fact]
    public void LoopedBgmWrapsFromItsLoopEndToItsLoopStart()
    {
        fixture.Run(() =>
        {
            audio.stop();
            audio.play_bgm("Theme"); // LOOP_START=22050 LOOP_LENGTH=44100, 88200 samples long
            SoundEffectInstance bgm = Manager<SoundEffectInstance>("CurrentBgm");
            int last = 0, wrapped = -1;
            Frames(200, () =>
            {
                int at = Field<int>(bgm, "position");
                // 66150 is the loop end, 22050 + 44100; the position must never pass it.
                Assert.InRange(at, 0, 66150);
                // A drop in position marks the wrap back.
                if (at < last)
                    wrapped = at;
                last = at;
                return wrapped >= 0;
            });
            // The wrap lands at the loop start, allowing 3 * 4096 samples already read past it.
            Assert.InRange(wrapped, 22050, 22050 + 3 * 4096);
            Assert.Equal(SoundState.Playing, bgm.State);
        });
    }

    [Fact]
    public void BgmFadeLowersTheVolumeThenClearsTheTrack()
    {
        fixture.Run(() =>
        {
            audio.stop();
            audio.play_bgm("Ramiel");
            SoundEffectInstance bgm = Manager<SoundEffectInstance>("CurrentBgm");
            audio.bgm_fade(10);
            // Half of a 10-frame fade leaves half the volume, checked to 3 decimals.
            Frames(5, () => false);
            Assert.Equal(0.5f, bgm.Volume, 3);
            Frames(5, () => false);
            Assert.Null(Manager<SoundEffectInstance>("CurrentBgm"));
            Assert.False(audio.is_playing("Ramiel"));
        });
    }

    [Fact]
    public void SoundEffectPlaysAndIsDisposedWhenDone()
    {
        fixture.Run(() =>
        {
            audio.stop();
            audio.play_se("System", "Start");
            List<SoundEffectInstance> playing = Manager<List<SoundEffectInstance>>("SfxInstances");
            SoundEffectInstance se = Assert.Single(playing);
            Assert.Equal(SoundState.Playing, se.State);
            // Waits until the list empties, at most 60 frames.
            Frames(60, () => playing.Count == 0);
            Assert.Empty(playing);
            Assert.Throws<ObjectDisposedException>(() => se.State); // MonoGame refuses a disposed instance
        });
    }

    [Fact]
    public void SoundWithNoFileIsSkippedAndMusicFallsBackOnTheContentManager()
    {
        fixture.Run(() =>
        {
            audio.stop();
            // An unknown sound or folder adds nothing and throws nothing.
            audio.play_se("System", "No_Such_Sound");
            audio.play_se("No_Such_Folder", "Start");
            Assert.Empty(Manager<List<SoundEffectInstance>>("SfxInstances"));
            // Music with no Ogg file is asked of the content manager, which has none either
            Assert.Throws<ContentLoadException>(() => audio.play_bgm("No_Such_Music"));
            Assert.Null(Manager<SoundEffectInstance>("CurrentBgm"));
        });
    }

    [Fact]
    public void MePausesTheBgmWhichResumesWhenTheMeEnds()
    {
        fixture.Run(() =>
        {
            audio.stop();
            audio.play_bgm("Metatron");
            SoundEffectInstance bgm = Manager<SoundEffectInstance>("CurrentBgm");
            Frames(20, () => false);
            // Kept to show the resume does not start over from 0.
            int paused_at = Field<int>(bgm, "position");
            audio.play_me("System", "Charge_1");
            Assert.Equal(SoundState.Paused, bgm.State);
            Frames(60, () => Manager<SoundEffectInstance>("MeInstance") == null);
            Assert.Equal(SoundState.Playing, bgm.State);
            Assert.True(Field<int>(bgm, "position") >= paused_at); // resumed, not started again
            // A BGM started during an ME waits for its end
            audio.stop();
            audio.play_me("System", "Charge_2");
            audio.play_bgm("Ramiel");
            bgm = Manager<SoundEffectInstance>("CurrentBgm");
            // Paused or stopped, not playing, while the ME lasts.
            Assert.NotEqual(SoundState.Playing, bgm.State);
            Frames(60, () => Manager<SoundEffectInstance>("MeInstance") == null);
            Assert.Equal(SoundState.Playing, bgm.State);
            Assert.NotEqual(0, Field<int>(bgm, "position")); // and is fed
        });
    }
}
