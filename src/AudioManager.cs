/*
 * Plays background music (BGM), looping background sounds (BGS), one-shot sound effects, a single
 * system sound and music effects (MEs). A per-frame update advances fades and releases finished
 * instances. The nested AudioService is the public entry point: it owns one manager and forwards
 * each call to it. Music is read from Ogg files, with loop points taken from their comment tags,
 * and falls back to the content pipeline when the Ogg file is missing or its loop runs past the
 * end. Sound effects are decoded once into static caches and rebuilt as in-memory WAV data for
 * every play. An ME pauses the current music, and update resumes that music once the ME has
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using MonoGame.Framework.Audio;
using OggSharp;

public sealed class AudioManager {
    /// <summary>
    /// Map theme held paused while another track plays, so returning to the map resumes it where it
    /// stopped instead of restarting it. backup_bgm sets it, play_bgm takes it back, and
    /// clear_bgm_old_instance disposes it.
    /// </summary>
    protected SoundEffectInstance PausedBgm;
    protected SoundEffectInstance CurrentBgm;
    protected SoundEffectInstance SystemSound;
    protected SoundEffectInstance BgsInstance;
    protected SoundEffectInstance MeInstance;
    /// <summary>
    /// Set by play_track and play_me. stop_me resumes the current music only while this is true.
    /// </summary>
    protected bool BgmPausedForMe; // whether bgm is paused during me
    /// <summary>
    /// Loop flag given to play_system_se. is_playing_system_snd reports true only while it is set.
    /// </summary>
    protected bool SystemSoundLooped;
    /// <summary>
    /// Fade lengths count calls to update, and a nonzero length means that fade is running. In and
    /// out share BgmFadeCounter, and fade out is checked first.
    /// </summary>
    protected int BgmFadeOutFrames;
    protected int BgmFadeInFrames;
    protected int BgmFadeCounter;
    protected int BgsFadeFrames;
    protected int BgsFadeCounter;
    protected int SfxFadeFrames;
    protected int SfxFadeCounter;
    protected bool IsMapTheme;
    /// <summary>
    /// A play request that arrives during a fade out is stored here and replayed when the fade
    /// ends. An empty PendingBgmName means nothing is queued.
    /// </summary>
    protected bool PendingMapTheme;
    protected bool PendingFadeIn;
    /// <summary>
    /// One-shot effects still alive. play_se caps the list at 26, and UpdateSfxList prunes stopped
    /// entries.
    /// </summary>
    protected List<SoundEffectInstance> SfxInstances = new List<SoundEffectInstance>();
    protected string PendingBgmName = string.Empty;
    protected string CurrentBgmName = string.Empty;
    protected string MapThemeName = string.Empty;
    /// <summary>
    /// The *Volume fields are user settings clamped to 0..1, and the *Level fields are fade
    /// multipliers. Instance volume is their product: BgmVolume 0.8 halfway through a fade out
    /// (level 0.5) gives 0.4.
    /// </summary>
    protected float BgmVolume = 1f;
    protected float SfxVolume = 1f;
    protected float BgsVolume = 1f;
    protected float BgmLevel = 1f;
    protected float SfxLevel = 1f;
    protected float BgsLevel = 1f;
    /// <summary>
    /// Pitch per variant name, applied by play_se, play_system_se and play_me when var_name is a
    /// key. Otherwise pitch is 0.
    /// </summary>
    protected Dictionary<string, float> PitchByName = new Dictionary<string, float>();

    private AudioManager() {
    }

    /// <summary>
    /// Keyed by full file path. The five ints are the starting sample, loop start, loop length,
    /// channel count (1 or 2) and sample rate. OggDataCache holds the decoded PCM bytes for the
    /// same key. Both are static, so every manager shares them.
    /// </summary>
    protected static Dictionary<string, int[]> OggInfoCache = new Dictionary<string, int[]>();
    protected static Dictionary<string, byte[]> OggDataCache = new Dictionary<string, byte[]>();

    private bool is_bgm_fading()
    {
        return false;
    }
    private bool is_bgm_fading_out()
    {
        return BgmFadeOutFrames > 0;
    }
    private bool is_bgm_fading_in()
    {
        return BgmFadeInFrames > 0;
    }
    private bool is_bgs_fading()
    {
        return BgsFadeFrames > 0;
    }
    private bool is_sfx_fading()
    {
        return SfxFadeFrames > 0;
    }

    private bool playing_map_theme_song() {
        return IsMapTheme;
    }

    /// <summary>
    /// Order matters. A finished non-looping track is cleared first. While an ME exists, only its
    /// end is checked, and stop_me then resumes the music, so the music fade is frozen for the
    /// length of the ME. Sound effect and BGS fades always advance.
    /// </summary>
    private void update() {
        if (CurrentBgm != null && !CurrentBgm.IsLooped && CurrentBgm.State == SoundState.Stopped)
        {
            clear_bgm();
        }
        if (MeInstance != null)
        {
            if (MeInstance.State == SoundState.Stopped)
            {
                stop_me();
            }
        }
        else
        {
            UpdateBgmFade();
        }
        UpdateSfxList();
        UpdateBgsFade();
    }

    /// <summary>
    /// Fade out takes priority over fade in. When a fade out ends, a queued request is played and
    /// the method returns early, because the play path sets the volume itself. Otherwise a map
    /// theme is parked paused, any other track is cleared, and the level returns to 1 for the next
    /// track.
    /// </summary>
    protected void UpdateBgmFade()
    {
        if (is_bgm_fading_out())
        {
            BgmFadeCounter++;
            if (BgmFadeCounter >= BgmFadeOutFrames)
            {
                clear_bgm_fade();
                if (PendingBgmName != string.Empty)
                {
                    if (PendingMapTheme)
                    {
                        play_map_bgm(PendingBgmName, PendingFadeIn);
                    }
                    else
                    {
                        play_bgm(PendingBgmName, PendingFadeIn);
                    }
                    PendingBgmName = string.Empty;
                    PendingFadeIn = false;
                    PendingMapTheme = false;
                    return;
                }
                // Parking the map theme rather than disposing it lets a later play_map_bgm with
                // the same name resume it.
                if (IsMapTheme)
                {
                    backup_bgm();
                }
                else
                {
                    clear_bgm();
                }
                set_cur_bgm_volume(1f);
            }
            else
            {
                // With 60 frames, after 15 calls the multiplier is (60 - 15) / 60 = 0.75.
                set_cur_bgm_volume(1F * (BgmFadeOutFrames - BgmFadeCounter) / BgmFadeOutFrames);
            }
        }
        else
        {
            if (is_bgm_fading_in())
            {
                BgmFadeCounter++;
                if (BgmFadeCounter >= BgmFadeInFrames)
                {
                    BgmFadeCounter = 0;
                    BgmFadeInFrames = 0;
                    set_cur_bgm_volume(1f);
                }
                else
                {
                    // With a 30-frame fade in, after 10 calls the multiplier is 10 / 30 ≈ 0.33.
                    set_cur_bgm_volume(1F * BgmFadeCounter / BgmFadeInFrames);
                }
            }
        }
    }
    /// <summary>
    /// The index advances only when nothing was removed, because RemoveAt shifts the later items
    /// down into slot i. Looped instances are kept, since they never stop on their own.
    /// </summary>
    protected void UpdateSfxList()
    {
        for (int i = 0; i < SfxInstances.Count; ) {
            if (!SfxInstances[i].IsLooped && SfxInstances[i].State == SoundState.Stopped)
            {
                SfxInstances[i].Dispose();
                SfxInstances.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        // A one-shot system sound that has ended is released here. A looped one stays until it is
        // cancelled.
        if (SystemSound != null && !SystemSound.IsLooped && SystemSound.State == SoundState.Stopped)
        {
            cancel_system_sound();
        }
        UpdateSfxFade();
    }
    /// <summary>
    /// BGS only fades out. At the end it is stopped and disposed, and the level is reset so the
    /// next BGS starts at full volume. With 60 frames and a counter of 20, the multiplier is 40 /
    /// 60.
    /// </summary>
    protected void UpdateBgsFade()
    {
        if (is_bgs_fading())
        {
            BgsFadeCounter++;
            if (BgsFadeCounter >= BgsFadeFrames)
            {
                clear_bgs_fade();
                clear_bgs();
                set_cur_bgs_volume(1f);
            }
            else
            {
                set_cur_bgs_volume(1F * (BgsFadeFrames - BgsFadeCounter) / BgsFadeFrames);
            }
        }
    }
    /// <summary>
    /// At the end, stop_sfx stops every effect, the system sound and any ME, then resets the level.
    /// </summary>
    protected void UpdateSfxFade()
    {
        if (is_sfx_fading())
        {
            SfxFadeCounter++;
            if (SfxFadeCounter >= SfxFadeFrames)
            {
                clear_sfx_fade();
                stop_sfx();
                set_cur_se_volume(1f);
            }
            else
            {
                set_cur_se_volume(1F * (SfxFadeFrames - SfxFadeCounter) / SfxFadeFrames);
            }
        }
    }

    private void set_pitch_global_var(string label, float value)
    {
        PitchByName[label] = value;
    }

    /// <summary>
    /// Stops all music and sounds
    /// </summary>
    private void stop()
    {
        clear_bgm();
        clear_bgs();
        stop_sfx();
    }

    // bgm - background music
    private void set_bgm_volume(float volume)
    {
        // Clamps the setting, e.g. 1.5 becomes 1, and reapplies the current fade level so a
        // running fade keeps its multiplier.
        BgmVolume = MathHelper.Clamp(volume, 0, 1);
        set_cur_bgm_volume(BgmLevel);
    }
    /// <summary>
    /// Also drives the parked map theme and the ME, so ME loudness follows the music setting, not
    /// the sound-effect setting.
    /// </summary>
    private void set_cur_bgm_volume(float multiplier)
    {
        BgmLevel = multiplier;
        if (CurrentBgm != null)
        {
            CurrentBgm.Volume = multiplier * BgmVolume;
        }
        if (PausedBgm != null)
        {
            PausedBgm.Volume = multiplier * BgmVolume;
        }
        if (MeInstance != null)
        {
            MeInstance.Volume = multiplier * BgmVolume;
        }
    }
    private void play_map_bgm(string bgm_name)
    {
        play_map_bgm(bgm_name, false);
    }
    private void play_map_bgm(string bgm_name, bool fade_in)
    {
        play_bgm(bgm_name, fade_in, true);
    }
    private void play_bgm(string bgm_name)
    {
        play_bgm(bgm_name, false);
    }
    private void play_bgm(string bgm_name, bool fade_in)
    {
        play_bgm(bgm_name, fade_in, false);
    }
    /// <summary>
    /// Four paths. (1) A map theme with the parked name and no fade out: the current track is
    /// discarded and the parked instance resumes. (2) The same name is already current: any fade
    /// out is cancelled at full volume without restarting. (3) A fade out is running: the request
    /// is queued, and the last one wins. (4) Otherwise the track is loaded and started. A
    /// FileNotFoundException escaping the load is swallowed.
    /// </summary>
    private void play_bgm(string bgm_name, bool fade_in, bool map_theme)
    {
        if (map_theme && !is_bgm_fading_out() && bgm_name == MapThemeName && PausedBgm != null)
        {
            clear_bgm();
            CurrentBgm = PausedBgm;
            PausedBgm = null;
            start_bgm_fade_in(fade_in);
            CurrentBgm.Resume();
            CurrentBgmName = bgm_name;
            IsMapTheme = map_theme;
            return;
        }
        // Starting a different map theme drops the old parked one, so it can no longer be resumed.
        if (map_theme && !is_bgm_fading_out()) {
            clear_bgm_old_instance();
        }
        try
        {
            if (is_playing(bgm_name))
            {
                clear_bgm_fade();
                set_cur_bgm_volume(1f);
                if (map_theme)
                {
                    clear_bgm_old_instance();
                    MapThemeName = bgm_name;
                }
            }
            else if (is_bgm_fading_out())
            {
                PendingBgmName = bgm_name;
                PendingFadeIn = fade_in;
                PendingMapTheme = map_theme;
            }
            else
            {
                // Play the new track
                SoundEffectInstance new_track = make_instance(bgm_name);
                // The new track takes the current level and volume before play_track starts it.
                new_track.Volume = BgmLevel * BgmVolume;
                play_track(new_track, fade_in);
                CurrentBgmName = bgm_name;
                if (map_theme)
                {
                    clear_bgm_old_instance();
                    MapThemeName = bgm_name;
                }
                IsMapTheme = map_theme;
            }
        }
        catch (FileNotFoundException)
        {
        }
    }
    /// <summary>
    /// Opens Content/Audio/BGM/&lt;name&gt;.ogg and reads its loop tags, which are in samples. It
    /// compares them with reader.Length times 44100. For a 10-second file (441000 samples),
    /// LOOP_START 400000 with LOOP_LENGTH 50000 ends at 450000 and is rejected. The asset
    /// Audio/BGM/&lt;name&gt; is then loaded through the content pipeline without loop points.
    /// play_bgs also uses this, so BGS files come from the BGM folder.
    /// </summary>
    private static SoundEffectInstance make_instance(string bgm_name)
    {
        SoundEffect new_track = null;
        SoundEffectInstance temp_bgm = null;
        int starting_point = 0;
        int loop_start = -1;
        int loop_length = -1;
        OggDecoder reader = null;
        try
        {
            reader = new OggDecoder();
            try {
                Stream stream = TitleContainer.OpenStream("Content/Audio/BGM/" + bgm_name + ".ogg");
                reader.Initialize(stream, bgm_name);
                get_sound_loops(reader, out starting_point, out loop_start, out loop_length);
                if (Math.Round(reader.Length * 44100f) < loop_start || Math.Round(reader.Length * 44100f) < loop_start + loop_length)
                {
                    stream.Dispose();
                    reader.Dispose();
                    throw new FileNotFoundException();
                }
            }
            catch (FileNotFoundException) {
                throw;
            }
        }
        catch (FileNotFoundException)
        {
            reader.Dispose();
            reader = null;
            starting_point = 0;
            loop_start = -1;
            loop_length = -1;
            new_track = ContentHolder.Content.Load<SoundEffect>("Audio/BGM/" + bgm_name);
        }
        // The loop end is passed as start plus length, and -1 means there is no loop region. Every
        // instance is marked looped, so a file without tags repeats whole.
        if (reader != null) {
            if (loop_length != -1)
                temp_bgm = new SoundEffectInstance(reader, starting_point, loop_start, loop_start +
                    loop_length);
            else
                temp_bgm = new SoundEffectInstance(reader, 0, -1, -1);
        }
        else if (loop_length != -1)
            temp_bgm = new SoundEffectInstance(new_track, starting_point, loop_start, loop_start +
                loop_length);
        else
            temp_bgm = new SoundEffectInstance(new_track);
        temp_bgm.IsLooped = true;
        if (new_track != null) {
            new_track.Dispose();
        }
        return temp_bgm;
    }

    /// <summary>
    /// An empty current name never matches, so nothing counts as playing once clear_bgm has run.
    /// </summary>
    private bool is_playing(string bgm_name)
    {
        if (CurrentBgmName == string.Empty)
        {
            return false;
        }
        return bgm_name == CurrentBgmName;
    }
    /// <summary>
    /// A current map theme is parked rather than stopped, so clear_bgm then disposes only a
    /// non-theme track. While an ME is active, the new track is held paused and flagged, and
    /// stop_me starts it later.
    /// </summary>
    private void play_track(SoundEffectInstance track, bool fade_in)
    {
        if (IsMapTheme)
            backup_bgm();
        clear_bgm();

        CurrentBgm = track;
        if (MeInstance != null)
        {
            CurrentBgm.Pause();
            BgmPausedForMe = true;
        }
        else
        {
            CurrentBgm.Play();
        }
        start_bgm_fade_in(fade_in);
    }
    /// <summary>
    /// Either begins a fade in from silence or puts the level at full.
    /// </summary>
    private void start_bgm_fade_in(bool fade_in)
    {
        if (fade_in)
        {
            fade_in_bgm();
        }
        else
        {
            if (!is_bgm_fading())
            {
                set_cur_bgm_volume(1f);
            }
        }
    }

    /// <summary>
    /// Leaves PausedBgm alone, so a parked map theme survives. It ends any fade out and restores
    /// full level.
    /// </summary>
    private void clear_bgm()
    {
        CurrentBgmName = string.Empty;
        if (CurrentBgm != null)
        {
            CurrentBgm.Stop();
            CurrentBgm.Dispose();
        }
        CurrentBgm = null;
        clear_bgm_fade();
        set_cur_bgm_volume(1f);
    }
    private void fade_in_bgm()
    {
        fade_in_bgm(30); // 1/2 second fade
    }
    /// <summary>
    /// Starts the level at 0. The counter is reset only when no fade out is running, because the
    /// fade out shares it and UpdateBgmFade finishes the fade out first, resetting the counter at
    /// its end.
    /// </summary>
    private void fade_in_bgm(int fade_in_time)
    {
        if (fade_in_time > 0)
        {
            set_cur_bgm_volume(0f);
            BgmFadeInFrames = fade_in_time;
            if (!is_bgm_fading_out())
            {
                BgmFadeCounter = 0;
            }
        }
        else
        {
            if (!is_bgm_fading())
            {
                set_cur_bgm_volume(1f);
            }
        }
    }

    /// <summary>
    /// Fades out the background music
    /// </summary>
    private void bgm_fade()
    {
        fade_out_bgm(60);
    }
    /// <summary>
    /// Fades out the background music
    /// </summary>
    /// <param name="fade_out_time">frames it takes to fully fade out</param>
    private void fade_out_bgm(int fade_out_time)
    {
        if (fade_out_time > 0)
        {
            if (CurrentBgm != null || BgsInstance != null)
            {
                if (!is_bgm_fading_out())
                {
                    set_cur_bgm_volume(1f);
                    BgmFadeOutFrames = fade_out_time;
                    BgmFadeCounter = 0;
                    BgmFadeInFrames = 0;
                }
            }
        }
        fade_out_bgs(fade_out_time);
    }
    private void clear_bgm_fade()
    {
        BgmFadeOutFrames = 0;
        BgmFadeCounter = 0;
    }
    /// <summary>
    /// Any older parked track is stopped and disposed first, so at most one instance is ever
    /// parked.
    /// </summary>
    private void backup_bgm()
    {
        if (CurrentBgm != null)
        {
            if (PausedBgm != null)
            {
                PausedBgm.Stop();
                PausedBgm.Dispose();
            }
            PausedBgm = CurrentBgm;
            PausedBgm.Pause();
            CurrentBgm = null;
        }
    }
    /// <summary>
    /// Clears the stored map theme
    /// </summary>
    private void clear_bgm_old_instance()
    {
        if (PausedBgm != null)
        {
            PausedBgm.Stop();
            PausedBgm.Dispose();
        }
        PausedBgm = null;
        MapThemeName = null;
    }
    private void set_bgs_volume(float volume)
    {
        BgsVolume = MathHelper.Clamp(volume, 0, 1);
        set_cur_bgs_volume(BgsLevel);
    }
    private void set_cur_bgs_volume(float multiplier)
    {
        BgsLevel = multiplier;
        if (BgsInstance != null)
        {
            BgsInstance.Volume = multiplier * BgsVolume;
        }
    }

    /// <summary>
    /// Plays a looping background sound effect
    /// </summary>
    /// <param name="bgs_name"></param>
    private void play_bgs(string bgs_name)
    {
        clear_bgs();
        BgsInstance = make_instance(bgs_name);
        BgsInstance.Volume = BgsLevel * BgsVolume;
        BgsInstance.Play();
        set_cur_bgs_volume(1f);
    }
    /// <summary>
    /// Clears the current background sound effect
    /// </summary>
    private void clear_bgs()
    {
        clear_bgs_fade();
        if (BgsInstance != null)
        {
            BgsInstance.Stop();
            BgsInstance.Dispose();
        }
        BgsInstance = null;
    }
    /// <summary>
    /// Ignored while a BGS fade is already running, so the first requested length stands.
    /// </summary>
    private void fade_out_bgs(int fade_out_time)
    {
        if (fade_out_time > 0 && !is_bgs_fading())
        {
            set_cur_bgs_volume(1f);
            BgsFadeFrames = fade_out_time;
            BgsFadeCounter = 0;
        }
    }
    private void clear_bgs_fade()
    {
        BgsFadeFrames = 0;
        BgsFadeCounter = 0;
    }

    /// <summary>
    /// Sets the sound effect volume
    /// </summary>
    /// <param name="volume">between 0 and 1</param>
    private void set_sfx_volume(float volume)
    {
        SfxVolume = MathHelper.Clamp(volume, 0, 1);
        set_cur_se_volume(SfxLevel);
    }
    /// <summary>
    /// Applies to the tracked effects and the system sound but not the ME, whose volume
    /// set_cur_bgm_volume controls.
    /// </summary>
    private void set_cur_se_volume(float multiplier)
    {
        SfxLevel = multiplier;
        foreach (SoundEffectInstance se in SfxInstances)
        {
            se.Volume = multiplier * SfxVolume;
        }
        if (SystemSound != null)
        {
            SystemSound.Volume = multiplier * SfxVolume;
        }
    }
    /// <summary>
    /// Plays a single instance of a sound effect
    /// </summary>
    /// <param name="se_name"></param>
    private void play_se(string se_name, string var_name)
    {
        SoundSlot slot = get_se(se_name, var_name);
        if (slot.Effect == null)
            return;
        SoundEffectInstance new_se = slot.Instance;
        new_se.Pitch = 0F;
        new_se.Volume = SfxLevel * SfxVolume;
        if (PitchByName.ContainsKey(var_name))
            new_se.Pitch = PitchByName[var_name];
        if (SfxInstances.Count >= 26) {
            SfxInstances[0].Dispose();
            new_se.Play();
            if (new_se.State != SoundState.Initial)
                SfxInstances[0] = new_se;
            else {
                SfxInstances.RemoveAt(0);
                new_se.Dispose();
            }
        }
        else {
            new_se.Play();
            if (new_se.State != SoundState.Initial)
                SfxInstances.Add(new_se);
            else
                new_se.Dispose();
        }
        if (slot.DisposeEffect)
            slot.Effect.Dispose();
    }

    /// <summary>
    /// Only one system sound exists at a time. The old one is cancelled only after the new file has
    /// loaded, so a missing file leaves the old sound playing. Looping takes effect only when the
    /// cached file has loop tags.
    /// </summary>
    private void play_system_se(string se_name, string var_name, bool loop)
    {
        SoundSlot slot = get_se(se_name, var_name, true);
        if (slot.Effect == null)
            return;
        cancel_system_sound();
        SystemSound = slot.Instance;
        SystemSound.Pitch = 0F;
        SystemSound.Volume = SfxLevel * SfxVolume;
        if (PitchByName.ContainsKey(var_name))
            SystemSound.Pitch = PitchByName[var_name];
        SystemSound.Play();
        SystemSoundLooped = (loop);
        if (SystemSound.State == SoundState.Initial)
        {
            SystemSound.Dispose();
            SystemSound = null;
            SystemSoundLooped = false;
        }
        if (slot.DisposeEffect) {
            slot.Effect.Dispose();
        }
    }

    private static SoundSlot get_se(string se_name, string var_name)
    {
        return get_se(se_name, var_name, false);
    }
    /// <summary>
    /// Reads Content/Audio/SE/&lt;se_name&gt;/&lt;var_name&gt;.ogg. A missing file returns a
    /// default slot whose Effect is null, which callers check for. A loop index of -1 at cache
    /// position 1 means the file has no loop tags, so a plain instance is made.
    /// </summary>
    private static SoundSlot get_se(string se_name, string var_name, bool loop)
    {
        string file_name = "Content/Audio/SE/" + se_name + "/" + var_name + ".ogg";
        SoundEffect cur_sound = null;
        SoundEffectInstance se;
        bool non_disp = false;
        try
        {
            get_ogg(out cur_sound, file_name);
            // Set only after get_ogg succeeds, and it becomes the slot's first field, which
            // callers read as DisposeEffect.
            non_disp = true;
        }
        catch (FileNotFoundException)
        {
            return default(SoundSlot);
        }
        cur_sound.Name = var_name;
        if (loop && OggInfoCache.ContainsKey(file_name) && OggInfoCache[file_name][1] != -1)
        {
            se = new SoundEffectInstance(cur_sound, OggInfoCache[file_name][0], OggInfoCache[file_name][1],
                OggInfoCache[file_name][1] + OggInfoCache[file_name][2]);
            se.IsLooped = true;
        }
        else
        {
            se = new SoundEffectInstance(cur_sound);
        }
        return new SoundSlot(non_disp, cur_sound, se);
    }
    /// <summary>
    /// Requires the loop flag, so a one-shot system sound never reports as playing.
    /// </summary>
    private bool is_playing_system_snd()
    {
        return SystemSoundLooped && SystemSound != null &&
            SystemSound.State != SoundState.Stopped;
    }
    private void cancel_system_sound()
    {
        if (SystemSound != null)
        {
            SystemSound.Stop();
            SystemSound.Dispose();
            SystemSound = null;
            SystemSoundLooped = false;
        }
    }
    /// <summary>
    /// Clears all sound effects that are playing
    /// </summary>
    private void stop_sfx()
    {
        foreach (SoundEffectInstance se in SfxInstances)
        {
            se.Stop();
            se.Dispose();
        }
        SfxInstances.Clear();
        cancel_system_sound();
        if (MeInstance != null)
        {
            MeInstance.Stop();
            MeInstance.Dispose();
            MeInstance = null;
        }
        BgmPausedForMe = false;
        // Resets the effect level to full and ends any effect fade, so later sounds start at full
        // volume.
        set_cur_se_volume(1f);
        clear_sfx_fade();
    }
    /// <summary>
    /// Fades out all sound effects
    /// </summary>
    private void sfx_fade()
    {
        fade_out_sfx(60);
    }
    /// <summary>
    /// Fades out all sound effects
    /// </summary>
    /// <param name="fade_out_time">frames it takes to fully fade out</param>
    private void fade_out_sfx(int fade_out_time)
    {
        // Also starts a BGS fade out of the same length, which fade_out_bgs ignores if a BGS fade
        // is running.
        if (fade_out_time > 0 && !is_sfx_fading())
        {
            set_cur_se_volume(1f);
            SfxFadeFrames = fade_out_time;
            SfxFadeCounter = 0;
        }
        fade_out_bgs(fade_out_time);
    }
    private void clear_sfx_fade()
    {
        SfxFadeFrames = 0;
        SfxFadeCounter = 0;
    }

    #region MEs

    /// <summary>
    /// Plays an ME over the current BGM
    /// </summary>
    /// <param name="me_name"></param>
    private void play_me(string me_name, string var_name)
    {
        SoundSlot slot = get_se(me_name, var_name);
        if (slot.Effect == null)
            return;
        if (MeInstance != null)
        {
            MeInstance.Stop();
            MeInstance.Dispose();
        }
        MeInstance = slot.Instance;
        MeInstance.Pitch = 0F;
        if (PitchByName.ContainsKey(var_name))
            MeInstance.Pitch = PitchByName[var_name];
        set_cur_bgm_volume(1f);
        MeInstance.Play();
        if (CurrentBgm != null && CurrentBgm.State != SoundState.Paused) {
            if (CurrentBgm != null)
                CurrentBgm.Pause();
            if (PausedBgm != null)
                PausedBgm.Pause();
            BgmPausedForMe = true;
        }
        if (slot.DisposeEffect) {
            slot.Effect.Dispose();
        }
    }

    private bool stop_me()
    {
        return stop_me(false);
    }
    /// <summary>
    /// With fadeout true, the paused music is discarded instead of resumed. Otherwise Play is
    /// called if Resume did not start the track, and one UpdateBgmFade step lets a fade frozen
    /// during the ME continue. Returns whether an ME existed.
    /// </summary>
    private bool stop_me(bool fadeout)
    {
        bool mes_playing = false;
        if (CurrentBgm != null && BgmPausedForMe)
        {
            if (fadeout)
                clear_bgm();
            else {
                set_cur_bgm_volume(1f);
                CurrentBgm.Resume();
                if (CurrentBgm.State != SoundState.Playing)
                    CurrentBgm.Play();
                UpdateBgmFade();
            }
        }
        if (MeInstance != null)
        {
            MeInstance.Stop();
            MeInstance.Dispose();
            mes_playing = true;
        }
        MeInstance = null;
        return mes_playing;
    }

    #endregion

    #region Sound Functions
    private static void get_ogg(out SoundEffect bgm, string bgm_name)
    {
        get_ogg(out bgm, bgm_name, 0, -1, -1);
    }
    private static void get_ogg(out SoundEffect bgm, string bgm_name, int var_pos, int loop_start,
        int loop_length)
    {
        get_ogg(out bgm, bgm_name, out var_pos, out loop_start, out loop_length);
    }
    /// <summary>
    /// The first call for a path decodes the file and fills both caches, and later calls skip
    /// decoding. Each call builds a fresh WAV in memory and a new SoundEffect from it, which the
    /// caller must dispose. For a missing file, the decoder is disposed, the exception is rethrown
    /// and nothing is cached.
    /// </summary>
    private static void get_ogg(out SoundEffect bgm, string bgm_name, out int var_pos,
        out int loop_start, out int loop_length)
    {
        if (!OggInfoCache.ContainsKey(bgm_name)) {
            OggDecoder record_reader = new OggDecoder();
            try {
                using (Stream record_stream = TitleContainer.OpenStream(bgm_name)) {
                    record_reader.Initialize(record_stream, bgm_name);
                    get_sound_loops(record_reader, out var_pos, out loop_start, out loop_length);
                    if (!OggDataCache.ContainsKey(bgm_name)) {
                        OggDataCache[bgm_name] = get_ogg_bytes(record_reader);
                    }
                    OggInfoCache[bgm_name] = new int[5];
                    OggInfoCache[bgm_name][0] = var_pos;
                    OggInfoCache[bgm_name][1] = loop_start;
                    OggInfoCache[bgm_name][2] = loop_length;
                    OggInfoCache[bgm_name][3] = (record_reader.Stereo ? 2 : 1);
                    OggInfoCache[bgm_name][4] = record_reader.SampleRate;
                }
            }
            catch (FileNotFoundException)
            {
                record_reader.Dispose();
                throw;
            }
            record_reader.Dispose();
        }
        var_pos = OggInfoCache[bgm_name][0];
        loop_start = OggInfoCache[bgm_name][1];
        loop_length = OggInfoCache[bgm_name][2];
        using (MemoryStream wave_stream = new MemoryStream())
        {
            using (BinaryWriter bwave = new BinaryWriter(wave_stream))
            {
                write_wav(bwave, OggInfoCache[bgm_name][3], OggInfoCache[bgm_name][4],
                    OggDataCache[bgm_name]);
                wave_stream.Position = 0;
                bgm = SoundEffect.FromStream(wave_stream);
                bgm.Name = bgm_name;
            }
        }
    }
    #endregion
    private static byte[] get_ogg_bytes(OggDecoder reader)
    {
        // Joins the valid part of every PCM chunk the decoder yields into one array.
        return reader.SelectMany(get_bytes).ToArray<byte>();
    }
    /// <summary>
    /// Tags are NAME=value, and text after the first NUL is dropped. Unknown names are ignored, and
    /// STARTING_SAMPLE defaults to 0. A loop needs both tags: LOOP_START=1000 without LOOP_LENGTH
    /// gives -1 and -1.
    /// </summary>
    private static void get_sound_loops(OggDecoder reader, out int var_pos, out int loop_start,
    out int loop_length)
    {
        var comments = reader.comments;

        var_pos = 0;
        loop_start = -1;
        loop_length = -1;
        foreach (string comment in comments)
        {
            string[] elements = comment.Split('\0');
            string[] pairs = elements[0].Split('=');
            switch (pairs[0])
            {
                case "STARTING_SAMPLE":
                    var_pos = Convert.ToInt32(pairs[1]);
                    break;
                case "LOOP_START":
                    loop_start = Convert.ToInt32(pairs[1]);
                    break;
                case "LOOP_LENGTH":
                    loop_length = Convert.ToInt32(pairs[1]);
                    break;
            }
        }
        if (loop_start == -1 || loop_length == -1)
        {
            loop_start = -1;
            loop_length = -1;
        }
    }
    /// <summary>
    /// Writes a 44-byte header for 16-bit PCM, and the RIFF size is 36 plus the data length. For
    /// 44100 Hz stereo, ByteRate is 44100 × 16 × 2 / 8 = 176400 and BlockAlign is 4.
    /// </summary>
    private static void write_wav(BinaryWriter wave, int channels, int sample_rate, byte[] data)
    {
        wave.Write(new char[] { 'R', 'I', 'F', 'F' }); // RIFF
        wave.Write(36 + data.Length);
        wave.Write(new char[] { 'W', 'A', 'V', 'E' }); // WAVE
        wave.Write(new char[] { 'f', 'm', 't', ' ' }); // fmt 
        wave.Write(16);                        // Subchunk1Size
        wave.Write((short)1);                              // AudioFormat - PCM = 1
        wave.Write((short)channels);                       // NumChannels
        wave.Write(sample_rate);                // SampleRate
        wave.Write(sample_rate * 16 * channels / 8);         // ByteRate
        wave.Write((short)((16 * channels) / 8));                     // BlockAlign
        wave.Write((short)16);                             // BitsPerSample
        wave.Write(new char[] { 'd', 'a', 't', 'a' });
        wave.Write(data.Length);
        wave.Write(data);
    }
    /// <summary>
    /// Only the first Length bytes are valid, since the chunk buffer can be larger.
    /// </summary>
    private static IEnumerable<byte> get_bytes(PCMChunk buff)
    {
        return buff.Bytes.Take(buff.Length);
    }

    /// <summary>
    /// The only public route to the manager's private members. Each service makes its own manager,
    /// but the Ogg caches are shared.
    /// </summary>
    public sealed class AudioService : IAudioService {
        private AudioManager game_sound_system;
        public AudioService()
        {
            game_sound_system = new AudioManager();
        }
        public bool playing_map_theme()
        {
            return game_sound_system.playing_map_theme_song();
        }
        public void update()
        {
            game_sound_system.update();
        }
        public void set_pitch_global_var(string var_name, float value)
        {
            game_sound_system.set_pitch_global_var(var_name, value);
        }
        public void stop()
        {
            game_sound_system.stop();
        }
        public void set_bgm_volume(float volume)
        {
            game_sound_system.set_bgm_volume(volume);
        }
        public void play_map_bgm(string bgm_name)
        {
            game_sound_system.play_map_bgm(bgm_name);
        }
        public void play_map_bgm(string bgm_name, bool fade_in)
        {
            game_sound_system.play_map_bgm(bgm_name, fade_in);
        }
        public void play_bgm(string bgm_name)
        {
            game_sound_system.play_bgm(bgm_name);
        }
        public void play_bgm(string bgm_name, bool fade_in)
        {
            game_sound_system.play_bgm(bgm_name, fade_in);
        }
        public bool is_playing(string bgm_name)
        {
            return game_sound_system.is_playing(bgm_name);
        }
        public void stop_bgm()
        {
            // Stopping the music maps to clear_bgm, which keeps a parked map theme.
            game_sound_system.clear_bgm();
        }
        public void bgm_fade()
        {
            game_sound_system.bgm_fade();
        }
        public void bgm_fade(int fade_out_time)
        {
            game_sound_system.fade_out_bgm(fade_out_time);
        }
        public void clear_map_theme()
        {
            // Discards the parked map theme so a later play_map_bgm loads it afresh.
            game_sound_system.clear_bgm_old_instance();
        }
        public void set_bgs_volume(float volume)
        {
            game_sound_system.set_bgs_volume(volume);
        }
        public void play_bgs(string bgs_name)
        {
            game_sound_system.play_bgs(bgs_name);
        }
        public void stop_bgs()
        {
            game_sound_system.clear_bgs();
        }
        public void set_sfx_volume(float volume)
        {
            game_sound_system.set_sfx_volume(volume);
        }
        public void play_se(string se_name, string var_name)
        {
            game_sound_system.play_se(se_name, var_name);
        }
        public void play_system_se(string se_name, string var_name, bool loop)
        {
            game_sound_system.play_system_se(se_name, var_name, loop);
        }
        public bool playing_system_sound()
        {
            return game_sound_system.is_playing_system_snd();
        }
        public void cancel_system_sound()
        {
            game_sound_system.cancel_system_sound();
        }
        public void stop_sfx()
        {
            game_sound_system.stop_sfx();
        }
        public void sfx_fade()
        {
            game_sound_system.sfx_fade();
        }
        public void sfx_fade(int fade_out_time)
        {
            game_sound_system.fade_out_sfx(fade_out_time);
        }
        public void play_me(string me_name, string var_name)
        {
            game_sound_system.play_me(me_name, var_name);
        }
        public bool stop_me()
        {
            return game_sound_system.stop_me();
        }
        public bool stop_me(bool fadeout)
        {
            return game_sound_system.stop_me(fadeout);
        }
    }
}
