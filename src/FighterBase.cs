/*
 * Runs fighters as lists of frame-based coroutines over shared physics, cooldown and input state.
 * Each UpdateFrame updates the renderer, counts cooldowns down, runs the coroutines and clamps X
 * to the stage. It then discards the input from SetInput, so SetInput must come before every frame
 * it should affect. Coroutines move the fighter through BeginPhysics or TryLand. ApplyHitReaction
 * replaces all coroutines with a reaction script. ComputeSeparation stores a push-out vector that
 * ApplySeparation later applies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Boss_Fighter;
using YetiLibrary;

internal abstract class FighterBase : Entity
{
    protected FighterState State;
    protected InputState Input;
    protected bool InputPending;
    protected bool ActionTaken;
    /// <summary>
    /// Set by the first BeginPhysics or TryLand call in a frame and cleared by AdvanceFrame, so
    /// position is integrated at most once per frame.
    /// </summary>
    protected bool PhysicsStepped;
    protected int JumpHoldFrames;

    /// <summary>
    /// Push-out vector saved by ComputeSeparation for ApplySeparation to apply.
    /// </summary>
    private Vector2 block_pos;

    protected int TacticalCooldown, MobilityCooldown, UltCooldown;

    protected abstract float JumpSquatFriction { get; }
    protected abstract int tactical_cooldown_frames { get; }
    protected abstract int mobility_cooldown_frames { get; }
    protected abstract int ult_cooldown_frames { get; }
    protected abstract float jump_speed { get; }
    protected abstract float walk_speed { get; }
    protected abstract float frict_factor { get; }
    protected abstract IEnumerable<int> Idle();
    protected abstract IEnumerable<int> Walk();
    protected abstract IEnumerable<int> Jump();
    protected abstract IEnumerable<int> Airborne();
    protected abstract IEnumerable<int> GroundHit();
    protected abstract IEnumerable<int> Launched();
    protected abstract IEnumerable<int> Tumble();
    protected abstract IEnumerable<int> Knockdown();
    protected abstract IEnumerable<int> Defeated();

    /// <summary>
    /// Health and max health both start at 500.
    /// </summary>
    protected FighterBase() {
        int health = 500;
        this.SetHealth(health);
        this.SetMaxHealth(health);
        LoadPalette();
    }
    protected override string DisplayName() { return StateName(State); }
    /// <summary>
    /// Cooldowns count frames at 60 per second, and integer division rounds down: 300 frames reads
    /// as 5, and 59 reads as 0.
    /// </summary>
    public int TacticalSeconds() { return TacticalCooldown / 60; }
    public int MobilitySeconds() { return MobilityCooldown / 60; }
    public int UltSeconds() { return UltCooldown / 60; }
    public bool TacticalReady() { return TacticalCooldown <= 0; }
    public bool MobilityReady() { return MobilityCooldown <= 0; }
    public bool UltReady() { return UltCooldown <= 0; }
    protected float Friction() { return frict_factor; }
    protected float WalkSpeed() { return walk_speed; }
    protected float JumpSpeed() { return jump_speed; }
    /// <summary>
    /// Only stand_n has a name. Any other state throws ArgumentOutOfRangeException, which
    /// DisplayName passes on.
    /// </summary>
    internal static string StateName(FighterState s) {
        switch (s) {
        case FighterState.stand_n:
            return "Stand_n";
        default:
            throw new ArgumentOutOfRangeException("s");
        }
    }
    public override void UpdateFrame() {
        if (!IsLocked() && Renderer != null)
            Renderer.Update();
        UpdateCooldowns();
        AdvanceFrame();
        // Keeps the whole bounding width inside the stage from -1200 to 1200; with width 40, X
        // stays within -1180 to 1180.
        Position.X = MathHelper.Clamp(Position.X, -1200 + GetBoundsWidth() / 2, 1200 - GetBoundsWidth() / 2);
        // Input lasts one frame: after a SetInput it is replaced by a fresh InputState. If
        // SetInput is not called before the next frame, that frame runs with default input.
        if (InputPending)
            Input = new InputState();
        InputPending = false;
    }
    public void SetInput(InputState new_inputs) {
        InputPending = true;
        Input = new_inputs;
    }
    private void UpdateCooldowns() {
        if (TacticalCooldown > 0)
            TacticalCooldown--;
        if (MobilityCooldown > 0)
            MobilityCooldown--;
        if (UltCooldown > 0)
            UltCooldown--;
    }
    protected void StartTacticalCooldown() {
        TacticalCooldown = this.tactical_cooldown_frames;
    }
    protected void StartMobilityCooldown() {
        MobilityCooldown = this.mobility_cooldown_frames;
    }
    protected void StartUltCooldown() {
        UltCooldown = this.ult_cooldown_frames;
    }
    /// <summary>
    /// Momentum is added into Displacement, which then moves Position. The PhysicsStepped guard
    /// means several coroutines calling this in one frame still move the fighter only once.
    /// </summary>
    protected void BeginPhysics() {
        if (!PhysicsStepped) {
            PhysicsStepped = true;
            ZeroNegligibleVectors();
            Displacement += Momentum;
            Position += Displacement;
        }
    }
    /// <summary>
    /// Does the same single-step integration as BeginPhysics, then lands the fighter if it is at or
    /// below the floor by zeroing vertical position, displacement and momentum.
    /// </summary>
    protected bool TryLand() {
        if (!PhysicsStepped) {
            PhysicsStepped = true;
            ZeroNegligibleVectors();
            Displacement += Momentum;
            Position += Displacement;
        }
        if (IsGrounded()) {
            StopVertical();
            return true;
        }
        return false;
    }
    protected void ApplyMovementInput(bool on_ground) {
        if (on_ground) {
            if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left)) {
                // Below walk speed, double_closer gets target plus or minus walk_speed with rate
                // .2. Above walk speed, with no direction held, or in the air, it gets target 0
                // with rate .1. A speed exactly equal to walk_speed is left unchanged.
                if (Math.Abs(Displacement.X) < walk_speed) {
                    Displacement.X = (float)Additional_Math.double_closer(Displacement.X, (Input.IsHeld(Buttons.Right) ?
                        1 : -1) * walk_speed, .2f);
                }
                else if (Math.Abs(Displacement.X) > walk_speed) {
                    Displacement.X = (float)Additional_Math.double_closer(Displacement.X, 0, .1f);
                }
            }
            else {
                Displacement.X = (float)Additional_Math.double_closer(Displacement.X, 0, .1f);
            }
        }
        else {
            Displacement.X = (float)Additional_Math.double_closer(Displacement.X, 0, .1f);
        }
    }
    protected bool IsGrounded() {
        // The floor is at Y = 0 and Y grows downward, which is why upward pushes in
        // ApplyHitReaction have negative Displacement.Y.
        return Position.Y >= 0f;
    }
    protected void StopVertical() {
        Position.Y = 0f;
        Displacement.Y = 0f;
        Momentum.Y = 0f;
    }
    protected override void AdvanceFrame() {
        ActionTaken = false;
        PhysicsStepped = false;
        // An empty coroutine list restarts Idle with ElapsedTicks reset, so there is always a
        // script to run.
        if (Coroutines.Count == 0) {
            ElapsedTicks = 0;
            this.AddCoroutine(Idle());
        }
        RunCoroutines();
    }
    public override void GatherTargets(List<Entity> characters) {
        Neighbors.Clear();
        Vector2[][] active_boxes = GetBodyPolygons();
        GetHurtPolygons();
        foreach (Entity other in characters) {
            // Candidates are Actor entities and BossAttacks2 entities that are not broken, and
            // none are collected while FlashTimer is nonzero. Polygon overlap is tested first;
            // capsule shapes are tried only when the polygons miss.
            if (other is Actor || (other is BossAttacks2 && !(other as BossAttacks2).IsBroken())) {
                if (other.IsInRoom() && FlashTimer == 0) {
                    Vector2[][] max_boxes = other.GetHurtPolygons();
                    Capsule[] boxes = other.GetShapes();
                    bool collide = this.AnyPolygonOverlaps(active_boxes, max_boxes);
                    if (!collide)
                        collide = this.AnyShapeOverlaps(active_boxes, boxes);
                    if (collide)
                        Neighbors.Add(other);
                }
            }
        }
    }
    public override void ApplyHitReaction(Entity obj, Combatant data, List<Entity> damageable) {
        ComputeOverlapCentroid(GetBodyPolygons(), obj.GetHurtPolygons());
        bool left;
        // left means the push goes toward negative X. With AttackerFacing it is the reverse of the
        // attacker's facing. Otherwise the fighter is pushed away from the attacker, and when both
        // X positions are within .001, its own facing decides.
        if (data.Sound == EffectShape.AttackerFacing) {
            left = !obj.IsFacingRight();
        }
        else {
            if (Math.Abs(obj.GetRoundedPosition().X - GetRoundedPosition().X) < .001f) {
                left = this.IsFacingRight();
            }
            else {
                left = obj.GetRoundedPosition().X > GetRoundedPosition().X;
            }
        }
        // data.Id is subtracted as damage, floored at 0: 500 health hit for 30 leaves 470, and hit
        // for 600 leaves 0.
        this.SetHealth(Math.Max(0, GetHealth() - data.Id));
        StunTimer = data.Priority;
        // Silence sets every cooldown to 480 frames, which the Seconds helpers show as 8.
        if (data.Hitbox == HitEffect.Silence) {
            TacticalCooldown = 480;
            MobilityCooldown = 480;
            UltCooldown = 480;
        }
        if (string.IsNullOrEmpty(data.Label))
            ContentHolder.GetAudio().play_se("Damage", "Metal_Thunk");
        else
            ContentHolder.GetAudio().play_se("Damage", data.Label);
        // StunTimer was just set from data.Priority, so WhileStunned stuns only when Priority is
        // positive. A dead fighter is always stunned.
        bool stun = data.Animation == EffectKind.Always ||
            (data.Animation == EffectKind.WhileStunned && StunTimer > 0) || IsDead();
        LockTimer = data.Cooldown;
        // The vectors used depend on the case. Stun uses Knockback and Offset. A grounded hit uses
        // Position, and adds Offset momentum only if the push is upward. An airborne hit uses
        // Origin and Offset. Every X part is mirrored by left.
        if (stun) {
            Displacement = new Vector2((left ? -1 : 1) * data.Knockback.X, data.Knockback.Y);
            Momentum = new Vector2((left ? -1 : 1) * data.Offset.X, data.Offset.Y);
        }
        else if (GetRoundedPosition().Y >= 0f) {
            Displacement = new Vector2((left ? -1 : 1) * data.Position.X, data.Position.Y);
            if (Displacement.Y < 0f)
                Momentum = new Vector2((left ? -1 : 1) * data.Offset.X, data.Offset.Y);
        }
        else {
            Displacement = new Vector2((left ? -1 : 1) * data.Origin.X, data.Origin.Y);
            Momentum = new Vector2((left ? -1 : 1) * data.Offset.X, data.Offset.Y);
        }

        // Clearing drops the running action. The reaction is Tumble for stun, Launched for any
        // upward push, GroundHit on the floor, and Launched otherwise.
        this.Coroutines.Clear();
        if (stun) {
            this.AddCoroutine(Tumble());
        }
        else if (Displacement.Y < 0f) {
            this.AddCoroutine(Launched());
        }
        else if (IsGrounded()) {
            this.AddCoroutine(GroundHit());
        }
        else {
            this.AddCoroutine(Launched());
        }

        // Runs the reaction's first frame at once, which also resets ActionTaken and
        // PhysicsStepped.
        this.AdvanceFrame();
    }
    public Vector2 ComputeSeparation(List<Entity> characters) {
        Vector2 new_pos = Vector2.Zero;
        // Push cap per frame: the larger of this frame's horizontal movement and 8.
        float max_offset = Math.Max(Math.Abs(Position.X - PreviousPosition.X), 8f);
        if (!IsInvulnerable()) {
            foreach (Entity other in characters) {
                bool left;
                if (other is Actor && other != this &&
                    !other.IsInvulnerable() && this.AnyPolygonOverlaps(GetHitPolygons(), other.GetHitPolygons())) {
                    // When the X positions match within .001, the side is taken from previous X,
                    // and if those also match, from displacement.
                    if (Math.Abs(GetRoundedPosition().X - other.GetRoundedPosition().X) < .001f) {
                        if (Math.Abs(PreviousPosition.X - other.GetPreviousPosition().X) < .001f) {
                            left = GetDisplacement().X > other.GetDisplacement().X;
                        }
                        else {
                            left = PreviousPosition.X - other.GetPreviousPosition().X > 0;
                        }
                    }
                    else {
                        left = GetRoundedPosition().X - other.GetRoundedPosition().X > 0;
                    }
                    // block_size is the gap needed between the facing edges, and each fighter
                    // moves half the overlap, capped. Example: block_size 30 and gap 10 give (30 -
                    // 10) / 2 = 10, cut to 8 if the fighter moved less than 8 this frame. Pushes
                    // from several overlapping actors add up.
                    int block_size = left ? other.GetBackEdge() + GetForwardEdge() :
                        other.GetForwardEdge() + GetBackEdge();
                    if (Math.Abs(GetRoundedPosition().X - other.GetRoundedPosition().X) < block_size) {
                        new_pos += new Vector2((left ? 1 : -1) * Math.Min(max_offset,
                            (block_size - Math.Abs(GetRoundedPosition().X - other.GetRoundedPosition().X)) / 2f), 0);
                    }
                }
            }
        }
        return block_pos = new_pos;
    }
    public void ApplySeparation() {
        Vector2 diff = Position - PreviousPosition;
        // When the push points the way the fighter already moved, only the part beyond that
        // movement is added. A push of 5 after moving 2 adds 3; a push of 5 after moving 2 the
        // other way adds all 5.
        if (block_pos.X != 0 && (block_pos.X < 0) == (diff.X < 0)) {
            float amnt = Math.Abs(block_pos.X) - Math.Abs(diff.X);
            if (amnt > .001f)
                Position.X += (block_pos.X > 0 ? 1 : -1) * amnt;
            Position.Y += block_pos.Y;
        }
        else
            Position += block_pos;
    }
}
