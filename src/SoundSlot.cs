using Microsoft.Xna.Framework;
using MonoGame.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Security.Cryptography;

struct SoundSlot {
    public bool Enabled;
    public SoundEffect Effect;
    public SoundEffectInstance Instance;

    public SoundSlot(bool Wait1, SoundEffect Sound1, SoundEffectInstance SoundInstance1) {
        Enabled = Wait1; Effect = Sound1; Instance = SoundInstance1;
    }
}
