using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FEXNA_Library;

static partial class ContentHolder
{
    public class PaletteData { public Texture2D palette; }
    static PaletteData paletteData = new PaletteData();
    static Dictionary<string, Color[]> palettes = new Dictionary<string, Color[]>();
    static Dictionary<string, Frame_Data> frameData = new Dictionary<string, Frame_Data>();

    public static int ang(string name) { return 0; }
    public static Dictionary<string, Color[]> anp() { return palettes; }
    public static Dictionary<string, Frame_Data> anb() { return frameData; }
    public static PaletteData anc() { return paletteData; }
}
