using System.Collections.Generic;
using System.Reflection;
using FEXNA_Library;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// AnimationModifierTracker on the game's animation data, as the routines read it after each Update.
/// </summary>
[Collection("Game")]
public class AnimationTests
{
    readonly GameFixture fixture;

    public AnimationTests(GameFixture fixture) { this.fixture = fixture; }

    // The colour at a point of what draw draws
    static Color Pixel(GraphicsDevice device, Point point, System.Action<SpriteBatch> draw)
    {
        // A target of the game's size, so the point is read where the game would draw it.
        using (RenderTarget2D target = new RenderTarget2D(device, BossFighterGame.Width, BossFighterGame.Height))
        using (SpriteBatch batch = new SpriteBatch(device))
        {
            device.SetRenderTarget(target);
            device.Clear(Color.Transparent);
            draw(batch);
            // The target is released from the device before GetData reads it back.
            device.SetRenderTarget(null);
            Color[] pixel = new Color[1];
            target.GetData(0, new Rectangle(point, new Point(1, 1)), pixel, 0, 1);
            return pixel[0];
        }
    }

    [Fact]
    public void TheBattleDrawsThePlayerWhereItStandsFacingItsWay()
    {
        fixture.Run(() =>
        {
            BattleScene battle = fixture.StartRun();
            // The pixels are read only after 60 frames of battle.
            fixture.Step(60);
            GraphicsDevice device = fixture.Game.GraphicsDevice;
            // Mid-screen on the ground, 16 wide, its lighter quarter in front
            System.Func<int, Color> at = x => Pixel(device, new Point(x, 155),
                batch => battle.DrawLayers(batch, device, new List<RenderTarget2D>()));
            Color front = ContentHolder.GetPalettes()["Stand_n"][4];
            // Facing right, the front colour is at x 246 and not at 234.
            Assert.Equal(front, at(246));
            Assert.NotEqual(front, at(234));
            // Ten frames of holding Left turn the player, so the two points swap.
            fixture.Step(10, Keys.Left);
            Assert.Equal(front, at(234));
            Assert.NotEqual(front, at(246));
        });
    }

    // The player's basic attack (frames 0-4, a swing on frame 2) and walk
    static AnimationModifierTracker Player(int offset) { return new AnimationModifierTracker(ContentHolder.GetSpriteId("Stand_n") + offset); }

    [Fact]
    public void TicksRunThroughEachFrameThenAnAttackHoldsFinishedWhileAWalkComesRound()
    {
        fixture.Run(() =>
        {
            AnimationModifierTracker attack = Player(11);
            List<int> ticksPerFrame = new List<int>();
            int events = 0;
            // The loop ends when the attack finishes. It fails after 100 updates, so an attack
            // that never finishes cannot hang the test.
            for (int i = 0; !attack.IsFinished(); i++)
            {
                Assert.True(i < 100, "never finishes");
                // Tick 0 marks a frame's start and opens its count.
                if (attack.FrameTick() == 0)
                    ticksPerFrame.Add(0);
                else
                    Assert.Equal(ticksPerFrame[attack.FrameIndex()], attack.FrameTick());
                // The frame index moves one at a time and never skips a frame.
                Assert.Equal(ticksPerFrame.Count - 1, attack.FrameIndex());
                ticksPerFrame[attack.FrameIndex()]++;
                // Frame 2 starting is the swing; it must happen once.
                if (attack.FrameTick() == 0 && attack.FrameIndex() == 2)
                    events++;
                attack.Update();
            }
            // Each frame ran the ticks its data gives it, the event fired once
            Assert.Equal(ContentHolder.GetAnimation(ContentHolder.GetSpriteId("Stand_n") + 11).frames.ConvertAll(frame => frame.time), ticksPerFrame);
            Assert.Equal(1, events);
            // Finished, it holds its last tick
            int tick = attack.FrameTick();
            // An update after finishing moves neither the frame nor the tick.
            attack.Update();
            Assert.True(attack.IsFinished());
            Assert.Equal(4, attack.FrameIndex());
            Assert.Equal(tick, attack.FrameTick());

            AnimationModifierTracker walk = Player(2);
            int starts = 0, lastFrame = 0;
            // A walk never finishes. Over 200 updates it reaches frame 3 and starts over more than
            // once.
            for (int i = 0; i < 200; i++)
            {
                Assert.False(walk.IsFinished());
                if (walk.FrameTick() == 0 && walk.FrameIndex() == 0)
                    starts++;
                lastFrame = System.Math.Max(lastFrame, walk.FrameIndex());
                walk.Update();
            }
            Assert.Equal(3, lastFrame);
            Assert.True(starts > 1);
        });
    }

    /// <summary>
    /// Records each play_se call as "folder/name". Every other call does nothing; bool methods give
    /// false, others null.
    /// </summary>
    public class AudioRecorder : DispatchProxy
    {
        public List<string> Played = new List<string>();
        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name == "play_se")
                Played.Add(args[0] + "/" + args[1]);
            return method.ReturnType == typeof(bool) ? (object)false : null;
        }
    }

    [Fact]
    public void AFramesSoundIsRequestedWhenTheFrameStarts()
    {
        fixture.Run(() =>
        {
            IAudioService audio = ContentHolder.GetAudio();
            IAudioService recorder = DispatchProxy.Create<IAudioService, AudioRecorder>();
            // The recorder takes the service's place. The finally block puts the real one back for
            // the tests that share the fixture.
            ContentHolder.SetAudio(recorder);
            try
            {
                List<string> played = ((AudioRecorder)recorder).Played;
                AnimationModifierTracker attack = Player(11);
                // No sound is asked for before frame 2.
                while (attack.FrameIndex() < 2)
                {
                    Assert.Empty(played);
                    attack.Update();
                }
                Assert.Equal(new[] { "Battle/Swing" }, played);
                // A hundred more updates, past the end, ask for no second sound.
                for (int i = 0; i < 100; i++)
                    attack.Update();
                Assert.Single(played);
            }
            finally
            {
                ContentHolder.SetAudio(audio);
            }
        });
    }

    [Fact]
    public void ATweenTurnsItsImageWhenDrawn()
    {
        fixture.Run(() =>
        {
            // Uriel's cannon aim: the arm (images 1 and 3) turns from its pivot, 105 above and 5 behind the feet
            Texture2D sheet = ContentHolder.Content.Load<Texture2D>("Graphics/Pictures/Uriel");
            Vector2 feet = new Vector2(100, 200), pivot = feet + new Vector2(-5, -105);
            // 90 along the arm: its resting angle, and 40 degrees higher
            Point resting = (pivot + 90 * new Vector2(0.9613f, 0.2756f)).ToPoint();
            Point raised = (pivot + 90 * new Vector2(0.9135f, -0.4067f)).ToPoint();
            AnimationModifierTracker cannon = new AnimationModifierTracker(ContentHolder.GetSpriteId("Uriel") + 18);
            System.Func<Point, byte> alphaAt = point => Pixel(fixture.Game.GraphicsDevice, point, batch =>
            {
                batch.Begin();
                cannon.DrawFrame(batch, sheet, feet, false, ContentHolder.GetFrameData()["Uriel"]);
                batch.End();
            }).A;
            // Untweened, the arm covers the resting point and not the raised one.
            Assert.Equal(255, alphaAt(resting));
            Assert.Equal(0, alphaAt(raised));
            // The frame drawn alone, as its images stand
            Battle_Frame_Data frame = ContentHolder.GetAnimation(ContentHolder.GetSpriteId("Uriel") + 18).frames[0];
            Assert.Equal(255, Pixel(fixture.Game.GraphicsDevice, resting, batch =>
            {
                batch.Begin();
                // The frame's images come from the frame and upper frame drawn together; the
                // tracker at rest must match them.
                frame.DrawFrame(sheet, ContentHolder.GetFrameData()["Uriel"], batch, feet, Matrix.Identity, Vector2.Zero, Vector2.One, false, false, 255, 0);
                frame.DrawUpperFrame(sheet, ContentHolder.GetFrameData()["Uriel"], batch, feet, Matrix.Identity, Vector2.Zero, Vector2.One, false, false, 255, 0);
                batch.End();
            }).A);
            // A tween of -40 degrees on both arm images turns the arm up onto the raised point.
            cannon.SetTween(Frame_Tween_Types.Rotation, 1, -40);
            cannon.SetTween(Frame_Tween_Types.Rotation, 3, -40);
            Assert.Equal(0, alphaAt(resting));
            Assert.Equal(255, alphaAt(raised));
        });
    }
}
