/// <summary>
/// Side of the battle. Saves and arrays use the numbers: 1 is blue (the player), 2 is yellow (the
/// enemy). NoTeam is another name for None.
/// </summary>
public enum Team
{
   None = 0,
   NoTeam = None,
   BlueTeam = 1,
   YellowTeam = 2
}
