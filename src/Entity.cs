/*
 * Abstract base for game objects that move, hold health, collide and draw themselves. Subclasses
 * fill the body, hurt and hit rectangles and the capsules with offsets from the entity's position.
 * The polygon and capsule getters turn these into world-space shapes, mirrored when the entity
 * faces left, for the overlap tests. A hit runs in two phases: the attacker's TriggerCollisions
 * queues a pair on the target, and the target's FlushTriggers later passes each queued pair to
 * ApplyHitReaction. Scripted behaviour runs as queued coroutines stepped by RunCoroutines, and
 * drawing uploads a 256-colour palette to a shared texture before drawing the sprite or the debug
 * boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YetiLibrary;

abstract class Entity
{
    // Class atributes
    protected static List<Entity> EntityList;
    /// <summary>
    /// Static, so one list and one set are shared by every entity; they are assigned only through
    /// SetEntityList and SetEntitySet.
    /// </summary>
    protected static HashSet<Entity> EntitySet;
    // Object atributes
    protected Vector2 Position, Displacement, Momentum, PreviousPosition;
    protected AnimationModifierTracker Renderer;
    /// <summary>
    /// FlashTimer and InvulnerableTimer drop by one in each Update unless the entity is locked.
    /// LockTimer is set from the room's Energy when this entity lands a hit and drops by one on
    /// every RunCoroutines call. A timer counts as locked or stunned only while it is above zero.
    /// </summary>
    protected int StunTimer, LockTimer, FlashTimer, InvulnerableTimer;
    /// <summary>
    /// FrameCount rises on every Update, even while locked; ElapsedTicks counts RunCoroutines calls
    /// and restarts at zero whenever a routine finishes.
    /// </summary>
    protected int FrameCount, ElapsedTicks;
    // Status
    protected Combatant Room;
    /// <summary>
    /// Offsets from the entity's position as drawn facing right; the getters and Draw methods
    /// mirror them on the X axis when facing left. Room holds the current Combatant: it is cleared
    /// when a coroutine finishes, and it must be active for hurtboxes and capsules to count.
    /// </summary>
    protected Rectangle[] BodyBoxes, HurtBoxes, HitBoxes;
    /// <summary>
    /// Each capsule is a start offset, an end offset and a radius, turned into world coordinates by
    /// GetShapes.
    /// </summary>
    protected Capsule[] Shapes;
    private bool facingRight;
    private int health, maxHealth;

    /// <summary>
    /// Multiplies every box and capsule offset in the shape getters; at One the shapes match the
    /// stored offsets.
    /// </summary>
    private Vector2 drawScale = Vector2.One;
    /// <summary>
    /// Filled from the named palette by LoadPalette and uploaded by DrawPaletted; slots past the
    /// loaded palette's length keep their previous value, which starts as transparent black.
    /// </summary>
    protected Color[] Palette = new Color[256];

    // Script stuffs
    protected List<IEnumerator<int>> Coroutines = new List<IEnumerator<int>>();
    /// <summary>
    /// TriggerCollisions only hits a unit whose Neighbors list contains this entity.
    /// </summary>
    protected List<Entity> Neighbors = new List<Entity>();
    /// <summary>
    /// A set, so queuing the same source and Combatant twice before a flush gives one reaction.
    /// </summary>
    private HashSet<KeyValuePair<Entity, Combatant>> pendingTriggers = new HashSet<KeyValuePair<Entity, Combatant>>();

    /// <summary>
    /// Static scratch buffers shared by all entities; ComputeOverlapCentroid overwrites and sorts
    /// them for each overlapping pair, so their contents mean nothing outside that step.
    /// </summary>
    protected static float[] scratchX = new float[4];
    protected static float[] scratchY = new float[4];

    protected Entity()
    {
    }

    /// <summary>
    /// Key used for the sprite texture, the sprite id, the palette and the frame data lookups.
    /// </summary>
    protected abstract string DisplayName();
    public abstract void UpdateFrame();
    protected abstract void AdvanceFrame();
    public abstract void GatherTargets(List<Entity> entities);
    /// <summary>
    /// Called by FlushTriggers once for each queued source and the Combatant it hit with.
    /// </summary>
    public abstract void ApplyHitReaction(Entity source, Combatant combatant, List<Entity> entities);

    internal static void SetEntityList(List<Entity> entities) { EntityList = entities; }
    internal static void SetEntitySet(HashSet<Entity> entities) { EntitySet = entities; }

    public bool IsFacingRight() { return facingRight; }
    protected void SetFacingRight(bool value) { facingRight = value; }
    public int GetHealth() { return health; }
    protected void SetHealth(int value) { health = value; }
    public int GetMaxHealth() { return maxHealth; }
    protected void SetMaxHealth(int value) { maxHealth = value; }

    // Helper methods
    public Vector2 GetRoundedPosition() { return new Vector2((int)Position.X, (int)Position.Y); }
    public Vector2 GetDisplacement() { return Displacement; }
    public Vector2 GetMomentum() { return Momentum; }
    public Vector2 GetPreviousPosition() { return PreviousPosition; }
    /// <summary>
    /// Facing left flips the sign of X, so a left-facing Displacement of (-3, 1) reads as (3, 1),
    /// with forward as positive; SetFacedDisplacement applies the same flip in reverse.
    /// </summary>
    protected Vector2 GetFacedDisplacement() { return new Vector2((IsFacingRight() ? 1 : -1) * Displacement.X, Displacement.Y); }
    protected void SetFacedDisplacement(Vector2 displacement)
    {
        this.Displacement = new Vector2((this.IsFacingRight() ? 1 : -1) * displacement.X, displacement.Y);
    }
    /// <summary>
    /// Distance from the leftmost to the rightmost hitbox edge: boxes at X -4 width 6 and X 5 width
    /// 3 give max(2, 8) minus -4, so 12. No hitboxes gives 0.
    /// </summary>
    public int GetBoundsWidth()
    {
        if (HitBoxes == null || HitBoxes.Length == 0)
            return 0;
        int width = HitBoxes.Max(x => x.X + x.Width) -
            HitBoxes.Min(x => x.X);
        return width;
    }
    /// <summary>
    /// With the boxes from GetBoundsWidth, facing right returns the negated leftmost X, 4, and
    /// facing left returns the rightmost edge, 8; both read the unmirrored offsets.
    /// </summary>
    public int GetForwardEdge()
    {
        if (HitBoxes == null || HitBoxes.Length == 0)
            return 0;
        int dist;
        if (IsFacingRight())
            dist = -(HitBoxes.Min(x => x.X));
        else
            dist = (HitBoxes.Max(x => x.X + x.Width));
        return dist;
    }
    /// <summary>
    /// The opposite choice to GetForwardEdge: with the same boxes, 8 when facing right and 4 when
    /// facing left.
    /// </summary>
    public int GetBackEdge()
    {
        if (HitBoxes == null || HitBoxes.Length == 0)
            return 0;
        int dist;
        if (!IsFacingRight())
            dist = -(HitBoxes.Min(x => x.X));
        else
            dist = (HitBoxes.Max(x => x.X + x.Width));
        return dist;
    }
    protected Texture2D GetSprite() { return LoadTexture(DisplayName()); }
    protected int GetSpriteId() { return ContentHolder.GetSpriteId(DisplayName()); }
    public bool IsInRoom() { return Room != null && Room.IsActive(); }
    public bool IsLocked() { return LockTimer > 0; }
    public bool IsStunned() { return StunTimer > 0; }
    public bool IsInvulnerable() { return InvulnerableTimer > 0; }
    /// <summary>
    /// Zero when maximum health is zero or negative, which avoids dividing by zero; 30 of 120 gives
    /// 0.25.
    /// </summary>
    public float GetHealthRatio()
    {
        if (GetMaxHealth() > 0)
            return (float)GetHealth() / (float)GetMaxHealth();
        return 0f;
    }
    /// <summary>
    /// Only health of exactly zero counts; a negative value does not.
    /// </summary>
    public bool IsDead() { return GetHealth() == 0; }

    /// <summary>
    /// Copies entry by entry into the fixed 256-slot array. A palette longer than 256 throws
    /// IndexOutOfRangeException, and a shorter one leaves the remaining slots unchanged.
    /// </summary>
    protected void LoadPalette()
    {
        for (int i = 0; i < ContentHolder.GetPalettes()[DisplayName()].Length; i++)
            Palette[i] = ContentHolder.GetPalettes()[DisplayName()][i];
    }
    /// <summary>
    /// The timers freeze while the entity is locked, so flashing and invulnerability resume after
    /// the lock ends. PreviousPosition is the rounded position as of the end of this call.
    /// </summary>
    public virtual void Update()
    {
        FrameCount++;
        if (!IsLocked())
        {
            // Decrement timers
            if (FlashTimer > 0)
                FlashTimer--;
            if (InvulnerableTimer > 0)
                InvulnerableTimer--;
        }
        PreviousPosition = GetRoundedPosition();
    }
    /// <summary>
    /// Each vector whose absolute components sum below 1e-11 becomes exactly zero; (1e-12, -2e-12)
    /// sums to 3e-12 and is zeroed.
    /// </summary>
    protected void ZeroNegligibleVectors()
    {
        if (Math.Abs(Position.X) + Math.Abs(Position.Y) < 0.00000000001F)
            Position = Vector2.Zero;
        if (Math.Abs(Displacement.X) + Math.Abs(Displacement.Y) < 0.00000000001F)
            Displacement = Vector2.Zero;
        if (Math.Abs(Momentum.X) + Math.Abs(Momentum.Y) < 0.00000000001F)
            Momentum = Vector2.Zero;
    }
    /// <summary>
    /// Only the enumerator is stored; an iterator script's body does not run until RunCoroutines
    /// first calls MoveNext on it.
    /// </summary>
    protected void AddCoroutine(IEnumerable<int> script)
    {
        this.Coroutines.Add(script.GetEnumerator());
    }
    // Steps the current routine, moving on to the one it queued as it ended: a routine runs alone, so one queued while it runs on is dropped
    protected void RunCoroutines()
    {
        // A routine that reports it has finished is removed and the room and tick count are reset.
        // The loop then steps the next routine in the same call, so no frame passes between
        // routines.
        while (Coroutines.Count > 0 && !Coroutines[0].MoveNext())
        {
            Coroutines.RemoveAt(0);
            Room = null;
            ElapsedTicks = 0;
        }
        // LockTimer falls on every call, even below zero; IsLocked only checks for a value above
        // zero.
        ElapsedTicks++;
        LockTimer--;
        if (Coroutines.Count > 1)
            Coroutines = Coroutines.Take(1).ToList();
    }

    /// <summary>
    /// Room must be non-null, because it is read as soon as a unit lists this entity as a
    /// neighbour. Each qualifying unit gets this entity and its Combatant queued, and this entity
    /// locks for Room.Energy ticks. The unit also joins the room's targets, so later calls skip it
    /// while it stays there.
    /// </summary>
    public void TriggerCollisions(List<Entity> units)
    {
        foreach (Entity unit in units)
        {
            if (unit != this && unit.Neighbors.Contains(this) &&
                !Room.GetTargets().Contains(unit))
            {
                unit.QueueTrigger(this, Room);
                LockTimer = Room.Energy;
                Room.AddTarget(unit);
            }
        }
    }
    /// <summary>
    /// Nothing is applied here; the reaction waits for this entity's FlushTriggers.
    /// </summary>
    public void QueueTrigger(Entity unit, Combatant status)
    {
        pendingTriggers.Add(new KeyValuePair<Entity, Combatant>(unit, status));
    }
    /// <summary>
    /// Order follows the set's enumeration and is unspecified. ApplyHitReaction must not queue onto
    /// this same entity, because changing the set during the loop throws InvalidOperationException.
    /// </summary>
    public void FlushTriggers(List<Entity> all_units)
    {
        foreach (KeyValuePair<Entity, Combatant> unit in pendingTriggers)
        {
            ApplyHitReaction(unit.Key, unit.Value, all_units);
        }
        pendingTriggers.Clear();
    }
    public Vector2[][] GetBodyPolygons() { return ToPolygons(BodyBoxes); }
    /// <summary>
    /// Corners run top-left, top-right, bottom-right, bottom-left from the rounded position, scaled
    /// by drawScale and truncated to integers. Facing left negates X and Width, so a box at X 2
    /// width 5 spans 2 to 7 facing right and -2 to -7 facing left. Null gives an empty array.
    /// </summary>
    public Vector2[][] ToPolygons(Rectangle[] boxes)
    {
        if (boxes == null)
            return new Vector2[0][];
        Vector2[][] points = new Vector2[boxes.Length][];
        for (int i = 0; i < boxes.Length; i++)
        {
            Rectangle box = new Rectangle(boxes[i].X, boxes[i].Y, boxes[i].Width, boxes[i].Height);
            if (!IsFacingRight())
            {
                box.X = -box.X;
                box.Width = -box.Width;
            }
            Vector2 topleft = GetRoundedPosition();
            points[i] = new Vector2[]
            {
                new Vector2((int)(topleft.X + box.X * drawScale.X), (int)(topleft.Y + box.Y * drawScale.Y)),
                new Vector2((int)(topleft.X + (box.X + box.Width) * drawScale.X), (int)(topleft.Y + box.Y * drawScale.Y)),
                new Vector2((int)(topleft.X + (box.X + box.Width) * drawScale.X), (int)(topleft.Y + (box.Y + box.Height) * drawScale.Y)),
                new Vector2((int)(topleft.X + box.X * drawScale.X), (int)(topleft.Y + (box.Y + box.Height) * drawScale.Y))
            };
        }
        return points;
    }
    public Vector2[][] GetHitPolygons() { return ToPolygons(HitBoxes); }
    /// <summary>
    /// Uses the same corner build as ToPolygons, but returns an empty array unless the entity is in
    /// an active room, so hurtboxes cannot be hit outside one.
    /// </summary>
    public Vector2[][] GetHurtPolygons()
    {
        if (HurtBoxes == null || !IsInRoom())
            return new Vector2[0][];
        Vector2[][] points = new Vector2[HurtBoxes.Length][];
        for (int i = 0; i < HurtBoxes.Length; i++)
        {
            Rectangle box = new Rectangle(HurtBoxes[i].X, HurtBoxes[i].Y, HurtBoxes[i].Width, HurtBoxes[i].Height);
            if (!IsFacingRight())
            {
                box.X = -box.X;
                box.Width = -box.Width;
            }
            Vector2 topleft = GetRoundedPosition();
            points[i] = new Vector2[]
            {
                new Vector2((int)(topleft.X + box.X * drawScale.X), (int)(topleft.Y + box.Y * drawScale.Y)),
                new Vector2((int)(topleft.X + (box.X + box.Width) * drawScale.X), (int)(topleft.Y + box.Y * drawScale.Y)),
                new Vector2((int)(topleft.X + (box.X + box.Width) * drawScale.X), (int)(topleft.Y + (box.Y + box.Height) * drawScale.Y)),
                new Vector2((int)(topleft.X + box.X * drawScale.X), (int)(topleft.Y + (box.Y + box.Height) * drawScale.Y))
            };
        }
        return points;
    }
    /// <summary>
    /// Endpoints are mirrored and scaled like box corners, and the result is empty outside an
    /// active room. The radius is taken at the segment angle plus a quarter turn and scaled
    /// componentwise by drawScale, so under uneven scaling it depends on the segment's direction.
    /// </summary>
    public Capsule[] GetShapes()
    {
        if (Shapes == null || !IsInRoom())
            return new Capsule[0];
        Capsule[] points = new Capsule[Shapes.Length];
        for (int i = 0; i < Shapes.Length; i++)
        {
            Vector2 point1 = new Vector2((int)(GetRoundedPosition().X + (IsFacingRight() ? 1 : -1) * Shapes[i].start.X * drawScale.X), (int)(GetRoundedPosition().Y + Shapes[i].start.Y * drawScale.Y));
            Vector2 point2 = new Vector2((int)(GetRoundedPosition().X + (IsFacingRight() ? 1 : -1) * Shapes[i].end.X * drawScale.X), (int)(GetRoundedPosition().Y + Shapes[i].end.Y * drawScale.Y));
            float seg_angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float r = (Additional_Math.from_polar(seg_angle + MathHelper.PiOver2, Shapes[i].radius) * drawScale).Length();
            points[i] = new Capsule( point1, point2, r );
        }
        return points;
    }
    /// <summary>
    /// Returns true at the first attacker and defender pair that intersect; an empty set on either
    /// side gives false.
    /// </summary>
    protected bool AnyPolygonOverlaps(Vector2[][] attacker, Vector2[][] defender)
    {
        for (int def = 0; def < defender.Length; def++)
        {
            Vector2[] defbox = defender[def];
            for (int atk = 0; atk < attacker.Length; atk++)
            {
                Vector2[] atkbox = attacker[atk];
                if (this.PolygonsIntersect(atkbox, defbox))
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Same search as AnyPolygonOverlaps, with capsules as the defenders.
    /// </summary>
    protected bool AnyShapeOverlaps(Vector2[][] attacker, Capsule[] defender)
    {
        for (int def = 0; def < defender.Length; def++)
        {
            Capsule defbox = defender[def];
            for (int atk = 0; atk < attacker.Length; atk++)
            {
                Vector2[] atkbox = attacker[atk];
                if (this.PolygonIntersectsShape(atkbox, defbox))
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Edges join consecutive vertices and wrap from the last vertex to the first. Edge crossings
    /// are tested first. The containment checks then catch a polygon lying wholly inside the other,
    /// which crosses no edge. Vertices are truncated to integers for the point test.
    /// </summary>
    protected bool PolygonsIntersect(Vector2[] attacker, Vector2[] defender)
    {
        // Check if they crossed over each other at any point
        List<Vector2> points;
        for (int i = 0; i < defender.Length; i++)
        {
            Vector2 def_i = defender[i], def_f = defender[(i + 1) % defender.Length];
            for (int ii = 0; ii < attacker.Length; ii++)
            {
                Vector2 atk_i = attacker[ii], atk_f = attacker[(ii + 1) % attacker.Length];
                points = Additional_Math.intersection(def_i, def_f, atk_i, atk_f);
                if (points.Count > 0)
                    return true;
            }
        }
        // Check if one box is completely within the bounds of the other
        for (int ii = 0; ii < attacker.Length; ii++)
            if (Additional_Math.Point_In_Polygon((int)attacker[ii].X, (int)attacker[ii].Y, defender))
                return true;
        for (int ii = 0; ii < defender.Length; ii++)
            if (Additional_Math.Point_In_Polygon((int)defender[ii].X, (int)defender[ii].Y, attacker))
                return true;
        return false;
    }
    /// <summary>
    /// The capsule's core segment is tested against each polygon edge. Then each edge is tested
    /// against circles of the capsule radius around both endpoints, and the core segment against a
    /// circle of that radius around each polygon vertex.
    /// </summary>
    protected bool PolygonIntersectsShape(Vector2[] attacker, Capsule defender)
    {
        // Check if they crossed over each other at any point
        List<Vector2> points;
        for (int i = 0; i < attacker.Length; i++)
        {
            Vector2 def_i = attacker[i], def_f = attacker[(i + 1) % attacker.Length];
            points = Additional_Math.intersection(defender.start, defender.end, def_i, def_f); // Segment intersection
            if (points.Count > 0)
                return true;
        }
        for (int i = 0; i < attacker.Length; i++)
        {
            Vector2 atk_i = attacker[i], atk_f = attacker[(i + 1) % attacker.Length];
            if (Additional_Math.segment_intersects_circle(atk_i, atk_f, defender.start, defender.radius))
                return true;
            if (Additional_Math.segment_intersects_circle(atk_i, atk_f, defender.end, defender.radius))
                return true;
            if (Additional_Math.segment_intersects_circle(defender.start, defender.end, atk_i, defender.radius))
                return true;
        }
        return false;
    }
    /// <summary>
    /// For each intersecting pair, corners 0 and 2 are opposite corners of each box, and sorting
    /// the four X values leaves the overlap between the middle two. Attacker X 0 to 10 and defender
    /// 6 to 20 sort to 0, 6, 10, 20: span 4, midpoint 8, adding 32 to the sum and 4 to the weight.
    /// The result is the span-weighted average of midpoints; with no intersecting pair it is
    /// Vector2.Zero.
    /// </summary>
    protected Vector2 ComputeOverlapCentroid(Vector2[][] attacker, Vector2[][] defender)
    {
        Vector2 output = Vector2.Zero;
        int input_x = 0, input_y = 0;
        for (int def = 0; def < defender.Length; def++)
        {
            Vector2[] defbox = defender[def];
            for (int atk = 0; atk < attacker.Length; atk++)
            {
                Vector2[] atkbox = attacker[atk];
                if (this.PolygonsIntersect(atkbox, defbox))
                {
                    scratchX[0] = atkbox[0].X;
                    scratchX[1] = atkbox[2].X;
                    scratchX[2] = defbox[0].X;
                    scratchX[3] = defbox[2].X;
                    scratchY[0] = atkbox[0].Y;
                    scratchY[1] = atkbox[2].Y;
                    scratchY[2] = defbox[0].Y;
                    scratchY[3] = defbox[2].Y;
                    Array.Sort(scratchX);
                    Array.Sort(scratchY);
                    // Find out length of intersection on the x and y axes
                    int diffx = (int)(Math.Max(1f, Math.Abs(scratchX[2] - scratchX[1])));
                    output.X += (scratchX[1] + scratchX[2]) / 2f * diffx;
                    input_x += diffx;
                    int diffy = (int)(Math.Max(1f, Math.Abs(scratchY[2] - scratchY[1])));
                    output.Y += (scratchY[1] + scratchY[2]) / 2f * diffy;
                    input_y += diffy;
                }
            }
        }
        if (input_x == 0 || input_y == 0)
            return output;
        output /= new Vector2(input_x, input_y);
        return output;
    }
    /// <summary>
    /// The room's target list holds the units this entity has already hit through
    /// TriggerCollisions.
    /// </summary>
    public bool IsRoomPopulated()
    {
        return Room != null && Room.GetTargets().Count > 0;
    }
    public bool IsInSameRoom(Entity unit)
    {
        return Room != null && Room.GetTargets().Contains(unit);
    }

    /// <summary>
    /// The name is appended to the Graphics/Pictures/ content path.
    /// </summary>
    protected static Texture2D LoadTexture(string name)
    {
        return ContentHolder.Content.Load<Texture2D>(@"Graphics/Pictures/" + name);
    }

    public void ConfigureEffect(Effect palette_shader)
    {
        palette_shader.CurrentTechnique = palette_shader.Techniques["HeatMap"];
        palette_shader.Parameters["gradient_color"].SetValue( Color.Transparent.ToVector4() );
        palette_shader.Parameters["gradient_thickness"].SetValue(1);
    }
    /// <summary>
    /// Only binds the palette; the sprite itself is drawn by DrawSprite.
    /// </summary>
    public void DrawPaletted(SpriteBatch spriteBatch, Effect palette_shader)
    {
        UploadPalette(spriteBatch, palette_shader, Palette);
    }
    /// <summary>
    /// Nothing happens without a shader. The palette texture comes from ContentHolder and is
    /// shared, so each upload replaces the previous entity's colours. It is bound to slot 2 with
    /// point clamping so colour lookups are not blended.
    /// </summary>
    protected void UploadPalette(SpriteBatch spriteBatch, Effect palette_shader, Color[] palette)
    {
        if (palette_shader != null)
        {
            Texture2D palettemap = ContentHolder.GetPaletteData().palette;
            palettemap.SetData<Color>(palette);
            spriteBatch.GraphicsDevice.Textures[2] = palettemap;
            spriteBatch.GraphicsDevice.SamplerStates[2] = SamplerState.PointClamp;
        }
    }
    /// <summary>
    /// The sprite is mirrored when facing left, and the frame data is passed as null when none
    /// exists for this name.
    /// </summary>
    public void DrawSprite(SpriteBatch spriteBatch, Vector2 camera)
    {
        if (GetSprite() != null && Renderer != null)
        {
            Renderer.DrawFrame(spriteBatch, GetSprite(), GetRoundedPosition() - camera, !IsFacingRight(),
                ContentHolder.GetFrameData().ContainsKey(DisplayName()) ? ContentHolder.GetFrameData()[DisplayName()] : null);
        }
    }
    public void DrawSpriteOutline(SpriteBatch spriteBatch, Vector2 camera)
    {
        if (GetSprite() != null && Renderer != null)
        {
            Renderer.DrawOutline(spriteBatch, GetSprite(), GetRoundedPosition() - camera, !IsFacingRight(),
                ContentHolder.GetFrameData().ContainsKey(DisplayName()) ? ContentHolder.GetFrameData()[DisplayName()] : null);
        }
    }
    public virtual void DrawBodyBoxes(SpriteBatch spriteBatch, Vector2 camera) { DrawBodyBoxes(spriteBatch, camera, Matrix.Identity); }
    /// <summary>
    /// Draws the 16-pixel Tile texture scaled to each box. Facing left sets X to X plus Width and
    /// negates Width: X 2 width 5 becomes X 7 width -5, whose origin of 22.4 at scale 5/16 places
    /// the box from -7 to -2. A negative height adds one texture height to the origin, so the box
    /// grows upward. Only the position goes through stretch_matrix, so the box keeps its size. The
    /// tint turns from blue to teal while FlashTimer runs.
    /// </summary>
    public virtual void DrawBodyBoxes(SpriteBatch spriteBatch, Vector2 camera, Matrix stretch_matrix)
    {
        if (GetSprite() != null && BodyBoxes != null)
        {
            for (int i = 0; i < BodyBoxes.Length; i++)
            {
                Rectangle box = new Rectangle(BodyBoxes[i].X, BodyBoxes[i].Y, BodyBoxes[i].Width, BodyBoxes[i].Height);
                if (!IsFacingRight())
                {
                    box.X = box.Width + box.X;
                    box.Width = -box.Width;
                }
                spriteBatch.Draw(ContentHolder.Content.Load<Texture2D>(@"Graphics/Pictures/Tile"), Vector2.Transform(GetRoundedPosition() - camera, stretch_matrix), ContentHolder.Content.Load<Texture2D>(@"Graphics/Pictures/Tile").Bounds,
                    new Color(0, FlashTimer > 0 ? 128 : 0, 128, 64), 0,
                    16 * new Vector2((float)(-box.X) / box.Width,
                        (box.Height < 0 ? 1 : 0) + (float)(-(box.Y)) / Math.Abs(box.Height)),
                    new Vector2(Math.Abs(box.Width), Math.Abs(box.Height)) / 16,
                    SpriteEffects.None, 0);
            }
        }
    }
    public virtual void DrawHurtBoxes(SpriteBatch spriteBatch, Vector2 camera) { DrawHurtBoxes(spriteBatch, camera, Matrix.Identity); }
    public virtual void DrawHurtBoxes(SpriteBatch spriteBatch, Vector2 camera, Matrix stretch_matrix)
    {
        // Same as above, but draws the hurtbox instead (the hittable region)
        if (GetSprite() != null && HurtBoxes != null)
        {
            for (int i = 0; i < HurtBoxes.Length; i++)
            {
                Rectangle box = new Rectangle(HurtBoxes[i].X, HurtBoxes[i].Y, HurtBoxes[i].Width, HurtBoxes[i].Height);
                if (!IsFacingRight())
                {
                    box.X = box.Width + box.X;
                    box.Width = -box.Width;
                }
                spriteBatch.Draw(ContentHolder.Content.Load<Texture2D>(@"Graphics/Pictures/Tile"), Vector2.Transform(GetRoundedPosition() - camera, stretch_matrix), ContentHolder.Content.Load<Texture2D>(@"Graphics/Pictures/Tile").Bounds,
                    new Color(128, 0, 0, 64), 0,
                    16 * new Vector2((float)(-box.X)/box.Width,
                        (box.Height < 0? 1: 0) + (float)(-(box.Y)) / Math.Abs(box.Height)),
                    new Vector2(Math.Abs(box.Width), Math.Abs(box.Height)) / 16,
                    SpriteEffects.None, 0);
            }
        }
    }
    public virtual void DrawHitBoxes(SpriteBatch spriteBatch, Vector2 camera) { DrawHitBoxes(spriteBatch, camera, Matrix.Identity); }
    public virtual void DrawHitBoxes(SpriteBatch spriteBatch, Vector2 camera, Matrix stretch_matrix)
    {
        // Same as above, but draws the hitbox instead
        if (GetSprite() != null && HitBoxes != null)
        {
            for (int i = 0; i < HitBoxes.Length; i++)
            {
                Rectangle box = new Rectangle(HitBoxes[i].X, HitBoxes[i].Y, HitBoxes[i].Width, HitBoxes[i].Height);
                if (!IsFacingRight())
                {
                    box.X = box.Width + box.X;
                    box.Width = -box.Width;
                }
                spriteBatch.Draw(ContentHolder.Content.Load<Texture2D>(@"Graphics/Pictures/Tile"), Vector2.Transform(GetRoundedPosition() - camera, stretch_matrix), ContentHolder.Content.Load<Texture2D>(@"Graphics/Pictures/Tile").Bounds,
                    new Color(128, 128, 0, 64), 0,
                    16 * new Vector2((float)(-box.X) / box.Width,
                        (box.Height < 0 ? 1 : 0) + (float)(-(box.Y)) / Math.Abs(box.Height)),
                    new Vector2(Math.Abs(box.Width), Math.Abs(box.Height)) / 16,
                    SpriteEffects.None, 0);
            }
        }
    }
}
