using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Xunit;
using YetiLibrary;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one game of the test run, started headless on a thread of its own: its graphics
/// device belongs to that thread, so every test runs its body there through Run.
/// </summary>
public sealed class GameFixture : IDisposable
{
    /// <summary>
    /// Actions are consumed in order by the one game thread.
    /// </summary>
    readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
    readonly Thread thread;
    internal BossFighterGame Game;

    public GameFixture()
    {
        // The loop ends only once Dispose calls CompleteAdding.
        thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
        thread.Start();
        Run(() => { Game = new BossFighterGame(); Game.RunOneFrame(); });
    }

    public void Run(Action action)
    {
        Exception error = null;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            // The catch keeps the worker alive and always sets done; a throw would end the thread
            // and leave Wait blocked forever.
            work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
            done.Wait();
        }
        // Rethrown on the test thread with the original stack trace kept.
        if (error != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
    }

    // Game frames with these keys held
    internal void Step(int frames, params Keys[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            Input.update(new KeyboardState(keys));
            Microsoft.Xna.Framework.FrameworkDispatcher.Update();
            Game.Step();
        }
    }

    // From the title, Start leads through the introduction into the first battle
    internal BattleScene StartRun()
    {
        // F5 soft-resets to the title first, so each run starts the same whatever an earlier test
        // left.
        Step(1, Keys.F5);
        Assert.IsType<TitleScene>(Game.GetScene());
        Step(60);
        Step(1, Keys.Enter);
        Step(121);
        Assert.IsType<CharacterIntroScene>(Game.GetScene());
        Step(181);
        return Assert.IsType<BattleScene>(Game.GetScene());
    }

    public void Dispose()
    {
        // Disposal must be queued before CompleteAdding, which would make Add throw; Join then
        // returns once the loop drains.
        Run(() => Game.Dispose());
        work.CompleteAdding();
        thread.Join();
    }
}

/// <summary>
/// Tests in this collection share the one fixture and, with parallelization off, run one at a time.
/// </summary>
[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
