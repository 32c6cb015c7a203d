using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace YetiLibrary
{
    class Sprite
    {
        public Texture2D texture;
        public Vector2 loc, offset;
        public Vector2 scale = Vector2.One;
        public int opacity = 255;
        public Rectangle? dest_rect;
        public Color tint = Color.White;

        protected Color draw_color()
        {
            // Scales all four channels, alpha too; opacity 128 gives about half of tint.
            return tint * (opacity / 255f);
        }

        public virtual void draw(SpriteBatch sprite_batch)
        {
            if (texture == null)
                return;
            // A destination rectangle stretches the texture and ignores loc, offset and scale.
            if (dest_rect.HasValue)
                sprite_batch.Draw(texture, dest_rect.Value, draw_color());
            else
                sprite_batch.Draw(texture, loc, null, draw_color(), 0f, offset, scale, SpriteEffects.None, 0f);
        }
    }

    /// <summary>
    /// Draws Value with the bitmap font of its texture: one row of cells, in the order its Font gives
    /// </summary>
    class Text_Sprite : Sprite
    {
        // Font name: its glyphs in the order of their cells
        static readonly Dictionary<string, string> Glyphs =
            new Dictionary<string, string> { { "Digits", "0123456789/" } };
        const int CellSize = 8;

        public string Font = string.Empty;
        public string Value = string.Empty;

        public override void draw(SpriteBatch sprite_batch)
        {
            if (texture == null || string.IsNullOrEmpty(Value))
                return;
            // Font must be a key of Glyphs, or the lookup throws KeyNotFoundException.
            string glyphs = Glyphs[Font];
            for (int i = 0; i < Value.Length; i++)
            {
                int cell = glyphs.IndexOf(Value[i]);
                // A character missing from the font draws nothing but still takes its cell's
                // space.
                if (cell < 0)
                    continue;
                // The step between glyphs grows with scale: at scale 2 they are 16 apart.
                sprite_batch.Draw(texture, loc + new Vector2(i * CellSize, 0) * scale,
                    new Rectangle(cell * CellSize, 0, CellSize, CellSize), draw_color(), 0f, offset, scale, SpriteEffects.None, 0f);
            }
        }
    }
}
