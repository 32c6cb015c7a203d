using System;
using Microsoft.Xna.Framework.Content;
using Boss_Fighter;

/// <summary>
/// Workaround intended to stop me from running into lock exceptions. It's fragile, 
/// but it seems to work for now.
/// </summary>
public sealed class LockedContentManager : ContentManager
{
    /// <summary>
    /// Static, so every instance shares one lock and loads from any manager on any thread run one
    /// at a time.
    /// </summary>
    private static object sync = new object();
    public LockedContentManager(IServiceProvider serviceProvider) :
        base(serviceProvider) { }
    public LockedContentManager(IServiceProvider serviceProvider, string rootDirectory) :
        base(serviceProvider, rootDirectory) { }

    public override T Load<T>(string assetName)
    {
        // The lock is still released when base.Load throws.
        lock (sync)
        {
            try
            {
                return base.Load<T>(assetName);
            }
            catch (ContentLoadException)
            {
                throw;
            }
        }
    }
}
