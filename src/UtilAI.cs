/*
 * Static AI helpers that read shared battle state through The.One.battleMgr. GetLaneStats scans
 * one lane into a string-keyed dictionary of counts and attack/health extremes, and
 * EvalLanePriority turns one priority and its parameter into matching lanes from those stats,
 * trimmed by FilterSealedLanes. GetBestLanesForCard narrows the unsealed lanes through a card's
 * priorities in turn, while CheckForAtLeastOneValidLane asks whether any single priority matches a
 * lane. EnemyHasAdvanced scans zones from BlueBase, or from YellowBase on Yellow's turn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/* Helper class to perform repetitive AI functions */

public class UtilAI {

   /* Check if the enemy currently has anything in the yellow zone */
   public static bool EnemyHasAdvanced()
   {
      // start checking from the first zone and go towards the 20th...
      // until we hit our first enemy troop
      int startZone = (int)ZoneID.BlueBase;
      // The loop stops when i equals endZone, so the end zone itself is never examined.
      int endZone = (int)ZoneID.YellowBase; // stop before the 20th zone
      int dir = 1;
      // unless I'm yellow, then I look starting from my 20th zone towards the 1st...
      // until I hit my first enemy troop
      if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam) {
         startZone = (int)ZoneID.YellowBase;
         endZone = (int)ZoneID.BlueBase; // stop before the first zone
         dir = -1;
      }
      // check all lanes
      for (int l = (int)LaneID.A; l <= (int)LaneID.C; l++) {
         // Reset for each lane, so an enemy in lane A has no effect on lane B.
         bool foundEnemy = false;
         for (int i = startZone; i != endZone; i+=dir) {
            Zone currentZone = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)l][(ZoneID)i];
            // Returns true once an empty zone follows an enemy-held one in scan order: for zones
            // empty, enemy, empty, the third zone gives true. A lane with no gap after its first
            // enemy gives false.
            if (foundEnemy && !currentZone.IsOccupied) {
               return true;
            }
            // Only the other team's occupants set the flag; friendly troops neither set nor clear
            // it.
            if (currentZone.IsOccupied && currentZone.Occupant.team == Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam)) {
               foundEnemy = true;
            }
         }
      }
      return false;
   }

   /* Return a dictionary of the given lane's stats */
   public static Dictionary<string, int> GetLaneStats(LaneID laneID, Team team) {
      // Lowest values start at 99 and highest at 0, so a side with no troops keeps these seeds.
      // Role, type and ability keys appear only when a troop has them, so callers check
      // ContainsKey.
      Dictionary<string, int> newDict = new Dictionary<string, int> {
         {"troops", 0},
         {"enemies", 0},
         {"friendlies", 0},
         {"highest enemy attack", 0},
         {"highest enemy health", 0},
         {"lowest enemy attack", 99},
         {"lowest enemy health", 99},
         {"highest friendly attack", 0},
         {"highest friendly health", 0},
         {"lowest friendly attack", 99},
         {"lowest friendly health", 99},
         {"friendly non-structures", 0}
      };
      // count how many of each troop there is
      List<TroopSprite> lanePool = new List<TroopSprite>();
      // Zones One through NineTeen inclusive; empty zones and occupants without a card are
      // skipped.
      for (int i = (int)ZoneID.One; i <= (int)ZoneID.NineTeen; i++) {
         if (The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].Occupant != null && The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].Occupant.card != null) {
            TroopSprite troop = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].Occupant;
            // If the same occupant shows up in more than one zone, lanePool makes sure it is
            // counted once.
            if (lanePool.Contains(troop)) {
               continue;
            } else {
               lanePool.Add(troop);
            }
            newDict["troops"]++;
            // One prefix builds both key forms: "friendl" + "ies" gives "friendlies", and
            // "friendl" + "y role: Push" gives "friendly role: Push". Friendly means on the team
            // passed in.
            string fType = troop.team == team ? "friendl" : "enem"; 
            newDict[fType + "ies"]++;
            string role = fType + "y role: " + troop.card.role;
            newDict[role] = newDict.ContainsKey(role) ? newDict[role] + 1 : 1;
            string trooptype = fType + "y type: " + troop.card.troopType;
            newDict[trooptype] = newDict.ContainsKey(trooptype) ? newDict[trooptype] + 1 : 1;
            // One count per ability key, so two enemies with the same ability give "enemy ability:
            // X" a value of 2.
            foreach (string ability in troop.card.abilityValues.Keys) {
               string abilityName = fType + "y ability: " + ability;
               newDict[abilityName] = newDict.ContainsKey(abilityName) ? newDict[abilityName] + 1 : 1;
            }
            // Example: a lone enemy with attack 3 and health 5 sets both enemy attack extremes to
            // 3 and both health extremes to 5.
            if (troop.troop.attackPoints > newDict["highest " + fType + "y attack"]) {
               newDict["highest " + fType + "y attack"] = troop.troop.attackPoints;
            }
            if (troop.troop.healthPoints > newDict["highest " + fType + "y health"]) {
               newDict["highest " + fType + "y health"] = troop.troop.healthPoints;
            }
            if (troop.troop.attackPoints < newDict["lowest " + fType + "y attack"]) {
               newDict["lowest " + fType + "y attack"] = troop.troop.attackPoints;
            }
            if (troop.troop.healthPoints < newDict["lowest " + fType + "y health"]) {
               newDict["lowest " + fType + "y health"] = troop.troop.healthPoints;
            }
            // Counts friendlies whose role isn't Structure and that lack the STRUCTURE ability.
            if (troop.team == team && (troop.card.role != CardRole.Structure && !troop.card.HasAbility("STRUCTURE"))) {
               newDict["friendly non-structures"]++;
            }
         }
      }

      return newDict;
   }

   /// <summary>
   /// Returns the lanes matching one priority; param names the role, type or ability for the With
   /// and Without cases, and lanes in laneFilter are left out. The best-of priorities keep running
   /// extremes, so left-out lanes take no part in the comparison.
   /// </summary>
   public static List<LaneID> EvalLanePriority(Card card, AI.LanePriority lpri, string param = "", List<LaneID> laneFilter = null)
   {
      List<LaneID> validLanes = new List<LaneID>();
      int fewestEnemies = 99;
      int fewestFriendlies = 99;
      int mostEnemies = 0;
      int mostFriendlies = 0;
      int highestAttack = 0;
      int highestHealth = 0;
      // try parsing for CardRole param
      CardRole cr = CardRole.None;
      if (lpri == AI.LanePriority.EnemyWithRole || lpri == AI.LanePriority.FriendlyWithRole) {
         // Enum.Parse throws for an unknown name; the empty catch leaves cr at None, so the
         // warning below is logged. Lane checks match on the param string itself.
         try {
            cr = (CardRole)System.Enum.Parse(typeof(CardRole), param);
         } catch {
         }
         if (cr == CardRole.None) {
            Debug.LogWarning(lpri + " used with unrecognized CardRole");
         }
      }
      // try parsing for Troop.Type param
      Troop.Type tt = Troop.Type.None;
      if (lpri == AI.LanePriority.EnemyWithType || lpri == AI.LanePriority.FriendlyWithType) {
         try {
            tt = (Troop.Type)System.Enum.Parse(typeof(Troop.Type), param);
         } catch {
         }
         if (tt == Troop.Type.None) {
            Debug.LogWarning(lpri + " used with unrecognized Troop.Type");
         }
      }
      for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
         // skip if already excluded by filter
         if (laneFilter != null && laneFilter.Contains((LaneID)i)) {
            continue;
         }
         // Stats are taken for the team whose turn it is, so friendly means that team.
         Dictionary<string, int> laneStats = GetLaneStats((LaneID)i, The.One.battleMgr.turnMgr.currentTeam);
         switch (lpri) {
            case AI.LanePriority.AnyTroop:
               if (laneStats["troops"] > 0) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.Enemy:
               if (laneStats["enemies"] > 0) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.Friendly:
               if (laneStats["friendlies"] > 0) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.EnemyWithRole:
               // The key exists only when some troop in the lane has that role, so ContainsKey
               // guards the lookup.
               if (laneStats.ContainsKey("enemy role: " + param) && laneStats["enemy role: " + param] > 0) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.FriendlyWithRole:
               if (laneStats.ContainsKey("friendly role: " + param) && laneStats["friendly role: " + param] > 0) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.EnemyWithType:
               if (laneStats.ContainsKey("enemy type: " + param) && laneStats["enemy type: " + param] > 0) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.FriendlyWithType:
               if (laneStats.ContainsKey("friendly type: " + param) && laneStats["friendly type: " + param] > 0) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.EnemyWithAbility:
               if (laneStats.ContainsKey("enemy ability: " + param) && laneStats["enemy ability: " + param] > 0) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.FriendlyWithAbility:
               if (laneStats.ContainsKey("friendly ability: " + param) && laneStats["friendly ability: " + param] > 0) {
                  validLanes.Add((LaneID)i);
               }
               break;   
            case AI.LanePriority.EnemyWithoutAbility:
               // Qualifies when the lane holds at least one enemy and none of them has the
               // ability.
               if (laneStats["enemies"] > 0 && !laneStats.ContainsKey("enemy ability: " + param)) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.FriendlyWithoutAbility:
               if (laneStats["friendlies"] > 0 && !laneStats.ContainsKey("friendly ability: " + param)) {
                  validLanes.Add((LaneID)i);
               }
               break; 
            case AI.LanePriority.FewestEnemies:
               // Ties join the list and a strictly smaller count replaces it: for enemies A=2,
               // B=0, C=0, A beats the seed 99, B clears it and sets 0, and C ties, giving [B, C].
               if (laneStats["enemies"] == fewestEnemies) {
                  validLanes.Add((LaneID)i);
               } else if (laneStats["enemies"] < fewestEnemies) {
                  validLanes.Clear();
                  validLanes.Add((LaneID)i);
                  fewestEnemies = laneStats["enemies"];
               }
               break;
            case AI.LanePriority.FewestFriendlies:
               if (laneStats["friendlies"] == fewestFriendlies) {
                  validLanes.Add((LaneID)i);
               } else if (laneStats["friendlies"] < fewestFriendlies) {
                  validLanes.Clear();
                  validLanes.Add((LaneID)i);
                  fewestFriendlies = laneStats["friendlies"];
               }
               break;
            case AI.LanePriority.MostEnemies:
               // The maximum starts at 0, so zero-count lanes tie at first: A=0, B=3, C=3 gives
               // [A], then [B], then [B, C].
               if (laneStats["enemies"] == mostEnemies) {
                  validLanes.Add((LaneID)i);
               } else if (laneStats["enemies"] > mostEnemies) {
                  validLanes.Clear();
                  validLanes.Add((LaneID)i);
                  mostEnemies = laneStats["enemies"];
               }
               break;
            case AI.LanePriority.MostFriendlies:
               if (laneStats["friendlies"] == mostFriendlies) {
                  validLanes.Add((LaneID)i);
               } else if (laneStats["friendlies"] > mostFriendlies) {
                  validLanes.Clear();
                  validLanes.Add((LaneID)i);
                  mostFriendlies = laneStats["friendlies"];
               }
               break;
            case AI.LanePriority.StrongestEnemy:
               // Same tie rule, ranking by the strongest enemy attack; HealthiestEnemy does the
               // same with health.
               if (laneStats["highest enemy attack"] == highestAttack) {
                  validLanes.Add((LaneID)i);
               } else if (laneStats["highest enemy attack"] > highestAttack) {
                  validLanes.Clear();
                  validLanes.Add((LaneID)i);
                  highestAttack = laneStats["highest enemy attack"];
               }
               break;
            case AI.LanePriority.HealthiestEnemy:
               if (laneStats["highest enemy health"] == highestHealth) {
                  validLanes.Add((LaneID)i);
               } else if (laneStats["highest enemy health"] > highestHealth) {
                  validLanes.Clear();
                  validLanes.Add((LaneID)i);
                  highestHealth = laneStats["highest enemy health"];
               }
               break;
            case AI.LanePriority.FewerUnitsThanCurrentHealth:
               // At 1 health or less for the Yellow commander, this priority adds no lane.
               if (The.One.battleMgr.CommanderYellow.currentHp <= 1) {
                  break;
               }
               // With the Yellow commander at 4 health, a lane of 3 troops qualifies and one of 4
               // doesn't.
               if (laneStats["troops"] < The.One.battleMgr.CommanderYellow.currentHp) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.MoreEnemyThanFriendly:
               if (laneStats["enemies"] > laneStats["friendlies"]) {
                  validLanes.Add((LaneID)i);
               }
               break;
            case AI.LanePriority.NotSealed:
               // Sealing is checked for the Blue team, whoever's turn it is.
               if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.BlueTeam, (LaneID)i)) {
                  validLanes.Add((LaneID)i);
               }
               break;
            default: // unrecognized
               // All three lanes are added for each lane visited, so the list can hold repeats
               // until an Intersect removes them.
               Debug.Log("EvalLanePriority: unrecognized AI priority: " + lpri);
               validLanes.Add(LaneID.A);
               validLanes.Add(LaneID.B);
               validLanes.Add(LaneID.C);
               break;
         }
      }
      // filter sealed lanes if applicable
      validLanes = FilterSealedLanes(card, validLanes);

      return validLanes;
   }

   /// <summary>
   /// Each dictionary in card.lanePriorities is a chain whose lanes are intersected with the
   /// current set key by key. Example: unsealed [A, B, C], Enemy gives [A, C], which still has two
   /// lanes, and FewestFriendlies then gives [C], which is returned.
   /// </summary>
   public static List<LaneID> GetBestLanesForCard(Card card, List<LaneID> laneFilter = null) {
      List<LaneID> validLanes = new List<LaneID>();
      if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A)) {
         validLanes.Add(LaneID.A);
      }
      if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B)) {
         validLanes.Add(LaneID.B);
      }
      if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C)) {
         validLanes.Add(LaneID.C);
      }
      // A later dictionary is reached only when an earlier one has no keys or has emptied the
      // list; with none, the unsealed lanes come back unchanged.
      foreach (Dictionary<AI.LanePriority, string> priDict in card.lanePriorities) {
         AI.LanePriority[] lpriKeys = priDict.Keys.ToArray();
         for (int i = 0; i < priDict.Keys.Count; i++) {
            List<LaneID> curIDList = EvalLanePriority(card, lpriKeys[i], priDict[lpriKeys[i]], laneFilter);
            validLanes = validLanes.Intersect(curIDList).ToList();
            if (validLanes.Count > 0) {
               // Stops as soon as one lane is left or the chain's last priority is applied, even
               // if several lanes remain.
               if (validLanes.Count == 1 || i == priDict.Keys.Count - 1) {
                  return validLanes;
               }
            } else {
               // An empty set stays empty under every later Intersect, so from here the method
               // ends up returning an empty list.
               break;
            }
         }
      }
      return validLanes;
   }

   /// <summary>
   /// Other roles get laneIDs back as given; for Offensive and Push, Intersect keeps laneIDs' order
   /// and drops sealed lanes and repeats.
   /// </summary>
   public static List<LaneID> FilterSealedLanes(Card card, List<LaneID> laneIDs, Team team = Team.YellowTeam) {
      // filter by the most common use cases first
      if (card.role == CardRole.Offensive || card.role == CardRole.Push) {
         return laneIDs.Intersect(The.One.battleMgr.battlefield.GetUnsealedLanes(team)).ToList();
      }
      return laneIDs;
   }

   /* Check if at least one of the AI priorities in the card's dict will produce one or more valid targets */
   public static bool CheckForAtLeastOneValidLane(Card card, Team team = Team.YellowTeam) {
      foreach (Dictionary<AI.LanePriority, string> priDict in card.lanePriorities) {
         AI.LanePriority[] lpriKeys = priDict.Keys.ToArray();
         for (int i = 0; i < priDict.Keys.Count; i++) {
            // Each priority is tested alone, without chaining or a lane filter, so any single
            // match is enough.
            List<LaneID> validLanesForPri = EvalLanePriority(card, lpriKeys[i], priDict[lpriKeys[i]]);
            if (validLanesForPri.Count > 0) {
               return true;
            }
         }
      }
      return false;
   }
}
