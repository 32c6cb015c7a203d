using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FEXNA_Library;

partial class AnimationModifierTracker {
    Battle_Animation_Data GetAnimation() { return new Battle_Animation_Data(); }
    void SetAnimationModifiers() { animation_modifier = new List<Battle_Animtion_Modifier>(); }
    public void Update() { }
    public bool IsFinished() { return false; }
    public bool IsDone() { return IsFinished(); }
    public int FrameIndex() { return 0; }
    public int CurrentFrame() { return FrameIndex(); }
    public int GetFrame() { return FrameIndex(); }
    public int FrameTick() { return 0; }
    public int FrameTimer() { return FrameTick(); }
    public int GetFrameTick() { return FrameTick(); }
    public int CurrentFrameTick() { return FrameTick(); }
    public void SetTween(Frame_Tween_Types type, int image, float value) { }
    public void CheckFrameTween(Frame_Tween_Types type, int image, float value) { }
    public void el(SpriteBatch sprite_batch, Texture2D texture, Vector2 loc, bool flip, Frame_Data frame_data) { }
    public void em(SpriteBatch sprite_batch, Texture2D texture, Vector2 loc, bool flip, Frame_Data frame_data) { }
}
