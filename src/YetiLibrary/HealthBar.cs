using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace YetiLibrary
{
    /// <summary>
    /// A bar filled to its ratio, with a trail that follows lost health down.
    /// </summary>
    class HealthBar
    {
        const int Width = 200, Height = 8;
        bool isPlayer, stunned;
        Vector2 loc;
        float ratio = 1f, trail = 1f;

        public HealthBar(bool isPlayer, Vector2 loc)
        {
            this.isPlayer = isPlayer;
            this.loc = loc;
        }

        public void SetValues(float ratio, bool stunned)
        {
            // Clamping keeps the drawn widths between 0 and Width.
            this.ratio = MathHelper.Clamp(ratio, 0f, 1f);
            this.stunned = stunned;
        }

        public void Update()
        {
            // Healing moves the trail up at once. Damage drains it by 0.005 an update, so dropping
            // from 1 to 0.5 takes 100 updates.
            trail = trail < ratio ? ratio : (float)Additional_Math.double_closer(trail, ratio, 0.005f);
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            Texture2D fill = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177));
            int x = (int)loc.X + 4, y = (int)loc.Y + 2;
            // One pixel larger on each side, a black border.
            sprite_batch.Draw(fill, new Rectangle(x - 1, y - 1, Width + 2, Height + 2), Color.Black);
            sprite_batch.Draw(fill, new Rectangle(x, y, (int)(Width * trail), Height), Color.DarkRed);
            Color color = stunned ? Color.Gold : isPlayer ? Color.LimeGreen : Color.MediumPurple;
            // Drawn over the trail, so the dark red shows only the health lost lately.
            sprite_batch.Draw(fill, new Rectangle(x, y, (int)(Width * ratio), Height), color);
        }
    }
}
