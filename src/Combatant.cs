/*
 * Holds one combatant's numbers, vectors and effect settings. It also has an active flag that can
 * only be switched off, and a target set that ignores repeats.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

class Combatant {
    public int Id;
    public int Priority;
    public int Energy;
    public int Cooldown;
    public Vector2 Position;
    public Vector2 Origin;
    public Vector2 Offset;
    public EffectKind Animation;
    public EffectShape Sound;
    public HitEffect Hitbox;
    /// <summary>
    /// Defaults to (5, -3) unless it is assigned.
    /// </summary>
    public Vector2 Knockback = new Vector2(5f, -3f);
    public string Label = string.Empty;
    protected bool Active = true;
    protected HashSet<Entity> Targets = new HashSet<Entity>();
    public Combatant() {
    }
    public bool IsActive() {
        return Active;
    }
    /// <summary>
    /// Returns the set itself, so changes made by the caller show up here.
    /// </summary>
    public HashSet<Entity> GetTargets() {
        return Targets;
    }
    public void Deactivate() {
        Active = false;
    }
    public void AddTarget(Entity target) {
        Targets.Add(target);
    }
}
