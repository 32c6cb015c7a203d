using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

using YetiLibrary;

/// <summary>
/// Base of every scene. A scene asks to switch by calling SetPending, and the name and arguments
/// are read back through GetPendingName and GetPendingArgs.
/// </summary>
class ModeBase
{
    protected bool isFinished;
    protected bool isVisible;
    protected object[] pendingArgs;
    /// <summary>
    /// Subclasses replace this in their constructors. The key must be in ResourceLookup's table, or
    /// Get throws KeyNotFoundException.
    /// </summary>
    protected string defaultLabel = ResourceLookup.Get(-1626429740);
    protected string label = string.Empty;
    protected string pendingName = string.Empty;

    public ModeBase()
    {
    }

    public string GetDefaultLabel()
    {
        return defaultLabel;
    }
    public bool IsFinished()
    {
        return isFinished;
    }
    public void SetFinished(bool value)
    {
        isFinished = value;
    }

    public string GetLabel()
    {
        return label;
    }
    public bool IsVisible()
    {
        return isVisible;
    }
    public string GetPendingName()
    {
        return pendingName;
    }
    public object[] GetPendingArgs()
    {
        return pendingArgs;
    }

    protected void OnActivate()
    {
    }

    public virtual void Finish()
    {
        isFinished = true;
    }

    public void ClearLabel()
    {
        label = string.Empty;
    }

    public virtual void Enter()
    {
        // The hook runs before the core step, so OnEnterHook overrides see the state before
        // OnEnterCore changes it.
        OnEnterHook();
        OnEnterCore();
    }

    public virtual void OnEnterHook()
    {
    }

    protected virtual void OnEnterCore()
    {
    }

    /// <summary>
    /// Only reports the reset. Callers return early on true and skip the rest of their frame.
    /// </summary>
    protected bool HandleSoftReset()
    {
        if (Input.soft_reset())
            return true;
        return false;
    }

    public virtual bool Update(float time) { return true; }

    // A scene shows once it has run a frame
    public virtual void update_bg()
    {
        isVisible = true;
    }
    protected virtual void RefreshHud()
    {
        isVisible = true;
    }

    public virtual void OnExit()
    {
    }

    public virtual void OnPause()
    {
    }

    public virtual bool IsComplete()
    {
        return false;
    }

    protected void SetPending(string name, object[] args)
    {
        pendingName = name;
        pendingArgs = args;
    }

    public virtual void Draw(SpriteBatch spriteBatch) { }

    public virtual void DrawLayers(SpriteBatch spriteBatch, GraphicsDevice graphics, List<RenderTarget2D> render_targets) { }

    public virtual void OnUnload()
    {
    }
}
