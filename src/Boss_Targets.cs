using System;
using System.Linq;

internal sealed partial class Boss : Actor {
    private int behindStreak;
    private int aheadStreak;
    private int highNearStreak;
    private int closeStreak;
    private int inRangeStreak;
    private bool isBusy;
    private int walkTicks;
    private int phaseStep = 0;
    public Boss(Microsoft.Xna.Framework.Vector2 position, bool facingRight) : base(UnitKind.Uriel)
    {
        Kind = UnitKind.Uriel;
        Position = position;
        this.SetFacingRight(facingRight);
        this.AddCoroutine(BuildPhaseOne());
    }
    protected override bool CanAdvance()
    {
        return !isBusy && IsAlive();
    }
    public override void Update()
    {
        // Both queries are lazy, so every Count and Any below walks EntityList again.
        var fighters = Entity.EntityList.Where(IsFighter);
        var ahead = fighters.Where(IsAhead);

        // A streak counts consecutive frames with the condition and drops to 0 on the first frame
        // without it.
        if (ahead.Count() > 0) aheadStreak++;
        else aheadStreak = 0;

        // IsAhead is strict, so a fighter at exactly the boss's X counts as behind here.
        if (fighters.Count() - ahead.Count() > 0) behindStreak++;
        else behindStreak = 0;

        bool highNear = ahead.Any(IsHighAndNear);
        bool close = ahead.Any(IsClose);
        bool inRange = ahead.Any(IsInRange);

        if (highNear) highNearStreak++;
        else highNearStreak = 0;
        if (close) closeStreak++;
        else closeStreak = 0;
        if (inRange) inRangeStreak++;
        else inRangeStreak = 0;

        // Streaks are updated before base.Update, so whatever it runs reads this frame's counts.
        base.Update();
    }
    static bool IsFighter(Entity entity) {
        return entity is FighterBase;
    }
    bool IsAhead(Entity entity) {
        if (!this.IsFacingRight())
            return entity.GetRoundedPosition().X < Position.X;
        else
            return entity.GetRoundedPosition().X > Position.X;
    }
    bool IsHighAndNear(Entity entity) {
        return entity.GetRoundedPosition().Y > -60f && Math.Abs(this.GetRoundedPosition().X - entity.GetRoundedPosition().X) < 150f;
    }
    bool IsClose(Entity entity) {
        return Math.Abs(this.GetRoundedPosition().X - entity.GetRoundedPosition().X) < 80f;
    }
    bool IsInRange(Entity entity) {
        return Math.Abs(this.GetRoundedPosition().X - entity.GetRoundedPosition().X) < 500f;
    }
}
