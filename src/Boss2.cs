/*
 * Runs one boss actor as a chain of coroutines: each routine is an iterator that resets the
 * collision boxes, picks a sprite animation offset from GetSpriteId(), and then does one tick of
 * work per yield. AttackChoiceRoutine is the hub. Each tick it rolls weighted random chances from
 * Aggression, the target flags and the cooldowns, then schedules one routine with AddCoroutine.
 * Intro, TurnAround and Slam hand control back to AttackChoiceRoutine. Swoop, Charge and Volley
 * end in ChaseRoutine toward RestY. Dash, Retreat and Chase simply end. Every loop stalls while
 * IsLocked() is true, and all routines share Position, Displacement, Renderer and the box arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using YetiLibrary;

internal sealed partial class Boss2 : Actor
{
    /// <summary>
    /// The idle hub. Options are tested in order and the first successful roll wins. Because of
    /// short-circuiting, a later Rng.Next call only happens when every earlier check failed.
    /// Choosing an option breaks the loop, which also reaches the Pressure reset below.
    /// </summary>
    private IEnumerable<int> AttackChoiceRoutine()
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        Shifted = false;
        // Every option requires ElapsedTicks > delay. Pressure 10 gives a delay of 10 ticks, and
        // Pressure 28 or more hits the floor of 1.
        int delay = Math.Max(1, 15 - Pressure / 2);
        // Captured once on entry. The chase option below only becomes possible if the routine
        // started while ChargeCooldown was still positive and it has since read zero.
        bool was_charged = ChargeCooldown > 0;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 1);

        while (true)
        {
            // The volley cooldown counts down here, once per pass of the outer loop, before the
            // lock wait.
            if (VolleyCooldown > 0)
                VolleyCooldown--;
            // Scales the weighted rolls. Right after a volley (cooldown 300) rate is 3, so a
            // 1-in-90 roll becomes 1 in 270; at cooldown 0 it is back to 1.
            float rate = 1f + VolleyCooldown / 150f;

            while (IsLocked())
                yield return 0;

            // Passive mode only turns, dashes at speed 3 or retreats; the slam, swoop, charge,
            // volley and chase options are reserved for nonzero Aggression.
            if (Aggression == 0)
            {
                // At rate 1 this turns with a 1-in-50 chance per tick while the target is behind;
                // at rate 3 the chance falls to 1 in 150.
                if (TargetBehind > 0 && ElapsedTicks > delay && Rng.Next((int)(50f * rate)) == 0)
                {
                    AddCoroutine(TurnAroundRoutine());
                    break;
                }
                if (TargetAhead > 0 && ElapsedTicks > delay && Rng.Next(50) == 0)
                {
                    AddCoroutine(DashRoutine(3f));
                    break;
                }
                if (TargetAhead > 0 && ElapsedTicks > delay && Rng.Next(450) == 0)
                {
                    AddCoroutine(RetreatRoutine());
                    break;
                }
            }
            else
            {
                // Aggressive turning is much quicker: 1 in 4 per tick at rate 1, 1 in 12 at rate
                // 3.
                if (TargetBehind > 0 && ElapsedTicks > delay && Rng.Next((int)(4f * rate)) == 0)
                {
                    AddCoroutine(TurnAroundRoutine());
                    break;
                }
                if (TargetNear > 0 && ElapsedTicks > delay && Rng.Next((int)(90f * rate)) == 0)
                {
                    AddCoroutine(SlamRoutine());
                    break;
                }
                // The swoop target is the first FighterBase in EntityList; First throws if the
                // list holds none.
                if (ElapsedTicks > delay && Rng.Next((int)(90f * rate)) == 0)
                {
                    FighterBase fighter = Entity.EntityList.First(entity => entity is FighterBase) as FighterBase;
                    AddCoroutine(SwoopRoutine(fighter));
                    break;
                }
                // Charge and volley both require ChargeCooldown to be zero. ChargeRoutine sets it
                // to 300 when it ends.
                if (ChargeCooldown == 0 && ElapsedTicks > delay && Rng.Next((int)(180f * rate)) == 0)
                {
                    FighterBase fighter = Entity.EntityList.First(entity => entity is FighterBase) as FighterBase;
                    AddCoroutine(ChargeRoutine(fighter));
                    break;
                }
                if (ChargeCooldown == 0 && ElapsedTicks > delay && Rng.Next((int)(120f * rate)) == 0)
                {
                    FighterBase fighter = Entity.EntityList.First(entity => entity is FighterBase) as FighterBase;
                    AddCoroutine(VolleyRoutine(fighter));
                    break;
                }
                if (TargetAhead > 0 && ElapsedTicks > delay && Rng.Next(300) == 0)
                {
                    AddCoroutine(DashRoutine(1.5f));
                    break;
                }
                if (TargetAhead > 0 && ElapsedTicks > delay && Rng.Next(600) == 0)
                {
                    AddCoroutine(RetreatRoutine());
                    break;
                }
                // Returns to a random X within 60 units either side of the current position, at
                // the current RestY.
                if (was_charged && ChargeCooldown == 0 && ElapsedTicks > delay && Rng.Next(120) == 0)
                {
                    AddCoroutine(ChaseRoutine(new Vector2(Rng.Next(-60, 61) + Position.X, RestY)));
                    break;
                }
            }

            // Glide with drag while idle: a speed of 4 becomes 3.2, then 2.56, and so on.
            // ZeroNegligibleVectors runs before the move.
            Displacement *= 0.8f;
            ZeroNegligibleVectors();
            Position += Displacement;
            yield return 0;
        }
        // Only reached after an option has been chosen, so Pressure clears each time the boss
        // commits to a routine.
        Pressure = 0;
    }

    /// <summary>
    /// Plays animation offset 2 through once, then starts the decision loop.
    /// </summary>
    private IEnumerable<int> IntroRoutine()
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 2);

        while (true)
        {
            while (IsLocked())
                yield return 0;

            // No movement happens here; the routine only waits for the animation to finish.
            if (Renderer.IsFinished())
            {
                AddCoroutine(AttackChoiceRoutine());
                yield break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Has no exit: the boss stays in the defeat animation, offset 6, for as long as this coroutine
    /// runs.
    /// </summary>
    private IEnumerable<int> DefeatRoutine()
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 6);

        while (true)
        {
            while (IsLocked())
                yield return 0;

            yield return 0;
        }
    }

    /// <summary>
    /// Moves at a constant horizontal speed in the facing direction with no drag. For example,
    /// speed 3 while facing left gives (-3, 0) every tick.
    /// </summary>
    private IEnumerable<int> DashRoutine(float speed)
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        Displacement = new Vector2((IsFacingRight() ? 1 : -1) * speed, 0f);
        Renderer = new AnimationModifierTracker(GetSpriteId() + 3);

        while (true)
        {
            while (IsLocked())
                yield return 0;

            // When passive with the target ahead, the dash never stops. In any other state it ends
            // with a 1-in-60 chance per tick.
            if (!(TargetAhead != 0 && Aggression <= 0) && Rng.Next(60) == 0)
                yield break;

            Position += Displacement;
            yield return 0;
        }
    }

    /// <summary>
    /// Flies toward a fixed point using the shared homing step, capped at 4 units per tick.
    /// </summary>
    private IEnumerable<int> ChaseRoutine(Vector2 destination)
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        // Animation 1 is used when the point is within 10 units horizontally. Otherwise 3 is used
        // when the point lies in the facing direction and 4 when it lies behind. For example,
        // facing right with the destination to the left gives true XOR true, which is false, so 4.
        int animation = Math.Abs(destination.X - Position.X) < 10f ? 1 :
            ((destination.X < Position.X) ^ IsFacingRight()) ? 3 : 4;
        Renderer = new AnimationModifierTracker(GetSpriteId() + animation);

        while (true)
        {
            while (IsLocked())
                yield return 0;

            // Arrival means the remaining distance is under four ticks of the current speed;
            // squares are compared, hence 4 × 4. At speed 2 the routine ends within 8 units.
            if ((destination - Position).LengthSquared() < Displacement.LengthSquared() * 4f * 4f)
                yield break;

            // Homing step: add a pull of 0.15 toward the destination, then keep only the velocity
            // component along that line. If the velocity is (2, 0) and the direction is (0, 1),
            // the sum is (2, 0.15) and only a speed of 0.15 straight down survives.
            Vector2 direction = destination - Position;
            direction.Normalize();
            Displacement += direction * 0.15f;
            float target_angle = (float)Math.Atan2(direction.Y, direction.X);
            float move_angle = (float)Math.Atan2(Displacement.Y, Displacement.X);
            float speed = (float)Math.Abs(Displacement.Length() * Math.Cos(target_angle - move_angle));
            bool forward = Additional_Math.angle_within_quarter(target_angle, move_angle);
            // The sign of that component comes from angle_within_quarter: the velocity points
            // toward the target when it returns true and directly away otherwise.
            Displacement = Additional_Math.from_polar(forward ? target_angle : target_angle + MathHelper.Pi, speed);
            // 16 is 4 squared, so the speed is capped at 4 units per tick.
            if (Displacement.LengthSquared() > 16f)
            {
                Displacement.Normalize();
                Displacement *= 4f;
            }
            Position += Displacement;
            yield return 0;
        }
    }

    /// <summary>
    /// Backs away horizontally using animation offset 4, with no drag.
    /// </summary>
    private IEnumerable<int> RetreatRoutine()
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        FighterBase target = Entity.EntityList.First(entity => entity is FighterBase) as FighterBase;
        // The step is opposite the facing direction: 1.5 when the first FighterBase lies on the
        // facing side, 3 when it is behind. Facing right with the target to the right gives (-1.5,
        // 0).
        Displacement = new Vector2((IsFacingRight() ? 1 : -1) *
            -((target.GetRoundedPosition().X > Position.X) == IsFacingRight() ? 1.5f : 3f), 0f);
        Renderer = new AnimationModifierTracker(GetSpriteId() + 4);

        while (true)
        {
            while (IsLocked())
                yield return 0;

            // Lasts at least 31 ticks, then ends with a 1-in-60 chance per tick. When passive with
            // no target ahead, the exit is also held back until tick 91.
            if (ElapsedTicks > 30 &&
                    !(TargetAhead <= 0 && Aggression <= 0 && ElapsedTicks <= 90) &&
                    Rng.Next(60) == 0)
                yield break;

            Position += Displacement;
            yield return 0;
        }
    }

    /// <summary>
    /// Plays turn animation offset 5 while drifting with drag, then returns to the decision loop.
    /// </summary>
    private IEnumerable<int> TurnAroundRoutine()
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 5);

        while (true)
        {
            while (IsLocked())
                yield return 0;

            // The facing flips only on the first tick of frame 1, so a full play of the animation
            // flips it exactly once.
            if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 1)
                SetFacingRight(!IsFacingRight());

            if (Renderer.IsFinished())
            {
                AddCoroutine(AttackChoiceRoutine());
                yield break;
            }

            Displacement *= 0.8f;
            ZeroNegligibleVectors();
            Position += Displacement;
            yield return 0;
        }
    }

    /// <summary>
    /// Has three phases: fly level with the target, wind up while holding that distance, then
    /// strike. The approach point is 176 units from the target on the side opposite the facing
    /// direction, offset by 27 in Y. If the target ever crosses to the other side, control passes
    /// to SwoopTurnRoutine and this routine stops.
    /// </summary>
    private IEnumerable<int> SwoopRoutine(FighterBase target)
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        int range = 176;
        Vector2 destination = target.GetRoundedPosition() + new Vector2((IsFacingRight() ? -1 : 1) * range, 27f);
        bool turned = false;
        int animation = Math.Abs(destination.X - Position.X) < 10f ? 1 :
            ((destination.X < Position.X) ^ IsFacingRight()) ? 3 : 4;
        Renderer = new AnimationModifierTracker(GetSpriteId() + animation);

        // Fly to a point level with the target
        while (true)
        {
            while (IsLocked())
                yield return 0;

            // The target is no longer on the side the boss faces, so the turning variant takes
            // over.
            if ((target.GetRoundedPosition().X > Position.X) != IsFacingRight())
            {
                AddCoroutine(SwoopTurnRoutine(target));
                turned = true;
                break;
            }

            destination = target.GetRoundedPosition() + new Vector2((IsFacingRight() ? -1 : 1) * range, 27f);
            // Predicts four ticks ahead. With Y at 100, the destination at 130 and Displacement.Y
            // at 8, the prediction is 132 > 130, so the height counts as reached.
            bool height_reached = destination.Y > Position.Y ?
                Position.Y + Displacement.Y * 4f > destination.Y :
                Position.Y + Displacement.Y * 4f < destination.Y;
            // The flight ends once the horizontal gap to the target is under 180 and the height is
            // reached.
            if (Math.Abs((target.GetRoundedPosition() - Position).X) < range + 4 && height_reached)
                break;

            Vector2 direction = destination - Position;
            direction.Normalize();
            Displacement += direction * 0.15f;
            float target_angle = (float)Math.Atan2(direction.Y, direction.X);
            float move_angle = (float)Math.Atan2(Displacement.Y, Displacement.X);
            float speed = (float)Math.Abs(Displacement.Length() * Math.Cos(target_angle - move_angle));
            bool forward = Additional_Math.angle_within_quarter(target_angle, move_angle);
            Displacement = Additional_Math.from_polar(forward ? target_angle : target_angle + MathHelper.Pi, speed);
            // 36 is 6 squared, so the flight speed is capped at 6.
            if (Displacement.LengthSquared() > 36f)
            {
                Displacement.Normalize();
                Displacement *= 6f;
            }
            Position += Displacement;
            // The forward or backward flight animation is only rechosen when more than 10 units
            // remain horizontally; otherwise the current one stays.
            if (Math.Abs(destination.X - Position.X) >= 10f)
            {
                animation = ((destination.X < Position.X) ^ IsFacingRight()) ? 3 : 4;
                Renderer = new AnimationModifierTracker(GetSpriteId() + animation);
            }
            yield return 0;
        }
        // SwoopTurnRoutine now owns the boss, so this routine stops.
        if (turned)
            yield break;

        // Wind up while keeping the distance
        range = (int)Math.Abs(Position.X - target.GetRoundedPosition().X);
        Renderer = new AnimationModifierTracker(GetSpriteId() + 11);
        while (true)
        {
            while (IsLocked())
                yield return 0;

            if ((target.GetRoundedPosition().X > Position.X) != IsFacingRight())
            {
                AddCoroutine(SwoopTurnRoutine(target));
                turned = true;
                break;
            }

            destination = target.GetRoundedPosition() + new Vector2((IsFacingRight() ? -1 : 1) * range, 27f);
            if (Renderer.IsFinished())
                break;

            // Closes a fifth of the remaining gap each tick: 20 units away gives a step of 4.
            Displacement = (destination - Position) / 5f;
            Position += Displacement;
            yield return 0;
        }
        if (turned)
            yield break;

        // Strike
        Renderer = new AnimationModifierTracker(GetSpriteId() + 12);
        while (true)
        {
            while (IsLocked())
                yield return 0;

            if (Renderer.IsFinished())
            {
                // After the strike, the boss flies straight back to RestY at its current X.
                AddCoroutine(ChaseRoutine(new Vector2(Position.X, RestY)));
                yield break;
            }

            // Box changes fire only on the first tick of a frame. The strike lands twice: frames 4
            // and 8 widen the body and lunge 11 units per tick, frames 5 and 9 open the hurt box
            // and set Room, frames 6 and 10 close it, and frame 14 restores the normal boxes.
            if (Renderer.FrameTick() == 0)
            {
                switch (Renderer.FrameIndex())
                {
                    case 4:
                    case 8:
                        BodyBoxes = new Rectangle[] { new Rectangle(-60, -74, 121, 41) };
                        HitBoxes = new Rectangle[] { new Rectangle(-39, -61, 77, 26) };
                        Displacement = new Vector2((IsFacingRight() ? 1 : -1) * 11, 0f);
                        break;
                    case 5:
                    case 9:
                        HurtBoxes = new Rectangle[] { new Rectangle(21, -59, 165, 24) };
                        Room = new Combatant
                        {
                            Id = 40,
                            Position = new Vector2(2.5f, 0f),
                            Origin = new Vector2(3f, -1f),
                            Offset = new Vector2(0f, 0.7f),
                            Energy = 4,
                            Cooldown = 4,
                            Priority = 15,
                            Animation = EffectKind.Impact
                        };
                        break;
                    case 6:
                    case 10:
                        HurtBoxes = null;
                        break;
                    case 14:
                        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
                        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
                        break;
                }
            }

            // Drag is stronger before the lunge. An 11-unit lunge at 0.92 falls to about 4.8 after
            // 10 ticks.
            if (Renderer.FrameIndex() < 4)
                Displacement *= 0.85f;
            else
                Displacement *= 0.92f;
            ZeroNegligibleVectors();
            Position += Displacement;
            yield return 0;
        }
    }

    /// <summary>
    /// Plays turn animation offset 5 while homing, then restarts SwoopRoutine with the same target.
    /// </summary>
    private IEnumerable<int> SwoopTurnRoutine(FighterBase target)
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        int range = 176;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 5);

        while (true)
        {
            while (IsLocked())
                yield return 0;

            // Flips once, on the first tick of frame 1, as in TurnAroundRoutine.
            if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 1)
                SetFacingRight(!IsFacingRight());

            if (Renderer.IsFinished())
            {
                AddCoroutine(SwoopRoutine(target));
                yield break;
            }

            // Before frame 1 the facing has not flipped yet, so the XOR picks the side that
            // matches the facing after the flip. The destination therefore stays on the same side
            // of the target across the flip, and matches the one SwoopRoutine computes next.
            Vector2 destination = target.GetRoundedPosition() +
                new Vector2(((IsFacingRight() ^ (Renderer.FrameIndex() < 1)) ? -1 : 1) * range, 27f);
            Vector2 direction = destination - Position;
            direction.Normalize();
            Displacement += direction * 0.15f;
            float target_angle = (float)Math.Atan2(direction.Y, direction.X);
            float move_angle = (float)Math.Atan2(Displacement.Y, Displacement.X);
            float speed = (float)Math.Abs(Displacement.Length() * Math.Cos(target_angle - move_angle));
            bool forward = Additional_Math.angle_within_quarter(target_angle, move_angle);
            Displacement = Additional_Math.from_polar(forward ? target_angle : target_angle + MathHelper.Pi, speed);
            // Capped at 6 units per tick, the same as the swoop approach.
            if (Displacement.LengthSquared() > 36f)
            {
                Displacement.Normalize();
                Displacement *= 6f;
            }
            Position += Displacement;
            yield return 0;
        }
    }

    /// <summary>
    /// Strikes in place with animation offset 13 and steers nothing; the only movement is the
    /// frame-6 jump.
    /// </summary>
    private IEnumerable<int> SlamRoutine()
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 13);

        while (true)
        {
            while (IsLocked())
                yield return 0;

            if (Renderer.IsFinished())
            {
                AddCoroutine(AttackChoiceRoutine());
                yield break;
            }

            // Frame 3 opens a tall hurt box and sets Room, frame 4 shrinks the hurt box, and frame
            // 5 clears it.
            if (Renderer.FrameTick() == 0)
            {
                switch (Renderer.FrameIndex())
                {
                    case 3:
                        HurtBoxes = new Rectangle[] { new Rectangle(0, -147, 119, 147) };
                        Room = new Combatant
                        {
                            Id = 60,
                            Position = new Vector2(2.5f, 0f),
                            Origin = new Vector2(3f, -1f),
                            Offset = new Vector2(0f, 0.7f),
                            Energy = 4,
                            Cooldown = 4,
                            Priority = 15,
                            Animation = EffectKind.Impact
                        };
                        break;
                    case 4:
                        HurtBoxes = new Rectangle[] { new Rectangle(0, -100, 119, 53) };
                        break;
                    case 5:
                        HurtBoxes = null;
                        break;
                    case 6:
                        // Jumps Position 128 units in the facing direction. Shifted stays true
                        // while frames 6 to 9 step the body box from -143 toward -53, with no
                        // HitBoxes meanwhile.
                        Shifted = true;
                        Position.X += (IsFacingRight() ? 1 : -1) * 128;
                        BodyBoxes = new Rectangle[] { new Rectangle(-143, -105, 54, 100) };
                        HitBoxes = null;
                        break;
                    case 7:
                        BodyBoxes = new Rectangle[] { new Rectangle(-126, -105, 54, 100) };
                        break;
                    case 8:
                        BodyBoxes = new Rectangle[] { new Rectangle(-93, -105, 54, 100) };
                        break;
                    case 9:
                        BodyBoxes = new Rectangle[] { new Rectangle(-53, -105, 54, 100) };
                        break;
                    // Ends with the body and hit boxes both 18 units left of the usual -25 and
                    // -11, and Shifted cleared. AttackChoiceRoutine resets both when it starts.
                    case 10:
                        BodyBoxes = new Rectangle[] { new Rectangle(-43, -105, 54, 100) };
                        HitBoxes = new Rectangle[] { new Rectangle(-29, -84, 28, 63) };
                        Shifted = false;
                        break;
                }
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Has three phases against one target: approach, wind up, strike. The aim point is 9 units
    /// behind the target relative to the boss's facing and 10 lower in Y, and speed is capped at 5.
    /// </summary>
    private IEnumerable<int> ChargeRoutine(FighterBase target)
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
        HurtBoxes = null;
        Vector2 destination = target.GetRoundedPosition() + new Vector2((IsFacingRight() ? 1 : -1) * -9, 10f);
        int animation = Math.Abs(destination.X - Position.X) < 10f ? 1 :
            ((destination.X < Position.X) ^ IsFacingRight()) ? 3 : 4;
        Renderer = new AnimationModifierTracker(GetSpriteId() + animation);

        // Close in on the target
        while (true)
        {
            while (IsLocked())
                yield return 0;

            destination = target.GetRoundedPosition() + new Vector2((IsFacingRight() ? 1 : -1) * -9, 10f);
            // The approach ends when the current animation reaches frame 1 or the aim point is
            // within 64 units (4096 is 64 squared).
            if (Renderer.FrameIndex() == 1 || Math.Abs((destination - Position).LengthSquared()) < 4096f)
                break;

            Vector2 direction = destination - Position;
            direction.Normalize();
            Displacement += direction * 0.15f;
            float target_angle = (float)Math.Atan2(direction.Y, direction.X);
            float move_angle = (float)Math.Atan2(Displacement.Y, Displacement.X);
            float speed = (float)Math.Abs(Displacement.Length() * Math.Cos(target_angle - move_angle));
            bool forward = Additional_Math.angle_within_quarter(target_angle, move_angle);
            Displacement = Additional_Math.from_polar(forward ? target_angle : target_angle + MathHelper.Pi, speed);
            if (Displacement.LengthSquared() > 25f)
            {
                Displacement.Normalize();
                Displacement *= 5f;
            }
            Position += Displacement;
            if (Math.Abs(destination.X - Position.X) >= 10f)
            {
                animation = ((destination.X < Position.X) ^ IsFacingRight()) ? 3 : 4;
                Renderer = new AnimationModifierTracker(GetSpriteId() + animation);
            }
            yield return 0;
        }

        // Wind up while homing in
        Renderer = new AnimationModifierTracker(GetSpriteId() + 17);
        while (true)
        {
            while (IsLocked())
                yield return 0;

            destination = target.GetRoundedPosition() + new Vector2((IsFacingRight() ? 1 : -1) * -9, 10f);
            if (Renderer.FrameIndex() == 1 || Math.Abs((destination - Position).LengthSquared()) < 576f)
                break;

            Vector2 direction = destination - Position;
            direction.Normalize();
            Displacement += direction * 0.15f;
            float target_angle = (float)Math.Atan2(direction.Y, direction.X);
            float move_angle = (float)Math.Atan2(Displacement.Y, Displacement.X);
            float speed = (float)Math.Abs(Displacement.Length() * Math.Cos(target_angle - move_angle));
            bool forward = Additional_Math.angle_within_quarter(target_angle, move_angle);
            Displacement = Additional_Math.from_polar(forward ? target_angle : target_angle + MathHelper.Pi, speed);
            if (Displacement.LengthSquared() > 25f)
            {
                Displacement.Normalize();
                Displacement *= 5f;
            }
            Position += Displacement;
            yield return 0;
        }

        // Strike
        while (true)
        {
            while (IsLocked())
                yield return 0;

            if (Renderer.IsFinished())
            {
                // Starts the 300-tick charge cooldown that gates the charge and volley options,
                // and moves the rest height to -10 before flying back to it.
                ChargeCooldown = 300;
                RestY = -10;
                AddCoroutine(ChaseRoutine(new Vector2(Position.X, RestY)));
                yield break;
            }

            if (Renderer.FrameTick() == 0)
            {
                // Frame 4 opens two overlapping hurt boxes and sets a Room with knockback (6, -3)
                // and a launch effect. Frame 13 closes them and frame 20 restores the normal
                // boxes.
                switch (Renderer.FrameIndex())
                {
                    case 4:
                        HurtBoxes = new Rectangle[]
                        {
                            new Rectangle(-68, -118, 154, 110),
                            new Rectangle(-46, -140, 110, 154)
                        };
                        Room = new Combatant
                        {
                            Id = 0,
                            Position = new Vector2(2.5f, 0f),
                            Origin = new Vector2(3f, -1f),
                            Knockback = new Vector2(6f, -3f),
                            Offset = new Vector2(0f, 0.7f),
                            Energy = 4,
                            Cooldown = 4,
                            Priority = 15,
                            Animation = EffectKind.Impact,
                            Hitbox = HitEffect.Launch
                        };
                        break;
                    case 13:
                        HurtBoxes = null;
                        break;
                    case 20:
                        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
                        HitBoxes = new Rectangle[] { new Rectangle(-11, -84, 28, 63) };
                        break;
                }
            }

            // The strike drifts with drag 0.85 per tick.
            Displacement *= 0.85f;
            ZeroNegligibleVectors();
            Position += Displacement;
            yield return 0;
        }
    }

    /// <summary>
    /// Fires up to three BossAttacks2 projectiles while hovering at an offset from the target, with
    /// no HitBoxes. It then plays recovery animation 15 and flies back to RestY. The routine stops
    /// early if the last projectile still reports IsRoomPopulated at frame 10 or 16.
    /// </summary>
    private IEnumerable<int> VolleyRoutine(FighterBase target)
    {
        BodyBoxes = new Rectangle[] { new Rectangle(-25, -105, 54, 100) };
        HitBoxes = null;
        HurtBoxes = null;
        // The first hover point is 136 units behind the boss's facing side of the target and 76 up
        // in Y.
        Vector2 offset = new Vector2((IsFacingRight() ? 1 : -1) * -136, -76f);
        Vector2 destination = target.GetRoundedPosition() + offset;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 14);
        bool following = true;
        BossAttacks2 projectile = null;

        while (true)
        {
            while (IsLocked())
                yield return 0;

            if (Renderer.IsFinished())
                break;

            bool holding = false;
            if (Renderer.FrameTick() == 0)
            {
                switch (Renderer.FrameIndex())
                {
                    // Frames 7, 13 and 19 stop the follow, so the boss drifts with drag while it
                    // shoots.
                    case 7:
                    case 13:
                    case 19:
                        following = false;
                        break;
                    case 8:
                        // Shoots at π/4 when facing right and 3π/4 otherwise, mirroring the angle
                        // across the vertical.
                        projectile = BossAttacks2.Create(
                            Position + new Vector2((IsFacingRight() ? 1 : -1) * 56, -23f),
                            IsFacingRight() ? 0.7853982f : 2.3561945f,
                            IsFacingRight());
                        Entity.EntitySet.Add(projectile);
                        break;
                    // If the previous projectile is still populated, holding is set and the main
                    // loop breaks into recovery. Otherwise the follow resumes with a new hover
                    // offset.
                    case 10:
                        if (projectile != null && projectile.IsRoomPopulated())
                        {
                            holding = true;
                            break;
                        }
                        following = true;
                        offset = new Vector2((IsFacingRight() ? 1 : -1) * -80, -78f);
                        break;
                    case 14:
                        projectile = BossAttacks2.Create(
                            Position + new Vector2((IsFacingRight() ? 1 : -1) * 40, -14f),
                            (float)Math.Atan2(75d, (IsFacingRight() ? 1 : -1) * 40),
                            IsFacingRight());
                        Entity.EntitySet.Add(projectile);
                        break;
                    case 16:
                        if (projectile != null && projectile.IsRoomPopulated())
                        {
                            holding = true;
                            break;
                        }
                        following = true;
                        offset = new Vector2((IsFacingRight() ? 1 : -1) * -240, -1f);
                        break;
                    case 20:
                        projectile = BossAttacks2.Create(
                            Position + new Vector2((IsFacingRight() ? 1 : -1) * 81, -57f),
                            (float)Math.Atan2(20d, (IsFacingRight() ? 1 : -1) * 80),
                            IsFacingRight());
                        Entity.EntitySet.Add(projectile);
                        break;
                }
            }
            if (holding)
                break;

            destination = target.GetRoundedPosition() + offset;
            if (following)
            {
                // Beyond 24 units the boss homes with a stronger 0.375 pull and an 8-unit speed
                // cap. Closer in, it closes a fifth of the gap each tick.
                if ((destination - GetRoundedPosition()).LengthSquared() > 576f)
                {
                    Vector2 direction = destination - Position;
                    direction.Normalize();
                    Displacement += direction * 0.375f;
                    float target_angle = (float)Math.Atan2(direction.Y, direction.X);
                    float move_angle = (float)Math.Atan2(Displacement.Y, Displacement.X);
                    float speed = (float)Math.Abs(Displacement.Length() * Math.Cos(target_angle - move_angle));
                    bool forward = Additional_Math.angle_within_quarter(target_angle, move_angle);
                    Displacement = Additional_Math.from_polar(forward ? target_angle : target_angle + MathHelper.Pi, speed);
                    if (Displacement.LengthSquared() > 64f)
                    {
                        Displacement.Normalize();
                        Displacement *= 8f;
                    }
                }
                else
                {
                    Displacement = (destination - Position) / 5f;
                }
            }
            else
            {
                Displacement *= 0.85f;
            }
            ZeroNegligibleVectors();
            Position += Displacement;
            yield return 0;
        }

        // The recovery plays after all three shots or after an early stop, then hands off to
        // ChaseRoutine.
        Renderer = new AnimationModifierTracker(GetSpriteId() + 15);
        while (true)
        {
            while (IsLocked())
                yield return 0;

            if (Renderer.IsFinished())
            {
                AddCoroutine(ChaseRoutine(new Vector2(Position.X, RestY)));
                break;
            }

            Displacement *= 0.85f;
            ZeroNegligibleVectors();
            Position += Displacement;
            yield return 0;
        }
        // Reached only after the recovery loop breaks. The value 300 makes rate 3 in
        // AttackChoiceRoutine, and the rate then decays as the cooldown counts down there.
        VolleyCooldown = 300;
    }
}
