/*
 * Three backdrop presentations, each loading its pictures in the constructor, advancing an
 * optional frame counter in Update and reading it in Draw. Every Draw first places a fixed 480 by
 * 270 backdrop at the screen origin, then stacks layers anchored at center plus the offset divided
 * by a per-layer divisor, so a larger divisor makes a layer shift less and gives a parallax
 * effect. Overlays that must stay aligned with a layer reuse that layer's anchor. The final pair
 * in each Draw uses the undivided offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class AnimatedBanner : BossPresentation {
    /// <summary>
    /// Frame counter cycling 0 to 119; Update adds one per call and Draw uses it to choose an
    /// overlay frame.
    /// </summary>
    int blink = 0;
    /// <summary>
    /// Second picture, source of one parallax layer and of all the timed overlay frames.
    /// </summary>
    Texture2D lokiTexture;

    public AnimatedBanner() {
        Texture = ContentHolder.Content.Load<Texture2D>("Graphics/Pictures/P21_sky");
        lokiTexture = ContentHolder.Content.Load<Texture2D>("Graphics/Pictures/P21_Loki");
    }

    public override void Update() {
        // Wraps at 120, so the overlay sequence in Draw repeats every 120 Update calls.
        blink = (blink + 1) % 120;
    }

    public override void Draw(SpriteBatch spriteBatch, Vector2 offset) {
        Vector2 center = new Vector2(240f, 270f);
        spriteBatch.Draw(Texture, Vector2.Zero, new Rectangle(1568, 1778, 480, 270), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);
        // Divisor (3, 8): an offset of (30, 16) moves this layer by only (10, 2). Origin (1024,
        // 320) centres the 2048-wide source on the anchor with its bottom edge there.
        spriteBatch.Draw(lokiTexture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(3f, 8f)), new Rectangle(0, 0, 2048, 320), Color.White, 0.0f, new Vector2(1024, 320), Vector2.One, SpriteEffects.None, 0f);
        // Paired with the next draw: this 1400-wide source with origin x 1200 spans anchor x minus
        // 1200 to plus 200, and the next piece, with origin x -200, starts at plus 200, so the two
        // meet edge to edge.
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(1.5f, 1.25f)), new Rectangle(0, 216, 1400, 480), Color.White, 0.0f, new Vector2(1200, 400), Vector2.One, SpriteEffects.None, 0f);
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(1.5f, 1.25f)), new Rectangle(0, 616, 1000, 400), Color.White, 0.0f, new Vector2(-200, 400), Vector2.One, SpriteEffects.None, 0f);
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(1.175f, 1.0625f)), new Rectangle(0, 1736, 1000, 280), Color.White, 0.0f, new Vector2(1200, 280), Vector2.One, SpriteEffects.None, 0f);
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(1.175f, 1.0625f)), new Rectangle(0, 1016, 1000, 280), Color.White, 0.0f, new Vector2(-200, 280), Vector2.One, SpriteEffects.None, 0f);
        // Same seam with a 2048-wide source: it ends at anchor x plus 848, exactly where the
        // 352-wide piece with origin x -848 begins.
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(1.0625f, 1f)), new Rectangle(0, 1296, 2048, 440), Color.White, 0.0f, new Vector2(1200, 440), Vector2.One, SpriteEffects.None, 0f);
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(1.0625f, 1f)), new Rectangle(1400, 0, 352, 440), Color.White, 0.0f, new Vector2(-848, 440), Vector2.One, SpriteEffects.None, 0f);
        // Same anchor as the layer just drawn, so the overlay frames stay aligned with it as the
        // offset changes.
        Vector2 blinkPos = Vector2Extensions.TruncateComponents(center + offset / new Vector2(1.0625f, 1f));
        // Only the first 24 of the 120 ticks can show an overlay, in four 6-tick steps whose last
        // 2 ticks draw nothing: ticks 0-3, 6-9, 12-15 and 18-21.
        if (blink < 24 && blink % 6 < 4) {
            if (blink < 6) {
                spriteBatch.Draw(lokiTexture, blinkPos, new Rectangle(0, 320, 2048, 200), Color.White, 0.0f, new Vector2(1200, 300), Vector2.One, SpriteEffects.None, 0f);
                spriteBatch.Draw(lokiTexture, blinkPos, new Rectangle(0, 520, 352, 200), Color.White, 0.0f, new Vector2(-848, 300), Vector2.One, SpriteEffects.None, 0f);
            } else if (blink - 6 < 6) {
                spriteBatch.Draw(lokiTexture, blinkPos, new Rectangle(0, 840, 2048, 320), Color.White, 0.0f, new Vector2(1200, 420), Vector2.One, SpriteEffects.None, 0f);
                spriteBatch.Draw(lokiTexture, blinkPos, new Rectangle(352, 520, 352, 320), Color.White, 0.0f, new Vector2(-848, 420), Vector2.One, SpriteEffects.None, 0f);
            } else if (blink - 12 < 6) {
                spriteBatch.Draw(lokiTexture, blinkPos, new Rectangle(0, 1160, 2048, 236), Color.White, 0.0f, new Vector2(1200, 336), Vector2.One, SpriteEffects.None, 0f);
                spriteBatch.Draw(lokiTexture, blinkPos, new Rectangle(704, 520, 352, 236), Color.White, 0.0f, new Vector2(-848, 336), Vector2.One, SpriteEffects.None, 0f);
            } else {
                spriteBatch.Draw(lokiTexture, blinkPos, new Rectangle(0, 1396, 2048, 260), Color.White, 0.0f, new Vector2(1200, 360), Vector2.One, SpriteEffects.None, 0f);
            }
        }
        //Foreground
        spriteBatch.Draw(Texture, center + offset, new Rectangle(0, 0, 1400, 108), Color.White, 0.0f, new Vector2(1400, 108), Vector2.One, SpriteEffects.None, 0f);
        // With the previous draw it spans anchor x minus 1400 to plus 1400, bottoms on the anchor,
        // and uses the raw offset without truncation, so it moves one-for-one with it.
        spriteBatch.Draw(Texture, center + offset, new Rectangle(0, 108, 1400, 108), Color.White, 0.0f, new Vector2(0, 108), Vector2.One, SpriteEffects.None, 0f);
    }
}

class BlinkingPanel : BossPresentation {
    /// <summary>
    /// Counter cycling 0 to 19; the overlay switches frames at 10.
    /// </summary>
    int blink = 0;

    public BlinkingPanel() {
        Texture = ContentHolder.Content.Load<Texture2D>("Graphics/Pictures/P21_Egis_sky");
    }

    public override void Update() {
        blink = (blink + 1) % 20;
    }

    public override void Draw(SpriteBatch spriteBatch, Vector2 offset) {
        Vector2 center = new Vector2(240f, 270f);
        spriteBatch.Draw(Texture, Vector2.Zero, new Rectangle(1400, 0, 480, 270), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);
        // Multiplying by (1/48, 0) keeps a 48th of the horizontal offset and drops the vertical
        // one entirely.
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset * new Vector2(1f / 48, 0)), new Rectangle(1400, 270, 640, 270), Color.White, 0.0f, new Vector2(320, 270), Vector2.One, SpriteEffects.None, 0f);
        // Scaled to 0.7, the 1600-wide source covers 1120 pixels centred on the anchor, its bottom
        // on the anchor's y.
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(24, 3 * 24)), new Rectangle(0, 1256, 1600, 480), Color.White, 0.0f, new Vector2(800, 480), new Vector2(0.7f, 0.7f), SpriteEffects.None, 0f);
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(16, 3 * 16)), new Rectangle(0, 776, 1600, 480), Color.White, 0.0f, new Vector2(800, 480), new Vector2(0.7f, 0.7f), SpriteEffects.None, 0f);

        // Divisor (2, 4) moves these frames more than the far layers but less than the full-offset
        // pair.
        Vector2 blinkPos = Vector2Extensions.TruncateComponents(center + offset / new Vector2(2, 4));
        // Ticks 0-9 show the first pair and 10-19 the second, so the frames alternate every 10
        // Update calls.
        if (blink < 10) {
            spriteBatch.Draw(Texture, blinkPos, new Rectangle(0, 216, 1400, 140), Color.White, 0.0f, new Vector2(1400, 140), Vector2.One, SpriteEffects.None, 0f);
            spriteBatch.Draw(Texture, blinkPos, new Rectangle(0, 356, 1400, 140), Color.White, 0.0f, new Vector2(0, 140), Vector2.One, SpriteEffects.None, 0f);
        } else {
            spriteBatch.Draw(Texture, blinkPos, new Rectangle(0, 496, 1400, 140), Color.White, 0.0f, new Vector2(1400, 140), Vector2.One, SpriteEffects.None, 0f);
            spriteBatch.Draw(Texture, blinkPos, new Rectangle(0, 636, 1400, 140), Color.White, 0.0f, new Vector2(0, 140), Vector2.One, SpriteEffects.None, 0f);
        }
        //Foreground
        spriteBatch.Draw(Texture, center + offset, new Rectangle(0, 0, 1400, 108), Color.White, 0.0f, new Vector2(1400, 108), Vector2.One, SpriteEffects.None, 0f);
        spriteBatch.Draw(Texture, center + offset, new Rectangle(0, 108, 1400, 108), Color.White, 0.0f, new Vector2(0, 108), Vector2.One, SpriteEffects.None, 0f);
    }
}

class StaticPanel : BossPresentation {
    public StaticPanel() {
        Texture = ContentHolder.Content.Load<Texture2D>("Graphics/Pictures/P21_Loki_sky");
    }

    /// <summary>
    /// Holds no animation state, so there is nothing to advance.
    /// </summary>
    public override void Update() {
    }

    public override void Draw(SpriteBatch spriteBatch, Vector2 offset) {
        Vector2 center = new Vector2(240f, 270f);
        spriteBatch.Draw(Texture, Vector2.Zero, new Rectangle(1400, 0, 480, 270), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(8, 12)), new Rectangle(0, 1480, 2048, 400), Color.White, 0.0f, new Vector2(1024, 400), new Vector2(.8f, .8f), SpriteEffects.None, 0f);
        spriteBatch.Draw(Texture, Vector2Extensions.TruncateComponents(center + offset / new Vector2(4, 6)), new Rectangle(0, 1080, 2048, 400), Color.White, 0.0f, new Vector2(1024, 400), new Vector2(.95f, .95f), SpriteEffects.None, 0f);
        // Undivided offset: these two halves meet at the anchor x and move fully with the offset.
        spriteBatch.Draw(Texture, center + offset, new Rectangle(0, 540, 1400, 540), Color.White, 0.0f, new Vector2(1400, 540), Vector2.One, SpriteEffects.None, 0f);
        spriteBatch.Draw(Texture, center + offset, new Rectangle(0, 0, 1400, 540), Color.White, 0.0f, new Vector2(0, 540), Vector2.One, SpriteEffects.None, 0f);
    }
}
