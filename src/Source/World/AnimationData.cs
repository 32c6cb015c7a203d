using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FEXNA_Library
{
    public enum Frame_Tween_Types { Rotation, RotZ }

    public class Sound_Data
    {
        public int Key;
        public string Value;
    }

    public class Frame_Data
    {
        public List<Vector2> offsets = new List<Vector2>();
        public List<Rectangle> src_rects = new List<Rectangle>();
    }

    public class Battle_Frame_Image_Data
    {
        public int blend_mode;
        public bool flipped;
    }

    public class Battle_Frame_Data
    {
        public List<Sound_Data> sounds = new List<Sound_Data>();
        public List<Battle_Frame_Image_Data> Lower_Frames = new List<Battle_Frame_Image_Data>();
        public List<Battle_Frame_Image_Data> Upper_Frames = new List<Battle_Frame_Image_Data>();
    }

    public class Battle_Animation_Data
    {
        public int duration;
        public int image_index(int anim, int frame, int image) { return 0; }
        public Vector2 image_location(int anim, int frame, int image) { return Vector2.Zero; }
        public Vector2 image_scale(int anim, int frame, int image) { return Vector2.One; }
        public int image_opacity(int anim, int frame, int image) { return 255; }
        public float image_rotation(int anim, int frame, int image) { return 0; }
    }

    public class Battle_Animtion_Modifier
    {
    }
}
