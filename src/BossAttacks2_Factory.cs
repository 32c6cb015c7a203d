using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

/// <summary>
/// The bosses' attacks that stand apart from them: where each is placed and which routine it runs.
/// </summary>
sealed partial class BossAttacks2 : Entity
{
    private string spriteName;
    private bool onTop;

    private BossAttacks2(string spriteName, Vector2 position, bool facingRight, bool onTop)
    {
        this.spriteName = spriteName;
        this.onTop = onTop;
        Position = position;
        SetFacingRight(facingRight);
        LoadPalette();
    }

    // Uriel's pillar, rising under the target after a delay
    public static BossAttacks2 Create(Entity target, bool facingRight, int delay)
    {
        // This spawns at the target, but SlamAttackRoutine later moves it to the target's previous
        // X.
        BossAttacks2 attack = new BossAttacks2("Uriel_Pillar", target.GetRoundedPosition(), facingRight, false);
        attack.AddCoroutine(attack.SlamAttackRoutine(target, delay));
        return attack;
    }
    // Uriel's short ground wave
    public static BossAttacks2 Create(Vector2 position, bool facingRight)
    {
        BossAttacks2 attack = new BossAttacks2("Uriel_Wave", position, facingRight, false);
        attack.AddCoroutine(attack.SweepAttackRoutine());
        return attack;
    }
    // Uriel's cannon beam, or Metatron's volley bolt: told apart by the boss that fires it
    public static BossAttacks2 Create(Vector2 position, float angle, bool facingRight)
    {
        BossAttacks2 attack;
        // If any Boss2 exists, every attack made through this overload is a bolt, whoever fires
        // it.
        if (Entity.EntityList.Any(entity => entity is Boss2))
        {
            attack = new BossAttacks2("Metatron_Bolt", position, facingRight, true);
            attack.AddCoroutine(attack.ArcBurstRoutine(angle));
        }
        else
        {
            attack = new BossAttacks2("Uriel_Beam", position, facingRight, true);
            attack.AddCoroutine(attack.RadialBurstRoutine(angle));
        }
        return attack;
    }
    // Ramiel's aimed shot: rises, homes in on the target, strikes
    public static BossAttacks2 CreateAimedShot(Vector2 position, FighterBase target, bool facingRight)
    {
        BossAttacks2 attack = new BossAttacks2("Ramiel_Shot", position, facingRight, true);
        attack.AddCoroutine(attack.DropRoutine(target));
        return attack;
    }
    // Ramiel's shockwave, running along the ground
    public static BossAttacks2 CreateShockwave(Vector2 position, bool facingRight)
    {
        // Y is forced to 0 so the wave always runs on the ground line.
        BossAttacks2 attack = new BossAttacks2("Ramiel_Shockwave", new Vector2(position.X, 0), facingRight, false);
        attack.AddCoroutine(attack.ProjectileVolleyRoutine());
        return attack;
    }

    // The shot's steps: chase the target, strike from above it and launch a shockwave, fade when time runs out
    public IEnumerable<int> NextAttack(Entity target)
    {
        return ChaseRoutine(target);
    }
    public IEnumerable<int> CloseRangeAttack(Entity target)
    {
        // The telegraph strike runs to its end before the launch begins, all within one coroutine.
        foreach (int tick in TelegraphRoutine())
            yield return tick;
        foreach (int tick in LaunchRoutine(target))
            yield return tick;
    }
    public IEnumerable<int> ChaseTimeoutAttack()
    {
        return DecelerateRoutine();
    }

    protected override string DisplayName() { return spriteName; }
    public bool DrawsOnTop() { return onTop; }
    /// <summary>
    /// True once no routine remains queued.
    /// </summary>
    public bool IsFinished() { return Coroutines.Count == 0; }
    // An attack with nothing left to hit with
    public bool IsBroken() { return HurtBoxes == null && Shapes == null; }

    public override void UpdateFrame()
    {
        // The animation advances before the routines run, so they see this frame's FrameIndex and
        // FrameTick. A locked attack keeps its frame.
        if (!IsLocked() && Renderer != null)
            Renderer.Update();
        AdvanceFrame();
    }
    protected override void AdvanceFrame()
    {
        RunCoroutines();
    }
    // Attacks have no body to be hit
    public override void GatherTargets(List<Entity> entities)
    {
        Neighbors.Clear();
    }
    /// <summary>
    /// Hits landing on an attack have no effect.
    /// </summary>
    public override void ApplyHitReaction(Entity source, Combatant data, List<Entity> entities)
    {
    }
}
