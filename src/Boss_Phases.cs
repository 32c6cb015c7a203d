using System.Collections.Generic;

internal sealed partial class Boss : Actor
{
    protected override IEnumerable<int> Idle() { return BuildPhaseOne(); }
    protected override IEnumerable<int> Defeat() { return DefeatSequence(); }

    // The entrance plays once, then the boss picks its actions
    private IEnumerable<int> BuildPhaseOne()
    {
        // phaseStep counts calls, so only the first call plays the entrance. Every later call,
        // each Idle included, gets the action chooser.
        if (phaseStep++ == 0)
            return EntranceSequence();
        return ChooseActionSequence();
    }

    bool IsFighterAhead(Entity entity)
    {
        return IsFighter(entity) && IsAhead(entity);
    }
    bool IsAheadOrNotFighter(Entity entity)
    {
        return IsAhead(entity) || !IsFighter(entity);
    }
}
