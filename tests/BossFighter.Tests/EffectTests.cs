using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using YetiLibrary;

/// <summary>
/// The palette effect the battle draws its entities with, loaded from the game's content.
/// </summary>
[Collection("Game")]
public class EffectTests
{
    readonly GameFixture fixture;

    // An entity only to set the effect up as every entity of the battle does
    sealed class Plain : Entity
    {
        protected override string DisplayName() { return null; }
        public override void UpdateFrame() { }
        protected override void AdvanceFrame() { }
        public override void GatherTargets(List<Entity> entities) { }
        public override void ApplyHitReaction(Entity source, Combatant combatant, List<Entity> entities) { }
    }

    public EffectTests(GameFixture fixture) { this.fixture = fixture; }

    [Fact]
    public void PaletteEffectDrawsASpriteAsTextureTimesColour()
    {
        fixture.Run(() =>
        {
            GraphicsDevice device = fixture.Game.GraphicsDevice;
            Effect effect = EffectCache.GetPaletteEffect();
            new Plain().ConfigureEffect(effect);
            using (Texture2D texture = new Texture2D(device, 1, 1))
            using (RenderTarget2D target = new RenderTarget2D(device, 4, 4))
            using (SpriteBatch batch = new SpriteBatch(device))
            {
                texture.SetData(new[] { new Color(0, 255, 255) });
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, effect);
                batch.Draw(texture, new Rectangle(0, 0, 2, 4), new Color(255, 0, 255));
                batch.End();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[16];
                target.GetData(pixels);
                Assert.Equal(new Color(0, 0, 255), pixels[0]);
                Assert.Equal(Color.Black, pixels[3]);
            }
        });
    }
}
