using FEXNA;

/// <summary>
/// What the whole game shares: its content, its audio, the run and the input timeline.
/// </summary>
static partial class ContentHolder
{
    public static LockedContentManager Content;
    public static RunProgress Progress = new RunProgress();

    // The audio service the game creates
    static IAudioService Audio;
    public static void SetAudio(IAudioService audio) { Audio = audio; }
    public static IAudioService GetAudio() { return Audio; }

    // Input timeline
    public static GameState State = new GameState();
    public static bool ResetPending;
    public static int LocalPlayer;
    static int players = 1;
    public static int GetPlayerCount() { return players; }
    public static int GetLaneCount() { return State.GetLaneCount(); }
    public static void SetPlayerCount(int value) { players = value; }
}

/// <summary>
/// Which boss the current run has reached.
/// </summary>
class RunProgress
{
    BossType current = BossType.Ramiel;

    /// <summary>
    /// Same starting boss as a new RunProgress.
    /// </summary>
    public void BeginRun() { current = BossType.Ramiel; }
    public BossType GetCurrentBoss() { return current; }
    public void AdvanceBoss()
    {
        // Steps to the next BossType value and stops at Raguel, so calls made there leave it
        // unchanged. This relies on the enum's declaration order.
        if (current != BossType.Raguel)
            current++;
    }
}
