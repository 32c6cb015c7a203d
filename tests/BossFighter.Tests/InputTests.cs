using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Boss_Fighter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Xunit;

/// <summary>
/// Buttons through InputState, the input timeline that steps battles, the button history and command sequences.
/// </summary>
[Collection("Game")]
public class InputTests
{
    readonly GameFixture fixture;
    public InputTests(GameFixture fixture) { this.fixture = fixture; }

    /// <summary>
    /// One bit per button, indexed by its enum value.
    /// </summary>
    static BitArray Bits(params Buttons[] buttons)
    {
        BitArray bits = new BitArray(InputState.ButtonCount());
        foreach (Buttons button in buttons)
            bits[(int)button] = true;
        return bits;
    }

    [Fact]
    public void PressHoldAndReleaseAreToldApart()
    {
        InputState input = new InputState();
        input.SetBits(Bits(Buttons.Jump));
        // The first held frame also counts as a trigger.
        Assert.True(input.IsHeld(Buttons.Jump) && input.IsTriggered(Buttons.Jump));
        Assert.False(input.IsReleased(Buttons.Jump) || input.IsHeld(Buttons.Left));

        input.SetBits(Bits(Buttons.Jump, Buttons.Left));
        Assert.True(input.IsHeld(Buttons.Jump) && !input.IsTriggered(Buttons.Jump));
        // FramesHeld counts consecutive frames: 2 here, back to 0 after release.
        Assert.Equal(2, input.FramesHeld(Buttons.Jump));
        // The list overload holds only when every button in it is held.
        Assert.True(input.IsHeld(new List<Buttons> { Buttons.Jump, Buttons.Left }));
        Assert.False(input.IsHeld(new List<Buttons> { Buttons.Jump, Buttons.Right }));

        input.SetBits(Bits());
        Assert.True(input.IsReleased(Buttons.Jump));
        Assert.False(input.IsHeld(Buttons.Jump) || input.IsTriggered(Buttons.Jump));
        Assert.Equal(0, input.FramesHeld(Buttons.Jump));
    }

    [Fact]
    public void HeldKeysDriveThePlayerThroughTheTimelineFrameByFrame()
    {
        fixture.Run(() =>
        {
            BattleScene battle = fixture.StartRun();
            // The field is private, so it is read by name; renaming it breaks this at run time.
            Entity player = (Entity)typeof(BattleScene).GetField("player", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(battle);
            // The frame is read after StartRun, so only the 10 stepped frames count.
            int frame = ContentHolder.State.GetFrame();
            float start = player.GetRoundedPosition().X;
            fixture.Step(10, Keys.Right);
            Assert.Equal(frame + 10, ContentHolder.State.GetFrame());
            // Moving more than 10 means more than one unit per frame on average.
            Assert.True(player.GetRoundedPosition().X > start + 10);
            fixture.Step(20, Keys.Left);
            Assert.True(player.GetRoundedPosition().X < start);
        });
    }

    [Fact]
    public void CommandMatchesOnlyWhenEnteredInTimeAndUncontradicted()
    {
        InputSequence sequence = new InputSequence("Wave", new[] { new InputEvent(20, "D", "DF", "F+Atk") }, 1);
        InputState input = new InputState();
        // Down, then down-forward, then forward with attack as down is let go
        int Enter(float time, params BitArray[] frames)
        {
            int index = 0;
            foreach (BitArray frame in frames)
            {
                input.SetBits(frame);
                // The returned index carries progress into the next frame: steps matched so far,
                // or -1 once the entry has failed.
                index = sequence.ResolveInput(0, index, time, false, input);
            }
            return index;
        }
        BitArray down = Bits(Buttons.Down), downForward = Bits(Buttons.Down, Buttons.Right);
        Assert.Equal(3, Enter(5, down, downForward, Bits(Buttons.Right, Buttons.Basic_Attack)));
        Assert.Equal(-1, Enter(20, down));
        // Up held with forward contradicts it
        input.SetBits(Bits());
        // Progress stops at 2: the third step never matches.
        Assert.Equal(2, Enter(5, down, downForward, Bits(Buttons.Right, Buttons.Up, Buttons.Basic_Attack)));
    }

    [Fact]
    public void HistoryDrawsEachNewInputAtTheRightEdgeAndShiftsOlderOnesLeft()
    {
        fixture.Run(() =>
        {
            GraphicsDevice device = fixture.Game.GraphicsDevice;
            Texture2D icons = ContentHolder.Content.Load<Texture2D>("Menu/Battle_UI/training_input_icons");
            // Samples the centre texel of the icon's 16-pixel cell, e.g. index 2 gives x 40, y 8.
            Color Icon(Training_Inputs input)
            {
                Color[] texel = new Color[1];
                icons.GetData(0, new Rectangle((int)input * 16 + 8, 8, 1, 1), texel, 0, 1);
                return texel[0];
            }
            ButtonHistory history = new ButtonHistory();
            InputState input = new InputState();
            input.SetBits(Bits(Buttons.Down));
            history.RecordInputs(input);
            input.SetBits(Bits(Buttons.Down, Buttons.Basic_Attack));
            history.RecordInputs(input);
            // A copy's new inputs shift only its own icons
            input.SetBits(Bits(Buttons.Up));
            // Only the copy records Up; the drawn original holds just Down and Down plus Attack.
            new ButtonHistory(history).RecordInputs(input);

            // Pixel index is y * 480 + x.
            RenderTarget2D target = new RenderTarget2D(device, 480, 270);
            SpriteBatch batch = new SpriteBatch(device);
            device.SetRenderTarget(target);
            device.Clear(Color.Transparent);
            batch.Begin();
            history.DrawHistory(batch);
            batch.End();
            device.SetRenderTarget(null);
            Color[] pixels = new Color[480 * 270];
            target.GetData(pixels);
            // Newest group in the right column, its first icon two rows up from the bottom
            Assert.Equal(Icon(Training_Inputs.Light), pixels[(270 - 32 + 8) * 480 + 464 + 8]);
            Assert.Equal(Icon(Training_Inputs.Down), pixels[(270 - 32 + 8) * 480 + 448 + 8]);
            // The cell one row higher, y 230, stays empty.
            Assert.Equal(Color.Transparent, pixels[(270 - 48 + 8) * 480 + 464 + 8]);
        });
    }
}
