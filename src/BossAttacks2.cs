/*
 * Boss attack and movement behaviour, written as coroutines that yield 0 once per step and keep
 * their place between steps. Each routine builds a new AnimationModifierTracker from GetSpriteId
 * plus a fixed offset. It then reads the tracker's frame index and tick to switch HurtBoxes,
 * Shapes and Room at set moments, while Displacement and Position carry the motion. State is
 * shared through these fields, so whichever routine runs last decides what is left in them.
 * ChaseRoutine, DropRoutine and LaunchRoutine end by queuing a follow-up routine with
 * AddCoroutine, which chains the attacks.
 */
using System;
using System.Collections.Generic;
using FEXNA_Library;
using Microsoft.Xna.Framework;
using YetiLibrary;

sealed partial class BossAttacks2 : Entity
{
    public IEnumerable<int> SlamAttackRoutine(Entity target, int delay)
    {
        HurtBoxes = null;
        // This wait ignores IsLocked, so it always lasts exactly 60 + delay steps; with delay 30
        // that is 90 steps before the slam is placed.
        for (int i = 0; i < 60 + delay; i++)
        {
            yield return 0;
        }
        // Y is set to 0 rather than kept, and X comes from the target's previous position instead
        // of its rounded current one.
        Position = new Vector2(target.GetPreviousPosition().X, 0);
        Renderer = new AnimationModifierTracker(GetSpriteId() + 12);
        while (true)
        {
            // While locked, the routine yields without touching the animation checks or the hit
            // data, so the pattern stays frozen mid-attack.
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            // Checking FrameTick() == 0 makes the assignment happen once, on the first tick of
            // frame 4, rather than on every tick the frame is shown.
            if (Renderer.FrameIndex() == 4 && Renderer.FrameTick() == 0)
            {
                // A 30-wide column from 150 above the origin down to it, centred on X; it is
                // cleared again on entering frame 6.
                HurtBoxes = new Rectangle[] { new Rectangle(-15, -150, 30, 150) };
                Room = new Combatant()
                {
                    Id = 20,
                    Position = new Vector2(4, 0),
                    Origin = new Vector2(3, -4),
                    Offset = new Vector2(0, 0.7f),
                    Energy = 0,
                    Cooldown = 2,
                    Priority = 20,
                    Animation = EffectKind.Other
                };
            }
            else if (Renderer.FrameIndex() == 6 && Renderer.FrameTick() == 0)
                HurtBoxes = null;
            yield return 0;
        }
    }

    public IEnumerable<int> SweepAttackRoutine()
    {
        // The sweep starts already armed with a narrow 66-high box ahead of the origin, before the
        // first frame check runs.
        HurtBoxes = new Rectangle[] { new Rectangle(20, -66, 24, 66) };
        Renderer = new AnimationModifierTracker(GetSpriteId() + 15);
        Room = new Combatant()
        {
            Id = 20,
            Position = new Vector2(4, 0),
            Origin = new Vector2(3, -4),
            Offset = new Vector2(0, 0.7f),
            Energy = 0,
            Cooldown = 2,
            Priority = 20,
            Animation = EffectKind.Other
        };
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            // Only the first tick of each animation frame changes the boxes, so each case below
            // runs once per pass through that frame.
            if (Renderer.FrameTick() == 0)
            {
                switch (Renderer.FrameIndex())
                {
                    case 1:
                        HurtBoxes = new Rectangle[] { new Rectangle(14, -160, 36, 160) };
                        break;
                    case 2:
                        // From frame 2 a 100-wide, 84-high box near the ground is added beside the
                        // rising column, which grows from 160 to 240 to 300 high.
                        HurtBoxes = new Rectangle[] { new Rectangle(10, -240, 44, 240),
                    new Rectangle(-18, -84, 100, 84)};
                        break;
                    case 3:
                        HurtBoxes = new Rectangle[] { new Rectangle(4, -300, 56, 300),
                    new Rectangle(-18, -84, 100, 84)};
                        break;
                    case 6:
                        HurtBoxes = null;
                        break;
                    default:
                        break;
                }
            }
            yield return 0;
        }
    }

    public IEnumerable<int> RadialBurstRoutine(float angle)
    {
        // Converts radians to degrees for the rotation tween, mirrored when facing left; for
        // example, angle π/4 facing left gives π − π/4 = 3π/4, which is 135 degrees.
        float tween_angle = (IsFacingRight() ? angle : (float)Math.PI - angle) * 360f / ((float)Math.PI * 2);
        Renderer = new AnimationModifierTracker(GetSpriteId() + 20);
        // Telegraph warning
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            Renderer.SetTween(Frame_Tween_Types.RotZ, 0, tween_angle);
            yield return 0;
        }
        // The far end sits 2000 units along the angle, with X flipped for facing; angle 0 facing
        // right gives (2000, 0).
        Vector2 telegraph_end = new Vector2(((IsFacingRight()) ? 1 : -1) * 2000 * (float)Math.Cos(angle), 2000 * (float)Math.Sin(angle));
        // The second capsule covers 30 to 100 units behind the origin, opposite the beam
        // direction, with radius 35.
        Shapes = new Capsule[]
        {
            new Capsule(Vector2.Zero, telegraph_end, 20f),
            new Capsule(
                new Vector2(((IsFacingRight()) ? 1 : -1) * -30 * (float)Math.Cos(angle), -30 * (float)Math.Sin(angle)),
                new Vector2(((IsFacingRight()) ? 1 : -1) * -100 * (float)Math.Cos(angle), -100 * (float)Math.Sin(angle)),
                35f)
        };
        Room = new Combatant()
        {
            Id = 60,
            Position = new Vector2(4, 0),
            Origin = new Vector2(3, -4),
            Offset = new Vector2(0, 0.7f),
            Energy = 0,
            Cooldown = 2,
            Priority = 20,
            Animation = EffectKind.Other,
            Sound = EffectShape.Line
        };
        Renderer = new AnimationModifierTracker(GetSpriteId() + 21);
        // Counts only steps that reach the bottom of the loop, so locked steps and the finishing
        // step do not advance it.
        int spawn_num_frames = 0;
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            // After 12 counted steps the rear capsule is dropped and only the long line remains.
            if (spawn_num_frames == 12)
                Shapes = new Capsule[] { new Capsule(Vector2.Zero, telegraph_end, 20f) };
            // True at counts 0, 60, 120 and so on; at count 0 this replaces the Id 60 value just
            // assigned above before any yield, unless the routine is locked or the animation has
            // already finished.
            if (spawn_num_frames % 60 == 0)
            {
                Room = new Combatant()
                {
                    Id = 40,
                    Position = new Vector2(4, 0),
                    Origin = new Vector2(3, -4),
                    Offset = new Vector2(0, 0.7f),
                    Energy = 0,
                    Cooldown = 2,
                    Priority = 20,
                    Animation = EffectKind.Other,
                    Sound = EffectShape.Line
                };
            }
            // The rotation is reapplied every step, so the new tracker carries the beam angle from
            // its first frame.
            Renderer.SetTween(Frame_Tween_Types.RotZ, 0, tween_angle);
            yield return 0;
            spawn_num_frames++;
        }
        Shapes = null;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 22);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            // In this last phase the tween is set before the finish check, so the final step is
            // still rotated.
            Renderer.SetTween(Frame_Tween_Types.RotZ, 0, tween_angle);
            if (Renderer.IsFinished())
                break;
            yield return 0;
        }
    }

    public IEnumerable<int> ChaseRoutine(Entity target)
    {
        while (true)
        {
            while (IsLocked())
                yield return 0;
            // Once FrameCount passes 360 the chase gives up and hands off to ChaseTimeoutAttack
            // instead of the close-range attack.
            if (FrameCount > 360)
            {
                AddCoroutine(ChaseTimeoutAttack());
                break;
            }
            // Being within 4 units horizontally of the target's rounded X counts as close enough,
            // and CloseRangeAttack is queued.
            if (Math.Abs(Position.X - target.GetRoundedPosition().X) < 4f)
            {
                AddCoroutine(CloseRangeAttack(target));
                break;
            }
            // Horizontal speed changes by 0.125 per step toward the target and is clamped at 1.75;
            // from rest it reaches the cap after 14 steps.
            Displacement.X += target.GetRoundedPosition().X > Position.X ? 0.125f : -0.125f;
            if (Math.Abs(Displacement.X) > 1.75f)
                Displacement.X = Displacement.X > 0 ? 1.75f : -1.75f;
            Position += Displacement;
            yield return 0;
        }
    }

    public IEnumerable<int> DropRoutine(Entity target)
    {
        HurtBoxes = null;
        // The goal is 70 units above the start in Y, truncated to an int.
        int target_y = (int)Position.Y - 70;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 14);
        // These waits do not check IsLocked, unlike most routines here.
        while (!Renderer.IsFinished())
            yield return 0;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 15);
        while (Position.Y > target_y + 16)
        {
            // Vertical speed gains −0.25 per step up to −4, so from 0 it reaches full speed in 16
            // steps.
            if (Displacement.Y > -4f)
                Displacement.Y -= 0.25f;
            Position.Y += Displacement.Y;
            // The clamp stops overshoot; if it lands exactly on target_y, the easing loop below is
            // skipped.
            if (Position.Y < target_y)
                Position.Y = target_y;
            yield return 0;
        }
        // Zeroing Y speed means Position += Displacement below moves only horizontally, leaving Y
        // to the easing formula.
        Displacement.Y = 0;
        while (Position.Y != target_y)
        {
            if (Math.Abs(Position.Y - target_y) < 0.5f)
            {
                Position.Y = target_y;
                break;
            }
            Displacement.X += target.GetRoundedPosition().X > Position.X ? 0.125f : -0.125f;
            if (Math.Abs(Displacement.X) > 1.75f)
                Displacement.X = Displacement.X > 0 ? 1.75f : -1.75f;
            Position += Displacement;
            // Each step closes a quarter of the gap: a 16-unit gap becomes 12, then 9, then 6.75,
            // until it is under 0.5 and snaps.
            Position.Y = (Position.Y * 3 + target_y) / 4;
            yield return 0;
        }
        AddCoroutine(NextAttack(target));
    }

    public IEnumerable<int> DecelerateRoutine()
    {
        Renderer = new AnimationModifierTracker(GetSpriteId() + 16);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            // Speed shrinks by 20% per step, for example 10, 8, 6.4, while the deceleration
            // animation plays.
            Displacement.X *= 0.8f;
            ZeroNegligibleVectors();
            Position += Displacement;
            yield return 0;
        }
    }

    public IEnumerable<int> LaunchRoutine(Entity target)
    {
        Renderer = new AnimationModifierTracker(GetSpriteId() + 17);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            // The sprite offset 15 tracker is set before NextAttack is queued, so the follow-up
            // starts from that animation.
            if (Renderer.IsFinished())
            {
                Renderer = new AnimationModifierTracker(GetSpriteId() + 15);
                AddCoroutine(NextAttack(target));
                break;
            }
            Displacement.X *= 0.8f;
            ZeroNegligibleVectors();
            Position += Displacement;
            // A shockwave is added once, on entering frame 4, at the boss's current position and
            // facing.
            if (Renderer.FrameIndex() == 4 && Renderer.FrameTick() == 0)
                EntitySet.Add(CreateShockwave(Position, IsFacingRight()));
            yield return 0;
        }
    }

    public IEnumerable<int> TelegraphRoutine()
    {
        HurtBoxes = null;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 18);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            if (Renderer.FrameIndex() == 1 && Renderer.FrameTick() == 0)
            {
                // Unlike the other boxes, this one extends 150 units downward from the origin, and
                // its Room uses Cooldown 8 rather than 2.
                HurtBoxes = new Rectangle[] { new Rectangle(-16, 0, 32, 150) };
                Room = new Combatant()
                {
                    Id = 20,
                    Position = new Vector2(4, 0),
                    Origin = new Vector2(3, -4),
                    Offset = new Vector2(0, 0.7f),
                    Energy = 0,
                    Cooldown = 8,
                    Priority = 20,
                    Animation = EffectKind.Other
                };
            }
            else if (Renderer.FrameIndex() == 2 && Renderer.FrameTick() == 0)
                HurtBoxes = null;
            yield return 0;
        }
    }

    public IEnumerable<int> ProjectileVolleyRoutine()
    {
        HurtBoxes = null;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 20);
        // The boss drifts 1.5 units per step in its facing direction, decaying by 2% each step;
        // after 60 steps it is about 1.5 × 0.98^60 ≈ 0.45.
        Displacement = new Vector2((IsFacingRight() ? 1 : -1) * 1.5f, 0);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            if (Renderer.FrameTick() == 0)
            {
                switch (Renderer.FrameIndex())
                {
                    case 2:
                        HurtBoxes = new Rectangle[] { new Rectangle(-28, -155, 56, 155),
                    new Rectangle(-46, -144, 92, 71)};
                        Room = new Combatant()
                        {
                            Id = 40,
                            Position = new Vector2(4, 0),
                            Origin = new Vector2(3, -4),
                            Offset = new Vector2(0, 0.7f),
                            Energy = 0,
                            Cooldown = 2,
                            Priority = 20,
                            Animation = EffectKind.Other
                        };
                        break;
                    case 4:
                        HurtBoxes = new Rectangle[] { new Rectangle(-32, -180, 64, 180),
                    new Rectangle(-54, -167, 108, 82)};
                        break;
                    // The boxes stay live from frame 2 until the animation reaches frame 17.
                    case 17:
                        HurtBoxes = null;
                        break;
                    default:
                        break;
                }
            }
            Displacement.X *= 0.98f;
            ZeroNegligibleVectors();
            Position += Displacement;
            yield return 0;
        }
    }

    public IEnumerable<int> ArcBurstRoutine(float angle)
    {
        float tween_angle = (IsFacingRight() ? angle : (float)Math.PI - angle) * 360f / ((float)Math.PI * 2);
        // The routine moves the boss by this value every active step; it is built from angle with
        // magnitude 40 and, unlike tail, is not mirrored for facing.
        Displacement = Additional_Math.from_polar(angle, 40f);
        // The tail runs 110 units behind the origin, opposite the flight direction, with X flipped
        // for facing.
        Vector2 tail = new Vector2(((IsFacingRight()) ? 1 : -1) * -110 * (float)Math.Cos(angle), -110 * (float)Math.Sin(angle));
        Shapes = new Capsule[] { new Capsule(Vector2.Zero, tail, 8f) };
        Room = new Combatant()
        {
            Id = 75,
            Position = new Vector2(4, 0),
            Origin = new Vector2(3, -4),
            Offset = new Vector2(0, 0.7f),
            Energy = 0,
            Cooldown = 2,
            Priority = 20,
            Animation = EffectKind.Other,
            Sound = EffectShape.Line
        };
        Renderer = new AnimationModifierTracker(GetSpriteId() + 16);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            Renderer.SetTween(Frame_Tween_Types.RotZ, 0, tween_angle);
            if (Renderer.IsFinished())
                break;
            // The tail capsule exists only through frame 0 and is removed on the first tick of
            // frame 1.
            if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 1)
                Shapes = null;
            Position += Displacement;
            yield return 0;
        }
    }
}
