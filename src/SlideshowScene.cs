using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YetiLibrary;

/// <summary>
/// Pages through a series of pictures, each fading in and out.
/// </summary>
sealed class SlideshowScene : ModeBase
{
    int slide_index;
    Sprite slide;
    int timer = -41;

    public SlideshowScene()
    {
        defaultLabel = ResourceLookup.Get(-1626430322);
        slide = new Sprite();
        LoadSlideTexture();
    }

    protected void LoadSlideTexture()
    {
        slide.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626431179) + SoundPathTable.Paths[slide_index]);
        slide.opacity = 0;
    }

    public override void update_bg()
    {
        if (HandleSoftReset())
            return;
        timer++;
        if (timer <= 60)
            slide.opacity = 255 * timer / 60;
        else if (240 - timer <= 60)
            slide.opacity = 255 * (240 - timer) / 60;
        if (timer >= -30)
        {
            if (Input.triggered(Inputs.Start))
                SetPending(ResourceLookup.Get(-1626429573), null);
            else if (timer >= 240 || Input.triggered(Inputs.A))
            {
                slide_index++;
                timer = 0;
                if (slide_index >= SoundPathTable.Paths.Length)
                    SetPending(ResourceLookup.Get(-1626429573), null);
                else
                    LoadSlideTexture();
            }
        }
        base.update_bg();
    }
    public override void DrawLayers(SpriteBatch spriteBatch, GraphicsDevice graphics, List<RenderTarget2D> rt)
    {
        base.DrawLayers(spriteBatch, graphics, rt);
        graphics.SetRenderTarget(rt[0]);
        graphics.Clear(Color.Transparent);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
        slide.draw(spriteBatch);
        spriteBatch.End();
    }
}
