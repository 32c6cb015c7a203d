using Microsoft.Xna.Framework;

namespace YetiLibrary
{
    /// <summary>
    /// A segment with a radius: the ends start and end, and its radius
    /// </summary>
    class Capsule
    {
        public Vector2 start, end;
        public float radius;

        /// <summary>
        /// With start equal to end, the capsule is a circle of this radius.
        /// </summary>
        public Capsule(Vector2 start, Vector2 end, float radius)
        {
            this.start = start;
            this.end = end;
            this.radius = radius;
        }
    }
}
