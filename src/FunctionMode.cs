/// <summary>
/// What a double tap on a troop does (The.functionMode). None is normal play: the expanded card.
/// </summary>
public enum FunctionMode
{
   None = 0,
   Switch,
   Kill,
   Logistics,
   Maintenance,
   Tactics,
   Healing
}
