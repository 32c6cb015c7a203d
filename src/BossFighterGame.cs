using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using YetiLibrary;

/// <summary>
/// Runs the current scene each frame, moves to the scene it asks for, and shows its 480x270 picture scaled to the window.
/// </summary>
class BossFighterGame : Game
{
    /// <summary>
    /// The game renders at 480x270 and is scaled by Zoom, so the window is 960x540.
    /// </summary>
    public const int Width = 480, Height = 270, Zoom = 2;
    GraphicsDeviceManager graphics;
    SpriteBatch spriteBatch;
    List<RenderTarget2D> renderTargets = new List<RenderTarget2D>();
    TimelineRecorder timeline;
    ModeBase scene;

    public BossFighterGame()
    {
        graphics = new GraphicsDeviceManager(this);
        graphics.PreferredBackBufferWidth = Width * Zoom;
        graphics.PreferredBackBufferHeight = Height * Zoom;
        ContentHolder.Content = new LockedContentManager(Services, "Content");
        Content = ContentHolder.Content;
        Window.Title = "Boss Fighter";
    }

    public ModeBase GetScene() { return scene; }

    protected override void LoadContent()
    {
        spriteBatch = new SpriteBatch(GraphicsDevice);
        // Index 0 holds the low-resolution frame that Draw scales to the window.
        renderTargets.Add(new RenderTarget2D(GraphicsDevice, Width, Height));
        ContentHolder.SetAudio(new AudioManager.AudioService());
        timeline = new TimelineRecorder();
        SetScene(new TitleScene());
    }

    protected override void Update(GameTime gameTime)
    {
        Input.update(Keyboard.GetState());
        Step();
        base.Update(gameTime);
    }

    // One frame of the game, with the input already read
    public void Step()
    {
        ContentHolder.GetAudio().update();
        // Read once so that the update branch and the scene switch agree on the same frame.
        bool soft_reset = Input.soft_reset();
        // Battles are stepped through the input timeline, which also takes the soft reset
        if (scene is BattleScene || soft_reset)
            timeline.UpdateLabel();
        else
            scene.update_bg();
        // A soft reset takes priority over any scene switch the scene asked for.
        if (soft_reset)
            SetScene(new TitleScene());
        else if (scene.GetPendingName() != string.Empty)
            SetScene(CreateScene(scene.GetPendingName(), scene.GetPendingArgs()));
    }

    void SetScene(ModeBase new_scene)
    {
        scene = new_scene;
        // Holds the scene only while it is a battle; any other scene sets this to null.
        ContentHolder.State.Battle = scene as BattleScene;
    }

    static ModeBase CreateScene(string label, object[] args)
    {
        if (label == ResourceLookup.Get(-1626429595))
            return new CharacterIntroScene();
        if (label == ResourceLookup.Get(-1626429620))
            return new BattleScene(args);
        if (label == ResourceLookup.Get(-1626430284))
            return new ResultFadeScene();
        if (label == ResourceLookup.Get(-1626430302))
            return new SplashFadeScene();
        if (label == ResourceLookup.Get(-1626430322))
            return new SlideshowScene();
        // Any label that matches none of the above falls back to the title.
        return new TitleScene();
    }

    protected override void Draw(GameTime gameTime)
    {
        GraphicsDevice.SetRenderTarget(renderTargets[0]);
        GraphicsDevice.Clear(Color.Black);
        if (scene.IsVisible())
        {
            scene.DrawLayers(spriteBatch, GraphicsDevice, renderTargets);
            if (scene is BattleScene)
                timeline.DrawAll(spriteBatch, GraphicsDevice, renderTargets);
        }
        GraphicsDevice.SetRenderTarget(null);
        GraphicsDevice.Clear(Color.Black);
        // PointClamp keeps the 2x upscale pixel-sharp. Opaque is used because the target covers
        // the whole window.
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, null, null);
        spriteBatch.Draw(renderTargets[0], GraphicsDevice.Viewport.Bounds, Color.White);
        spriteBatch.End();
        base.Draw(gameTime);
    }
}
