using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;
using YetiLibrary;

/// <summary>
/// Entity's collision rules, through an entity that only opens them up.
/// </summary>
public class EntityCollisionTests
{
    /// <summary>
    /// Every override is empty, so only the protected collision helpers it exposes do anything.
    /// </summary>
    sealed class Probe : Entity
    {
        protected override string DisplayName() { return string.Empty; }
        public override void UpdateFrame() { }
        protected override void AdvanceFrame() { }
        public override void GatherTargets(List<Entity> entities) { }
        public override void ApplyHitReaction(Entity source, Combatant combatant, List<Entity> entities) { }
        public bool Polygons(Vector2[] a, Vector2[] b) { return PolygonsIntersect(a, b); }
        public bool Shape(Vector2[] a, Capsule b) { return PolygonIntersectsShape(a, b); }
    }

    /// <summary>
    /// Corners in winding order, e.g. Box(0, 0, 10, 10) spans (0, 0) to (10, 10).
    /// </summary>
    static Vector2[] Box(float x, float y, float w, float h)
    {
        return new[] { new Vector2(x, y), new Vector2(x + w, y), new Vector2(x + w, y + h), new Vector2(x, y + h) };
    }

    [Fact]
    public void PolygonsOverlapWhenCrossingOrContainedButNotApart()
    {
        Probe probe = new Probe();
        Assert.True(probe.Polygons(Box(0, 0, 10, 10), Box(5, 5, 10, 10)));
        // No edges cross here, so these two check containment, in each order.
        Assert.True(probe.Polygons(Box(0, 0, 30, 30), Box(10, 10, 5, 5)));
        Assert.True(probe.Polygons(Box(10, 10, 5, 5), Box(0, 0, 30, 30)));
        Assert.False(probe.Polygons(Box(0, 0, 10, 10), Box(20, 0, 10, 10)));
    }

    [Fact]
    public void PolygonMeetsCapsuleAcrossItsSegmentOrWithinItsRadius()
    {
        // The beside-the-box segment runs 4 above the box's top edge at y 10: radius 5 reaches it,
        // radius 2 doesn't.
        Probe probe = new Probe();
        // The segment crosses the box
        Assert.True(probe.Shape(Box(0, 0, 10, 10), new Capsule(new Vector2(-5, 5), new Vector2(15, 5), 1)));
        // The segment passes beside the box, close enough for its radius
        Assert.True(probe.Shape(Box(0, 0, 10, 10), new Capsule(new Vector2(-5, 14), new Vector2(15, 14), 5)));
        // The same segment with a thin radius misses
        Assert.False(probe.Shape(Box(0, 0, 10, 10), new Capsule(new Vector2(-5, 14), new Vector2(15, 14), 2)));
    }
}
