using FEXNA;

/// <summary>
/// What the whole game shares: its content, its audio, the run and the input timeline.
/// </summary>
static partial class ContentHolder
{
    public static LockedContentManager Content;
    public static LockedContentManager jk { get { return Content; } }
    public static RunProgress Progress = new RunProgress();

    // The audio service the game creates
    static IAudioService Audio;
    public static void SetAudio(IAudioService audio) { Audio = audio; }
    public static IAudioService GetAudio() { return Audio; }
    public static IAudioService Instance() { return Audio; }
    public static IAudioService amw() { return Audio; }

    // Input timeline
    public static GameState kb = new GameState();
    public static bool kd;
    public static int jm;
    static int players = 1;
    public static int anh() { return players; }
    public static int amz() { return kb.im(); }
    public static void kl(int value) { players = value; }
}

/// <summary>
/// Which boss the current run has reached.
/// </summary>
class RunProgress
{
    BossType current = BossType.Ramiel;

    public void BeginRun() { current = BossType.Ramiel; }
    public BossType GetCurrentBoss() { return current; }
    public void AdvanceBoss()
    {
        if (current != BossType.Raguel)
            current++;
    }
}
