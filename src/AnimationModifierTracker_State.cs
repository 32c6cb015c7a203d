/*
 * Keeps per-animation playback state. The constructor sets both ticks_left and current_frame to
 * the animation's duration plus one, and zeroes tick, frame_index and current_pos.
 */
using System.Collections.Generic;
using FEXNA_Library;

partial class AnimationModifierTracker {
    int animation_id, frame_index, tick, current_frame, ticks_left, current_pos;
    bool finished;
    List<Battle_Animtion_Modifier> animation_modifier;

    public AnimationModifierTracker(int id) {
        animation_id = id;
        ticks_left = current_frame = GetAnimation().duration + 1;
        tick = 0;
        frame_index = 0;
        current_pos = 0;
        SetAnimationModifiers();
    }
}
