/// <summary>
/// Lane lookups for deploying troops.
/// </summary>
public static class UtilBattlefield
{
   /// <summary>
   /// A team deploys in its own tube: zone 1 for blue, zone 19 for yellow.
   /// </summary>
   public static Zone GetDeploymentZone(LaneID laneID, Team team) {
      return The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][team == Team.BlueTeam ? ZoneID.BlueTube : ZoneID.YellowTube];
   }

   /// <summary>
   /// True when every zone from 1 to 19 of the lane, except ignoreZone, is occupied.
   /// </summary>
   public static bool IsLaneFull(LaneID laneID, ZoneID ignoreZone) {
      for( int i = (int)ZoneID.One; i <= (int)ZoneID.NineTeen; i++ ) {
         if( (ZoneID)i != ignoreZone && !The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].IsOccupied ) {
            return false;
         }
      }
      return true;
   }
}
