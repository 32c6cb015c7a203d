/*
 * Extension methods that read sounds from battle frame data and draw a frame's images with
 * SpriteBatch. DrawFrame and DrawUpperFrame wrap a lone frame in a one-frame
 * Battle_Animation_Data, so each draw goes through DrawLowerFrames or DrawUpperFrames. Those call
 * DrawFrameImage once per image. DrawFrameImage reads the image's placement from the animation
 * data, gets its source rectangle from GetSourceRect, and makes one Draw call.
 */
using System;
using System.Collections.Generic;
using FEXNA_Library;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public static class BattleFrameExtensions {
    /// <summary>
    /// Returns the value of every sound whose key equals animFrame, in list order. The list is
    /// empty when none match.
    /// </summary>
    public static List<String> GetSoundsByKey(this Battle_Frame_Data frameData, int animFrame) {
        List<String> list = new List<string>();
        foreach (Sound_Data sd in frameData.sounds) {
            if (sd.Key == animFrame) {
                list.Add(sd.Value);
            }
        }
        return list;
    }

    public static Rectangle? GetSourceRect(this Battle_Frame_Data frameData, Texture2D texture, int index, Frame_Data fd) {
        Rectangle rect;
        if (fd != null) {
            // With frame data, indexes are bounded by the offsets count. DrawFrameImage uses the
            // same bound before it reads offsets at that index.
            if (index >= fd.offsets.Count) {
                return null;
            }

            rect = fd.src_rects[index];
        } else {
            // Without frame data, the texture is read as a grid of 192-pixel cells, five per row.
            // Index 7 gives column 2, row 1, which is the rectangle at (384, 192).
            rect = new Rectangle(192 * (index % 5), 192 * (index / 5), 192, 192);
        }
        return rect;
    }

    public static void DrawFrame(this Battle_Frame_Data frameData, Texture2D texture, Frame_Data fd, SpriteBatch spriteBatch, Vector2 loc, Matrix transform, Vector2 offset, Vector2 scale, bool flip, bool add, int opacity, int blend_mode) {
        // Frame and animation indexes 0 and 0 address the only frame in the wrapper. The tint is
        // white.
        DrawLowerFrames(frameData, texture, fd, spriteBatch, new Battle_Animation_Data { frames = { frameData } }, 0, 0, loc, transform, offset, scale, flip, add, opacity, blend_mode, Color.White);
    }
    public static void DrawLowerFrames(this Battle_Frame_Data frameData, Texture2D texture, Frame_Data fd, SpriteBatch spriteBatch, Battle_Animation_Data anim_data, int anim_index, int frame_index, Vector2 loc, Matrix transform, Vector2 offset, Vector2 scale, bool flip, bool add, int opacity, int blend_mode, Color color) {
        for (int i = 0; i < frameData.Lower_Frames.Count; i++) {
            frameData.DrawFrameImage(texture, fd, spriteBatch, anim_data, anim_index, frame_index, loc, transform, offset, scale, flip, add, opacity, blend_mode, color, i, frameData.Lower_Frames[i]);
        }
    }
    public static void DrawUpperFrame(this Battle_Frame_Data frameData, Texture2D texture, Frame_Data fd, SpriteBatch spriteBatch, Vector2 loc, Matrix transform, Vector2 offset, Vector2 scale, bool flip, bool add, int opacity, int blend_mode) {
        DrawUpperFrames(frameData, texture, fd, spriteBatch, new Battle_Animation_Data { frames = { frameData } }, 0, 0, loc, transform, offset, scale, flip, add, opacity, blend_mode, Color.White);
    }
    public static void DrawUpperFrames(this Battle_Frame_Data frameData, Texture2D texture, Frame_Data fd, SpriteBatch spriteBatch, Battle_Animation_Data anim_data, int anim_index, int frame_index, Vector2 loc, Matrix transform, Vector2 offset, Vector2 scale, bool flip, bool add, int opacity, int blend_mode, Color color) {
        for (int i = 0; i < frameData.Upper_Frames.Count; i++) {
            // Upper images are numbered after the lower ones, so with three lower images the first
            // upper image is image 3.
            frameData.DrawFrameImage(texture, fd, spriteBatch, anim_data, anim_index, frame_index, loc, transform, offset, scale, flip, add, opacity, blend_mode, color, i + frameData.Lower_Frames.Count, frameData.Upper_Frames[i]);
        }
    }

    public static void DrawFrameImage(this Battle_Frame_Data frameData, Texture2D texture, Frame_Data fd, SpriteBatch spriteBatch, Battle_Animation_Data anim_data, int anim_index, int frame_index, Vector2 loc, Matrix transform, Vector2 offset, Vector2 scale, bool flip, bool add, int opacity, int blend_mode, Color color, int image_index, Battle_Frame_Image_Data index_data) {
        int index = anim_data.image_index(anim_index, frame_index, image_index);
        if (index < 0 || (fd != null && index >= fd.offsets.Count)) {
            return;
        }

        // The caller's offset is folded into the position, and the variable is then reused as the
        // draw origin.
        loc -= offset;
        offset = Vector2.Zero;
        Vector2 part_loc = anim_data.image_location(anim_index, frame_index, image_index);
        Vector2 part_scale = anim_data.image_scale(anim_index, frame_index, image_index);
        // Both opacities run from 0 to 255 and are multiplied as fractions, so 255 and 128 give
        // about 0.5.
        float part_opacity = (float)anim_data.image_opacity(anim_index, frame_index, image_index) / 255 * ((float)opacity / 255);
        // Converts degrees to radians, so 90 becomes π/2.
        float part_rotation = anim_data.image_rotation(anim_index, frame_index, image_index) / 180 * (float)Math.PI;

        // Blend Mode
        int blend;
        // A nonzero blend_mode argument overrides the image's own blend mode.
        if (blend_mode != 0) {
            blend = blend_mode;
        } else {
            blend = index_data.blend_mode;
        }
        // Each colour channel is scaled to 0-1 by the opacity. Mode 1 forces alpha to zero; other
        // modes scale alpha the same way as the channels.
        if (blend == 1) {
            color = new Color(color.R * part_opacity / 255, color.G * part_opacity / 255, color.B * part_opacity / 255, 0f);
        } else {
            color = new Color(color.R * part_opacity / 255, color.G * part_opacity / 255, color.B * part_opacity / 255, color.A * part_opacity / 255);
        }

        Vector2 frame_offset = Vector2.Zero;
        Rectangle? sourceRect = GetSourceRect(frameData, texture, index, fd);
        if (!sourceRect.HasValue) {
            return;
        }

        if (fd != null) {
            frame_offset = new Vector2(fd.offsets[index].X, fd.offsets[index].Y);
            offset = frame_offset;
        } else {
            // Without frame data, the origin is the centre of a 192-pixel cell.
            offset = new Vector2(96);
        }

        // When exactly one of the two flips is set, the origin is mirrored within the source width
        // and the rotation is reversed. A width-192 image with origin X 40 pivots at 152.
        if (flip ^ index_data.flipped) {
            offset.X = sourceRect.Value.Width - offset.X;
            part_rotation *= -1;
        }

        // The part's location is scaled, mirrored in X when flip is set, added to the location,
        // and then passed through the transform matrix.
        spriteBatch.Draw(texture, Vector2.Transform((part_loc * scale * new Vector2(flip ? -1 : 1, 1)) + loc, transform),
            sourceRect.Value,
            color,
            part_rotation,
            offset,
            part_scale * scale,
            flip ^ index_data.flipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
    }
}
