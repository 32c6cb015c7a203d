using System;
using System.Collections.Generic;

internal sealed partial class Boss : Actor
{
    protected override IEnumerable<int> Idle() { return BuildPhaseOne(); }
    protected override IEnumerable<int> Defeat() { return HiddenWaitSequence(); }

    // The entrance plays once, then the boss picks its actions
    private IEnumerable<int> BuildPhaseOne()
    {
        if (phaseStep++ == 0)
            return EntranceSequence();
        return IdleActionSequence();
    }

    private IEnumerable<int> ArmoredAheadFallbackSource() { return ArmoredAheadFallbackIterator(); }
    private IEnumerable<int> ArmoredAheadSource() { return ArmoredAheadIterator(); }
    private IEnumerable<int> ArmoredSource() { return ArmoredIterator(); }
    private IEnumerable<int> CloseTargetSource() { return CloseTargetIterator(); }
    private IEnumerable<int> FarTargetSource() { return FarTargetIterator(); }
    private IEnumerable<int> FinalSource() { return FinalIterator(); }
    private IEnumerable<int> HighTargetSource() { return HighTargetIterator(); }
    private IEnumerable<int> LeadingSource() { return LeadingIterator(); }
    private IEnumerable<int> MiddleSource() { return MiddleIterator(); }
    private IEnumerable<int> RearSource() { return RearIterator(); }
    private IEnumerable<int> TrailingSource() { return AttackSequence(); }

    bool IsArmoredAhead(Entity entity)
    {
        return IsFighter(entity) && IsAhead(entity);
    }
    bool IsAheadOrNotArmored(Entity entity)
    {
        return IsAhead(entity) || !IsFighter(entity);
    }
}
