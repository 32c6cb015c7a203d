using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace YetiLibrary
{
    static class Additional_Math
    {
        public static Vector2 from_polar(float angle, float length)
        {
            return new Vector2((float)Math.Cos(angle) * length, (float)Math.Sin(angle) * length);
        }

        static float cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>
        /// Points where segment a1-a2 meets segment b1-b2: none, one, or the ends of their shared part
        /// </summary>
        public static List<Vector2> intersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            List<Vector2> result = new List<Vector2>();
            Vector2 r = a2 - a1, s = b2 - b1;
            // Zero when the segments are parallel or either has no length.
            float denom = cross(r, s);
            // Divided by denom, these give t along a and u along b.
            float along_a = cross(b1 - a1, s), along_b = cross(b1 - a1, r);
            if (denom == 0)
            {
                // Parallel: only collinear segments can share points
                if (along_b != 0)
                    return result;
                // On one collinear line, the shared part ends at endpoints of a or b. Duplicates
                // are dropped, so segments touching end to end give one point.
                foreach (Vector2 point in new Vector2[] { a1, a2, b1, b2 })
                    if (on_segment(point, a1, a2) && on_segment(point, b1, b2) && !result.Contains(point))
                        result.Add(point);
                return result;
            }
            // Example: a from (0,0) to (2,0), b from (1,-1) to (1,1): denom 4 and along_a 2 give t
            // 0.5, so the point is (1,0).
            float t = along_a / denom, u = along_b / denom;
            if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
                result.Add(a1 + t * r);
            return result;
        }
        static bool on_segment(Vector2 point, Vector2 start, Vector2 end)
        {
            // Checks the bounding box only, so it tells the point is on the segment only for
            // points already on its line.
            return point.X >= Math.Min(start.X, end.X) && point.X <= Math.Max(start.X, end.X) &&
                point.Y >= Math.Min(start.Y, end.Y) && point.Y <= Math.Max(start.Y, end.Y);
        }

        /// <summary>
        /// Whether the point is inside the polygon (even-odd rule)
        /// </summary>
        public static bool Point_In_Polygon(int x, int y, Vector2[] polygon)
        {
            bool inside = false;
            // j trails i, so the first edge runs from the last vertex to the first. An empty
            // polygon gives false.
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                // The half-open Y test counts a vertex on the ray once. It also keeps the two Ys
                // apart, so the division never divides by zero.
                if ((polygon[i].Y > y) != (polygon[j].Y > y) &&
                        x < (polygon[j].X - polygon[i].X) * (y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) + polygon[i].X)
                    inside = !inside;
            }
            return inside;
        }

        public static bool segment_intersects_circle(Vector2 start, Vector2 end, Vector2 centre, float radius)
        {
            Vector2 segment = end - start;
            // The nearest point of the segment to the centre; a zero-length segment uses start.
            float t = segment == Vector2.Zero ? 0 :
                MathHelper.Clamp(Vector2.Dot(centre - start, segment) / segment.LengthSquared(), 0, 1);
            return Vector2.DistanceSquared(start + t * segment, centre) <= radius * radius;
        }

        /// <summary>
        /// Moves value toward target by step, without passing it
        /// </summary>
        public static double double_closer(double value, double target, double step)
        {
            if (Math.Abs(target - value) <= step)
                return target;
            // Example: value 0.9, target 0.5, step 0.005 gives 0.895.
            return value + Math.Sign(target - value) * step;
        }

        /// <summary>
        /// Whether the two angles are within a quarter turn of each other
        /// </summary>
        public static bool angle_within_quarter(float angle1, float angle2)
        {
            // WrapAngle makes 350 and 10 degrees 20 degrees apart, not 340.
            return Math.Abs(MathHelper.WrapAngle(angle1 - angle2)) <= MathHelper.PiOver2;
        }
    }
}
