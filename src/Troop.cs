/// <summary>
/// The live stats of a troop on the battlefield, copied from its card when it is placed.
/// </summary>
public class Troop
{
   public enum Type
   {
      None,
      Soldier,
      Mutate,
      Vehicle,
      Instant,
      TargetLane,
      AllLanes,
      Structure
   }

   public Type type;
   public int attackPoints;
   public int healthPoints;
}
