using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

/// <summary>
/// The battles: each boss's choices and attacks, the player's hits and cooldowns, defeat on both sides.
/// </summary>
[Collection("Game")]
public class BattleTests
{
    const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance;
    readonly GameFixture fixture;
    public BattleTests(GameFixture fixture) { this.fixture = fixture; }

    static T Field<T>(object owner, string name)
    {
        // Only fields declared on BattleScene are found here.
        return (T)typeof(BattleScene).GetField(name, Members).GetValue(owner);
    }
    // The routine an entity is running, by its method's name
    static string Routine(Entity entity)
    {
        List<IEnumerator<int>> routines = (List<IEnumerator<int>>)typeof(Entity).GetField("Coroutines", Members).GetValue(entity);
        string name = routines.Count > 0 ? routines[0].GetType().Name : "";
        // The routine's type name holds its method name between '<' and '>', which is cut out. No
        // routine gives "".
        return name.Length > 0 ? name.Substring(1, name.IndexOf('>') - 1) : "";
    }
    static void Place(Entity entity, float x)
    {
        // Also puts the entity at Y 0.
        typeof(Entity).GetField("Position", Members).SetValue(entity, new Vector2(x, 0));
    }
    static void Heal(Entity entity)
    {
        // SetHealth is private, so it is called by reflection to refill health.
        typeof(Entity).GetMethod("SetHealth", Members).Invoke(entity, new object[] { entity.GetMaxHealth() });
    }

    // The battle against the boss the run reaches after beating the ones before it
    BattleScene Battle(int beaten)
    {
        BattleScene battle = fixture.StartRun();
        for (int i = 0; i < beaten; i++)
        {
            // Each earlier boss is struck down. After 361 frames the scene must be a BattleScene
            // again, against the next boss.
            Field<Actor>(battle, "boss").ApplyHitReaction(null, new Combatant { Id = 10000 }, null);
            fixture.Step(361);
            battle = Assert.IsType<BattleScene>(fixture.Game.GetScene());
        }
        return battle;
    }

    [Theory]
    [InlineData(0, "defeat_beh", "walk_beh", "turn_beh", "slam_beh", "shockwave_beh", "sweep_beh", "shoot_beh", "DropRoutine", "ChaseRoutine", "CloseRangeAttack", "ProjectileVolleyRoutine")]
    [InlineData(1, "DefeatRoutine", "TurnAroundRoutine", "DashRoutine", "RetreatRoutine", "SlamRoutine", "SwoopRoutine", "ChargeRoutine", "VolleyRoutine", "ArcBurstRoutine")]
    [InlineData(2, "DefeatSequence", "PillarSequence", "TurnSlamSequence", "WaveSequence", "SweepSequence", "CannonSequence", "WalkBackStartSequence", "WalkForwardSequence", "SlamAttackRoutine", "SweepAttackRoutine", "RadialBurstRoutine")]
    public void BossUsesEachOfItsAttacksHurtsThePlayerAndFallsAtZeroHealth(int beaten, string defeat, params string[] attacks)
    {
        fixture.Run(() =>
        {
            // Seeding with the case's number makes each boss's choices repeat on every run.
            typeof(Actor).GetField("Rng", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Random(beaten));
            BattleScene battle = Battle(beaten);
            Actor boss = Field<Actor>(battle, "boss");
            FighterBase player = Field<FighterBase>(battle, "player");
            HashSet<string> seen = new HashSet<string>();
            bool hurt = false;
            // The player stands behind, close, near and far in turn
            float[] spots = { 80, -40, -90, -150, -250, -450 };
            // Stops once every attack has been seen, or after 12000 frames.
            for (int frame = 0; frame < 12000 && !attacks.All(seen.Contains); frame++)
            {
                // The player moves every 150 frames, cycling back to 80 behind at frame 900.
                if (frame % 150 == 0)
                    Place(player, boss.GetRoundedPosition().X + (boss.IsFacingRight() ? -1 : 1) * spots[frame / 150 % spots.Length]);
                fixture.Step(1);
                seen.Add(Routine(boss));
                foreach (Entity attack in Field<List<BossAttacks2>>(battle, "attacks"))
                    seen.Add(Routine(attack));
                hurt |= player.GetHealth() < player.GetMaxHealth();
                // Refilled every frame, so the player lives on while hurt records any loss.
                Heal(player);
            }
            // seen also holds "" and other routines; only the listed ones must appear.
            Assert.Subset(seen, new HashSet<string>(attacks));
            Assert.True(hurt);

            boss.ApplyHitReaction(player, new Combatant { Id = 10000 }, null);
            // One frame starts the defeat routine, and 180 more leave the battle.
            fixture.Step(1);
            Assert.Equal(defeat, Routine(boss));
            fixture.Step(180);
            Assert.IsNotType<BattleScene>(fixture.Game.GetScene());
        });
    }

    [Fact]
    public void BasicAttackHitsTheBossOnce()
    {
        fixture.Run(() =>
        {
            BattleScene battle = fixture.StartRun();
            Actor boss = Field<Actor>(battle, "boss");
            Place(Field<FighterBase>(battle, "player"), boss.GetRoundedPosition().X - 45);
            fixture.Step(1, Keys.X);
            fixture.Step(30);
            // Health falls by exactly 10 over the 31 frames, so the swing hits once.
            Assert.Equal(boss.GetMaxHealth() - 10, boss.GetHealth());
        });
    }

    [Fact]
    public void TacticalWaitsForItsCooldown()
    {
        fixture.Run(() =>
        {
            FighterBase player = Field<FighterBase>(fixture.StartRun(), "player");
            // Far from the boss
            Place(player, -1000);
            fixture.Step(1, Keys.V);
            Assert.Equal("TacticalRoutine", Routine(player));
            // 61 frames after the press the cooldown still runs, and V starts nothing.
            fixture.Step(60);
            Assert.False(player.TacticalReady());
            fixture.Step(1, Keys.V);
            Assert.NotEqual("TacticalRoutine", Routine(player));
            // By 212 frames after the first press it is ready again.
            fixture.Step(150);
            Assert.True(player.TacticalReady());
            fixture.Step(1, Keys.V);
            Assert.Equal("TacticalRoutine", Routine(player));
        });
    }

    [Fact]
    public void AnAerialActionInTheJumpStrikeWindUpTakesItsPlace()
    {
        fixture.Run(() =>
        {
            BattleScene battle = fixture.StartRun();
            FighterBase player = Field<FighterBase>(battle, "player");
            // Jumping up through the boss, a second jump strikes from it
            Place(player, Field<Actor>(battle, "boss").GetRoundedPosition().X);
            fixture.Step(1, Keys.Space);
            fixture.Step(12);
            // The second Space, 13 frames after the first, gives the jump strike.
            fixture.Step(1, Keys.Space);
            Assert.Equal("JumpStrikeRoutine", Routine(player));
            fixture.Step(1, Keys.X);
            Assert.Equal("AerialBasicRoutine", Routine(player));
            // Without the strike's launch and the cover it gives
            Assert.Equal(0, (int)typeof(Entity).GetField("FlashTimer", Members).GetValue(player));
        });
    }

    [Fact]
    public void PlayerAtZeroHealthFallsAndTheBattleMovesOn()
    {
        fixture.Run(() =>
        {
            BattleScene battle = fixture.StartRun();
            FighterBase player = Field<FighterBase>(battle, "player");
            player.ApplyHitReaction(Field<Actor>(battle, "boss"), new Combatant { Id = 10000, Offset = new Vector2(0, 0.7f) }, new List<Entity>());
            // 60 frames to the defeated routine, then 60 more to ResultFadeScene.
            fixture.Step(60);
            Assert.Equal("DefeatedRoutine", Routine(player));
            fixture.Step(60);
            Assert.IsType<ResultFadeScene>(fixture.Game.GetScene());
        });
    }
}
