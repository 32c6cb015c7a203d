using Microsoft.Xna.Framework;

namespace YetiLibrary
{
    /// <summary>
    /// A segment with a radius: the ends kt and ku, the radius kv
    /// </summary>
    class Capsule
    {
        public Vector2 kt, ku;
        public float kv;

        public Capsule(Vector2 start, Vector2 end, float radius)
        {
            kt = start;
            ku = end;
            kv = radius;
        }
    }
}
