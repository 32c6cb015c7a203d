/*
 * Shows the current boss's portrait as an intro. The portrait stays invisible for 60 frames, then
 * appears at full opacity with a sound effect and fades out over frames 64 to 73. At frame 180 the
 * scene calls SetPending with stage index 1 and the current boss, the layout BattleScene's
 * constructor reads from info.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YetiLibrary;

sealed class CharacterIntroScene : ModeBase
{
    int timer = 0;
    Sprite portrait;

    public CharacterIntroScene()
    {
        defaultLabel = ResourceLookup.Get(-1626429595);
        portrait = new Sprite();
        // Only Ramiel, Metatron and Uriel are given a portrait texture here.
        switch (ContentHolder.Progress.GetCurrentBoss())
        {
            case BossType.Ramiel:
                portrait.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626431198));
                break;
            case BossType.Metatron:
                portrait.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626431231));
                break;
            case BossType.Uriel:
                portrait.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626431004));
                break;
        }
        portrait.loc = new Vector2(0, -30);
        portrait.opacity = 0;
    }

    public override void update_bg()
    {
        // A soft reset returns before timer advances and before the base update runs.
        if (HandleSoftReset())
            return;
        switch (timer)
        {
            case 60:
                ContentHolder.GetAudio().play_se(ResourceLookup.Get(-1626430087), ResourceLookup.Get(-1626431029));
                portrait.opacity = 255;
                break;
            case 64:
            case 65:
            case 66:
            case 67:
            case 68:
            case 69:
            case 70:
            case 71:
            case 72:
            case 73:
                // Opacity drops by a tenth of 255 per frame: 64 gives 229 and 73 gives 0.
                portrait.opacity = (73 - timer) * 255 / 10;
                break;
            case 180:
                SetPending(ResourceLookup.Get(-1626429620), new object[] { 1, ContentHolder.Progress.GetCurrentBoss() });
                break;
        }
        timer++;
        base.update_bg();
    }
    public override void DrawLayers(SpriteBatch spriteBatch, GraphicsDevice graphics, List<RenderTarget2D> rt)
    {
        base.DrawLayers(spriteBatch, graphics, rt);
        // After the base layers, rt[0] is cleared to transparent and the portrait is drawn into it
        // alone.
        graphics.SetRenderTarget(rt[0]);
        graphics.Clear(Color.Transparent);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
        portrait.draw(spriteBatch);
        spriteBatch.End();
    }
}
