/*
 * Bundles a SoundEffect, a SoundEffectInstance and a flag telling the owner whether to dispose the
 * effect.
 */
using MonoGame.Framework.Audio;

struct SoundSlot {
    public bool DisposeEffect;
    public SoundEffect Effect;
    public SoundEffectInstance Instance;

    public SoundSlot(bool dispose_effect, SoundEffect effect, SoundEffectInstance instance) {
        DisposeEffect = dispose_effect; Effect = effect; Instance = instance;
    }
}
