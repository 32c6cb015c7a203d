/*
 * Matches one step of a named input sequence against the current InputState. Each step has a time
 * limit and an ordered list of entry strings. ResolveInput checks entries from a given index and
 * moves on while they match. It returns the index of the first unmatched entry, or -1 when the
 * time limit has passed or an entry cannot count. An entry is split on '+': ParseModifiers strips
 * prefix flags from each part, and AppendButtons turns the rest into buttons. AppendButtons tests
 * those buttons through IsButtonPressed for single directions and IsChordPressed for diagonals.
 */
using System;
using System.Collections.Generic;
using Boss_Fighter;

class InputSequence {
    /// <summary>
    /// For each direction, the two perpendicular directions. If either is held, a single-direction
    /// input is not taken as plain, so Down while holding Right is not plain Down. AppendButtons
    /// passes only these four directions to IsButtonPressed.
    /// </summary>
    static readonly Dictionary<Buttons, Buttons[]> button_contradictions = new Dictionary<Buttons, Buttons[]>() {
        { Buttons.Down, new Buttons[] { Buttons.Left, Buttons.Right }},
        { Buttons.Right, new Buttons[] { Buttons.Down, Buttons.Up }},
        { Buttons.Left, new Buttons[] { Buttons.Down, Buttons.Up }},
        { Buttons.Up, new Buttons[] { Buttons.Left, Buttons.Right }},
    };
    protected string Name;
    protected InputEvent[] Steps;
    protected int Length;
    public InputSequence(string name, InputEvent[] steps, int length) {
        this.Name = name;
        this.Steps = steps;
        // Clamped so that zero or a negative length becomes 1.
        this.Length = Math.Max(1, length);
    }
    public string GetName() {
        return Name;
    }
    public InputEvent[] GetSteps() {
        return Steps;
    }
    public int GetLength() {
        return Length;
    }
    // Returns -1 if the input fails
    // Otherwise returns the index of the first input not yet matched
    public int ResolveInput(int step, int input_combo_index, float time, bool is_moving_backwards, InputState input) {
        // Reaching the step's time limit fails the step, even if entries remain.
        if (time >= Steps[step].GetTimeLimit()) {
            return -1;
        }
        // Past the last entry, the whole step has matched, and the returned index equals the entry
        // count. Three matched entries return 3.
        if (input_combo_index >= Steps[step].GetInputText().Length) {
            return input_combo_index;
        }

        // A null entry is treated as empty. Empty text splits into one empty part, which matches
        // no button name, so the check below returns -1.
        string text = Steps[step].GetInputText()[input_combo_index] ?? String.Empty;
        bool success = true;
        List<Buttons> all_buttons = new List<Buttons>();
        List<Buttons> buttons = new List<Buttons>();
        string[] parts = text.Split('+');
        // Declared outside the loop, so '>' on any part applies to the whole entry.
        bool friendly = false;
        for (int i = 0; i < parts.Length; i++) {
            // These flags reset for each '+' part.
            bool ignore_contradictions = false, hold = false, release = false;
            int buffer_threshold = 0;
            // Strips leading modifier characters in any order, so "$/D" sets ignore_contradictions
            // and hold and leaves "D".
            while (ParseModifiers(ref parts[i], ref ignore_contradictions, ref hold, ref release, ref friendly, ref buffer_threshold)) {
            }
            buttons.Clear();
            AppendButtons(buttons, input, ignore_contradictions, hold, release, is_moving_backwards, parts[i], ref success);
            if (success) {
                foreach (Buttons b in buttons) {
                    // Each matched button must also report at least buffer_threshold frames held.
                    success &= input.FramesHeld(b) >= buffer_threshold;
                    if (!success) {
                        break;
                    }
                }
            }
            // The buttons of a failing part are still collected before the loop stops.
            all_buttons.AddRange(buttons);
            if (!success) {
                break;
            }
        }
        // An entry naming no known button fails outright. A friendly entry fails when input.IsHeld
        // reports its collected buttons as held.
        if (all_buttons.Count == 0 || (friendly && input.IsHeld(all_buttons))) {
            return -1;
        }
        // On a match, the method recurses with the same time and input, so several entries can
        // match in one frame. If only the first of three matches, the result is 1.
        if (success) {
            return ResolveInput(step, input_combo_index + 1, time, is_moving_backwards, input);
        } else {
            return input_combo_index;
        }
    }
    // Returns true to do it again
    protected bool ParseModifiers(ref string s, ref bool ignore_contradictions, ref bool hold, ref bool release, ref bool friendly, ref int thresh) {
        // An empty remainder ends parsing and avoids reading s[0].
        if (s.Length == 0) {
            return false;
        }
        // Ignore contradictions
        if (s[0] == '$') {
            ignore_contradictions = true;
            s = s.Substring(1, s.Length - 1);
            return true;
        }
        // Hold
        if (s[0] == '/') {
            hold = true;
            s = s.Substring(1, s.Length - 1);
            return true;
        }
        // Release
        if (s[0] == '~') {
            release = true;
            s = s.Substring(1, s.Length - 1);
            return true;
        }
        // Friendly
        if (s[0] == '>') {
            friendly = true;
            s = s.Substring(1, s.Length - 1);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Unknown text adds no buttons and leaves success unchanged. Diagonals and action buttons skip
    /// the contradiction check. Action buttons test hold, then release, then trigger.
    /// </summary>
    protected void AppendButtons(List<Buttons> buttons, InputState input, bool ignore_contradictions, bool hold, bool release, bool is_moving_backwards, string text, ref bool success) {
        switch (text) {
            case "D": {
                buttons.Add(Buttons.Down);
                success &= IsButtonPressed(Buttons.Down, input, ignore_contradictions, hold, release);
                break; }
            case "L": {
                buttons.Add(Buttons.Left);
                success &= IsButtonPressed(Buttons.Left, input, ignore_contradictions, hold, release);
                break; }
            case "R": {
                buttons.Add(Buttons.Right);
                success &= IsButtonPressed(Buttons.Right, input, ignore_contradictions, hold, release);
                break; }
            case "U": {
                buttons.Add(Buttons.Up);
                success &= IsButtonPressed(Buttons.Up, input, ignore_contradictions, hold, release);
                break; }
            case "DL": {
                buttons.Add(Buttons.Down); buttons.Add(Buttons.Left);
                success &= IsChordPressed(Buttons.Down, Buttons.Left, input, hold, release);
                break; }
            case "DR": {
                buttons.Add(Buttons.Down); buttons.Add(Buttons.Right);
                success &= IsChordPressed(Buttons.Down, Buttons.Right, input, hold, release);
                break; }
            case "UL": {
                buttons.Add(Buttons.Up); buttons.Add(Buttons.Left);
                success &= IsChordPressed(Buttons.Up, Buttons.Left, input, hold, release);
                break; }
            case "UR": {
                buttons.Add(Buttons.Up); buttons.Add(Buttons.Right);
                success &= IsChordPressed(Buttons.Up, Buttons.Right, input, hold, release);
                break; }
            case "F": {
                // F is Right, or Left when is_moving_backwards; B is always the opposite of F.
                buttons.Add(is_moving_backwards ? Buttons.Left : Buttons.Right);
                success &= IsButtonPressed(is_moving_backwards ? Buttons.Left : Buttons.Right, input, ignore_contradictions, hold, release);
                break; }
            case "B": {
                buttons.Add(!is_moving_backwards ? Buttons.Left : Buttons.Right);
                success &= IsButtonPressed(!is_moving_backwards ? Buttons.Left : Buttons.Right, input, ignore_contradictions, hold, release);
                break; }
            case "DF": {
                buttons.Add(Buttons.Down); buttons.Add(is_moving_backwards ? Buttons.Left : Buttons.Right);
                success &= IsChordPressed(Buttons.Down, is_moving_backwards ? Buttons.Left : Buttons.Right, input, hold, release);
                break; }
            case "DB": {
                buttons.Add(Buttons.Down); buttons.Add(!is_moving_backwards ? Buttons.Left : Buttons.Right);
                success &= IsChordPressed(Buttons.Down, !is_moving_backwards ? Buttons.Left : Buttons.Right, input, hold, release);
                break; }
            case "UF": {
                buttons.Add(Buttons.Up); buttons.Add(is_moving_backwards ? Buttons.Left : Buttons.Right);
                success &= IsChordPressed(Buttons.Up, is_moving_backwards ? Buttons.Left : Buttons.Right, input, hold, release);
                break; }
            case "UB": {
                buttons.Add(Buttons.Up); buttons.Add(!is_moving_backwards ? Buttons.Left : Buttons.Right);
                success &= IsChordPressed(Buttons.Up, !is_moving_backwards ? Buttons.Left : Buttons.Right, input, hold, release);
                break; }
            case "Atk": {
                buttons.Add(Buttons.Basic_Attack);
                success &= hold ? input.IsHeld(Buttons.Basic_Attack) :
                    release ? input.IsReleased(Buttons.Basic_Attack) :
                    input.IsTriggered(Buttons.Basic_Attack); break; }
            case "Mob": {
                buttons.Add(Buttons.Mobility);
                success &= hold ? input.IsHeld(Buttons.Mobility) :
                    release ? input.IsReleased(Buttons.Mobility) :
                    input.IsTriggered(Buttons.Mobility); break; }
            case "Tac": {
                buttons.Add(Buttons.Tactical);
                success &= hold ? input.IsHeld(Buttons.Tactical) :
                    release ? input.IsReleased(Buttons.Tactical) :
                    input.IsTriggered(Buttons.Tactical); break; }
            case "Jmp": {
                buttons.Add(Buttons.Jump);
                success &= hold ? input.IsHeld(Buttons.Jump) :
                    release ? input.IsReleased(Buttons.Jump) :
                    input.IsTriggered(Buttons.Jump); break; }
            case "Grd": {
                buttons.Add(Buttons.Guard);
                success &= hold ? input.IsHeld(Buttons.Guard) :
                    release ? input.IsReleased(Buttons.Guard) :
                    input.IsTriggered(Buttons.Guard); break; }
            case "Tnt": {
                buttons.Add(Buttons.Taunt);
                success &= hold ? input.IsHeld(Buttons.Taunt) :
                    release ? input.IsReleased(Buttons.Taunt) :
                    input.IsTriggered(Buttons.Taunt); break; }
        }
    }
    protected bool IsButtonPressed(Buttons button, InputState input, bool ignore_contradictions, bool hold, bool release) {
        // With ignore_contradictions set, only the button's own state is tested.
        if (ignore_contradictions) {
            if (hold) {
                return input.IsHeld(button);
            } else if (release) {
                return input.IsReleased(button);
            }
            return input.IsTriggered(button);
        }
        // A hold counts only while neither perpendicular direction is held.
        if (hold) {
            return input.IsHeld(button) &&
                !input.IsHeld(button_contradictions[button][0]) &&
                !input.IsHeld(button_contradictions[button][1]);
        } else if (release) {
            // A release counts in two cases. The first is a plain release. The second is when the
            // button stays held and one perpendicular is newly triggered while the other is not
            // held, so holding Down and pressing Right counts as releasing plain Down.
            return (input.IsReleased(button) &&
                !input.IsHeld(button_contradictions[button][0]) &&
                !input.IsHeld(button_contradictions[button][1])) ||
                (input.IsHeld(button) &&
                ((input.IsTriggered(button_contradictions[button][0]) && !input.IsHeld(button_contradictions[button][1])) ||
                (!input.IsHeld(button_contradictions[button][0]) && input.IsTriggered(button_contradictions[button][1]))));
        }
        // A press counts in two cases. The first is a plain trigger. The second is when the button
        // is held and one perpendicular is released while the other is not held. For example,
        // going from Down+Right to Down alone registers a Down press.
        return (input.IsTriggered(button) &&
            !input.IsHeld(button_contradictions[button][0]) &&
            !input.IsHeld(button_contradictions[button][1])) ||
            (input.IsHeld(button) &&
            ((input.IsReleased(button_contradictions[button][0]) && !input.IsHeld(button_contradictions[button][1])) ||
            (!input.IsHeld(button_contradictions[button][0]) && input.IsReleased(button_contradictions[button][1]))));
    }
    /// <summary>
    /// Both buttons are tested without any contradiction check.
    /// </summary>
    protected bool IsChordPressed(Buttons button, Buttons button2, InputState input, bool hold, bool release) {
        if (hold) {
            return input.IsHeld(button) && input.IsHeld(button2);
        }
        if (release) {
            // A release needs at least one button released, with the other released or still held.
            if ((input.IsReleased(button) && input.IsReleased(button2)) ||
                (input.IsReleased(button) && input.IsHeld(button2)) ||
                (input.IsHeld(button) && input.IsReleased(button2))) {
                return true;
            }
            return false;
        }
        // A press needs at least one button triggered, with the other triggered or already held.
        // Holding Down and then pressing Right triggers DR.
        if ((input.IsTriggered(button) && input.IsTriggered(button2)) ||
            (input.IsTriggered(button) && input.IsHeld(button2)) ||
            (input.IsHeld(button) && input.IsTriggered(button2))) {
            return true;
        }
        return false;
    }
}
