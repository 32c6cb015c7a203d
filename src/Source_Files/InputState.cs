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

    BitArray bits = new BitArray(aog());
    BitArray previous = new BitArray(aog());
    int[] heldFrames = new int[aog()];

    public static int aog()
    {
        return Enum.GetValues(typeof(Buttons)).Length;
    }
    // The local keyboard's buttons
    public static BitArray aoh()
    {
        BitArray result = new BitArray(aog());
        for (int i = 0; i < result.Length; i++)
            result[i] = Input.is_held(Keymap[i]);
        return result;
    }

    public void SetBits(BitArray state)
    {
        previous = bits;
        bits = new BitArray(state);
        for (int i = 0; i < heldFrames.Length; i++)
            heldFrames[i] = bits[i] ? heldFrames[i] + 1 : 0;
    }

    // Held
    public bool check(Buttons button) { return bits[(int)button]; }
    public bool IsHeld(Buttons button) { return check(button); }
    public bool CheckButton(Buttons button) { return check(button); }
    public bool ub(Buttons button) { return check(button); }
    public bool CheckButton(List<Buttons> buttons) { return buttons.TrueForAll(check); }
    // Frames held
    public int CheckButtonDamp(Buttons button) { return heldFrames[(int)button]; }

    // Pressed this frame
    public bool check_press(Buttons button) { return bits[(int)button] && !previous[(int)button]; }
    public bool IsTriggered(Buttons button) { return check_press(button); }
    public bool CheckButtonPress(Buttons button) { return check_press(button); }
    public bool uc(Buttons button) { return check_press(button); }

    // Released this frame
    public bool CheckEnemyButton(Buttons button) { return !bits[(int)button] && previous[(int)button]; }
    public bool ud(Buttons button) { return CheckEnemyButton(button); }
}
