/*
 * Follows the same timetable as ResultFadeScene with a different picture and default label. It
 * fades in over frames 30 to 89 and holds until 540 unless Start is pressed. It then fades out
 * until 600 and calls SetPending at 630 with the same key.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YetiLibrary;

/// <summary>
/// Fades a full-screen picture in and out, then moves on.
/// </summary>
sealed class SplashFadeScene : ModeBase
{
    int timer = 0;
    Sprite ending;

    public SplashFadeScene()
    {
        defaultLabel = ResourceLookup.Get(-1626430302);
        ending = new Sprite();
        ending.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626431110));
        ending.opacity = 0;
    }

    public override void update_bg()
    {
        if (HandleSoftReset())
            return;
        // Start skips the rest of the hold only once the fade-in has begun.
        if (timer >= 30 && timer < 540 && Input.triggered(Inputs.Start))
            timer = 540;
        // Fade in.
        if (timer >= 30 && timer < 90)
            ending.opacity = (timer - 30) * 255 / 60;
        // Fades out from 255 at 540 to 0 at 600. The timer keeps counting, so the 630 check fires
        // only once.
        if (timer >= 540 && timer <= 600)
            ending.opacity = (600 - timer) * 255 / 60;
        if (timer == 630)
            SetPending(ResourceLookup.Get(-1626430322), null);
        timer++;
        base.update_bg();
    }
    public override void DrawLayers(SpriteBatch spriteBatch, GraphicsDevice graphics, List<RenderTarget2D> rt)
    {
        base.DrawLayers(spriteBatch, graphics, rt);
        graphics.SetRenderTarget(rt[0]);
        graphics.Clear(Color.Transparent);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
        ending.draw(spriteBatch);
        spriteBatch.End();
    }
}
