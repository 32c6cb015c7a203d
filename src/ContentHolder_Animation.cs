using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FEXNA_Library;

static partial class ContentHolder
{
    public class PaletteData { public Texture2D palette; }

    // One sprite name's entry in the animation data file
    class SpriteData
    {
        public int id;
        public List<int[]> palette;
        // x, y, width, height, then the cell's point drawn at the sprite's location
        public List<int[]> cells;
        // By offset from id
        public Dictionary<int, Battle_Animation_Data> animations;
    }

    static PaletteData paletteData = new PaletteData();
    static Dictionary<string, int> spriteIds;
    static Dictionary<string, Color[]> palettes;
    static Dictionary<string, Frame_Data> frameData;
    static Dictionary<int, Battle_Animation_Data> animationData;

    /// <summary>
    /// Every getter calls this first. A non-null animationData means the file has already been
    /// read.
    /// </summary>
    static void LoadAnimationData()
    {
        if (animationData != null)
            return;
        Dictionary<string, SpriteData> sprites;
        // SpriteData uses public fields, which System.Text.Json skips unless IncludeFields is set.
        using (Stream stream = TitleContainer.OpenStream(Path.Combine(Content.RootDirectory, "Data", "Animations.json")))
            sprites = JsonSerializer.Deserialize<Dictionary<string, SpriteData>>(stream,
                new JsonSerializerOptions { IncludeFields = true });
        spriteIds = new Dictionary<string, int>();
        palettes = new Dictionary<string, Color[]>();
        frameData = new Dictionary<string, Frame_Data>();
        animationData = new Dictionary<int, Battle_Animation_Data>();
        foreach (KeyValuePair<string, SpriteData> sprite in sprites)
        {
            spriteIds[sprite.Key] = sprite.Value.id;
            // Always 256 entries. Slots past the file's list keep the default Color, and more than
            // 256 entries throw.
            Color[] palette = new Color[256];
            for (int i = 0; i < sprite.Value.palette.Count; i++)
                palette[i] = new Color(sprite.Value.palette[i][0], sprite.Value.palette[i][1], sprite.Value.palette[i][2]);
            palettes[sprite.Key] = palette;
            Frame_Data cells = new Frame_Data();
            foreach (int[] cell in sprite.Value.cells)
            {
                // Each cell needs six numbers: [0..3] for the source rectangle, then [4] and [5]
                // for the offset.
                cells.src_rects.Add(new Rectangle(cell[0], cell[1], cell[2], cell[3]));
                cells.offsets.Add(new Vector2(cell[4], cell[5]));
            }
            frameData[sprite.Key] = cells;
            // Keys are id plus offset, and Add throws on a repeat, so sprite ids must leave room.
            // For example, id 100 with offset 5 collides with id 105 with offset 0.
            foreach (KeyValuePair<int, Battle_Animation_Data> animation in sprite.Value.animations)
                animationData.Add(sprite.Value.id + animation.Key, animation.Value);
        }
    }

    // Base animation id of a sprite name
    public static int GetSpriteId(string name) { LoadAnimationData(); return spriteIds[name]; }
    public static Battle_Animation_Data GetAnimation(int id) { LoadAnimationData(); return animationData[id]; }
    // 256-colour palettes by sprite name
    public static Dictionary<string, Color[]> GetPalettes() { LoadAnimationData(); return palettes; }
    // Sprite sheet cells by sprite name
    public static Dictionary<string, Frame_Data> GetFrameData() { LoadAnimationData(); return frameData; }
    // The 256x1 texture a palette is uploaded to
    public static PaletteData GetPaletteData()
    {
        // Created on the first call from the graphics device behind Content, then reused.
        if (paletteData.palette == null)
            paletteData.palette = new Texture2D(((IGraphicsDeviceService)Content.ServiceProvider.GetService(
                typeof(IGraphicsDeviceService))).GraphicsDevice, 256, 1);
        return paletteData;
    }
}
