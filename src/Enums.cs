namespace Boss_Fighter
{
    enum Buttons { Down, Left, Right, Up, Basic_Attack, Mobility, Tactical, Jump, Guard, Taunt, Ult }
    // The value of each is its cell in the input icon sheet
    enum Training_Inputs { Down, DownLeft, Left, UpLeft, Up, UpRight, Right, DownRight, Light, Medium, Heavy, Guard, Taunt }
}

/// <summary>
/// StateName has a case only for stand_n; a value added here without one makes it throw.
/// </summary>
enum FighterState { stand_n = 0 }
enum PresentationStyle { Animated, Blinking, Static }
// Raguel: every boss has been beaten
enum BossType { Ramiel, Metatron, Uriel, Raguel }
enum UnitKind { Ramiel, Metatron, Uriel }
enum EffectKind { Normal, Sweep, Slam, Impact, Light, Heavy, Launch, Other, Always, WhileStunned }
enum EffectShape { Wide, Line, AttackerFacing }
enum HitEffect { None, Launch, Silence }
