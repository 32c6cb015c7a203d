using Microsoft.Xna.Framework.Input;

namespace YetiLibrary
{
    enum Inputs { Start, A }

    /// <summary>
    /// The keyboard, read once a frame.
    /// </summary>
    static class Input
    {
        public const Keys SoftResetKey = Keys.F5;
        static KeyboardState current, previous;

        public static void update(KeyboardState state)
        {
            // Must run once a frame before any read; otherwise presses are missed or seen twice.
            previous = current;
            current = state;
        }

        public static bool is_held(Keys key)
        {
            return current.IsKeyDown(key);
        }
        static bool is_pressed(Keys key)
        {
            // True only on the frame the key goes down.
            return current.IsKeyDown(key) && !previous.IsKeyDown(key);
        }

        // True on the frame the input is pressed
        public static bool triggered(Inputs input)
        {
            // Start is Enter; every other input is Z.
            return is_pressed(input == Inputs.Start ? Keys.Enter : Keys.Z);
        }
        public static bool soft_reset()
        {
            return is_pressed(SoftResetKey);
        }
    }
}
