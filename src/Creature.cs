using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class Creature : Actor {
        private bool SlamActive;
        private int WalkTicks, FrontCount, MidRangeCount, CloseRangeCount, AboveCount, AheadCount, BehindCount, NearCount;

        public Creature(Microsoft.Xna.Framework.Vector2 position, bool facingRight) : base(UnitKind.Ramiel) {
            Position = position;
            SetFacingRight(facingRight);
            AddCoroutine(intro_beh());
        }

        protected override IEnumerable<int> Idle() { return pick_attack_beh(); }
        protected override IEnumerable<int> Defeat() { return defeat_beh(); }

        // Keeps count of the frames the player has stood in each attack's reach
        public override void Update() {
            // ToList takes one snapshot, so every count below sees the same fighters.
            var fighters = Entity.EntityList.Where(c => c is FighterBase).ToList();
            // A fighter at DistanceAhead 0 counts as neither ahead nor behind.
            AheadCount = Streak(AheadCount, fighters.Any(c => DistanceAhead(c) > 0));
            BehindCount = Streak(BehindCount, fighters.Any(c => DistanceAhead(c) < 0));
            // The slam reaches all round and high
            CloseRangeCount = Streak(CloseRangeCount, fighters.Any(c => Math.Abs(DistanceAhead(c)) < 100 && c.GetRoundedPosition().Y > -150));
            // The shockwave lands 100 ahead
            NearCount = Streak(NearCount, fighters.Any(c => DistanceAhead(c) > 0 && DistanceAhead(c) < 190));
            // The sweep reaches 109 ahead, low
            MidRangeCount = Streak(MidRangeCount, fighters.Any(c => DistanceAhead(c) > 0 && DistanceAhead(c) < 110 && c.GetRoundedPosition().Y > -50));
            // Under 240 ahead, at any height.
            FrontCount = Streak(FrontCount, fighters.Any(c => DistanceAhead(c) > 0 && DistanceAhead(c) < 240));
            // Within 100 either side, with Y below -60.
            AboveCount = Streak(AboveCount, fighters.Any(c => Math.Abs(DistanceAhead(c)) < 100 && c.GetRoundedPosition().Y < -60));
            base.Update();
        }
}
