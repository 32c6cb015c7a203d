using Microsoft.Xna.Framework.Graphics;

namespace YetiLibrary
{
    static class EffectCache
    {
        static Effect palette_effect;

        public static Effect GetPaletteEffect()
        {
            // Loaded on the first call only; every later call returns the same Effect.
            if (palette_effect == null)
                palette_effect = ContentHolder.Content.Load<Effect>("Effects/Palette");
            return palette_effect;
        }
    }
}
