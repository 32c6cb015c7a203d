using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

abstract class BossPresentation
{
    protected Texture2D Texture;
    abstract public void Update();
    abstract public void Draw(SpriteBatch spriteBatch, Vector2 offset);

    protected BossPresentation()
    {
    }

    public static BossPresentation Create(PresentationStyle style)
    {
        switch (style)
        {
            case PresentationStyle.Animated:
                return new AnimatedBanner();
            case PresentationStyle.Blinking:
                return new BlinkingPanel();
            case PresentationStyle.Static:
                return new StaticPanel();
            default:
                return null;
        }
    }
}
