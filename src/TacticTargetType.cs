/// <summary>
/// Kinds of target a tactic can pick; None is zero, the default.
/// </summary>
public enum TacticTargetType
{
   None,
   All,
   Enemies,
   Flying,
   Friendlies,
   Mutates,
   NonFlying
}
