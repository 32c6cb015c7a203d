public interface IAudioService
{
    bool playing_map_theme();
    void update();
    void set_pitch_global_var(string var_name, float value);
    void stop();
    void set_bgm_volume(float volume);
    void play_map_bgm(string bgm_name);
    void play_map_bgm(string bgm_name, bool fade_in);
    void play_bgm(string bgm_name);
    void play_bgm(string bgm_name, bool fade_in);
    bool is_playing(string bgm_name);
    void stop_bgm();
    void bgm_fade();
    void bgm_fade(int fade_out_time);
    void clear_map_theme();
    void set_bgs_volume(float volume);
    void play_bgs(string bgs_name);
    void stop_bgs();
    void set_sfx_volume(float volume);
    /// <summary>
    /// FighterBase passes "Damage" first and the hit's Label second, or "Metal_Thunk" when Label is
    /// null or empty.
    /// </summary>
    void play_se(string se_name, string var_name);
    void play_system_se(string se_name, string var_name, bool loop);
    bool playing_system_sound();
    void cancel_system_sound();
    void stop_sfx();
    void sfx_fade();
    void sfx_fade(int fade_out_time);
    void play_me(string me_name, string var_name);
    bool stop_me();
    bool stop_me(bool fadeout);
}
