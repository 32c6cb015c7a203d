using System.Collections.Generic;
using FEXNA_Library;

partial class AnimationModifierTracker {
    int animation_id, x, y, current_frame, jump_timer, current_pos;
    bool paused;
    List<Battle_Animtion_Modifier> animation_modifier;

    public AnimationModifierTracker(int id) {
        animation_id = id;
        jump_timer = current_frame = GetAnimation().duration + 1;
        y = 0;
        x = 0;
        current_pos = 0;
        SetAnimationModifiers();
    }
}
