/*
 * Drives a boss enemy as a chain of coroutines: each sequence yields once per tick, stalls while
 * IsLocked is true, swaps Renderer to an animation offset from GetSpriteId, and reshapes
 * BodyBoxes, HitBoxes and HurtBoxes on chosen frames. When a sequence ends, it queues its
 * successor with AddCoroutine, so the queued chain alone decides what runs next.
 * ChooseActionSequence rolls an action from the streak counters. Walks run through start, loop and
 * end stages, and most actions then return to BuildPhaseOne, the cannon by way of a recovery
 * stage, while the defeat loop never ends. Walking raises walkTicks, which the chooser turns into
 * shorter delays and likelier rolls before resetting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FEXNA_Library;
using Microsoft.Xna.Framework;

internal sealed partial class Boss : Actor
{
    // Cannon aim limits in radians, for each facing
    const float AimMinRight = 0.19634955f, AimMaxRight = 0.88357294f;
    /// <summary>
    /// The left limits mirror the right ones: AimMinLeft is π minus AimMaxRight and AimMaxLeft is π
    /// minus AimMinRight, so both facings allow arcs of the same width.
    /// </summary>
    const float AimMinLeft = 2.2580197f, AimMaxLeft = 2.9452431f;
    /// <summary>
    /// This is the largest aim change per update in StepAim; gaps at or below it are eased instead
    /// of stepped.
    /// </summary>
    const float AimStep = 0.032724924f;

    /// <summary>
    /// A fresh array is returned on each call, so no two sequences share one array instance.
    /// </summary>
    static Rectangle[] StandingBodyBoxes()
    {
        return new Rectangle[] {
            new Rectangle(-2, -113, 51, 113),
            new Rectangle(-49, -102, 47, 102),
            new Rectangle(-59, -52, 10, 52) };
    }

    static Rectangle[] StandingHitBoxes()
    {
        return new Rectangle[] { new Rectangle(-41, -80, 75, 80) };
    }

    /// <summary>
    /// Decides once per tick whether a walk loop may stop: 1 in 60 while any of the behind, close
    /// or high-near streaks is non-zero, otherwise 1 in 300.
    /// </summary>
    bool RollStop()
    {
        if (behindStreak != 0 || closeStreak != 0 || highNearStreak != 0)
            return Rng.Next(60) == 0;
        return Rng.Next(300) == 0;
    }

    /// <summary>
    /// Idles in the standing pose until a roll picks the next action, then queues it and ends.
    /// Earlier branches win: with all four streaks zero only a pillar or a walk can be chosen;
    /// otherwise the behind, high-near and close streaks each try their own attack before the
    /// general pillar, cannon and walk rolls. No roll can pass until ElapsedTicks exceeds minDelay.
    /// </summary>
    private IEnumerable<int> ChooseActionSequence()
    {
        BodyBoxes = StandingBodyBoxes();
        HurtBoxes = null;
        HitBoxes = StandingHitBoxes();
        isBusy = false;
        // Walking time shortens the wait and raises the odds. walkTicks 0 gives minDelay 15 and
        // pace 1, so the pillar roll is 1 in 60; walkTicks 120 gives minDelay max(1, 15 − 60) = 1
        // and pace 3, making it 1 in 20.
        int minDelay = Math.Max(1, 15 - walkTicks / 2);
        int pace = 1 + walkTicks / 60;
        Renderer = new AnimationModifierTracker(GetSpriteId() + 1);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            bool waited = ElapsedTicks > minDelay;
            IEnumerable<int> next = null;
            if (behindStreak == 0 && closeStreak == 0 && highNearStreak == 0 && inRangeStreak == 0)
            {
                if (waited && Rng.Next(60 / pace) == 0)
                    next = PillarSequence();
                else if (waited && Rng.Next(75 / pace) == 0)
                    next = aheadStreak == 0 ^ Rng.Next(8) == 0 ? WalkBackStartSequence() : WalkForwardStartSequence();
            }
            else if (behindStreak > 0 && waited && Rng.Next(30 / pace) == 0)
                next = TurnSlamSequence();
            else if (highNearStreak > 0 && waited && Rng.Next(60 / pace) == 0)
                next = WaveSequence();
            else if (closeStreak > 0 && waited && Rng.Next(60 / pace) == 0)
                next = SweepSequence();
            else if (waited && Rng.Next(180 / pace) == 0)
                next = PillarSequence();
            else if (inRangeStreak > 0 && waited && Rng.Next(180 / pace) == 0)
                next = CannonSequence();
            else if (waited && Rng.Next(90) == 0)
                next = aheadStreak == 0 ^ Rng.Next(8) == 0 ? WalkBackStartSequence() : WalkForwardStartSequence();

            // Breaking right after AddCoroutine lets this coroutine end while the chosen action
            // takes over; the yield below runs only when no roll passed.
            if (next != null)
            {
                AddCoroutine(next);
                break;
            }
            yield return 0;
        }
        // This line is reached only after an action was queued; later walking builds walkTicks up
        // again from zero.
        walkTicks = 0;
    }

    /// <summary>
    /// Plays the entrance animation to its end in the standing shape, then hands control to
    /// BuildPhaseOne.
    /// </summary>
    private IEnumerable<int> EntranceSequence()
    {
        BodyBoxes = StandingBodyBoxes();
        HurtBoxes = null;
        HitBoxes = StandingHitBoxes();
        Renderer = new AnimationModifierTracker(GetSpriteId() + 2);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            yield return 0;
        }
        AddCoroutine(BuildPhaseOne());
    }

    /// <summary>
    /// The defeat animation is held with a loop that has no exit, so nothing is ever queued after
    /// it.
    /// </summary>
    private IEnumerable<int> DefeatSequence()
    {
        BodyBoxes = StandingBodyBoxes();
        HurtBoxes = null;
        HitBoxes = StandingHitBoxes();
        Renderer = new AnimationModifierTracker(GetSpriteId() + 9);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            yield return 0;
        }
    }

    /// <summary>
    /// Loops the walk cycle, stepping 12 units toward the facing on the first tick of frames 0 and
    /// 3. A passed RollStop only arms the stop; the switch to the end animation waits for frame 0,
    /// so the cycle always completes, and the step for that frame 0 is still taken before stopping.
    /// </summary>
    private IEnumerable<int> WalkForwardSequence()
    {
        Renderer = new AnimationModifierTracker(GetSpriteId() + 4);
        bool readyToStop = false;
        while (true)
        {
            while (IsLocked())
                yield return 0;
            // Each walking tick feeds the chooser's pace and minDelay.
            walkTicks++;
            if (Renderer.FrameTick() == 0)
            {
                if (Renderer.FrameIndex() == 0 || Renderer.FrameIndex() == 3)
                    Position += new Vector2((IsFacingRight() ? 1 : -1) * 12, 0f);
                if (readyToStop && Renderer.FrameIndex() == 0)
                {
                    // The end animation is set here, because WalkEndSequence only waits on
                    // whatever Renderer already holds.
                    Renderer = new AnimationModifierTracker(GetSpriteId() + 5);
                    AddCoroutine(WalkEndSequence());
                    yield break;
                }
            }
            if (RollStop())
                readyToStop = true;
            yield return 0;
        }
    }

    /// <summary>
    /// Plays the step-off animation without moving, then starts the forward loop.
    /// </summary>
    private IEnumerable<int> WalkForwardStartSequence()
    {
        Renderer = new AnimationModifierTracker(GetSpriteId() + 3);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            walkTicks++;
            if (Renderer.IsFinished())
                break;
            yield return 0;
        }
        AddCoroutine(WalkForwardSequence());
    }

    /// <summary>
    /// Unlike the forward start, this stage already moves: 12 units against the facing on the first
    /// tick of frame 1.
    /// </summary>
    private IEnumerable<int> WalkBackStartSequence()
    {
        Renderer = new AnimationModifierTracker(GetSpriteId() + 6);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            walkTicks++;
            if (Renderer.FrameTick() == 0 && Renderer.FrameIndex() == 1)
                Position += new Vector2((!IsFacingRight() ? 1 : -1) * 12, 0f);
            if (Renderer.IsFinished())
                break;
            yield return 0;
        }
        AddCoroutine(WalkBackSequence());
    }

    private IEnumerable<int> WalkBackSequence()
    {
        Renderer = new AnimationModifierTracker(GetSpriteId() + 7);
        bool readyToStop = false;
        while (true)
        {
            while (IsLocked())
                yield return 0;
            walkTicks++;
            if (Renderer.FrameTick() == 0)
            {
                // The backward loop steps on frames 2 and 5 instead of 0 and 3, but it stops at
                // frame 0 like the forward loop.
                if (Renderer.FrameIndex() == 2 || Renderer.FrameIndex() == 5)
                    Position += new Vector2((!IsFacingRight() ? 1 : -1) * 12, 0f);
                if (readyToStop && Renderer.FrameIndex() == 0)
                {
                    Renderer = new AnimationModifierTracker(GetSpriteId() + 8);
                    AddCoroutine(WalkEndSequence());
                    yield break;
                }
            }
            if (RollStop())
                readyToStop = true;
            yield return 0;
        }
    }

    /// <summary>
    /// Both walks share this end stage. It waits out the end animation set by the caller, then
    /// returns to BuildPhaseOne.
    /// </summary>
    private IEnumerable<int> WalkEndSequence()
    {
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            yield return 0;
        }
        AddCoroutine(BuildPhaseOne());
    }

    private IEnumerable<int> PillarSequence()
    {
        Renderer = new AnimationModifierTracker(GetSpriteId() + 11);
        // The first fighter in EntityList is fixed as the target for the whole attack; First
        // throws if the list holds none.
        FighterBase target = Entity.EntityList.First(IsFighter) as FighterBase;
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            if (Renderer.FrameTick() == 0)
            {
                int frame = Renderer.FrameIndex();
                // Spawns four times, once every fourth frame, and the last argument grows by 12
                // each time: frame 2 gives 0, frame 6 gives 12, frame 10 gives 24 and frame 14
                // gives 36.
                if (frame == 2 || frame == 6 || frame == 10 || frame == 14)
                    Entity.EntitySet.Add(BossAttacks2.Create(target, IsFacingRight(), (frame - 2) / 4 * 12));
            }
            yield return 0;
        }
        AddCoroutine(BuildPhaseOne());
    }

    private IEnumerable<int> SweepSequence()
    {
        BodyBoxes = StandingBodyBoxes();
        HurtBoxes = null;
        HitBoxes = StandingHitBoxes();
        Renderer = new AnimationModifierTracker(GetSpriteId() + 13);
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
                    // HurtBoxes exist only during frame 2: they are set on its first tick and
                    // cleared on the first tick of frame 3. Their right edges reach 61, 97 and 139
                    // units, and the lowest box is the longest.
                    case 2:
                        HurtBoxes = new Rectangle[] {
                            new Rectangle(15, -61, 46, 18),
                            new Rectangle(15, -43, 82, 17),
                            new Rectangle(15, -26, 124, 26) };
                        // Room is replaced with a new Combatant for this swing. The slam builds
                        // one with the same Id, Position, Origin, Offset and Priority, but with
                        // Energy and Cooldown of 1 instead of 4 and an added Sound.
                        Room = new Combatant
                        {
                            Id = 20,
                            Position = new Vector2(2.5f, 0f),
                            Origin = new Vector2(3f, -1f),
                            Offset = new Vector2(0f, 0.7f),
                            Energy = 4,
                            Cooldown = 4,
                            Priority = 15,
                            Animation = EffectKind.Sweep
                        };
                        break;
                    case 3:
                        HurtBoxes = null;
                        break;
                }
            }
            yield return 0;
        }
        AddCoroutine(BuildPhaseOne());
    }

    /// <summary>
    /// Turns around over frames 6 to 9. The boss is shifted 16 and then 28 units against its
    /// facing, 44 in all, and faces the other way from frame 9. isBusy holds from frame 6 until the
    /// slam on frame 10.
    /// </summary>
    private IEnumerable<int> TurnSlamSequence()
    {
        BodyBoxes = StandingBodyBoxes();
        HurtBoxes = null;
        HitBoxes = StandingHitBoxes();
        Renderer = new AnimationModifierTracker(GetSpriteId() + 16);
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
                    case 6:
                        BodyBoxes = new Rectangle[] {
                            new Rectangle(-2, -121, 51, 121),
                            new Rectangle(-41, -102, 39, 102) };
                        HitBoxes = new Rectangle[] { new Rectangle(-33, -80, 70, 80) };
                        Position.X += (!IsFacingRight() ? 1 : -1) * 16;
                        isBusy = true;
                        break;
                    case 7:
                        BodyBoxes = new Rectangle[] {
                            new Rectangle(-10, -140, 59, 140),
                            new Rectangle(-41, -102, 31, 102) };
                        HitBoxes = new Rectangle[] { new Rectangle(-33, -96, 70, 96) };
                        break;
                    case 8:
                        BodyBoxes = new Rectangle[] {
                            new Rectangle(-41, -140, 59, 140),
                            new Rectangle(18, -102, 31, 102) };
                        HitBoxes = new Rectangle[] { new Rectangle(-33, -104, 70, 104) };
                        break;
                    case 9:
                        BodyBoxes = new Rectangle[] {
                            new Rectangle(-26, -148, 59, 148),
                            new Rectangle(-65, -118, 39, 118) };
                        HitBoxes = new Rectangle[] { new Rectangle(-49, -104, 70, 104) };
                        // This shift reads the facing before the flip on the next line, so both
                        // shifts go the same way.
                        Position.X += (!IsFacingRight() ? 1 : -1) * 28;
                        SetFacingRight(!IsFacingRight());
                        break;
                    case 10:
                        BodyBoxes = StandingBodyBoxes();
                        HitBoxes = StandingHitBoxes();
                        // The slam HurtBoxes stack from a high narrow box down to a wide floor box
                        // that reaches 121 units forward. They are cleared on the third tick of
                        // frame 11 by the else branch below, which runs only on ticks other than
                        // 0.
                        HurtBoxes = new Rectangle[] {
                            new Rectangle(-47, -162, 58, 60),
                            new Rectangle(-15, -122, 58, 52),
                            new Rectangle(-1, -89, 70, 30),
                            new Rectangle(-1, -59, 90, 17),
                            new Rectangle(-1, -42, 122, 42) };
                        Room = new Combatant
                        {
                            Id = 20,
                            Position = new Vector2(2.5f, 0f),
                            Origin = new Vector2(3f, -1f),
                            Offset = new Vector2(0f, 0.7f),
                            Energy = 1,
                            Cooldown = 1,
                            Priority = 15,
                            Animation = EffectKind.Slam,
                            Sound = EffectShape.Wide
                        };
                        isBusy = false;
                        break;
                }
            }
            else if (Renderer.FrameIndex() == 11 && Renderer.FrameTick() == 2)
                HurtBoxes = null;
            yield return 0;
        }
        AddCoroutine(BuildPhaseOne());
    }

    /// <summary>
    /// Reshapes the boxes on frames 4, 5 and 9 and spawns one attack on frame 9, 23 units ahead of
    /// Position toward the facing. Frame 11 restores only BodyBoxes, so the frame-9 HitBoxes stay
    /// until the next sequence resets them.
    /// </summary>
    private IEnumerable<int> WaveSequence()
    {
        BodyBoxes = StandingBodyBoxes();
        HitBoxes = StandingHitBoxes();
        Renderer = new AnimationModifierTracker(GetSpriteId() + 14);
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
                    case 4:
                        HitBoxes = new Rectangle[] { new Rectangle(-41, -80, 66, 80) };
                        break;
                    case 5:
                        BodyBoxes = new Rectangle[] {
                            new Rectangle(-56, -88, 84, 88),
                            new Rectangle(-7, -128, 47, 78) };
                        HitBoxes = new Rectangle[] { new Rectangle(-41, -72, 54, 72) };
                        break;
                    case 9:
                        BodyBoxes = new Rectangle[] { new Rectangle(-56, -92, 116, 92) };
                        HitBoxes = new Rectangle[] { new Rectangle(-41, -72, 75, 72) };
                        Entity.EntitySet.Add(BossAttacks2.Create(
                            Position + new Vector2((IsFacingRight() ? 1 : -1) * 23, 0f), IsFacingRight()));
                        break;
                    case 11:
                        BodyBoxes = StandingBodyBoxes();
                        break;
                }
            }
            yield return 0;
        }
        AddCoroutine(BuildPhaseOne());
    }

    /// <summary>
    /// First unwraps target onto the same turn as aim, then clamps it into the current facing's
    /// arc. For aim 2.9 and target −3.0, target is below 2.9 − π ≈ −0.24, so it becomes −3.0 + 2π ≈
    /// 3.28 and clamps to AimMaxLeft, 2.945; without the unwrap it would clamp to the other limit,
    /// 2.258.
    /// </summary>
    float ClampAim(float aim, float target)
    {
        if (aim > 0f && target < aim - (float)Math.PI)
            target += (float)(Math.PI * 2);
        else if (aim < 0f && target > aim + (float)Math.PI)
            target -= (float)(Math.PI * 2);
        if (IsFacingRight())
            return MathHelper.Clamp(target, AimMinRight, AimMaxRight);
        return MathHelper.Clamp(target, AimMinLeft, AimMaxLeft);
    }

    /// <summary>
    /// While the gap exceeds AimStep, aim moves toward target through double_closer with AimStep as
    /// the step. Within that gap it eases a quarter of the way and wraps the result into −π..π: for
    /// aim 0.30 and target 0.28, the result is (0.90 + 0.28) / 4 = 0.295.
    /// </summary>
    static float StepAim(float aim, float target)
    {
        if (Math.Abs(aim - target) > AimStep)
            return (float)YetiLibrary.Additional_Math.double_closer(aim, target, AimStep);
        return MathHelper.WrapAngle((aim * 3f + target) / 4f);
    }

    /// <summary>
    /// Converts the aim offset from baseAim into degrees for the rotation tween, negated when
    /// facing left. An offset of 0.1 radians gives about 5.73 degrees facing right and −5.73 facing
    /// left.
    /// </summary>
    float AimRotation(float aim, float baseAim)
    {
        return (IsFacingRight() ? 1 : -1) * (aim - baseAim) * 360f / (float)(Math.PI * 2);
    }

    /// <summary>
    /// Plays the wind-up, then charges for 60 ticks while tracking, settles and fires if a target
    /// condition holds, and always ends in CannonRecoverySequence. Aim updates only on even ticks,
    /// 30 times during the charge and 4 times while settling, and each tick the rotation is written
    /// to tween slots 1 and 3 after any lock wait.
    /// </summary>
    private IEnumerable<int> CannonSequence()
    {
        BodyBoxes = StandingBodyBoxes();
        HitBoxes = StandingHitBoxes();
        Renderer = new AnimationModifierTracker(GetSpriteId() + 17);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            yield return 0;
        }

        float aimDrop = 10f;
        // The resting angle is atan2(25, 88) ≈ 0.277 radians facing right, or π minus that facing
        // left. Both lie inside their facing's clamp range, so rotation starts at 0.
        float baseAim = MathHelper.WrapAngle(IsFacingRight() ?
            (float)Math.Atan2(25d, 88d) : (float)Math.PI - (float)Math.Atan2(25d, 88d));
        float aim = baseAim;
        float targetAim = baseAim;
        // The muzzle is fixed once, from the position at the end of the wind-up: 105 units up and
        // 5 units behind the facing.
        Vector2 muzzle = Position + new Vector2((IsFacingRight() ? 1 : -1) * -5, -105f);
        Renderer = new AnimationModifierTracker(GetSpriteId() + 18);
        float rotation;

        // Track a target while charging
        for (int tick = 0; tick < 60; tick++)
        {
            if (tick % 2 == 0)
            {
                IEnumerable<Entity> targets = Entity.EntityList.Where(IsFighterAhead);
                if (targets.Count() > 0)
                {
                    FighterBase target = targets.First() as FighterBase;
                    // This is the angle from the muzzle to the target's rounded X, with the
                    // vertical term taken from muzzle.Y and aimDrop only. If no entity passes
                    // IsFighterAhead, targetAim keeps its last value and aim keeps easing toward
                    // it.
                    targetAim = (float)Math.Atan2(-(muzzle.Y + aimDrop), target.GetRoundedPosition().X - muzzle.X);
                    targetAim = ClampAim(aim, targetAim);
                }
                aim = StepAim(aim, targetAim);
            }
            rotation = AimRotation(aim, baseAim);
            // The rotation is computed before any lock wait, so a locked tick resumes with the
            // value it already had.
            while (IsLocked())
                yield return 0;
            Renderer.SetTween(Frame_Tween_Types.Rotation, 1, rotation);
            Renderer.SetTween(Frame_Tween_Types.Rotation, 3, rotation);
            yield return 0;
        }

        // Fires only if some entity passes IsAheadOrNotFighter. Otherwise the settling, the shot
        // and the hold are all skipped, and the boss goes straight to recovery.
        if (Entity.EntityList.Where(IsAheadOrNotFighter).Count() > 0)
        {
            for (int tick = 0; tick < 8; tick++)
            {
                if (tick % 2 == 0)
                {
                    targetAim = ClampAim(aim, targetAim);
                    aim = StepAim(aim, targetAim);
                }
                rotation = AimRotation(aim, baseAim);
                while (IsLocked())
                    yield return 0;
                Renderer.SetTween(Frame_Tween_Types.Rotation, 1, rotation);
                Renderer.SetTween(Frame_Tween_Types.Rotation, 3, rotation);
                yield return 0;
            }

            // Aim snaps to the clamped target, so the shot and the held rotation use that exact
            // angle rather than the eased one.
            aim = targetAim;
            rotation = AimRotation(aim, baseAim);
            // The shot spawns 110 units from the muzzle along aim. isBusy stays set through the
            // 88-tick hold and is cleared below on both paths.
            Vector2 spawn = muzzle + new Vector2(110f * (float)Math.Cos(aim), 110f * (float)Math.Sin(aim));
            isBusy = true;
            Entity.EntitySet.Add(BossAttacks2.Create(spawn, aim, IsFacingRight()));

            for (int tick = 0; tick < 88; tick++)
            {
                while (IsLocked())
                    yield return 0;
                Renderer.SetTween(Frame_Tween_Types.Rotation, 1, rotation);
                Renderer.SetTween(Frame_Tween_Types.Rotation, 3, rotation);
                yield return 0;
            }
        }
        isBusy = false;
        AddCoroutine(CannonRecoverySequence());
    }

    /// <summary>
    /// Plays the cannon's recovery animation in the standing shape, then returns to BuildPhaseOne.
    /// </summary>
    private IEnumerable<int> CannonRecoverySequence()
    {
        BodyBoxes = StandingBodyBoxes();
        HitBoxes = StandingHitBoxes();
        Renderer = new AnimationModifierTracker(GetSpriteId() + 19);
        while (true)
        {
            while (IsLocked())
                yield return 0;
            if (Renderer.IsFinished())
                break;
            yield return 0;
        }
        AddCoroutine(BuildPhaseOne());
    }
}
