/*
 * Per-state coroutines for a fighter. Each routine sets its collision boxes, sprite animation and
 * velocity for one state. It then runs one step for each yielded tick until it queues the next
 * state with AddCoroutine and ends. Every loop first spins while IsLocked() is true, so locked
 * ticks advance none of its logic or counters. State passes between routines through shared
 * fields: Displacement, Momentum, StunTimer, JumpHoldFrames and ActionTaken. Attack routines put a
 * new Combatant in Room and set HurtBoxes rectangles for their active frames, then set HurtBoxes
 * back to null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Boss_Fighter;

internal sealed partial class BossAttacks : FighterBase {
    private IEnumerable<int> IdleRoutine() {
        // Standing box: 14 wide and spanning y from -19 to 0, so it sits on the origin. Airborne
        // states use a 22-tall version instead.
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        // HitBoxes holds the same array reference as BodyBoxes. Any routine that later assigns a
        // new BodyBoxes array must also reassign HitBoxes for the two to match.
        HitBoxes = BodyBoxes;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 1);
        while (true) {
            // Each yield here is one skipped tick. Nothing below runs, including friction and
            // physics, until IsLocked() is false.
            while (IsLocked())
                yield return 0;
            // Idle and Walk differ only in the flags they pass to TryStartAction. A true result
            // means another routine was queued, so this one ends at once.
            if (!ActionTaken && TryStartAction(true, false))
                yield break;
            // Friction() scales horizontal speed every tick, so leftover speed from a previous
            // state decays while idle.
            Displacement.X *= Friction();
            BeginPhysics();
            yield return 0;
        }
    }

    private IEnumerable<int> WalkRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 2);
        while (true) {
            while (IsLocked())
                yield return 0;
            if (!ActionTaken && TryStartAction(false, true))
                yield break;
            // Facing follows whether Right is held: any tick without Right faces left.
            SetFacingRight(Input.IsHeld(Buttons.Right));
            // Speed is given relative to facing, so a positive WalkSpeed() moves the body toward
            // the side just chosen.
            SetFacedDisplacement(new Vector2(WalkSpeed(), 0f));
            BeginPhysics();
            yield return 0;
        }
    }

    private IEnumerable<int> JumpRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        // Vertical speed and Momentum are cleared so the squat starts from rest.
        Displacement.Y = 0f;
        Momentum = Vector2.Zero;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 3);
        // The squat lasts 7 unlocked ticks. Locked ticks are spent in the inner loop and do not
        // advance frame.
        for (int frame = 0; frame < 7; frame++) {
            while (IsLocked())
                yield return 0;
            // On the sixth squat tick the body grows to the 22-tall airborne box. HitBoxes is
            // reassigned because it still points at the old array.
            if (frame == 5) {
                BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
                HitBoxes = BodyBoxes;
            }
            FlashTimer = 1;
            // JumpSquatFriction bleeds off run speed during the squat, which lowers the horizontal
            // speed carried into the jump whenever it is below 1.
            Displacement.X *= JumpSquatFriction;
            TryLand();
            yield return 0;
        }
        // With a direction held, the jump leaves at JumpSpeed() toward that side. Otherwise it
        // rises straight up and drops all horizontal speed. Both use a vertical start of -8.
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left)) {
            SetFacingRight(Input.IsHeld(Buttons.Right));
            SetFacedDisplacement(new Vector2(JumpSpeed(), -8f));
        }
        else {
            Displacement = new Vector2(0f, -8f);
        }
        // Holding Jump at takeoff gives AirborneRoutine 6 ticks of sustained rise; a tapped jump
        // gives none.
        JumpHoldFrames = Input.IsHeld(Buttons.Jump) ? 6 : 0;
        // Airborne is queued before FlashTimer and guardFrames are set. No yield follows, so these
        // assignments happen in the same step before this routine ends.
        AddCoroutine(Airborne());
        FlashTimer = 10;
        guardFrames = 4;
    }

    private IEnumerable<int> GroundHitRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 6);
        while (true) {
            while (IsLocked())
                yield return 0;
            // Recovery is checked before the countdown. StunTimer must reach exactly 0 for this
            // state to return to Idle.
            if (StunTimer == 0) {
                AddCoroutine(Idle());
                yield break;
            }
            // ActionTaken doubles as a once-per-step guard here. StunTimer drops by one only on a
            // step where it was still false, and only positive values count down. Example:
            // StunTimer 3 leaves on the fourth qualifying step.
            if (!ActionTaken) {
                ActionTaken = true;
                if (StunTimer > 0)
                    StunTimer--;
            }
            Displacement.X *= Friction();
            BeginPhysics();
            yield return 0;
        }
    }

    private IEnumerable<int> AirborneRoutine() {
        // HurtBoxes is not cleared here, unlike the other entry routines.
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
        HitBoxes = BodyBoxes;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 4);
        // Airborne starts with Momentum (0, 0.7). Jump routines zero Momentum before takeoff, so
        // this value is what brings the rise to a stop.
        Momentum = new Vector2(0f, 0.7f);
        // rising tracks whether the rising sprite is still shown, so the sprite is swapped only
        // once.
        bool rising = true;
        while (true) {
            while (IsLocked())
                yield return 0;
            // TryAerialAction can start an air attack or special. When it returns true, it has
            // taken over and this state ends.
            if (!ActionTaken && TryAerialAction())
                yield break;
            // Jump hold trace: the counter starts at 6 and drops by one each tick. While Jump
            // stays held and the counter is above 0 after the drop, Displacement.Y is forced back
            // to -8. That keeps the rise going for up to 5 ticks. Releasing Jump, or the counter
            // reaching 0, reassigns Momentum (0, 0.7) and stops the forcing.
            if (JumpHoldFrames > 0) {
                JumpHoldFrames--;
                if (JumpHoldFrames <= 0 || !Input.IsHeld(Buttons.Jump))
                    Momentum = new Vector2(0f, 0.7f);
                else
                    Displacement.Y = -8f;
            }
            // Air steering is applied before the landing test, so the final airborne step still
            // takes input into account.
            ApplyMovementInput(true);
            if (TryLand()) {
                AddCoroutine(Idle());
                yield break;
            }
            // Once vertical speed turns positive, the body has started to come down, and the
            // falling sprite replaces the rising one.
            if (rising && Displacement.Y > 0f) {
                Renderer = new AnimationModifierTracker(GetSpriteId() + 5);
                rising = false;
            }
            yield return 0;
        }
    }

    private IEnumerable<int> LaunchedRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 7);
        while (true) {
            while (IsLocked())
                yield return 0;
            // Launched ends when stun runs out while still airborne. JumpHoldFrames is zeroed so
            // Airborne does not reuse a hold count left from an earlier jump.
            if (StunTimer == 0) {
                JumpHoldFrames = 0;
                AddCoroutine(Airborne());
                yield break;
            }
            if (!ActionTaken) {
                ActionTaken = true;
                if (StunTimer > 0)
                    StunTimer--;
            }
            // Touching ground before stun runs out sends the fighter into TumbleRoutine instead of
            // Airborne.
            if (TryLand()) {
                AddCoroutine(TumbleRoutine());
                yield break;
            }
            yield return 0;
        }
    }

    private IEnumerable<int> TumbleRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        // Horizontal drift sets facing opposite to the motion: drifting left (X < 0) faces right.
        // The 0.001 threshold keeps the current facing when there is almost no drift.
        if (Math.Abs(Displacement.X) > 0.001f)
            SetFacingRight(Displacement.X < 0f);
        Renderer = new AnimationModifierTracker(GetSpriteId() + 8);
        while (true) {
            while (IsLocked())
                yield return 0;
            if (!ActionTaken) {
                ActionTaken = true;
                if (StunTimer > 0)
                    StunTimer--;
            }
            // FlashTimer is set to 1 every tick, so it stays active for the whole tumble.
            FlashTimer = 1;
            if (TryLand()) {
                // On landing, IsDead() chooses the final state. A dead fighter goes to Defeated,
                // anyone else to Knockdown.
                if (IsDead())
                    AddCoroutine(Defeated());
                else
                    AddCoroutine(Knockdown());
                yield break;
            }
            yield return 0;
        }
    }

    private IEnumerable<int> UltimateLevel3Routine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        // The two forward rectangles, which extend up to y -27, are the active reach from the
        // first tick. They are replaced at frame 1 and cleared at frame 2.
        HurtBoxes = new Rectangle[] {
            new Rectangle(4, -17, 10, 17),
            new Rectangle(8, -27, 12, 19) };
        HitBoxes = BodyBoxes;
        // The opening strike Combatant goes into Room at once. Its Energy and Cooldown of 15 are
        // far larger than the 1s used for the follow-up strikes below.
        Combatant launcher = new Combatant();
        launcher.Id = 68;
        launcher.Energy = 15;
        launcher.Cooldown = 15;
        launcher.Animation = EffectKind.Launch;
        Room = launcher;
        // connected latches true the first tick Room reports any target and is never reset within
        // this routine.
        bool connected = false;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 22);
        while (true) {
            while (IsLocked())
                yield return 0;
            // This check runs before the frame switch. Contact on the very tick frame 1 begins
            // still counts toward choosing the follow-up.
            if (Room.GetTargets().Count > 0)
                connected = true;
            // Setup keyed to FrameTick() == 0 runs only on ticks where the tracker reports tick
            // zero of the given frame index, not on every tick of that frame.
            if (Renderer.FrameTick() == 0) {
                switch (Renderer.FrameIndex()) {
                    case 1:
                        // Frame 1 sends the fighter up and forward at (3, -10) relative to facing.
                        // Momentum (0, 0.6) is set so the rise slows.
                        SetFacedDisplacement(new Vector2(3f, -10f));
                        Momentum = new Vector2(0f, 0.6f);
                        BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
                        HurtBoxes = new Rectangle[] { new Rectangle(0, -29, 13, 29) };
                        // The follow-up depends on contact: Id 4 with Normal animation if the
                        // opener hit something, otherwise Id 18 with Launch.
                        Room = new Combatant {
                            Id = connected ? 4 : 18,
                            Energy = 1,
                            Cooldown = 1,
                            Animation = connected ? EffectKind.Normal : EffectKind.Launch };
                        break;
                    case 2:
                        HurtBoxes = null;
                        break;
                }
            }
            else if (Renderer.FrameIndex() == 1 && Renderer.FrameTick() % 2 == 0 &&
                connected && Room.GetTargets().Count > 0) {
                Room = new Combatant {
                    Id = 4,
                    Energy = 1,
                    Cooldown = 1,
                    Label = ResourceLookup.Get(-1626430064) };
            }
            // Pressing Jump with a target nearby cancels into the jump strike. ActionTaken is set
            // so no second action starts before it is cleared elsewhere.
            if (!ActionTaken && Input.IsTriggered(Buttons.Jump) && HasNearbyTarget()) {
                AddCoroutine(CreateJumpStrike());
                ActionTaken = true;
                yield break;
            }
            // When the animation ends, control goes to Airborne with no jump hold, so the fighter
            // simply falls from wherever the rise left them.
            if (Renderer.IsFinished()) {
                AddCoroutine(Airborne());
                JumpHoldFrames = 0;
                yield break;
            }
            // Only frame 0 uses grounded friction and physics. From frame 1 on, movement comes
            // from the launch velocity, with TryLand checking for ground.
            if (Renderer.FrameIndex() < 1) {
                Displacement.X *= Friction();
                BeginPhysics();
            }
            else {
                TryLand();
            }
            yield return 0;
        }
    }

    private IEnumerable<int> KnockdownRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        // Landing speed picks the animation. At |X| of 4.5 or more, for example 5, the fast
        // knockdown sprite (+10) is used; at 3 the normal one (+9) is used.
        bool fast = Math.Abs(Displacement.X) >= 4.5f;
        if (fast)
            Renderer = new AnimationModifierTracker(GetSpriteId() + 10);
        else
            Renderer = new AnimationModifierTracker(GetSpriteId() + 9);
        while (true) {
            while (IsLocked())
                yield return 0;
            // Both the animation and stun must be done before returning to Idle, so whichever ends
            // later sets the length.
            if (Renderer.IsFinished() && StunTimer == 0) {
                FlashTimer = 2;
                AddCoroutine(Idle());
                yield break;
            }
            if (!ActionTaken) {
                ActionTaken = true;
                if (StunTimer > 0)
                    StunTimer--;
            }
            FlashTimer = 1;
            // In a fast knockdown, frame 2 takes 4 off the facing-relative horizontal speed from
            // GetFacedDisplacement. If that speed had decayed to 4.05, it becomes about 0.05.
            if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 2 && fast)
                SetFacedDisplacement(GetFacedDisplacement() + new Vector2(-4f, 0f));
            // Before frame 3 speed decays by a flat 0.9 per tick; from frame 3 the normal
            // Friction() applies.
            if (Renderer.FrameIndex() >= 3)
                Displacement.X *= Friction();
            else
                Displacement.X *= 0.9f;
            BeginPhysics();
            yield return 0;
        }
    }

    private IEnumerable<int> DefeatedRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 25);
        // Defeated never queues another routine, so once entered the fighter stays in this state.
        // It keeps sliding to a stop and counting down any remaining stun.
        while (true) {
            while (IsLocked())
                yield return 0;
            if (!ActionTaken) {
                ActionTaken = true;
                if (StunTimer > 0)
                    StunTimer--;
            }
            FlashTimer = 1;
            // The first frame slides with a flat 0.9 decay, for example 6 then 5.4 then 4.86.
            // After that Friction() takes over.
            if (Renderer.FrameIndex() >= 1)
                Displacement.X *= Friction();
            else
                Displacement.X *= 0.9f;
            BeginPhysics();
            yield return 0;
        }
    }

    private IEnumerable<int> AirUltimateRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        // Velocity and Momentum are zeroed, so the fighter hangs in place in the air until frame 1
        // starts the rise.
        Displacement = Vector2.Zero;
        Momentum = Vector2.Zero;
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left))
            SetFacingRight(Input.IsHeld(Buttons.Right));
        Renderer = new AnimationModifierTracker(GetSpriteId() + 23);
        while (true) {
            while (IsLocked())
                yield return 0;
            if (Renderer.FrameTick() == 0) {
                switch (Renderer.FrameIndex()) {
                    case 1:
                        SetFacedDisplacement(new Vector2(3f, -10f));
                        Momentum = new Vector2(0f, 0.7f);
                        BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
                        HurtBoxes = new Rectangle[] { new Rectangle(0, -29, 13, 29) };
                        // This Combatant has no Animation or Label set, unlike the ground Level 3
                        // variant.
                        Room = new Combatant { Id = 20, Energy = 6, Cooldown = 6 };
                        break;
                    case 2:
                        HurtBoxes = null;
                        break;
                }
            }
            if (!ActionTaken && Input.IsTriggered(Buttons.Jump) && HasNearbyTarget()) {
                AddCoroutine(CreateJumpStrike());
                ActionTaken = true;
                yield break;
            }
            if (Renderer.IsFinished()) {
                AddCoroutine(Airborne());
                JumpHoldFrames = 0;
                yield break;
            }
            // FlashTimer is kept at 1 through frames 0 to 2 only.
            if (Renderer.FrameIndex() < 3)
                FlashTimer = 1;
            TryLand();
            yield return 0;
        }
    }

    private IEnumerable<int> JumpStrikeRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        Displacement.Y = 0f;
        Momentum = Vector2.Zero;
        // Shares the jump squat sprite (+3) and 7-tick squat with JumpRoutine. Unlike JumpRoutine,
        // it calls TryAerialAction each squat tick, so an air action can cut the squat short.
        Renderer = new AnimationModifierTracker(GetSpriteId() + 3);
        for (int frame = 0; frame < 7; frame++) {
            while (IsLocked())
                yield return 0;
            if (!ActionTaken && TryAerialAction())
                yield break;
            if (frame == 5) {
                BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
                HitBoxes = BodyBoxes;
            }
            FlashTimer = 1;
            Displacement.X *= JumpSquatFriction;
            TryLand();
            yield return 0;
        }
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left)) {
            SetFacingRight(Input.IsHeld(Buttons.Right));
            SetFacedDisplacement(new Vector2(JumpSpeed(), -8f));
        }
        else {
            Displacement = new Vector2(0f, -8f);
        }
        JumpHoldFrames = Input.IsHeld(Buttons.Jump) ? 6 : 0;
        AddCoroutine(Airborne());
        FlashTimer = 10;
        guardFrames = 4;
    }

    private IEnumerable<int> AerialBasicRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        // Zeroed velocity leaves the fighter still until frame 2. This routine moves Position by
        // Displacement itself and never calls BeginPhysics, so Momentum plays no part in it.
        Displacement = Vector2.Zero;
        Momentum = Vector2.Zero;
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left))
            SetFacingRight(Input.IsHeld(Buttons.Right));
        Renderer = new AnimationModifierTracker(GetSpriteId() + 12);
        while (true) {
            while (IsLocked())
                yield return 0;
            if (!ActionTaken && Input.IsTriggered(Buttons.Jump) && HasNearbyTarget()) {
                AddCoroutine(CreateJumpStrike());
                ActionTaken = true;
                yield break;
            }
            Position += Displacement;
            // Landing before frame 2 is ignored. After the animation ends, the fighter keeps
            // moving at the last displacement until IsGrounded() becomes true.
            if (IsGrounded() && (Renderer.FrameIndex() >= 2 || Renderer.IsFinished())) {
                AddCoroutine(CreateAerialBasicLanding());
                yield break;
            }
            // Frame 2 starts the dive: (7, 7) relative to facing moves forward and down, with the
            // strike rectangle in front of the body.
            if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 2) {
                SetFacedDisplacement(new Vector2(7f, 7f));
                HurtBoxes = new Rectangle[] { new Rectangle(-2, -11, 14, 14) };
                Room = new Combatant { Id = 10, Energy = 6, Cooldown = 6 };
            }
            yield return 0;
        }
    }

    private IEnumerable<int> BasicAttackRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left))
            SetFacingRight(Input.IsHeld(Buttons.Right));
        Renderer = new AnimationModifierTracker(GetSpriteId() + 11);
        while (true) {
            while (IsLocked())
                yield return 0;
            // Active frames are 2 and 3. The forward rectangle and the Id 10 strike are set at
            // frame 2, and the rectangle is cleared when frame 4 begins.
            if (Renderer.FrameTick() == 0) {
                switch (Renderer.FrameIndex()) {
                    case 2:
                        HurtBoxes = new Rectangle[] { new Rectangle(6, -18, 14, 11) };
                        Room = new Combatant { Id = 10, Energy = 2, Cooldown = 2 };
                        break;
                    case 4:
                        HurtBoxes = null;
                        break;
                }
            }
            // From frame 4 the attack can be cancelled. TryGroundedSpecial is tried first, so it
            // wins over a jump pressed on the same tick.
            if (!ActionTaken && Renderer.FrameIndex() >= 4) {
                if (TryGroundedSpecial())
                    yield break;
                if (Input.IsTriggered(Buttons.Jump)) {
                    AddCoroutine(Jump());
                    ActionTaken = true;
                    yield break;
                }
            }
            if (Renderer.IsFinished()) {
                AddCoroutine(Idle());
                yield break;
            }
            Displacement.X *= Friction();
            BeginPhysics();
            yield return 0;
        }
    }

    private IEnumerable<int> AerialBasicLandingRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        // StopVertical runs before Displacement is zeroed. The friction below then works on zero
        // speed, so the fighter stays put for the 5 unlocked ticks.
        StopVertical();
        Displacement = Vector2.Zero;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 13);
        for (int frame = 0; frame < 5; frame++) {
            while (IsLocked())
                yield return 0;
            Displacement.X *= Friction();
            BeginPhysics();
            yield return 0;
        }
        AddCoroutine(Idle());
    }

    private IEnumerable<int> TacticalRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        Displacement = Vector2.Zero;
        Momentum = Vector2.Zero;
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left))
            SetFacingRight(Input.IsHeld(Buttons.Right));
        Renderer = new AnimationModifierTracker(GetSpriteId() + 14);
        // This wait loop checks only IsFinished(), not IsLocked(), and holds the zeroed velocity
        // until the wind-up animation ends.
        while (!Renderer.IsFinished())
            yield return 0;
        AddCoroutine(CreateTacticalLunge());
    }

    private IEnumerable<int> AirTacticalRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        Displacement = Vector2.Zero;
        Momentum = Vector2.Zero;
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left))
            SetFacingRight(Input.IsHeld(Buttons.Right));
        // Same wind-up sprite (+14) and flow as TacticalRoutine; the only difference is the
        // 22-tall airborne body box.
        Renderer = new AnimationModifierTracker(GetSpriteId() + 14);
        while (!Renderer.IsFinished())
            yield return 0;
        AddCoroutine(CreateTacticalLunge());
    }

    private IEnumerable<int> TacticalLungeRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
        HurtBoxes = new Rectangle[] {
            new Rectangle(-8, -12, 15, 10),
            new Rectangle(0, -17, 14, 11) };
        HitBoxes = BodyBoxes;
        // The lunge starts at (8, -4) relative to facing. Momentum is still zero from the wind-up,
        // so the path is a straight line until frame 1 restores (0, 0.7).
        SetFacedDisplacement(new Vector2(8f, -4f));
        Renderer = new AnimationModifierTracker(GetSpriteId() + 16);
        Combatant strike = new Combatant();
        strike.Id = 12;
        strike.Energy = 6;
        strike.Cooldown = 6;
        Room = strike;
        while (true) {
            while (IsLocked())
                yield return 0;
            if (!ActionTaken && Input.IsTriggered(Buttons.Jump) && HasNearbyTarget()) {
                AddCoroutine(CreateJumpStrike());
                ActionTaken = true;
                yield break;
            }
            if (Renderer.IsFinished()) {
                JumpHoldFrames = 0;
                AddCoroutine(Airborne());
                yield break;
            }
            if (Renderer.FrameIndex() == 1 && Renderer.FrameTick() == 0) {
                HurtBoxes = null;
                Momentum = new Vector2(0f, 0.7f);
            }
            // TryLand runs before IsGrounded(), so the grounded check sees the result of this
            // tick's landing.
            TryLand();
            if (IsGrounded()) {
                AddCoroutine(Idle());
                yield break;
            }
            yield return 0;
        }
    }

    private IEnumerable<int> MobilityDashRoutine() {
        // The dash uses a shorter 16-tall body box.
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -16, 14, 16) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        Displacement = Vector2.Zero;
        Momentum = Vector2.Zero;
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left))
            SetFacingRight(Input.IsHeld(Buttons.Right));
        Renderer = new AnimationModifierTracker(GetSpriteId() + 17);
        while (true) {
            while (IsLocked())
                yield return 0;
            // A jump can cancel the dash only from frame 2, after the burst has started.
            if (!ActionTaken && Renderer.FrameIndex() >= 2 && Input.IsTriggered(Buttons.Jump)) {
                AddCoroutine(Jump());
                ActionTaken = true;
                yield break;
            }
            if (Renderer.IsFinished()) {
                AddCoroutine(Idle());
                yield break;
            }
            // Speed decays by 0.9 per tick through frame 2, then by 0.75. For example 10, 9, 8.1
            // early, and 8.1 then 6.08 once frame 3 is reached.
            if (Renderer.FrameIndex() < 3) {
                FlashTimer = 1;
                Displacement.X *= 0.9f;
            }
            else {
                Displacement.X *= 0.75f;
            }
            // The burst of 10 toward facing is applied only when frame 1 begins. Frame 0 stays
            // still because velocity was zeroed on entry.
            if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 1)
                SetFacedDisplacement(new Vector2(10f, 0f));
            BeginPhysics();
            yield return 0;
        }
    }

    private IEnumerable<int> UltimateChargeRoutine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left))
            SetFacingRight(Input.IsHeld(Buttons.Right));
        Renderer = new AnimationModifierTracker(GetSpriteId() + 19);
        // charge counts unlocked ticks after the charge animation has finished, so the animation
        // time itself is not counted.
        int charge = 0;
        while (true) {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished()) {
                charge++;
                // The two sounds play as charge crosses into each higher level. A charge of 31 is
                // the first count that gives Level 2, and 91 the first that gives Level 3.
                if (charge == 31)
                    ContentHolder.GetAudio().play_se(ResourceLookup.Get(-1626430087), ResourceLookup.Get(-1626430036));
                else if (charge == 91)
                    ContentHolder.GetAudio().play_se(ResourceLookup.Get(-1626430087), ResourceLookup.Get(-1626430046));
                // Releasing the button picks the level from charge. At 20 it gives Level 1, at 45
                // Level 2, and at 95 Level 3. Before the animation finishes, a release is not
                // checked.
                if (!Input.IsHeld(Buttons.Ult)) {
                    if (charge > 90)
                        AddCoroutine(CreateUltimateLevel3());
                    else if (charge > 30)
                        AddCoroutine(CreateUltimateLevel2());
                    else
                        AddCoroutine(CreateUltimateLevel1());
                    ActionTaken = true;
                    yield break;
                }
            }
            // From frame 1, a jump can cancel the charge at any time, with no level fired.
            if (!ActionTaken && Renderer.FrameIndex() >= 1 && Input.IsTriggered(Buttons.Jump)) {
                AddCoroutine(Jump());
                ActionTaken = true;
                yield break;
            }
            Displacement.X *= Friction();
            BeginPhysics();
            yield return 0;
        }
    }

    private IEnumerable<int> AirMobilityRoutine() {
        // This body box is 17 tall with its top at y -18, so it stops one unit above the origin.
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -18, 14, 17) };
        HurtBoxes = null;
        HitBoxes = BodyBoxes;
        Displacement = Vector2.Zero;
        Momentum = Vector2.Zero;
        if (Input.IsHeld(Buttons.Right) || Input.IsHeld(Buttons.Left))
            SetFacingRight(Input.IsHeld(Buttons.Right));
        Renderer = new AnimationModifierTracker(GetSpriteId() + 18);
        while (true) {
            while (IsLocked())
                yield return 0;
            if (!ActionTaken && Input.IsTriggered(Buttons.Jump) && HasNearbyTarget()) {
                AddCoroutine(CreateJumpStrike());
                ActionTaken = true;
                yield break;
            }
            if (Renderer.IsFinished()) {
                JumpHoldFrames = 0;
                AddCoroutine(Airborne());
                yield break;
            }
            // From frame 1 speed decays by 0.9 per tick. In frame 0 there is no decay because
            // velocity is zero.
            if (Renderer.FrameIndex() >= 1)
                Displacement.X *= 0.9f;
            if (Renderer.FrameIndex() < 2)
                FlashTimer = 1;
            // Frame 1 gives a burst of 10 toward facing. Frame 2 restores Momentum (0, 0.7). Until
            // then Momentum is zero from entry, so the dash holds altitude.
            if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 1)
                SetFacedDisplacement(new Vector2(10f, 0f));
            else if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 2)
                Momentum = new Vector2(0f, 0.7f);
            TryLand();
            yield return 0;
        }
    }

    private IEnumerable<int> UltimateLevel1Routine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = new Rectangle[] {
            new Rectangle(4, -17, 10, 17),
            new Rectangle(8, -27, 12, 19) };
        HitBoxes = BodyBoxes;
        // Level 1 puts its Id 16 strike in Room at once. The forward rectangles last only until
        // frame 1 begins.
        Combatant strike = new Combatant();
        strike.Id = 16;
        strike.Energy = 2;
        strike.Cooldown = 2;
        Room = strike;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 20);
        while (true) {
            while (IsLocked())
                yield return 0;
            if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 1)
                HurtBoxes = null;
            // Jump cancels at any point, without the nearby-target condition the air routines
            // require.
            if (!ActionTaken && Input.IsTriggered(Buttons.Jump)) {
                AddCoroutine(Jump());
                ActionTaken = true;
                yield break;
            }
            if (Renderer.IsFinished()) {
                AddCoroutine(Idle());
                yield break;
            }
            Displacement.X *= Friction();
            BeginPhysics();
            yield return 0;
        }
    }

    private IEnumerable<int> UltimateLevel2Routine() {
        BodyBoxes = new Rectangle[] { new Rectangle(-6, -19, 14, 19) };
        HurtBoxes = new Rectangle[] {
            new Rectangle(4, -17, 10, 17),
            new Rectangle(8, -27, 12, 19) };
        HitBoxes = BodyBoxes;
        // Unlike Level 3, Room keeps this single Id 36 strike for the whole move, with no
        // contact-based follow-up.
        Combatant strike = new Combatant();
        strike.Id = 36;
        strike.Energy = 2;
        strike.Cooldown = 2;
        Room = strike;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 21);
        while (true) {
            while (IsLocked())
                yield return 0;
            if (Renderer.FrameTick() == 0) {
                switch (Renderer.FrameIndex()) {
                    case 1:
                        // Frame 1 gives the same upward leap as Level 3, (3, -10), but Momentum is
                        // (0, 0.7) instead of 0.6.
                        SetFacedDisplacement(new Vector2(3f, -10f));
                        Momentum = new Vector2(0f, 0.7f);
                        BodyBoxes = new Rectangle[] { new Rectangle(-6, -22, 14, 22) };
                        HurtBoxes = new Rectangle[] { new Rectangle(0, -29, 13, 29) };
                        break;
                    case 2:
                        HurtBoxes = null;
                        break;
                }
            }
            if (!ActionTaken && Input.IsTriggered(Buttons.Jump) && HasNearbyTarget()) {
                AddCoroutine(CreateJumpStrike());
                ActionTaken = true;
                yield break;
            }
            if (Renderer.IsFinished()) {
                AddCoroutine(Airborne());
                JumpHoldFrames = 0;
                yield break;
            }
            // Only frame 0 uses grounded friction and physics. Later frames rely on the leap
            // velocity, with TryLand checking for ground.
            if (Renderer.FrameIndex() < 1) {
                Displacement.X *= Friction();
                BeginPhysics();
            }
            else {
                TryLand();
            }
            yield return 0;
        }
    }
}
