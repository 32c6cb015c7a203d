using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FEXNA_Library;

// Runs one animation a tick at a time, ticks_left counting the current one; finished once an animation that does
// not loop has run them all, holding its last tick.
partial class AnimationModifierTracker {
    Battle_Animation_Data GetAnimation() { return ContentHolder.GetAnimation(animation_id); }
    void SetAnimationModifiers() {
        finished = false;
        animation_modifier = new List<Battle_Animtion_Modifier>();
    }

    public void Update() {
        if (finished)
            return;
        Battle_Animation_Data animation = GetAnimation();
        // ticks_left starts at duration + 1: with duration 10, the eleventh Update ends a
        // non-looping animation or restarts a looping one at frame 0, tick 0.
        if (--ticks_left == 0) {
            finished = !animation.loop;
            // A finished animation keeps its last frame and tick and plays no more sounds.
            if (finished)
                return;
            ticks_left = animation.duration + 1;
            frame_index = tick = 0;
        }
        else if (++tick == animation.frames[frame_index].time) {
            // A frame lasts its time in ticks: with time 4, ticks 0 to 3 show it.
            frame_index++;
            tick = 0;
        }
        foreach (string sound in animation.frames[frame_index].GetSoundsByKey(tick))
            ContentHolder.GetAudio().play_se("Battle", sound);
    }
    public bool IsFinished() { return finished; }
    public int FrameIndex() { return frame_index; }
    public int FrameTick() { return tick; }

    // Turns an image of every frame by value degrees, in place of the last such tween
    public void SetTween(Frame_Tween_Types type, int image, float value) {
        // At most one modifier per type and image; a new value replaces the old one rather than
        // adding to it.
        animation_modifier.RemoveAll(modifier => modifier.type == type && modifier.image == image);
        animation_modifier.Add(new Battle_Animtion_Modifier { type = type, image = image, value = value });
    }

    // Draws the current frame
    public void DrawFrame(SpriteBatch sprite_batch, Texture2D texture, Vector2 loc, bool flip, Frame_Data frame_data) {
        Draw(sprite_batch, texture, loc, flip, frame_data, Color.White);
    }
    // Draws the current frame's outline: its shape in black, a pixel out each way
    public void DrawOutline(SpriteBatch sprite_batch, Texture2D texture, Vector2 loc, bool flip, Frame_Data frame_data) {
        // Only the four axis offsets are drawn, not the diagonals.
        foreach (Vector2 step in new Vector2[] { Vector2.UnitX, -Vector2.UnitX, Vector2.UnitY, -Vector2.UnitY })
            Draw(sprite_batch, texture, loc + step, flip, frame_data, Color.Black);
    }
    void Draw(SpriteBatch sprite_batch, Texture2D texture, Vector2 loc, bool flip, Frame_Data frame_data, Color color) {
        Battle_Animation_Data animation = GetAnimation().Modified(animation_modifier);
        Battle_Frame_Data frame = animation.frames[frame_index];
        // Lower frames are drawn before upper frames, so upper ones land on top.
        frame.DrawLowerFrames(texture, frame_data, sprite_batch, animation, animation_id, frame_index, loc,
            Matrix.Identity, Vector2.Zero, Vector2.One, flip, false, 255, 0, color);
        frame.DrawUpperFrames(texture, frame_data, sprite_batch, animation, animation_id, frame_index, loc,
            Matrix.Identity, Vector2.Zero, Vector2.One, flip, false, 255, 0, color);
    }
}
