/*
 * Truncates each component toward zero, so (-1.7, 2.9) becomes (-1, 2).
 */
using Microsoft.Xna.Framework;

public static class Vector2Extensions {
    public static Vector2 TruncateComponents(this Vector2 v) {
        return new Vector2((int)v.X, (int)v.Y);
    }
}
