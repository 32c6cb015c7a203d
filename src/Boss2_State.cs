using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

internal sealed partial class Boss2 : Actor
{
    /// <summary>
    /// Pressure gains one on every frame the boss moves and is never reset here.
    /// </summary>
    private bool Shifted;
    private int Pressure, ChargeCooldown, VolleyCooldown, Aggression, TargetBehind, TargetAhead, TargetNear;
    // Hover height
    private float RestY;

    public Boss2(Vector2 position, bool facingRight) : base(UnitKind.Metatron)
    {
        Position = position;
        // RestY keeps the spawn height.
        RestY = position.Y;
        SetFacingRight(facingRight);
        AddCoroutine(IntroRoutine());
    }

    protected override IEnumerable<int> Idle() { return AttackChoiceRoutine(); }
    protected override IEnumerable<int> Defeat() { return DefeatRoutine(); }

    // Keeps count of the frames the player has stood in reach
    public override void Update()
    {
        // The list is rebuilt every frame, and only FighterBase entities count as targets.
        List<Entity> fighters = Entity.EntityList.Where(entity => entity is FighterBase).ToList();
        // A fighter whose DistanceAhead is exactly 0 counts toward neither streak.
        TargetAhead = Streak(TargetAhead, fighters.Any(entity => DistanceAhead(entity) > 0));
        TargetBehind = Streak(TargetBehind, fighters.Any(entity => DistanceAhead(entity) < 0));
        // SlamRoutine strikes 119 ahead
        TargetNear = Streak(TargetNear, fighters.Any(entity => DistanceAhead(entity) > 0 && DistanceAhead(entity) < 120));
        // Within a swoop's range of 176, the boss turns to its attacks
        Aggression = Streak(Aggression, fighters.Any(entity => Math.Abs(DistanceAhead(entity)) < 240));
        // The cooldown stops at zero and never goes negative.
        if (ChargeCooldown > 0)
            ChargeCooldown--;
        if (Displacement != Vector2.Zero)
            Pressure++;
        base.Update();
    }
}
