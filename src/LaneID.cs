/// <summary>
/// Lanes 1 to 3 from top to bottom. None means no lane (or the whole board); LENGTH marks an
/// instant or all-lanes tactic that needs no lane.
/// </summary>
public enum LaneID
{
   None = 0,
   A = 1,
   B = 2,
   C = 3,
   LENGTH = 4
}
