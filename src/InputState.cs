using System;
using System.Collections;
using System.Collections.Generic;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Boss_Fighter;
using YetiLibrary;

/// <summary>
/// One frame of a player's buttons, with the frame before it.
/// </summary>
class InputState
{
    // Keyboard key of each button, by Buttons value
    static readonly Keys[] Keymap = { Keys.Down, Keys.Left, Keys.Right, Keys.Up, Keys.X, Keys.C, Keys.V, Keys.Space, Keys.G, Keys.T, Keys.B };

    /// <summary>
    /// Each bit is one Buttons value, indexed by its int value; all three arrays have one slot per
    /// Buttons value.
    /// </summary>
    BitArray bits = new BitArray(ButtonCount());
    BitArray previous = new BitArray(ButtonCount());
    int[] heldFrames = new int[ButtonCount()];

    public static int ButtonCount()
    {
        return Enum.GetValues(typeof(Buttons)).Length;
    }
    // The local keyboard's buttons
    public static BitArray ReadKeyboard()
    {
        BitArray result = new BitArray(ButtonCount());
        // Keymap is read by Buttons index, so it needs a key for every Buttons value, in enum
        // order, or this throws IndexOutOfRangeException.
        for (int i = 0; i < result.Length; i++)
            result[i] = Input.is_held(Keymap[i]);
        return result;
    }

    public void SetBits(BitArray state)
    {
        // Keeping the old reference works because bits is replaced each frame, never changed in
        // place. Copying the argument keeps the caller's later edits out of this frame.
        previous = bits;
        bits = new BitArray(state);
        // Counts frames held in a row: 1 on the first frame down, 3 after three frames, 0 once
        // released.
        for (int i = 0; i < heldFrames.Length; i++)
            heldFrames[i] = bits[i] ? heldFrames[i] + 1 : 0;
    }

    // Held
    public bool IsHeld(Buttons button) { return bits[(int)button]; }
    /// <summary>
    /// An empty list counts as held.
    /// </summary>
    public bool IsHeld(List<Buttons> buttons) { return buttons.TrueForAll(IsHeld); }
    // Frames held
    public int FramesHeld(Buttons button) { return heldFrames[(int)button]; }

    // Pressed this frame
    public bool IsTriggered(Buttons button) { return bits[(int)button] && !previous[(int)button]; }

    // Released this frame
    public bool IsReleased(Buttons button) { return !bits[(int)button] && previous[(int)button]; }
}
