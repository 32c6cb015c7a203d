using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

/// <summary>
/// The bosses' base: health by kind, routines, and taking the player's hits.
/// </summary>
internal abstract class Actor : Entity
{
    protected static Random Rng = new Random();
    protected UnitKind Kind;

    protected Actor(UnitKind kind)
    {
        Kind = kind;
        int health = MaxHealth(kind);
        SetHealth(health);
        SetMaxHealth(health);
        LoadPalette();
    }

    /// <summary>
    /// Ramiel gets 600, Metatron 800, every other kind 1000; health and maximum health both start
    /// there.
    /// </summary>
    static int MaxHealth(UnitKind kind)
    {
        switch (kind)
        {
            case UnitKind.Ramiel:
                return 600;
            case UnitKind.Metatron:
                return 800;
            default:
                return 1000;
        }
    }

    // The routine to run when none is left, and the one that replaces all others at zero health
    protected abstract IEnumerable<int> Idle();
    protected abstract IEnumerable<int> Defeat();

    protected override string DisplayName() { return Kind.ToString(); }

    // Whether the boss is alive to be held by a hit
    internal bool IsAlive() { return !IsDead(); }
    protected virtual bool CanAdvance() { return IsAlive(); }

    // Counts the frames in a row that condition held
    protected static int Streak(int count, bool condition) { return condition ? count + 1 : 0; }
    // How far ahead of the boss the entity stands, negative when behind
    protected float DistanceAhead(Entity entity)
    {
        // Facing left flips the sign: a boss at X 100 facing left has an entity at X 90 standing
        // 10 ahead.
        return (IsFacingRight() ? 1 : -1) * (entity.GetRoundedPosition().X - GetRoundedPosition().X);
    }

    public override void UpdateFrame()
    {
        if (!IsLocked() && Renderer != null)
            Renderer.Update();
        if (StunTimer > 0)
            StunTimer--;
        AdvanceFrame();
    }
    protected override void AdvanceFrame()
    {
        // An empty routine list restarts Idle with elapsed ticks back at zero, so routines never
        // run from an empty list.
        if (Coroutines.Count == 0)
        {
            ElapsedTicks = 0;
            this.AddCoroutine(Idle());
        }
        RunCoroutines();
    }

    public override void GatherTargets(List<Entity> entities)
    {
        Neighbors.Clear();
        Vector2[][] body = GetBodyPolygons();
        foreach (Entity other in entities)
        {
            if (other is FighterBase && other.IsInRoom())
            {
                if (this.AnyPolygonOverlaps(other.GetHurtPolygons(), body) ||
                        this.AnyShapeOverlaps(body, other.GetShapes()))
                    Neighbors.Add(other);
            }
        }
    }
    public override void ApplyHitReaction(Entity source, Combatant data, List<Entity> entities)
    {
        // Health stops at zero: 600 health hit for 650 ends at 0, not -50.
        SetHealth(Math.Max(0, GetHealth() - data.Id));
        FlashTimer = 6;
        StunTimer = data.Priority;
        // With the default CanAdvance a killing hit sets no lock, because health has already
        // reached zero here.
        if (CanAdvance())
            LockTimer = data.Cooldown;
        if (string.IsNullOrEmpty(data.Label))
            ContentHolder.GetAudio().play_se("Damage", "Metal_Thunk");
        else
            ContentHolder.GetAudio().play_se("Damage", data.Label);
        if (IsDead())
        {
            // Defeat replaces every running routine; Idle is only added again once the list is
            // empty.
            Coroutines.Clear();
            Room = null;
            LockTimer = 0;
            AddCoroutine(Defeat());
        }
    }
}
