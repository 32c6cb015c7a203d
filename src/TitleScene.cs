/*
 * Runs the title screen in two phases that share one timer. Before Start, the black cover fades
 * out over 60 frames and then the prompt pulses. Start plays a sound, calls BeginRun and restarts
 * the timer. In the second phase the prompt blinks, the music fades from frame 90 while the cover
 * returns to black by 120, and SetPending is then requested.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YetiLibrary;

sealed class TitleScene : ModeBase
{
    int timer = 0;
    int pulse_timer;
    bool hasTransitioned;
    Sprite title, quote, press_start, fade;

    public TitleScene()
    {
        defaultLabel = ResourceLookup.Get(-1626429573);
        title = new Sprite();
        quote = new Sprite();
        press_start = new Sprite();
        fade = new Sprite();
        LoadTitleSprites();
        ContentHolder.GetAudio().play_bgm(ResourceLookup.Get(-1626430205));
    }

    static Random rand = new Random();
    protected void LoadTitleSprites()
    {
        // rand.Next(3) + 1 gives 1, 2 or 3, and that number is formatted into the title texture
        // name, so each load picks one of three.
        title.texture = ContentHolder.Content.Load<Texture2D>(String.Format(ResourceLookup.Get(-1626431041), rand.Next(3) + 1));
        quote.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626431076));
        press_start.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626431362));
        press_start.opacity = 0;
        fade.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177));
        // The cover is a 480 by 270 rectangle tinted opaque black. Only its alpha changes
        // afterwards.
        fade.dest_rect = new Rectangle?(new Rectangle(0, 0, 480, 270));
        fade.tint = new Color(0, 0, 0, 255);
    }
    public override void update_bg()
    {
        if (HandleSoftReset())
            return;
        if (hasTransitioned)
        {
            // Blinks in a 30-frame cycle: visible for frames 0 to 14, hidden for 15 to 29.
            press_start.opacity = ((timer % 30) < 15) ? 255 : 0;
            if (timer >= 120)
                SetPending(ResourceLookup.Get(-1626429595), new object[] { 1 });
            else
            {
                if (timer == 90)
                    ContentHolder.GetAudio().bgm_fade(30);
                if (timer > 90)
                    fade.tint.A = (byte)((timer - 90) * 255 / 30);
                timer++;
            }
        }
        else if (timer < 60)
        {
            timer++;
            // timer is raised before the alpha is computed, so the first frame gives 251, frame 30
            // gives 128 and frame 60 gives 0.
            fade.tint.A = (byte)(255 - 255 * timer / 60);
        }
        else
        {
            pulse_timer = (pulse_timer + 1) % 90;
            // Triangle pulse over 90 frames: pulse_timer 45 gives full 255, and 0 gives 0.
            press_start.opacity = ((pulse_timer > 45) ? 90 - pulse_timer : pulse_timer) * 255 / 45;
            if (timer >= -30 && Input.triggered(Inputs.Start))
            {
                ContentHolder.GetAudio().play_se(ResourceLookup.Get(-1626430087), ResourceLookup.Get(-1626431399));
                ContentHolder.Progress.BeginRun();
                hasTransitioned = true;
                // Resetting timer lets the exit sequence above reuse it from zero.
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
        title.draw(spriteBatch);
        quote.draw(spriteBatch);
        press_start.draw(spriteBatch);
        fade.draw(spriteBatch);
        spriteBatch.End();
    }
}
