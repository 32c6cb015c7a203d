using System;

static class Program
{
    /// <summary>
    /// Runs the main thread in a single-threaded apartment, which Windows UI and COM components
    /// expect.
    /// </summary>
    [STAThread]
    static void Main()
    {
        using (BossFighterGame game = new BossFighterGame())
            game.Run();
    }
}
