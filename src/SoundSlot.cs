using MonoGame.Framework.Audio;

struct SoundSlot {
    public bool Enabled;
    public SoundEffect Effect;
    public SoundEffectInstance Instance;

    public SoundSlot(bool enabled, SoundEffect effect, SoundEffectInstance instance) {
        Enabled = enabled; Effect = effect; Instance = instance;
    }
}
