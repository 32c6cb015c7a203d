/*
 * Runs one boss fight. The constructor fills the entity list, picks the boss, its presentation
 * style and its music, and lays out four cooldown slots. Each UpdateFrame puts bar input into the
 * player's lane and steps every entity. It then resolves spawns, fighter separation and
 * collisions, drops finished attacks, and refreshes the health bars and cooldown labels.
 * ClearTimer counts frames after the player dies and DefeatTimer counts frames after the boss
 * dies; both drive the music fade, the screen fades and the final SetPending call. DrawLayers
 * draws the presentation, then the sprites through DrawEffects under the camera from get_offset,
 * then the HUD and fades.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YetiLibrary;

sealed class BattleScene : ModeBase
{
    protected int StageIndex;
    protected int Tick;
    /// <summary>
    /// Counts down from 60 once per UpdateFrame. While it is above zero, DrawLayers covers the
    /// screen with black at fadeFrames * 255 / 60 alpha, so 30 frames left gives 127.
    /// </summary>
    protected int fadeFrames = 60;
    /// <summary>
    /// Frames since the player died. At 60 the music fades, at 120 SetPending is called, and
    /// DrawLayers fades to black over frames 91 to 120.
    /// </summary>
    protected int ClearTimer = 0;
    /// <summary>
    /// Frames since the boss died. Entity updates stop once it reaches 90, but it keeps counting
    /// and drives the camera rise and the end-of-fight layers.
    /// </summary>
    protected int DefeatTimer = 0;
    FighterBase player;
    Actor boss;
    /// <summary>
    /// Sized from StageIndex when the FighterBase is added, with only index 0 created there and
    /// only lane 0 passed on to the player.
    /// </summary>
    protected InputState[] Lanes;
    HealthBar player_bar;
    HealthBar boss_bar;
    ButtonHistory history = new ButtonHistory();
    BossPresentation presentation;
    /// <summary>
    /// Cleared at the start of each simulated frame. When it is set, fighter separation is skipped
    /// and the presentation layer is dimmed with 128-alpha black.
    /// </summary>
    protected bool ShowOverlay;
    List<Entity> entities = new List<Entity>();
    /// <summary>
    /// Holds the BossAttacks2 entities separately so DrawEffects can draw them in two layers. The
    /// IsFinished filters keep it in step with entities.
    /// </summary>
    List<BossAttacks2> attacks = new List<BossAttacks2>();
    /// <summary>
    /// Slot i matches between Labels and Frames; update_cooldown_displays writes only indices 1 to
    /// 3, so slot 0 keeps its empty label and transparent tint.
    /// </summary>
    protected Text_Sprite[] Labels = new Text_Sprite[4];
    protected Sprite[] Frames = new Sprite[4];

    public BattleScene(params object[] info)
    {
        defaultLabel = ResourceLookup.Get(-1626429620);
        // StageIndex must be read before the first AddEntity call, because adding a FighterBase
        // sizes Lanes from it.
        StageIndex = (int)info[0];
        AddEntity(new BossAttacks(new Vector2(0, 0), true));
        // info needs an int at index 0 and a BossType at index 1. Any boss other than the three
        // cases below throws.
        switch ((BossType)info[1])
        {
            case BossType.Ramiel:
                AddEntity(new Creature(new Vector2(300, 0), false));
                presentation = BossPresentation.Create(PresentationStyle.Animated);
                ContentHolder.GetAudio().play_bgm(ResourceLookup.Get(-1626429961));
                break;
            case BossType.Metatron:
                AddEntity(new Boss2(new Vector2(300, 0), false));
                presentation = BossPresentation.Create(PresentationStyle.Blinking);
                ContentHolder.GetAudio().play_bgm(ResourceLookup.Get(-1626429974));
                break;
            case BossType.Uriel:
                AddEntity(new Boss(new Vector2(300, 0), false));
                presentation = BossPresentation.Create(PresentationStyle.Static);
                ContentHolder.GetAudio().play_bgm(ResourceLookup.Get(-1626430205));
                break;
            default:
                throw new ArgumentOutOfRangeException("info");
        }
        player_bar = new HealthBar(true, new Vector2(0, 0));
        boss_bar = new HealthBar(false, new Vector2(0, 222));
        // Cooldown frames and their labels.
        for (int i = 0; i < Labels.Length; i++)
        {
            Labels[i] = new Text_Sprite();
            Labels[i].texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626429753));
            Frames[i] = new Sprite();
            Frames[i].texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626429785));
            // Slots sit 25 pixels apart starting from (53, 12), so slot 2 lands at (103, 12).
            // Label and frame share the location and differ only in offset.
            Labels[i].loc = Frames[i].loc = new Vector2(i * 25, 0) + new Vector2(53, 12);
            // Text position offset locations.
            Labels[i].offset = new Vector2(4, -5);
            Labels[i].Font = ResourceLookup.Get(-1626429813);
            Labels[i].Value = string.Empty;
            Frames[i].offset = new Vector2(8, 0);
            Frames[i].scale = new Vector2(1.25f);
            // Fully transparent until a cooldown is running.
            Frames[i].tint = new Color(0, 0, 0, 0);
        }
    }
    public int GetStageIndex()
    {
        return StageIndex;
    }
    // Adding new objects to update.
    private void AddEntity(Entity obj)
    {
        entities.Add(obj);
        if (obj is FighterBase)
        {
            Lanes = new InputState[StageIndex];
            player = obj as FighterBase;
            Lanes[0] = new InputState();
            return;
        }
        if (obj is Actor)
        {
            boss = obj as Actor;
            return;
        }
        if (obj is BossAttacks2)
            attacks.Add(obj as BossAttacks2);
    }
    public void UpdateFrame(BitArray[] barState)
    {
        // A soft reset ends the frame before any counter or entity moves.
        if (HandleSoftReset())
            return;
        if (fadeFrames > 0)
            fadeFrames--;
        ApplyInputs(barState);
        AdvanceState();
        presentation.Update();
        RefreshHud();
    }
    protected void ApplyInputs(BitArray[] barState)
    {
        SetLaneInputs(barState);
        // Clone the lane array.
        InputState[] activeLanes = new InputState[Lanes.Length];
        // ApplyLanes works on this copy, so replacing an entry there leaves Lanes itself
        // unchanged.
        Lanes.CopyTo(activeLanes, 0);
        ApplyLanes(activeLanes);
    }
    protected void SetLaneInputs(BitArray[] barState)
    {
        // Once the boss is dead, the lanes receive empty input.
        for (int i = 0; i < barState.Length; i++)
        {
            // Each barState entry goes into the lane with the same index. The replacement BitArray
            // keeps the original length with every bit false.
            if (!boss.IsDead())
                Lanes[i].SetBits(barState[i]);
            else
                Lanes[i].SetBits(new BitArray(barState[i].Length));
        }
    }
    protected void ApplyLanes(InputState[] lanes)
    {
        // Only lane 0 reaches the player and the on-screen button history.
        player.SetInput(lanes[0]);
        history.RecordInputs(lanes[0]);
    }
    protected void AdvanceState()
    {
        // The world is stepped only while DefeatTimer is below 90. Ninety frames after the boss
        // dies, entities freeze while the timers below keep running.
        if (DefeatTimer < 90)
        {
            ShowOverlay = false;
            // Update runs for every entity before any UpdateFrame, so each UpdateFrame sees all
            // entities already updated.
            Entity.SetEntityList(entities);
            foreach (Entity obj in entities)
                obj.Update();

            // Objects spawned during the frame are collected here and updated as well.
            HashSet<Entity> spawned = new HashSet<Entity>();
            Entity.SetEntitySet(spawned);
            foreach (Entity obj in entities)
                obj.UpdateFrame();
            // Spawns are drained in rounds: each round copies and clears the set, then adds and
            // steps those objects, which may spawn more into the cleared set. The loop ends on a
            // round that spawns nothing. Spawned objects get UpdateFrame but not Update in this
            // frame.
            while (spawned.Count > 0)
            {
                HashSet<Entity> new_objects = new HashSet<Entity>(spawned);
                spawned.Clear();
                foreach (Entity obj in new_objects)
                {
                    AddEntity(obj);
                    obj.UpdateFrame();
                }
                Entity.SetEntitySet(spawned);
            }
            // Clearing the registration means nothing collects spawns outside this phase.
            Entity.SetEntitySet(null);

            // Separation runs after all movement and spawning, so it acts on the positions reached
            // this frame.
            if (!ShowOverlay)
                separate_fighters(entities);
            // Collisions take three full passes over every entity, so all targets are gathered
            // before any trigger runs and all triggers run before any flush. The passes stop once
            // either side is dead.
            if (!player.IsDead() && !boss.IsDead())
            {
                foreach (Entity obj in entities)
                    obj.GatherTargets(entities);
                foreach (Entity obj in entities)
                    obj.TriggerCollisions(entities);
                foreach (Entity obj in entities)
                    obj.FlushTriggers(entities);
            }
            // Finished BossAttacks2 are dropped from both lists, so they are neither updated nor
            // drawn again.
            entities = entities.Where((obj) => !(obj is BossAttacks2) || !(obj as BossAttacks2).IsFinished()).ToList();
            attacks = attacks.Where((attack) => !attack.IsFinished()).ToList();
            player_bar.SetValues(player.GetHealthRatio(), player.IsStunned());
            player_bar.Update();
            boss_bar.SetValues(boss.GetHealthRatio(), boss.IsStunned());
            boss_bar.Update();
        }
        // The player branch is checked first, so if both sides are dead the player's ending runs
        // and DefeatTimer does not advance.
        if (player.IsDead())
        {
            ClearTimer++;
            // The music fades over 60 frames from frame 60. It ends as SetPending fires at 120,
            // the same frame the black fade in DrawLayers reaches full alpha.
            if (ClearTimer == 60)
                ContentHolder.GetAudio().bgm_fade(60);
            if (ClearTimer >= 120)
            {
                SetPending(ResourceLookup.Get(-1626430284), null);
                return;
            }
        }
        else if (boss.IsDead())
        {
            DefeatTimer++;
            // At 30 a 120-frame music fade begins, together with the camera rise and the light
            // layer in DrawLayers. A black layer starts at 150 and is full at 180, when the run
            // advances.
            if (DefeatTimer == 30)
                ContentHolder.GetAudio().bgm_fade(120);
            if (DefeatTimer >= 180)
            {
                // AdvanceBoss runs before the check, so the next boss is the one compared with
                // Raguel to choose between the two SetPending keys.
                ContentHolder.Progress.AdvanceBoss();
                if (ContentHolder.Progress.GetCurrentBoss() == BossType.Raguel)
                {
                    SetPending(ResourceLookup.Get(-1626430302), null);
                    return;
                }
                SetPending(ResourceLookup.Get(-1626429595), null);
            }
        }
    }

    protected override void RefreshHud()
    {
        // The base HUD refresh runs before the cooldown slots are rewritten.
        base.RefreshHud();
        update_cooldown_displays();
    }
    /// <summary>
    /// Slot 1 follows the tactical cooldown, slot 2 mobility and slot 3 the ult. While a cooldown
    /// runs, its slot shows the remaining seconds under a 128-alpha black tint. Once ready, the
    /// slot shows an empty label with a transparent tint.
    /// </summary>
    private void update_cooldown_displays()
    {
        if (player.TacticalReady())
        {
            Labels[1].Value = string.Empty;
            Frames[1].tint = new Color(0, 0, 0, 0);
        }
        else
        {
            Labels[1].Value = player.TacticalSeconds().ToString();
            Frames[1].tint = new Color(0, 0, 0, 128);
        }
        if (player.MobilityReady())
        {
            Labels[2].Value = string.Empty;
            Frames[2].tint = new Color(0, 0, 0, 0);
        }
        else
        {
            Labels[2].Value = player.MobilitySeconds().ToString();
            Frames[2].tint = new Color(0, 0, 0, 128);
        }
        if (player.UltReady())
        {
            Labels[3].Value = string.Empty;
            Frames[3].tint = new Color(0, 0, 0, 0);
            return;
        }
        Labels[3].Value = player.UltSeconds().ToString();
        Frames[3].tint = new Color(0, 0, 0, 128);
    }
    // Keeps fighters from overlapping each other.
    private void separate_fighters(List<Entity> objects)
    {
        IEnumerable<Entity> fighters = objects.Where((obj) => obj is FighterBase);
        // fighters is a lazy query, evaluated again by each loop. Every separation is computed
        // before any is applied, so one fighter's push does not shift the positions the others
        // measure against.
        foreach (Entity fighter in fighters)
            (fighter as FighterBase).ComputeSeparation(objects);
        foreach (Entity fighter in fighters)
            (fighter as FighterBase).ApplySeparation();
    }
    /// <summary>
    /// Builds the camera offset from the player's rounded position. X is clamped to -960..960, Y is
    /// held at -270 or more, then (240, 162) is subtracted. A player at (1000, -300) gives (960,
    /// -270) and then (720, -432).
    /// </summary>
    private Vector2 get_offset()
    {
        Vector2 loc = player.GetRoundedPosition();
        loc.X = Math.Min(loc.X, 960f);
        loc.X = Math.Max(loc.X, -960f);
        loc.Y = Math.Max(loc.Y, -270f);
        loc -= new Vector2(240, 162);
        // Once the boss has been dead for 30 frames, the camera lifts by ((DefeatTimer - 30) / 6)
        // squared. That is 25 at DefeatTimer 60 and 100 at 90, and it keeps growing because
        // DefeatTimer keeps counting after updates stop.
        if (DefeatTimer > 30)
        {
            float rise = (float)Math.Pow((DefeatTimer - 30) / 6f, 2);
            loc.Y -= rise;
        }
        return loc;
    }

    public override void DrawLayers(SpriteBatch spriteBatch, GraphicsDevice graphics,
        List<RenderTarget2D> rt)
    {
        // This method scrolls by the negated offset, while DrawEffects passes the offset itself to
        // DrawSprite.
        Vector2 scroll = -get_offset();
        // Draw the combat area.
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
            SamplerState.PointClamp, null, null);
        presentation.Draw(spriteBatch, scroll + new Vector2(-240, -162));
        // The 128-alpha black layer covers the presentation but not the sprites DrawEffects draws
        // afterwards.
        if (ShowOverlay)
            spriteBatch.Draw(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)), new Vector2(0, 0),
                new Rectangle?(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)).Bounds),
                new Color(0, 0, 0, 128), 0, Vector2.Zero, new Vector2(30, 16.875f), SpriteEffects.None, 0);
        spriteBatch.End();
        DrawEffects(spriteBatch);
        // Draw health bars and cooldown displays.
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
            SamplerState.PointClamp, null, null);
        player_bar.Draw(spriteBatch);
        boss_bar.Draw(spriteBatch);
        foreach (Sprite frame in Frames)
            frame.draw(spriteBatch);
        foreach (Text_Sprite text in Labels)
            text.draw(spriteBatch);
        history.DrawHistory(spriteBatch);
        // The fades exclude each other. The opening fade wins while fadeFrames is above zero, then
        // the player-death fade from ClearTimer 91, then the boss-death layers.
        if (fadeFrames > 0)
            spriteBatch.Draw(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)), new Vector2(0, 0),
                new Rectangle?(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)).Bounds),
                new Color(0, 0, 0, fadeFrames * 255 / 60), 0, Vector2.Zero, new Vector2(30, 16.875f), SpriteEffects.None, 0);
        else if (ClearTimer > 90)
            spriteBatch.Draw(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)), new Vector2(0, 0),
                new Rectangle?(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)).Bounds),
                new Color(0, 0, 0, (ClearTimer - 90) * 255 / 30), 0, Vector2.Zero, new Vector2(30, 16.875f), SpriteEffects.None, 0);
        else if (DefeatTimer > 0)
        {
            if (DefeatTimer > 30)
            {
                // Colour and alpha rise together: DefeatTimer 60 gives 127, and 90 or later gives
                // 255.
                int i = Math.Min(255, (DefeatTimer - 30) * 255 / 60);
                spriteBatch.Draw(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)),
                    new Vector2(0f, 0f), new Rectangle?(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)).Bounds),
                    new Color(i, i, i, i), 0f, Vector2.Zero, new Vector2(30, 16.875f), SpriteEffects.None, 0f);
            }
            // Black over the light layer from 151 at (DefeatTimer - 150) * 255 / 30, reaching full
            // alpha at 180.
            if (DefeatTimer > 150)
                spriteBatch.Draw(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)), new Vector2(0, 0),
                    new Rectangle?(ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626430177)).Bounds),
                    new Color(0, 0, 0, (DefeatTimer - 150) * 255 / 30), 0, Vector2.Zero, new Vector2(30, 16.875f), SpriteEffects.None, 0);
        }
        spriteBatch.End();
    }
    /// <summary>
    /// Each object gets its own batch with the palette effect, and ConfigureEffect runs before
    /// Begin, so the next object's settings cannot overwrite them before the batch is drawn. The
    /// order is boss, player, the attacks that do not draw on top, the player again, then the
    /// attacks that do; later batches cover earlier ones.
    /// </summary>
    protected void DrawEffects(SpriteBatch spriteBatch)
    {
        Vector2 camera = get_offset();
        boss.ConfigureEffect(EffectCache.GetPaletteEffect());
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
            SamplerState.PointClamp, null, null, EffectCache.GetPaletteEffect());
        boss.DrawPaletted(spriteBatch, EffectCache.GetPaletteEffect());
        boss.DrawSprite(spriteBatch, camera);
        spriteBatch.End();

        player.ConfigureEffect(EffectCache.GetPaletteEffect());
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
            SamplerState.PointClamp, null, null, EffectCache.GetPaletteEffect());
        player.DrawPaletted(spriteBatch, EffectCache.GetPaletteEffect());
        player.DrawSprite(spriteBatch, camera);
        spriteBatch.End();

        foreach (BossAttacks2 obj in attacks.Where((ob) => !ob.DrawsOnTop()))
        {
            obj.ConfigureEffect(EffectCache.GetPaletteEffect());
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                SamplerState.PointClamp, null, null, EffectCache.GetPaletteEffect());
            obj.DrawPaletted(spriteBatch, EffectCache.GetPaletteEffect());
            obj.DrawSprite(spriteBatch, camera);
            spriteBatch.End();
        }

        // The second player pass places the player above the lower attacks and below the top ones.
        player.ConfigureEffect(EffectCache.GetPaletteEffect());
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
            SamplerState.PointClamp, null, null, EffectCache.GetPaletteEffect());
        player.DrawPaletted(spriteBatch, EffectCache.GetPaletteEffect());
        player.DrawSprite(spriteBatch, camera);
        spriteBatch.End();

        foreach (BossAttacks2 obj in attacks.Where((ob) => ob.DrawsOnTop()))
        {
            obj.ConfigureEffect(EffectCache.GetPaletteEffect());
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                SamplerState.PointClamp, null, null, EffectCache.GetPaletteEffect());
            obj.DrawPaletted(spriteBatch, EffectCache.GetPaletteEffect());
            obj.DrawSprite(spriteBatch, camera);
            spriteBatch.End();
        }
    }
}
