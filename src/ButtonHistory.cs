/*
 * Keeps the last 30 groups of input icons for an on-screen training history. Each RecordInputs
 * call turns the current input state into one group of icons, shifts older groups one slot and 16
 * pixels left, and stores the new group at slot 0. A call that detects nothing leaves the history
 * unchanged. DrawHistory draws every stored icon, and the copy constructor builds new lists of
 * cloned icons.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Boss_Fighter;

internal sealed class ButtonHistory
{
    /// <summary>
    /// Slot 0 is the newest group and slot 29 the oldest.
    /// </summary>
    private List<YetiLibrary.Button_Icon>[] input_queue = new List<YetiLibrary.Button_Icon>[30];

    public ButtonHistory()
    {
        for (int i = 0; i < 30; i++)
        {
            input_queue[i] = new List<YetiLibrary.Button_Icon>();
        }
    }
    public ButtonHistory(ButtonHistory clone)
    {
        for (int i = 0; i < 30; i++)
        {
            input_queue[i] = clone.input_queue[i].ConvertAll(input_icon => input_icon.Clone());
        }
    }
    /// <summary>
    /// Adds one icon per Training_Inputs value whose condition holds. Diagonals register when
    /// either direction is pressed while the other is held. A straight direction registers when
    /// pressed with neither neighbour held, or while held as exactly one neighbour is released with
    /// the other not held, so rolling from Down-Left back to Down is logged.
    /// </summary>
    public void RecordInputs(InputState state)
    {
        List<YetiLibrary.Button_Icon> new_inputs = new List<YetiLibrary.Button_Icon>();
        foreach (Training_Inputs current_training_input in
            EnumHelper.GetEnumValues(typeof(Training_Inputs)))
        {
            bool add_input = false;
            switch (current_training_input)
            {
                case Training_Inputs.Down:
                    // Example: Down held, Left released this frame and Right not held counts as
                    // Down.
                    if ((state.IsTriggered(Buttons.Down) && !state.IsHeld(Buttons.Left) && !state.IsHeld(Buttons.Right)) ||
                        (state.IsHeld(Buttons.Down) && ((state.IsReleased(Buttons.Left) && !state.IsHeld(Buttons.Right))
                    || (!state.IsHeld(Buttons.Left) && state.IsReleased(Buttons.Right)))))
                    {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.DownLeft:
                    if ((state.IsTriggered(Buttons.Down) && state.IsHeld(Buttons.Left)) ||
                        (state.IsHeld(Buttons.Down) && state.IsTriggered(Buttons.Left)))
                    {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.Left:
                    if ((state.IsTriggered(Buttons.Left) && !state.IsHeld(Buttons.Down) && !state.IsHeld(Buttons.Up)) ||
                        (state.IsHeld(Buttons.Left) && ((state.IsReleased(Buttons.Down) && !state.IsHeld(Buttons.Up))
                    || (!state.IsHeld(Buttons.Down) && state.IsReleased(Buttons.Up)))))
                    {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.UpLeft:
                    if ((state.IsTriggered(Buttons.Up) && state.IsHeld(Buttons.Left)) ||
                        (state.IsHeld(Buttons.Up) && state.IsTriggered(Buttons.Left)))
                    {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.Up:
                    if ((state.IsTriggered(Buttons.Up) && !state.IsHeld(Buttons.Left) && !state.IsHeld(Buttons.Right)) ||
                        (state.IsHeld(Buttons.Up) && ((state.IsReleased(Buttons.Left) && !state.IsHeld(Buttons.Right))
                    || (!state.IsHeld(Buttons.Left) && state.IsReleased(Buttons.Right)))))
                    {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.UpRight:
                    if ((state.IsTriggered(Buttons.Up) && state.IsHeld(Buttons.Right)) ||
                        (state.IsHeld(Buttons.Up) && state.IsTriggered(Buttons.Right)))
                    {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.Right:
                    if ((state.IsTriggered(Buttons.Right) && !state.IsHeld(Buttons.Down) && !state.IsHeld(Buttons.Up)) ||
                        (state.IsHeld(Buttons.Right) && ((state.IsReleased(Buttons.Down) && !state.IsHeld(Buttons.Up))
                    || (!state.IsHeld(Buttons.Down) && state.IsReleased(Buttons.Up)))))
                    {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.DownRight:
                    if ((state.IsTriggered(Buttons.Down) && state.IsHeld(Buttons.Right)) ||
                        (state.IsHeld(Buttons.Down) && state.IsTriggered(Buttons.Right)))
                    {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.Light:
                    if (state.IsTriggered(Buttons.Basic_Attack)) {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.Medium:
                    if (state.IsTriggered(Buttons.Mobility)) {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.Heavy:
                    if (state.IsTriggered(Buttons.Tactical)) {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.Guard:
                    if (state.IsTriggered(Buttons.Guard)) {
                        add_input = true;
                    }
                    break;
                case Training_Inputs.Taunt:
                    if (state.IsTriggered(Buttons.Taunt)) {
                        add_input = true;
                    }
                    break;
            }

            if (add_input) {
                // The enum's integer value is passed to the icon. Icons in a group stack upward
                // from x 464: the first sits at y 270 - 2 × 16 = 238, the second at 222.
                new_inputs.Add(new YetiLibrary.Button_Icon((int)current_training_input,
                ContentHolder.Content.Load<Texture2D>("Menu/Battle_UI/training_input_icons")));
                new_inputs[new_inputs.Count - 1].loc = new Vector2(464,
                    270 - (new_inputs.Count + 1) * 16);
            }
        }
        // Frames without a new input do not shift the history, so it advances per input event
        // rather than per frame.
        if (new_inputs.Count > 0)
        {
            ShiftHistory();
            input_queue[0] = new_inputs;
        }
    }

    /// <summary>
    /// Runs from the oldest slot down so each list is copied before being overwritten, and the old
    /// slot 29 list is dropped. After 29 shifts a group sits at x 464 - 29 × 16 = 0. Slot 0 shares
    /// slot 1's list until RecordInputs replaces it.
    /// </summary>
    protected void ShiftHistory()
    {
        for (int i = 29; i > 0; i--)
        {
            input_queue[i] = input_queue[i - 1];
            foreach (YetiLibrary.Button_Icon temp_input_icon in input_queue[i])
            {
                temp_input_icon.loc -= new Vector2(16, 0);
            }
        }
    }

    /// <summary>
    /// Draws oldest to newest, and empty slots draw nothing.
    /// </summary>
    public void DrawHistory(SpriteBatch sprite_batch)
    {
        foreach (List<YetiLibrary.Button_Icon> temp_input_group in input_queue)
        {
            foreach (YetiLibrary.Button_Icon temp_input_icon in temp_input_group)
            {
                temp_input_icon.draw(sprite_batch);
            }
        }
    }
}
