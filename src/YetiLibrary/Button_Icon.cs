using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace YetiLibrary
{
    /// <summary>
    /// One 16x16 cell of an icon sheet, counted along its rows
    /// </summary>
    class Button_Icon
    {
        const int Size = 16;
        int index;
        Texture2D texture;
        public Vector2 loc;

        public Button_Icon(int index, Texture2D texture)
        {
            this.index = index;
            this.texture = texture;
        }

        // The same cell at the same place, moved on its own
        public Button_Icon Clone()
        {
            return (Button_Icon)MemberwiseClone();
        }

        public void draw(SpriteBatch sprite_batch)
        {
            // Example: a 64-wide sheet has 4 columns, so index 5 is the cell at (16, 16).
            int columns = texture.Width / Size;
            sprite_batch.Draw(texture, loc, new Rectangle(index % columns * Size, index / columns * Size, Size, Size), Color.White);
        }
    }
}
