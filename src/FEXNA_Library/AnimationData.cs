using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

// The animation data, as read from Content/Data/Animations.json (ContentHolder_Animation.cs)
namespace FEXNA_Library
{
    public enum Frame_Tween_Types { Rotation, RotZ }

    // A sound and the tick of its frame it plays on
    public class Sound_Data
    {
        public int Key;
        public string Value;
    }

    // A sprite sheet's cells: source rectangles and, for each, the point drawn at the sprite's location
    public class Frame_Data
    {
        public List<Vector2> offsets = new List<Vector2>();
        public List<Rectangle> src_rects = new List<Rectangle>();
    }

    // One image of a frame: its cell, and where and how it is drawn from the sprite's location
    public class Battle_Frame_Image_Data
    {
        public int index;
        public Vector2 loc;
        public Vector2 scale = Vector2.One;
        public int opacity = 255;
        public float rotation;
        public int blend_mode;
        public bool flipped;
    }

    /// <summary>
    /// time is how many ticks the frame lasts.
    /// </summary>
    public class Battle_Frame_Data
    {
        public int time;
        public List<Sound_Data> sounds = new List<Sound_Data>();
        public List<Battle_Frame_Image_Data> Lower_Frames = new List<Battle_Frame_Image_Data>();
        public List<Battle_Frame_Image_Data> Upper_Frames = new List<Battle_Frame_Image_Data>();

        // Images are counted through the lower ones, then the upper ones
        public Battle_Frame_Image_Data Image(int image)
        {
            // With 2 lower images, image 3 is Upper_Frames[1]; an index past both lists throws.
            return image < Lower_Frames.Count ? Lower_Frames[image] : Upper_Frames[image - Lower_Frames.Count];
        }
    }

    /// <summary>
    /// Frames of 3 and 4 ticks give a duration of 6; no frames give -1.
    /// </summary>
    public class Battle_Animation_Data
    {
        public bool loop;
        public List<Battle_Frame_Data> frames = new List<Battle_Frame_Data>();
        List<Battle_Animtion_Modifier> modifiers = new List<Battle_Animtion_Modifier>();

        // The last tick, counted from 0 over all frames
        public int duration { get { return frames.Sum(frame => frame.time) - 1; } }

        // The same animation drawn with these modifiers
        public Battle_Animation_Data Modified(List<Battle_Animtion_Modifier> modifiers)
        {
            // A shallow copy: frames is shared with this animation, only the modifiers list
            // differs.
            Battle_Animation_Data animation = (Battle_Animation_Data)MemberwiseClone();
            animation.modifiers = modifiers;
            return animation;
        }

        /// <summary>
        /// image counts lower then upper images, as in Battle_Frame_Data.Image.
        /// </summary>
        public int image_index(int anim, int frame, int image) { return frames[frame].Image(image).index; }
        public Vector2 image_location(int anim, int frame, int image) { return frames[frame].Image(image).loc; }
        public Vector2 image_scale(int anim, int frame, int image) { return frames[frame].Image(image).scale; }
        public int image_opacity(int anim, int frame, int image) { return frames[frame].Image(image).opacity; }
        // Degrees
        public float image_rotation(int anim, int frame, int image)
        {
            // Every modifier for this image adds its value whatever its type; with none the
            // frame's own rotation is returned.
            return frames[frame].Image(image).rotation +
                modifiers.Where(modifier => modifier.image == image).Sum(modifier => modifier.value);
        }
    }

    // A tween on one image of every frame: both types turn it, by degrees
    public class Battle_Animtion_Modifier
    {
        public Frame_Tween_Types type;
        public int image;
        public float value;
    }
}
