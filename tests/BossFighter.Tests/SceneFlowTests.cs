using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// The game's scene switching, driven by keys as a player would, from the title to the title.
/// </summary>
[Collection("Game")]
public class SceneFlowTests
{
    readonly GameFixture fixture;
    public SceneFlowTests(GameFixture fixture) { this.fixture = fixture; }

    /// <summary>
    /// Private BattleScene fields are read by name, so a renamed field fails only at run time.
    /// </summary>
    static T Field<T>(object scene, string name)
    {
        return (T)typeof(BattleScene).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene);
    }
    static void Hit(Entity target, int damage)
    {
        // The damage is passed as the Combatant's Id, with the target as its own source and no
        // other entities.
        target.ApplyHitReaction(target, new Combatant { Id = damage }, new List<Entity>());
    }

    ModeBase Scene { get { return fixture.Game.GetScene(); } }

    [Fact]
    public void BeatingEachBossLeadsToTheNextAndThenToTheSplashSlideshowAndTitle()
    {
        fixture.Run(() =>
        {
            BattleScene battle = fixture.StartRun();
            // The order the run must follow; after the last boss no introduction comes.
            foreach (System.Type boss in new[] { typeof(Creature), typeof(Boss2), typeof(Boss) })
            {
                Assert.IsType(boss, Field<Actor>(battle, "boss"));
                Hit(Field<Actor>(battle, "boss"), 10000);
                fixture.Step(180);
                // The last knockout leads to the splash, checked after the loop.
                if (boss == typeof(Boss))
                    break;
                Assert.IsType<CharacterIntroScene>(Scene);
                fixture.Step(181);
                battle = Assert.IsType<BattleScene>(Scene);
            }
            Assert.IsType<SplashFadeScene>(Scene);
            fixture.Step(631);
            Assert.IsType<SlideshowScene>(Scene);
            fixture.Step(11);
            fixture.Step(1, Keys.Enter);
            Assert.IsType<TitleScene>(Scene);
        });
    }

    [Fact]
    public void EachBattleShowsItsBossBackground()
    {
        fixture.Run(() =>
        {
            BattleScene battle = fixture.StartRun();
            Assert.IsType<AnimatedBanner>(Field<BossPresentation>(battle, "presentation"));
            Hit(Field<Actor>(battle, "boss"), 10000);
            // 361 is 180 for the knockout plus 181 for the introduction, landing in the second
            // battle.
            fixture.Step(361);
            Assert.IsType<BlinkingPanel>(Field<BossPresentation>(Assert.IsType<BattleScene>(Scene), "presentation"));
        });
    }

    [Fact]
    public void AFallenPlayerLeadsToTheResultThenTheSlideshow()
    {
        fixture.Run(() =>
        {
            BattleScene battle = fixture.StartRun();
            Hit(Field<FighterBase>(battle, "player"), 10000);
            fixture.Step(120);
            Assert.IsType<ResultFadeScene>(Scene);
            fixture.Step(30);
            fixture.Step(1, Keys.Enter);
            fixture.Step(91);
            Assert.IsType<SlideshowScene>(Scene);
        });
    }

    [Fact]
    public void SoftResetReturnsToTheTitleAndResetsTheTimeline()
    {
        fixture.Run(() =>
        {
            fixture.StartRun();
            fixture.Step(10, Keys.Right);
            // The frame must have moved past 0 first, or the reset below would prove nothing.
            Assert.True(ContentHolder.State.GetFrame() > 0);
            fixture.Step(1, Keys.F5);
            Assert.IsType<TitleScene>(Scene);
            Assert.Equal(0, ContentHolder.State.GetFrame());
        });
    }
}
