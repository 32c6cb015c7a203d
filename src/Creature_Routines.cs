/*
 * Runs a creature's actions as iterator coroutines that yield 0 once per tick, and every one of
 * them waits while IsLocked is true. intro_beh hands off to pick_attack_beh. That method rolls
 * each tick for one of walk_beh, turn_beh, slam_beh, shockwave_beh, sweep_beh or shoot_beh,
 * registers it with AddCoroutine and ends, and each of those registers a fresh pick_attack_beh
 * when done; defeat_beh never hands off. Each action picks its animation by an offset from
 * GetSpriteId, then replaces the shared BodyBoxes, HitBoxes, HurtBoxes, Room and SlamActive values
 * as the Renderer reaches given frames. WalkTicks is the one value carried between actions:
 * walk_beh counts it up, and pick_attack_beh reads it to shorten its waits before zeroing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class Creature : Actor {
        /// <summary>
        /// Rolls once per unlocked tick until a roll succeeds, then registers the chosen action and
        /// ends. Only one action is picked per call, and each action starts a fresh copy of this
        /// method when it finishes. The chances scale with WalkTicks, which is read once at entry.
        /// </summary>
        private IEnumerable<int> pick_attack_beh() {
            // Resets to the standing pose. walk_beh, shoot_beh and shockwave_beh start from these
            // same body and hit rectangles, so every return here begins from one known pose.
            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(20, -92, 56, 28);
            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -78, 66, 43);
            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -46, 58, 36);
            // Clearing HurtBoxes and SlamActive on entry means no attack window or slam flag from
            // the previous action carries into the waiting period, whatever frame that action
            // ended on.
            HurtBoxes = null;
            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
            SlamActive = false;
            // minTicks drops by one for every two ticks of the last walk and never goes below 1:
            // WalkTicks 0 gives 15, 20 gives 5, and 28 or more gives 1. Every branch below also
            // requires ElapsedTicks to exceed it.
            var minTicks = Math.Max(1, 15 - WalkTicks / 2);
            // speed grows by one per 60 walk ticks and divides every roll range except the Next(8)
            // toss and the fallback walk, using integer division. For example, WalkTicks 130 gives
            // speed 3, so the slam range 60 becomes 20 and the walk range 35 becomes 11.
            var speed = 1 + WalkTicks / 60;
            // Offset 1 is the animation shown while this method waits for a roll; each action uses
            // its own offset.
            Renderer = new AnimationModifierTracker(GetSpriteId() + 1);
            while (true) {
                // While locked, nothing is counted or rolled, and the method yields one tick at a
                // time.
                while (IsLocked())
                    yield return 0;
                // This is recounted each tick over Entity.EntityList. Each extra FighterBase makes
                // shoot_beh rarer: at speed 1, one fighter gives a 1-in-360 roll and two give
                // 1-in-540.
                var fighters = Entity.EntityList.Where(c => c is FighterBase).Count();
                IEnumerable<int> next = null;
                // Branches are tried in order and at most one action is chosen per tick. When
                // FrontCount, MidRangeCount, CloseRangeCount and AboveCount are all zero, only
                // walking or turning can be picked. Otherwise the order is: slam on
                // CloseRangeCount, shockwave on CloseRangeCount or NearCount, sweep on
                // MidRangeCount, then shoot, then a fallback walk (1 in 450 with AheadCount zero,
                // else 1 in 90), and last a turn when BehindCount is nonzero (30 with something
                // ahead, 10 without, before dividing by speed).
                if (FrontCount == 0 && MidRangeCount == 0 && CloseRangeCount == 0 && AboveCount == 0) {
                    // ^ binds tighter than && and looser than == and >, so this reads (AheadCount
                    // > 0) xor (Next(8) == 0). With something ahead, the walk goes ahead unless
                    // the 1-in-8 toss hits; with nothing ahead, it goes ahead only when the toss
                    // hits, and the 35/speed roll must still succeed. Because ^ does not
                    // short-circuit, the toss is drawn every tick this branch is reached.
                    if (AheadCount > 0 ^ Actor.Rng.Next(8) == 0 && ElapsedTicks > minTicks && Actor.Rng.Next(35 / speed) == 0)
                        next = walk_beh();
                    else if (BehindCount > 0 && ElapsedTicks > minTicks && Actor.Rng.Next(90 / speed) == 0)
                        next = turn_beh();
                } else if (CloseRangeCount > 0 && ElapsedTicks > minTicks && Actor.Rng.Next(60 / speed) == 0)
                    next = slam_beh();
                else if ((CloseRangeCount > 0 || NearCount > 0) && ElapsedTicks > minTicks && Actor.Rng.Next(120 / speed) == 0)
                    next = shockwave_beh();
                else if (MidRangeCount > 0 && ElapsedTicks > minTicks && Actor.Rng.Next(60 / speed) == 0)
                    next = sweep_beh();
                else if (ElapsedTicks > minTicks && Actor.Rng.Next(180 * (fighters + 1) / speed) == 0)
                    next = shoot_beh();
                else if (ElapsedTicks > minTicks && Actor.Rng.Next(AheadCount == 0 ? 450 : 90) == 0)
                    next = walk_beh();
                else if (BehindCount > 0 && ElapsedTicks > minTicks && Actor.Rng.Next((AheadCount > 0 ? 30 : 10) / speed) == 0)
                    next = turn_beh();
                // The chosen action hands control back later by registering a new pick_attack_beh,
                // so this method ends as soon as it has registered one.
                if (next != null) {
                    AddCoroutine(next);
                    // WalkTicks is zeroed only once a choice is made, after minTicks and speed
                    // were already read at entry. In the code here only walk_beh raises it, so
                    // after any other action the next call reads 0, which gives minTicks 15 and
                    // speed 1.
                    WalkTicks = 0;
                    yield break;
                }
                // minTicks and speed are not recomputed inside the loop, so the same values hold
                // until a roll succeeds.
                yield return 0;
            }
        }

        /// <summary>
        /// Plays the offset-2 animation once, with the front body box raised to (11, -106) instead
        /// of the standing (20, -92), then hands over to pick_attack_beh.
        /// </summary>
        private IEnumerable<int> intro_beh() {
            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(11, -106, 56, 28);
            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -78, 66, 43);
            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -46, 58, 36);
            HurtBoxes = null;
            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
            Renderer = new AnimationModifierTracker(GetSpriteId() + 2);
            while (true) {
                while (IsLocked())
                    yield return 0;
                // IsFinished is polled only on unlocked ticks, so the handoff waits for any lock
                // to clear even if the animation has already ended.
                if (Renderer.IsFinished()) {
                    AddCoroutine(pick_attack_beh());
                    yield break;
                }
                yield return 0;
            }
        }

        /// <summary>
        /// Holds the offset-5 animation and its pose with no end: unlike the other actions it never
        /// calls AddCoroutine or yield break, so no further action is chosen while it runs.
        /// </summary>
        private IEnumerable<int> defeat_beh() {
            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(11, -106, 56, 28);
            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -78, 66, 43);
            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -46, 58, 36);
            HurtBoxes = null;
            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
            Renderer = new AnimationModifierTracker(GetSpriteId() + 5);
            while (true) {
                while (IsLocked())
                    yield return 0;
                yield return 0;
            }
        }

        /// <summary>
        /// Turns the creature around using the offset-4 animation. It sets no body or hit
        /// rectangles up front, so the standing ones from pick_attack_beh, which registers this
        /// method, stay until the frame 0 handler runs.
        /// </summary>
        private IEnumerable<int> turn_beh() {
            HurtBoxes = null;
            Renderer = new AnimationModifierTracker(GetSpriteId() + 4);
            while (true) {
                while (IsLocked())
                    yield return 0;
                // Frame handlers run only on ticks where FrameTick() returns 0, not on every tick.
                if (Renderer.FrameTick() == 0) {
                    switch (Renderer.FrameIndex()) {
                        case 0:
                        case 3:
                            // Frames 0 and 3 share one pose whose rear box sits at X -66 instead
                            // of the standing -78. Frame 1 pulls the front box to X -14 and the
                            // rear to -40.
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(14, -92, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -78, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-66, -54, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
                            break;
                        case 1:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-14, -92, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-27, -78, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-40, -54, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            // Only this frame widens the first hit rectangle, from 14 to 19.
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 19, 64);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
                            break;
                        case 2:
                            // Facing flips at frame 2, between the two pose frames. walk_beh,
                            // shoot_beh and shockwave_beh take their direction signs from
                            // IsFacingRight, so afterwards they act toward the other side.
                            SetFacingRight(!IsFacingRight());
                            break;
                    }
                }
                // Unlike sweep_beh, slam_beh, shoot_beh and shockwave_beh, the finish check comes
                // after the frame handler here. A frame that starts on the finishing tick still
                // gets its boxes or its flip.
                if (Renderer.IsFinished()) {
                    AddCoroutine(pick_attack_beh());
                    yield break;
                }
                yield return 0;
            }
        }

        /// <summary>
        /// Walks in 25-unit steps in the facing direction, taken at frames 2 and 5, until a random
        /// stop flag is set; it then ends at the next frame 5 and returns to pick_attack_beh. Each
        /// unlocked tick also adds one to WalkTicks, which the next chooser uses to shorten its
        /// waits.
        /// </summary>
        private IEnumerable<int> walk_beh() {
            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(20, -92, 56, 28);
            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -78, 66, 43);
            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -46, 58, 36);
            HurtBoxes = null;
            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
            Renderer = new AnimationModifierTracker(GetSpriteId() + 3);
            // Once stop is true it stays true. The walk can still end only at frame 5, so it
            // always finishes on the step taken there.
            var stop = false;
            while (true) {
                while (IsLocked())
                    yield return 0;
                // This is counted after the lock wait, so locked ticks do not lengthen the walk
                // count. For example, 90 unlocked ticks give the next chooser minTicks 1 and speed
                // 2.
                ++WalkTicks;
                if (Renderer.FrameTick() == 0) {
                    // Position moves before the stop check, so frame 5 always takes its step
                    // first. Facing right adds 25 to X and facing left subtracts 25.
                    if (Renderer.FrameIndex() == 2 || Renderer.FrameIndex() == 5)
                        Position += new Microsoft.Xna.Framework.Vector2((IsFacingRight() ? 1 : -1) * 25, 0f);
                    // A stop set on this same tick is only seen at a later frame 5, because the
                    // stop roll happens below, after this check.
                    if (stop && Renderer.FrameIndex() == 5) {
                        AddCoroutine(pick_attack_beh());
                        yield break;
                    }
                    // Frames 0/3 and 1/4 shift every box 7 and then 18 units forward of the
                    // standing pose. Frames 2/5 return to the standing offsets, on the frames
                    // where Position itself advances 25.
                    switch (Renderer.FrameIndex()) {
                        case 0:
                        case 3:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(27, -92, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-8, -78, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-22, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-71, -46, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(8, -64, 14, 64);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-13, -51, 21, 51);
                            break;
                        case 1:
                        case 4:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(38, -92, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(3, -78, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-11, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-60, -46, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(19, -64, 14, 64);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-2, -51, 21, 51);
                            break;
                        case 2:
                        case 5:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(20, -92, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -78, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -46, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
                            break;
                    }
                }
                // The stop roll is 1 in 60 per tick while BehindCount, MidRangeCount or
                // CloseRangeCount is nonzero, and 1 in 300 otherwise, so the walk ends sooner in
                // that case.
                if (BehindCount != 0 || MidRangeCount != 0 || CloseRangeCount != 0) {
                    if (Actor.Rng.Next(60) == 0)
                        stop = true;
                } else if (Actor.Rng.Next(300) == 0)
                    stop = true;
                yield return 0;
            }
        }

        /// <summary>
        /// Attacks twice over the offset-11 animation. Frame 2 opens a first HurtBoxes window with
        /// a Room of Priority 13 and EffectKind.Light, and frame 3 closes it. Frame 5 opens a
        /// second with Priority 15 and EffectKind.Heavy, and frame 6 closes it. Frame 7 restores
        /// the starting pose.
        /// </summary>
        private IEnumerable<int> sweep_beh() {
            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(23, -78, 56, 28);
            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -75, 66, 43);
            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-79, -64, 58, 36);
            HurtBoxes = null;
            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
            Renderer = new AnimationModifierTracker(GetSpriteId() + 11);
            while (true) {
                while (IsLocked())
                    yield return 0;
                // The finish check comes before the frame handler, so no frame case runs on the
                // tick the animation ends.
                if (Renderer.IsFinished()) {
                    AddCoroutine(pick_attack_beh());
                    yield break;
                }
                if (Renderer.FrameTick() == 0)
                    switch (Renderer.FrameIndex()) {
                        // The lowered pose set here (one 46-wide hit rectangle, front body box
                        // down at Y -47) lasts through frames 3 to 6, since only frame 7 replaces
                        // BodyBoxes and HitBoxes again.
                        case 2:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(49, -47, 56, 38);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-14, -67, 66, 55);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-26, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-65, -73, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[1];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 46, 51);
                            HurtBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HurtBoxes[0] = new Microsoft.Xna.Framework.Rectangle(0, -32, 64, 32);
                            HurtBoxes[1] = new Microsoft.Xna.Framework.Rectangle(64, -49, 45, 49);
                            // A new Combatant is built for each window rather than editing the
                            // current Room, so the frame 5 values leave the object created here
                            // unchanged.
                            Room = new Combatant();
                            Room.Id = 20;
                            Room.Position = new Microsoft.Xna.Framework.Vector2(2.5f, 0f);
                            Room.Origin = new Microsoft.Xna.Framework.Vector2(3f, -1f);
                            Room.Offset = new Microsoft.Xna.Framework.Vector2(0f, 0.7f);
                            Room.Energy = 2;
                            Room.Cooldown = 2;
                            Room.Priority = 13;
                            Room.Animation = EffectKind.Light;
                            break;
                        case 3:
                        case 6:
                            // Clearing HurtBoxes at frames 3 and 6 limits each window to the span
                            // from its opening frame to the next one. Room itself stays set.
                            HurtBoxes = null;
                            break;
                        // This uses the same rectangles and Room values as frame 2, except
                        // Priority 15 and EffectKind.Heavy. BodyBoxes and HitBoxes are not
                        // touched, so the frame 2 pose carries on.
                        case 5:
                            HurtBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HurtBoxes[0] = new Microsoft.Xna.Framework.Rectangle(0, -32, 64, 32);
                            HurtBoxes[1] = new Microsoft.Xna.Framework.Rectangle(64, -49, 45, 49);
                            Room = new Combatant();
                            Room.Id = 20;
                            Room.Position = new Microsoft.Xna.Framework.Vector2(2.5f, 0f);
                            Room.Origin = new Microsoft.Xna.Framework.Vector2(3f, -1f);
                            Room.Offset = new Microsoft.Xna.Framework.Vector2(0f, 0.7f);
                            Room.Energy = 2;
                            Room.Cooldown = 2;
                            Room.Priority = 15;
                            Room.Animation = EffectKind.Heavy;
                            break;
                        // Frame 7 puts back exactly the rectangles set at entry.
                        case 7:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(23, -78, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -75, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-79, -64, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
                            break;
                    }
                yield return 0;
            }
        }

        /// <summary>
        /// Slams over the offset-12 animation. There is a windup at frame 1 and a raised pose at 14
        /// and 15. From frame 16, a large three-rectangle HurtBoxes area is active with SlamActive
        /// true, until frame 30 clears both. A recovery pose follows at 33 before handing back to
        /// pick_attack_beh.
        /// </summary>
        private IEnumerable<int> slam_beh() {
            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(15, -86, 56, 28);
            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-19, -77, 66, 43);
            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-76, -46, 58, 36);
            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-8, -61, 23, 61);
            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-27, -48, 19, 48);
            HurtBoxes = null;
            Renderer = new AnimationModifierTracker(GetSpriteId() + 12);
            while (true) {
                while (IsLocked())
                    yield return 0;
                if (Renderer.IsFinished()) {
                    AddCoroutine(pick_attack_beh());
                    yield break;
                }
                if (Renderer.FrameTick() == 0)
                    switch (Renderer.FrameIndex()) {
                        // The frame 1 windup widens the first hit rectangle to 38 and drops the
                        // front body box to Y -52. These hit rectangles stay through frames 14 and
                        // 15, which replace only BodyBoxes.
                        case 1:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-10, -52, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-31, -77, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-42, -64, 71, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-76, -46, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-23, -61, 38, 61);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-42, -34, 19, 34);
                            break;
                        case 14:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            // Frames 14 and 15 shrink the front body box to 37 by 37 and raise it
                            // to Y -119 and then -125.
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-1, -119, 37, 37);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-28, -88, 52, 24);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-42, -64, 65, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-81, -50, 39, 40);
                            break;
                        case 15:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-9, -125, 37, 37);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-31, -88, 52, 24);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-42, -64, 65, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-81, -50, 39, 40);
                            break;
                        case 16:
                            // SlamActive stays true across frames 16 to 29. pick_attack_beh also
                            // clears it on entry.
                            SlamActive = true;
                            // All three rectangles share the centre (-14, -62): 170x96 from (-99,
                            // -110), 140x140 from (-84, -132), and 96x170 from (-62, -147).
                            // Together they cover a stepped shape wider and taller than any one of
                            // them.
                            HurtBoxes = new Microsoft.Xna.Framework.Rectangle[3];
                            HurtBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-99, -110, 170, 96);
                            HurtBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-84, -132, 140, 140);
                            HurtBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-62, -147, 96, 170);
                            // Unlike the sweep windows, this Room has Energy 0 and Cooldown 15.
                            Room = new Combatant();
                            Room.Id = 20;
                            Room.Position = new Microsoft.Xna.Framework.Vector2(2.5f, 0f);
                            Room.Origin = new Microsoft.Xna.Framework.Vector2(3f, -1f);
                            Room.Offset = new Microsoft.Xna.Framework.Vector2(0f, 0.7f);
                            Room.Energy = 0;
                            Room.Cooldown = 15;
                            Room.Priority = 13;
                            Room.Animation = EffectKind.Heavy;
                            break;
                        case 30:
                            // Frame 30 closes the slam area and drops SlamActive on the same tick,
                            // so both end together.
                            HurtBoxes = null;
                            SlamActive = false;
                            break;
                        case 33:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            // Frame 33 sets the recovery pose also used at frame 24 of shoot_beh,
                            // and restores the hit rectangles set at entry.
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(14, -100, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-17, -81, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -47, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-8, -61, 23, 61);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-27, -48, 19, 48);
                            break;
                    }
                yield return 0;
            }
        }

        /// <summary>
        /// Fires one aimed shot at frame 5 of the offset-13 animation, at a target picked once on
        /// entry. It raises its pose at frame 2 and takes the recovery pose at frame 24.
        /// </summary>
        private IEnumerable<int> shoot_beh() {
            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(20, -92, 56, 28);
            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -78, 66, 43);
            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -46, 58, 36);
            HurtBoxes = null;
            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
            Renderer = new AnimationModifierTracker(GetSpriteId() + 13);
            // First returns the first FighterBase in EntityList and throws
            // InvalidOperationException when there is none, so at least one fighter must be
            // present when this starts. The same target is kept even if others appear later.
            var target = Entity.EntityList.First(c => c is FighterBase) as FighterBase;
            while (true) {
                while (IsLocked())
                    yield return 0;
                if (Renderer.IsFinished()) {
                    AddCoroutine(pick_attack_beh());
                    yield break;
                }
                if (Renderer.FrameTick() == 0)
                    switch (Renderer.FrameIndex()) {
                        case 2:
                            // The front body box is raised to Y -108 and narrowed to 45. No frame
                            // in this method changes HitBoxes.
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(21, -108, 45, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-14, -80, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-72, -55, 52, 45);
                            break;
                        case 5:
                            // The spawn point is 53 units from Position on the side opposite the
                            // facing (X -53 when facing right, +53 when facing left) and -86 in Y.
                            // The shot goes into Entity.EntitySet, not the EntityList the target
                            // was taken from.
                            var shot = BossAttacks2.CreateAimedShot(Position + new Microsoft.Xna.Framework.Vector2((IsFacingRight() ? 1 : -1) * -53, -86), target, IsFacingRight());
                            Entity.EntitySet.Add(shot);
                            break;
                        case 24:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(14, -100, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-17, -81, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -47, 58, 36);
                            break;
                    }
                yield return 0;
            }
        }

        /// <summary>
        /// Sends a shockwave from the offset-19 animation. At frame 8 the creature shifts 25 units
        /// against its facing. At frame 10 it spawns the shockwave ahead and opens a HurtBoxes
        /// window that frame 11 closes. Frames 12 to 14 step the pose forward, and on finishing it
        /// moves 25 units forward again.
        /// </summary>
        private IEnumerable<int> shockwave_beh() {
            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(20, -92, 56, 28);
            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -78, 66, 43);
            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -46, 58, 36);
            HurtBoxes = null;
            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 14, 64);
            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
            Renderer = new AnimationModifierTracker(GetSpriteId() + 19);
            while (true) {
                while (IsLocked())
                    yield return 0;
                if (Renderer.IsFinished()) {
                    AddCoroutine(pick_attack_beh());
                    // This forward move cancels the frame 8 shift, so when both run Position.X
                    // ends where it started; it happens on the same tick as AddCoroutine.
                    Position.X += (IsFacingRight() ? 1 : -1) * 25;
                    yield break;
                }
                if (Renderer.FrameTick() == 0)
                    switch (Renderer.FrameIndex()) {
                        case 8:
                            // Facing right, this subtracts 25 from X; facing left, it adds 25.
                            Position.X += (IsFacingRight() ? 1 : -1) * -25;
                            break;
                        case 10:
                            // Spawn X is Position plus 100 in the facing direction, taken after
                            // the frame 8 shift, so it lands 75 units ahead of the starting X.
                            Entity.EntitySet.Add(BossAttacks2.CreateShockwave(Position + new Microsoft.Xna.Framework.Vector2((IsFacingRight() ? 1 : -1) * 100, 0f), IsFacingRight()));
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(49, -47, 56, 38);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-14, -67, 66, 55);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-26, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-65, -73, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[1];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 46, 51);
                            HurtBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HurtBoxes[0] = new Microsoft.Xna.Framework.Rectangle(10, -27, 47, 27);
                            HurtBoxes[1] = new Microsoft.Xna.Framework.Rectangle(42, -53, 49, 53);
                            // This Room alone in the file uses Id 40, a Knockback of (7.5, -4.5),
                            // Sound set to EffectShape.Wide, and Priority 20.
                            Room = new Combatant();
                            Room.Id = 40;
                            Room.Position = new Microsoft.Xna.Framework.Vector2(4f, 0f);
                            Room.Origin = new Microsoft.Xna.Framework.Vector2(3f, -4f);
                            Room.Knockback = new Microsoft.Xna.Framework.Vector2(7.5f, -4.5f);
                            Room.Offset = new Microsoft.Xna.Framework.Vector2(0f, 0.7f);
                            Room.Energy = 0;
                            Room.Cooldown = 2;
                            Room.Priority = 20;
                            Room.Animation = EffectKind.Heavy;
                            Room.Sound = EffectShape.Wide;
                            break;
                        case 11:
                            // Frame 11 closes the window one frame after it opened; Room is left
                            // as it is.
                            HurtBoxes = null;
                            break;
                        case 12:
                            // Frames 12, 13 and 14 reuse the poses from walk_beh's frames 2/5, 0/3
                            // and 1/4 in that order, except that frame 12 widens the first hit
                            // rectangle to 20. The last pose leads by 18 units until the 25-unit
                            // finish step is applied.
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(20, -92, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-15, -78, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-29, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-78, -46, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(1, -64, 20, 64);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-20, -51, 21, 51);
                            break;
                        case 13:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(27, -92, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-8, -78, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-22, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-71, -46, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(8, -64, 14, 64);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-13, -51, 21, 51);
                            break;
                        case 14:
                            BodyBoxes = new Microsoft.Xna.Framework.Rectangle[4];
                            BodyBoxes[0] = new Microsoft.Xna.Framework.Rectangle(38, -92, 56, 28);
                            BodyBoxes[1] = new Microsoft.Xna.Framework.Rectangle(3, -78, 66, 43);
                            BodyBoxes[2] = new Microsoft.Xna.Framework.Rectangle(-11, -64, 58, 64);
                            BodyBoxes[3] = new Microsoft.Xna.Framework.Rectangle(-60, -46, 58, 36);
                            HitBoxes = new Microsoft.Xna.Framework.Rectangle[2];
                            HitBoxes[0] = new Microsoft.Xna.Framework.Rectangle(19, -64, 14, 64);
                            HitBoxes[1] = new Microsoft.Xna.Framework.Rectangle(-2, -51, 21, 51);
                            break;
                    }
                yield return 0;
            }
        }
}
