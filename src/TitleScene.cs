using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YetiLibrary;

sealed class TitleScene : ModeBase
{
    int timer = 0;
    int timer_2;
    bool hasTransitioned;
    Sprite tru_title, quote, has_cleared, thin_line;

    public TitleScene()
    {
        defaultLabel = ResourceLookup.Get(-1626429573);
        tru_title = new Sprite();
        quote = new Sprite();
        has_cleared = new Sprite();
        thin_line = new Sprite();
        LoadTitleSprites();
        ContentHolder.GetAudio().play_bgm(ResourceLookup.Get(-1626430205));
    }

    static Random rand = new Random();
    protected void LoadTitleSprites()
    {
        tru_title.texture = ContentHolder.Content.Load<Texture2D>(String.Format(ResourceLookup.Get(-1626431041), rand.Next(3) + 1));
        quote.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626431076));
        has_cleared.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626431362));
        has_cleared.opacity = 0;
        thin_line.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177));
        thin_line.dest_rect = new Rectangle?(new Rectangle(0, 0, 480, 270));
        thin_line.tint = new Color(0, 0, 0, 255);
    }
    public override void update_bg()
    {
        if (HandleSoftReset())
            return;
        if (hasTransitioned)
        {
            has_cleared.opacity = ((timer % 30) < 15) ? 255 : 0;
            if (timer >= 120)
                SetPending(ResourceLookup.Get(-1626429595), new object[] { 1 });
            else
            {
                if (timer == 90)
                    ContentHolder.GetAudio().bgm_fade(30);
                if (timer > 90)
                    thin_line.tint.A = (byte)((timer - 90) * 255 / 30);
                timer++;
            }
        }
        else if (timer < 60)
        {
            timer++;
            thin_line.tint.A = (byte)(255 - 255 * timer / 60);
        }
        else
        {
            timer_2 = (timer_2 + 1) % 90;
            has_cleared.opacity = ((timer_2 > 45) ? 90 - timer_2 : timer_2) * 255 / 45;
            if (timer >= -30 && Input.triggered(Inputs.Start))
            {
                ContentHolder.GetAudio().play_se(ResourceLookup.Get(-1626430087), ResourceLookup.Get(-1626431399));
                ContentHolder.Progress.BeginRun();
                hasTransitioned = true;
                timer = 0;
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
        tru_title.draw(spriteBatch);
        quote.draw(spriteBatch);
        has_cleared.draw(spriteBatch);
        thin_line.draw(spriteBatch);
        spriteBatch.End();
    }
}
