/*
 * Picks the fighter's next action from button input: grounded specials, basic attacks, jumps,
 * walking and idling, plus a separate set of aerial options. The Try methods share one priority
 * pattern. The first matching input queues a coroutine through AddCoroutine, sets ActionTaken and
 * returns true; on false the caller moves on to the next option. Special moves start their
 * cooldown before the coroutine is queued, so they cannot fire again until FighterBase's per-frame
 * countdown reaches zero. The Create methods map each action to its routine iterator.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Boss_Fighter;

internal sealed partial class BossAttacks : FighterBase
{
    /// <summary>
    /// Frame counter that blocks HasNearbyTarget while above zero; Update lowers it by one per
    /// frame, down to 0.
    /// </summary>
    private int guardFrames;

    public BossAttacks(Vector2 position, bool facing_right)
    {
        // Starts standing with an Idle coroutine already queued, so the first AdvanceFrame runs it
        // instead of falling back to its own Idle restart.
        State = FighterState.stand_n;
        Position = position;
        this.SetFacingRight(facing_right);
        this.AddCoroutine(this.Idle());
    }

    protected override float JumpSquatFriction { get { return .7f; } }

    /// <summary>
    /// Frame counts. At the 60 frames per second used by the Seconds helpers, 150 frames is 2.5 s,
    /// which TacticalSeconds shows as 2 because of integer division.
    /// </summary>
    protected override int tactical_cooldown_frames { get { return 150; } }
    protected override int mobility_cooldown_frames { get { return 90; } }
    protected override int ult_cooldown_frames      { get { return 300; } }
    protected override float jump_speed        { get { return 2.5f; } }
    protected override float walk_speed        { get { return 2.5f; } }
    protected override float frict_factor      { get { return .75f; } }

    public override void Update()
    {
        // Counted down before base.Update, so the guard is already off on the frame it reaches 0.
        if (guardFrames > 0)
            guardFrames--;
        base.Update();
    }
    
    private bool HasNearbyTarget()
    {
        if (guardFrames == 0) {
            // Probe box 16 wide and 4 tall, spanning -8 to 8 on X and -2 to 2 on Y around the
            // fighter's origin.
            Vector2[][] idle_box = this.ToPolygons(new Rectangle[] {
                new Rectangle(-8, -2, 16, 4) });
            bool target = false;
            // Only Actor entities count, and the scan stops at the first overlap with an actor's
            // body polygons.
            foreach (Entity other in Entity.EntityList) {
                if (other is Actor && this.AnyPolygonOverlaps(idle_box, other.GetBodyPolygons())) {
                    target = true;
                    break;
                }
            }
            if (target)
                return true;
        }
        return false;
    }
    private bool TryStartAction(bool on_ground, bool not_on_floor)
    {
        // Order sets priority: specials win over the basic attack, which wins over the jump.
        // Movement switches are checked only when none of these was triggered.
        if (TryGroundedSpecial())
        {
            return true;
        }
        else if (Input.IsTriggered(Buttons.Basic_Attack))
        {
            this.AddCoroutine(this.CreateBasicAttack());
            ActionTaken = true;
            return true;
        }
        else if (Input.IsTriggered(Buttons.Jump))
        {
            this.AddCoroutine(this.Jump());
            ActionTaken = true;
            return true;
        }
        else
        {
            // Movement switches do not set ActionTaken, unlike attacks and jumps. Off the floor
            // with no direction held, the fighter goes back to Idle; on the ground with a
            // direction held, it starts Walk. Any other case queues nothing and returns false.
            if (not_on_floor)
            {
                if (!Input.IsHeld(Buttons.Right) && !Input.IsHeld(Buttons.Left))
                {
                    this.AddCoroutine(this.Idle());
                    return true;
                }
            }
            else if (on_ground)
            {
                if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left))
                {
                    this.AddCoroutine(this.Walk());
                    return true;
                }
            }
        }
        return false;
    }
    private bool TryAerialAction()
    {
        // A jump press in the air becomes a jump strike only when HasNearbyTarget finds an actor.
        // Otherwise the aerial specials are tried before the aerial basic attack.
        if (Input.IsTriggered(Buttons.Jump) && HasNearbyTarget())
        {
            this.AddCoroutine(this.CreateJumpStrike());
            ActionTaken = true;
        }
        else if (TryGroundAction())
            return true;
        else if (Input.IsTriggered(Buttons.Basic_Attack))
        {
            // FlashTimer is cleared before the attack starts, because GatherTargets collects no
            // targets while it is nonzero.
            FlashTimer = 0;
            this.AddCoroutine(this.CreateAerialBasicAttack());
            ActionTaken = true;
        }
        else
        {
            return false;
        }
        return true;
    }
    private bool TryGroundedSpecial()
    {
        // Priority is mobility, then ult, then tactical. Only one fires per call, even if several
        // buttons trigger on the same frame.
        if (MobilityReady() && Input.IsTriggered(Buttons.Mobility))
        {
            StartMobilityCooldown();
            this.AddCoroutine(CreateMobilityDash());
            ActionTaken = true;
        }
        else if (UltReady() && Input.IsTriggered(Buttons.Ult))
        {
            FlashTimer = 0;
            StartUltCooldown();
            this.AddCoroutine(CreateUltimate());
            ActionTaken = true;
        }
        else if (TacticalReady() && Input.IsTriggered(Buttons.Tactical))
        {
            FlashTimer = 0;
            StartTacticalCooldown();
            this.AddCoroutine(CreateTacticalGround());
            ActionTaken = true;
        }
        else
            return false;
        return true;
    }
    private bool TryGroundAction()
    {
        // Unlike the grounded version, mobility here also needs IsGrounded to be false. A grounded
        // fighter pressing mobility therefore falls through to the ult and tactical checks.
        if (MobilityReady() && Input.IsTriggered(Buttons.Mobility) && 
            !IsGrounded())
        {
            StartMobilityCooldown();
            this.AddCoroutine(CreateAirMobility());
            ActionTaken = true;
        }
        else if (UltReady() && Input.IsTriggered(Buttons.Ult))
        {
            FlashTimer = 0;
            StartUltCooldown();
            this.AddCoroutine(CreateAirUltimate());
            ActionTaken = true;
        }
        else if (TacticalReady() && Input.IsTriggered(Buttons.Tactical))
        {
            FlashTimer = 0;
            StartTacticalCooldown();
            this.AddCoroutine(CreateTacticalAir());
            ActionTaken = true;
        }
        else
        {
            return false;
        }
        return true;
    }

    // --- Action Scripts ---
    protected override IEnumerable<int> Idle()
    {
        // Each wrapper returns the matching routine iterator. These overrides fill FighterBase's
        // abstract action hooks, and AdvanceFrame falls back to Idle when no coroutine remains.
        return IdleRoutine();
    }
    protected override IEnumerable<int> Walk()
    {
        return WalkRoutine();
    }
    protected override IEnumerable<int> Jump()
    {
        return JumpRoutine();
    }
    protected override IEnumerable<int> Airborne()
    {
        return AirborneRoutine();
    }
    protected override IEnumerable<int> GroundHit()
    {
        return GroundHitRoutine();
    }
    protected override IEnumerable<int> Launched()
    {
        return LaunchedRoutine();
    }
    protected override IEnumerable<int> Tumble()
    {
        return TumbleRoutine();
    }
    protected override IEnumerable<int> Knockdown()
    {
        return KnockdownRoutine();
    }
    protected override IEnumerable<int> Defeated()
    {
        return DefeatedRoutine();
    }
    protected IEnumerable<int> CreateJumpStrike()
    {
       return JumpStrikeRoutine();
    }
    private IEnumerable<int> CreateBasicAttack()
    {
       return BasicAttackRoutine();
    }
    private IEnumerable<int> CreateAerialBasicAttack()
    {
       return AerialBasicRoutine();
    }
    private IEnumerable<int> CreateAerialBasicLanding()
    {
       return AerialBasicLandingRoutine();
    }
    private IEnumerable<int> CreateTacticalGround()
    {
        return TacticalRoutine();
    }
    private IEnumerable<int> CreateTacticalAir()
    {
        return AirTacticalRoutine();
    }
    private IEnumerable<int> CreateTacticalLunge()
    {
        return TacticalLungeRoutine();
    }
    private IEnumerable<int> CreateMobilityDash()
    {
        return MobilityDashRoutine();
    }
    private IEnumerable<int> CreateAirMobility()
    {
        return AirMobilityRoutine();
    }
    private IEnumerable<int> CreateUltimate()
    {
        return UltimateChargeRoutine();
    }
    private IEnumerable<int> CreateUltimateLevel1()
    {
        return UltimateLevel1Routine();
    }
    private IEnumerable<int> CreateUltimateLevel2()
    {
        return UltimateLevel2Routine();
    }
    private IEnumerable<int> CreateUltimateLevel3()
    {
        return UltimateLevel3Routine();
    }
    private IEnumerable<int> CreateAirUltimate()
    {
        return AirUltimateRoutine();
    }
}
