using System.Collections;

namespace FEXNA
{
    /// <summary>
    /// The frame the input timeline has reached, and the battle it steps.
    /// </summary>
    class GameState
    {
        int frame;
        int lanes = 1;
        public BattleScene Battle;

        public GameState()
        {
        }
        /// <summary>
        /// Copies frame and lane count; Battle is the same object, so updating either state steps
        /// that one battle.
        /// </summary>
        public GameState(GameState state)
        {
            frame = state.frame;
            lanes = state.lanes;
            Battle = state.Battle;
        }

        // Current frame
        public int GetFrame() { return frame; }
        // The frame the next input is for
        public int GetNextFrame() { return GetFrame() + 1; }
        // Input lanes
        public int GetLaneCount() { return lanes; }

        // Runs one frame of the battle with that frame's input
        public void Update(BitArray[] inputs)
        {
            if (Battle != null)
                Battle.UpdateFrame(inputs);
            // The frame counts up even with no battle, so n updates after ResetFrame give
            // GetFrame() == n.
            frame++;
        }

        // Resets
        public void ResetFrame() { frame = 0; }
        public void ClearBattle() { Battle = null; }
    }
}
