/*
 * Runs the turn phases of a battle across three lanes of zones, numbered One to NineTeen: troop
 * deployment, advancing, pushing, combat, healing and scavenging, with landmine checks after every
 * movement step. It also serializes and rebuilds the board. Awake builds the per-lane, per-team
 * effect and target tables that every other method indexes. Start then links zone neighbors and
 * sets isReady. The phases chain themselves together: AdvanceTroops calls BeginPushingPhase,
 * ResolvePushings starts DoCombats, and DoCombats calls EndCombatPhase. SaveState and RestoreState
 * store effects, mines and troops under zone keys of the form "L" + lane int + "Z" + zone int.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ES2Types;

public class Battlefield : MonoBehaviour {
	/// <summary>
	/// Every zone lookup in this class goes through zoneDict, indexed by lane and then by zone.
	/// </summary>
	public BattleLanes battleLanes;
	public GameObject troopBucketGO;
	/// <summary>
	/// These six seal markers are shown by SealLane, one per team and lane. Awake, Reset and
	/// TurnStartedEventHandler hide them again.
	/// </summary>
	public GameObject tubeSealBlueLaneA;
	public GameObject tubeSealBlueLaneB;
	public GameObject tubeSealBlueLaneC;
	public GameObject tubeSealYellowLaneA;
	public GameObject tubeSealYellowLaneB;
	public GameObject tubeSealYellowLaneC;
		
	/// <summary>
	/// For each lane, DoCombats rebuilds this list with every engaged occupant, of either team, at
	/// the start of combat. Awake and Reset replace it with empty lists.
	/// </summary>
	public Dictionary<LaneID, List<TroopSprite>> validTargets { get; set; }
    /// <summary>
    /// This is false from Awake until Start has run DetectNeighbors on every zone.
    /// </summary>
    public bool isReady { get; set; }

	#region SaveState & RestoreState
	/// <summary>
	/// Maps lane, then team, to a list of effect names. The only name this class tests is
	/// "TRANSPORT SEAL". When it sits in one team's list, that lane is sealed for the other team. A
	/// team's lists are emptied when its own next turn starts, so its effects last one round.
	/// </summary>
	Dictionary<LaneID, Dictionary<Team, List<string>>> _activeEffects = new Dictionary<LaneID, Dictionary<Team, List<string>>>();
	public Dictionary<LaneID, Dictionary<Team, List<string>>> activeEffects {
		get {return _activeEffects;}
		set{_activeEffects = value;}
	}

	/// <summary>
	/// ProcessAttacker reads this list after each attack to apply healing, then replaces it with an
	/// empty list. Nothing in this class adds to it.
	/// </summary>
	List<TroopSprite> _casualties = new List<TroopSprite>();
	public List<TroopSprite> casualties {
		get {return _casualties;}
		set {_casualties = value;}
	}
	#endregion
			
	/// <summary>
	/// The loops cast ints back to LaneID, so they depend on A through C being contiguous enum
	/// values. Any later activeEffects[lane][team] or validTargets[lane] access would throw
	/// KeyNotFoundException without these entries.
	/// </summary>
	public void Awake() {
		isReady = false;

		// All six effect lists must exist before TurnStartedEventHandler, IsLaneSealed or
		// RestoreState index them.
		for(int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
			activeEffects[(LaneID)i] = new Dictionary<Team, List<string>>();
			activeEffects[(LaneID)i][Team.BlueTeam] = new List<string>();
			activeEffects[(LaneID)i][Team.YellowTeam] = new List<string>();
		}

		validTargets = new Dictionary<LaneID, List<TroopSprite>>();
		validTargets[LaneID.A] = new List<TroopSprite>();
		validTargets[LaneID.B] = new List<TroopSprite>();
		validTargets[LaneID.C] = new List<TroopSprite>();
		
		tubeSealBlueLaneA.SetActive(false);
		tubeSealBlueLaneB.SetActive(false);
		tubeSealBlueLaneC.SetActive(false);
		tubeSealYellowLaneA.SetActive(false);
		tubeSealYellowLaneB.SetActive(false);
		tubeSealYellowLaneC.SetActive(false);
	}

	/// <summary>
	/// Neighbor links are needed by every RightNeighbor and LeftNeighbor walk below, so isReady is
	/// raised only after all 3 × 19 zones have run DetectNeighbors.
	/// </summary>
	public void Start() {
        for(int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
            for(int j = (int)ZoneID.One; j <= (int)ZoneID.NineTeen; j++) {
                battleLanes.zoneDict[(LaneID)i][(ZoneID)j].DetectNeighbors();
            }
        }

        isReady = true;
	}

    /// <summary>
    /// StopAllCoroutines stops only coroutines started on this component. Stun and Deploy
    /// coroutines started through a TroopSprite, and EndCombatLoop running on gameMgr, keep going.
    /// </summary>
    public void Reset() {
        this.StopAllCoroutines();

        battleLanes.Reset();

        // New lists are assigned rather than cleared. Any list previously handed out by
        // activeEffects is therefore left untouched.
        for(int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
                activeEffects[(LaneID)i][Team.BlueTeam] = new List<string>();
                activeEffects[(LaneID)i][Team.YellowTeam] = new List<string>();
        }

        tubeSealBlueLaneA.SetActive(false);
        tubeSealBlueLaneB.SetActive(false);
        tubeSealBlueLaneC.SetActive(false);
        tubeSealYellowLaneA.SetActive(false);
        tubeSealYellowLaneB.SetActive(false);
        tubeSealYellowLaneC.SetActive(false);

        validTargets = new Dictionary<LaneID, List<TroopSprite>>();
        validTargets[LaneID.A] = new List<TroopSprite>();
        validTargets[LaneID.B] = new List<TroopSprite>();
        validTargets[LaneID.C] = new List<TroopSprite>();
    }

	/// <summary>
	/// Writes six effect lists, then mine and troop data as dictionaries keyed by zone. For
	/// example, a lane value of 1 and a zone value of 7 give the key "L1Z7". RestoreState must read
	/// back exactly these tags.
	/// </summary>
	public void SaveState(ES2Writer writer) { 
		writer.Write(_activeEffects[LaneID.A][Team.BlueTeam], "bf-efba");
		writer.Write(_activeEffects[LaneID.B][Team.BlueTeam], "bf-efbb");
		writer.Write(_activeEffects[LaneID.C][Team.BlueTeam], "bf-efbc");
		writer.Write(_activeEffects[LaneID.A][Team.YellowTeam], "bf-efya");
		writer.Write(_activeEffects[LaneID.B][Team.YellowTeam], "bf-efyb");
		writer.Write(_activeEffects[LaneID.C][Team.YellowTeam], "bf-efyc");
		
		var mineTeams = new Dictionary<string, int>();
		var mineDamages = new Dictionary<string, int>();
		for(int a = (int)LaneID.A; a <= (int)LaneID.C; a++) {
			// Each zone stores one team. If both teams have a mine in the same zone, blue is
			// recorded, and the zone's single mineDamage value goes with it.
			for(int b = (int)ZoneID.NineTeen; b >= (int)ZoneID.One; b--) {
				string zoneKey = "L" + a + "Z" + b;
				Zone zone = battleLanes.zoneDict[(LaneID)a][(ZoneID)b];
				if(zone.hasLandMine[Team.BlueTeam] || zone.hasLandMine[Team.YellowTeam]) {
					mineDamages[zoneKey] = zone.mineDamage;
				}
				if(zone.hasLandMine[Team.BlueTeam]) {
					mineTeams[zoneKey] = (int)Team.BlueTeam;
				} else if(zone.hasLandMine[Team.YellowTeam]) {
					mineTeams[zoneKey] = (int)Team.YellowTeam;
				}
			}
		}

		writer.Write(mineTeams, "bf-zlmt");
		writer.Write(mineDamages, "bf-zlmd");
		
		var troopNames = new Dictionary<string, string>();
		var troopCardCodes = new Dictionary<string, string>();
		var troopTeams = new Dictionary<string, int>();
		var troopAttackPoints = new Dictionary<string, int>();
		var troopHealthPoints = new Dictionary<string, int>();
		var troopStunned = new Dictionary<string, bool>();
		var troopBuffed = new Dictionary<string, bool>();
		var troopDebuffed = new Dictionary<string, bool>();
		// A troop is keyed only by its own zone field. A troop also occupying a second zone
		// produces just one entry.
		foreach(TroopSprite ts in The.One.gameMgr.allTroopSprites) {
			string zoneKey = "L" + (int)ts.zone.LaneID + "Z" + (int)ts.zone.ZoneID;
			troopNames[zoneKey] = ts.gameObject.name;
			troopCardCodes[zoneKey] = ts.card.code;
			troopTeams[zoneKey] = (int)ts.team;
			troopAttackPoints[zoneKey] = ts.troop.attackPoints;
			troopHealthPoints[zoneKey] = ts.troop.healthPoints;
			troopStunned[zoneKey] = ts.isStunned;
			// The buff and debuff flags come from whether the icons are visible, not from any stat
			// comparison. Restoring them only re-shows the icons.
			troopBuffed[zoneKey] = ts.aphpBuffIconSprite.gameObject.activeInHierarchy;
			troopDebuffed[zoneKey] = ts.aphpDebuffIconSprite.gameObject.activeInHierarchy;
			
			// abilityValues is a separate dictionary for each troop, so it gets its own tag with
			// the zone key appended. RestoreState reads it with the same key.
			writer.Write(ts.card.abilityValues, "bf-tabv-" + zoneKey);
		}

		writer.Write(troopNames, "bf-tgon");
		writer.Write(troopCardCodes, "bf-tcdn");
		writer.Write(troopTeams, "bf-ttms");
		writer.Write(troopAttackPoints, "bf-taps");
		writer.Write(troopHealthPoints, "bf-thps");
		writer.Write(troopStunned, "bf-tstn");
		writer.Write(troopBuffed, "bf-tbuf");
		writer.Write(troopDebuffed, "bf-tdbf");
	}
	
	/// <summary>
	/// Reads the tags in the same shapes SaveState wrote them, and re-shows seal markers from the
	/// restored effects. It then rebuilds each lane in two passes: blue mines and troops walking
	/// from zone NineTeen down to One, then yellow walking from One up to NineTeen.
	/// </summary>
	public void RestoreState(ES2Reader reader) {
		_activeEffects[LaneID.A][Team.BlueTeam] = reader.ReadList<string>("bf-efba");
		_activeEffects[LaneID.B][Team.BlueTeam] = reader.ReadList<string>("bf-efbb");
		_activeEffects[LaneID.C][Team.BlueTeam] = reader.ReadList<string>("bf-efbc");
		_activeEffects[LaneID.A][Team.YellowTeam] = reader.ReadList<string>("bf-efya");
		_activeEffects[LaneID.B][Team.YellowTeam] = reader.ReadList<string>("bf-efyb");
		_activeEffects[LaneID.C][Team.YellowTeam] = reader.ReadList<string>("bf-efyc");
		
		// This mirrors IsLaneSealed. A "TRANSPORT SEAL" in team i's list shows the marker for the
		// other team in that lane.
		for(int i = (int)Team.BlueTeam; i <= (int)Team.YellowTeam; i++) {
			for(int j = (int)LaneID.A; j <= (int)LaneID.C; j++) {
				if(_activeEffects[(LaneID)j][(Team)i].Contains("TRANSPORT SEAL")) {
					SealLane((LaneID)j, Util.GetOtherTeam((Team)i));
				} 
			}
		}
		
		var mineTeams = reader.ReadDictionary<string, int>("bf-zlmt");
		var mineDamages = reader.ReadDictionary<string, int>("bf-zlmd");
		var troopNames = reader.ReadDictionary<string, string>("bf-tgon");
		var troopCardCodes = reader.ReadDictionary<string, string>("bf-tcdn");
		var troopTeams = reader.ReadDictionary<string, int>("bf-ttms");
		var troopAttackPoints = reader.ReadDictionary<string, int>("bf-taps");
		var troopHealthPoints = reader.ReadDictionary<string, int>("bf-thps");
		var troopStunned = reader.ReadDictionary<string, bool>("bf-tstn");
		// The buff and debuff tags are optional, and a save without them restores no icons. Every
		// other tag here is read unconditionally.
		Dictionary<string, bool> troopBuffed = new Dictionary<string, bool>();
		if(reader.TagExists("bf-tbuf")) {		
			troopBuffed = reader.ReadDictionary<string, bool>("bf-tbuf");
		}
		Dictionary<string, bool> troopDebuffed = new Dictionary<string, bool>();
		if(reader.TagExists("bf-tdbf")) {		
			troopDebuffed = reader.ReadDictionary<string, bool>("bf-tdbf");
		}

		for(int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
			for(int j = (int)ZoneID.NineTeen; j >= (int)ZoneID.One; j--) {
				string zoneKey = "L" + i + "Z" + j;

				// A zone restores a mine only if it has both a damage entry and a team entry, and
				// this pass handles blue mines only.
				if(mineDamages.ContainsKey(zoneKey) && mineTeams.ContainsKey(zoneKey) && mineTeams[zoneKey] == (int)Team.BlueTeam) {
					Zone zone = battleLanes.zoneDict[(LaneID)i][(ZoneID)j];
					zone.DropLandMine(Team.BlueTeam, mineDamages[zoneKey]);
				}
				
				if(troopNames.ContainsKey(zoneKey) && troopTeams.ContainsKey(zoneKey) && troopTeams[zoneKey] == (int)Team.BlueTeam) {
					// PlaceTroop starts Deploy without waiting for it. The saved attack and health
					// values are then written onto both the card and the troop, and the text is
					// refreshed.
					TroopSprite ts = PlaceTroop((Team)troopTeams[zoneKey], The.One.csvMgr.GetCard(troopCardCodes[zoneKey]), (LaneID)i, (ZoneID)j);
					ts.card.attackPoints = troopAttackPoints[zoneKey];
					ts.card.healthPoints = troopHealthPoints[zoneKey];
					ts.troop.attackPoints = troopAttackPoints[zoneKey];
					ts.troop.healthPoints = troopHealthPoints[zoneKey];
					ts.UpdateApHpText();

					// This reads the per-troop tag that SaveState wrote under this zone key.
					ts.card.abilityValues = reader.ReadDictionary<string, int>("bf-tabv-" + zoneKey);

					if(troopBuffed.ContainsKey(zoneKey) && troopBuffed[zoneKey]) {
						ts.ShowBuffIcon();
					}
					if(troopDebuffed.ContainsKey(zoneKey) && troopDebuffed[zoneKey]) {
						ts.ShowDebuffIcon();
					}

					// Only zones whose team matched wrote a stun flag, so this lookup relies on troopNames,
					// troopTeams and troopStunned sharing the same keys as written by SaveState.
					if(troopStunned[zoneKey]) {
						// The stun coroutine runs on the troop itself, not on this component.
						ts.StartCoroutine(ts.Stun(false));
					}
				}
			}

			for(int j = (int)ZoneID.One; j <= (int)ZoneID.NineTeen; j++) {
				string zoneKey = "L" + i + "Z" + j;

				if(mineDamages.ContainsKey(zoneKey) && mineTeams.ContainsKey(zoneKey) && mineTeams[zoneKey] == (int)Team.YellowTeam) {
					Zone zone = battleLanes.zoneDict[(LaneID)i][(ZoneID)j];
					zone.DropLandMine(Team.YellowTeam, mineDamages[zoneKey]);
				}
				
				if(troopNames.ContainsKey(zoneKey) && troopTeams.ContainsKey(zoneKey) && troopTeams[zoneKey] == (int)Team.YellowTeam) {
					// For yellow troops, the saved health and attack values are set on the card
					// before PlaceTroop passes it to Deploy.
					Card card = The.One.csvMgr.GetCard(troopCardCodes[zoneKey]);
					card.healthPoints = troopHealthPoints[zoneKey];
					card.attackPoints = troopAttackPoints[zoneKey];
					TroopSprite ts = PlaceTroop((Team)troopTeams[zoneKey], card, (LaneID)i, (ZoneID)j);
					ts.card.abilityValues = reader.ReadDictionary<string, int>("bf-tabv-" + zoneKey);

					if(troopBuffed.ContainsKey(zoneKey) && troopBuffed[zoneKey]) {
						ts.ShowBuffIcon();
					}
					if(troopDebuffed.ContainsKey(zoneKey) && troopDebuffed[zoneKey]) {
						ts.ShowDebuffIcon();
					}
					
					if(troopStunned[zoneKey]) {
						ts.StartCoroutine(ts.Stun(false));
					}
				}
			}
		}
	}

	/// <summary>
	/// Friendly means the given team. The enemy variant just swaps in the other team from
	/// Util.GetOtherTeam.
	/// </summary>
	public List<TroopSprite> GetFriendlyTroopsInLane(LaneID laneID, Team team, Troop.Type type = Troop.Type.None, CardRole role = CardRole.None) {
		return GetTroopsInLane(laneID, team, type, role);
	}
	
	public List<TroopSprite> GetEnemyTroopsInLane(LaneID laneID, Team team, Troop.Type type = Troop.Type.None, CardRole role = CardRole.None) {
		return GetTroopsInLane(laneID, Util.GetOtherTeam(team), type, role);
	}
	
	/// <summary>
	/// Walks zones One to NineTeen and returns occupants in that order. Type None and role None
	/// each mean no filter on that field.
	/// </summary>
	public List<TroopSprite> GetTroopsInLane(LaneID laneID, Team team, Troop.Type type = Troop.Type.None, CardRole role = CardRole.None) {
		List<TroopSprite> result = new List<TroopSprite>();
		
		for(ZoneID zoneID = ZoneID.One; zoneID <= ZoneID.NineTeen; zoneID++) {
			Zone zone = battleLanes.zoneDict[laneID][zoneID];
			TroopSprite occ = zone.Occupant; 
			// The Contains check lists a troop once, even if it is the occupant of more than one
			// zone.
			if(occ != null && !result.Contains(occ) && occ.team == team) {
				if(type == Troop.Type.None || occ.card.troopType == type) {
					if(role == CardRole.None || occ.card.role == role) {
						result.Add(occ);
					}
				}
			}
		}
		
		return result;
	}

	// Does not check team
	public List<TroopSprite> GetTroopsInLane(LaneID laneID) {
		// This version filters on nothing, but it still lists each occupant once, in zone order
		// from One.
		List<TroopSprite> result = new List<TroopSprite>();
		
		for(ZoneID zoneID = ZoneID.One; zoneID <= ZoneID.NineTeen; zoneID++) {
			Zone zone = battleLanes.zoneDict[laneID][zoneID];
			TroopSprite occ = zone.Occupant; 
			if(occ != null && !result.Contains(occ)) {
				result.Add(occ);
			}
		}
		
		return result;
	}

	/// <summary>
	/// Enemies are taken relative to the team whose turn it is. With the strict less-than, a tie on
	/// health keeps the troop found first in zone order. The result is null if the lane has no
	/// enemies.
	/// </summary>
	public TroopSprite GetWeakestEnemyInLane(LaneID laneID) {
		TroopSprite result = null;
		
		List<TroopSprite> enemiesInLane = GetEnemyTroopsInLane(laneID, The.One.battleMgr.turnMgr.currentTeam);
		foreach(TroopSprite enemy in enemiesInLane) {
			if(result == null || enemy.troop.healthPoints < result.troop.healthPoints) {
				result = enemy;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Checks every occupant of both teams. An occupant with a null card is logged and skipped
	/// instead of throwing.
	/// </summary>
	public List<TroopSprite> GetTroopsInLaneWithAbility(LaneID laneID, string abilityName) {
		List<TroopSprite> result = new List<TroopSprite>();
		
		for(ZoneID zoneID = ZoneID.One; zoneID <= ZoneID.NineTeen; zoneID++) {
			Zone zone = battleLanes.zoneDict[laneID][zoneID];
			TroopSprite occ = zone.Occupant; 
			if(occ != null) {
				if(occ.card != null) {
					if(occ.card.HasAbility(abilityName)) {
						result.Add(occ);
					}
				} else {
					Debug.LogWarning(occ.name + " with null card in lane " + laneID + " zone " + zoneID);
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// A lane is open to a team unless the other team's list holds "TRANSPORT SEAL". For example, a
	/// yellow seal in lane B means GetUnsealedLanes(Blue) returns A and C.
	/// </summary>
	public List<LaneID> GetUnsealedLanes(Team team) {
		List<LaneID> result = new List<LaneID>();
		
		for(LaneID laneID = LaneID.A; laneID <= LaneID.C; laneID++) {
			if(!activeEffects[laneID][Util.GetOtherTeam(team)].Contains("TRANSPORT SEAL")) {
				result.Add(laneID);
			}
		}
		
		return result;
	}
	
	public bool IsLaneSealed(Team team, LaneID laneID) {
		return activeEffects[laneID][Util.GetOtherTeam(team)].Contains("TRANSPORT SEAL");
	}
	
	/// <summary>
	/// Starts one DeployTroop per unsealed lane at the same time, then yields on each handle in
	/// turn. The total wait is about the length of the slowest lane, not the sum of all lanes.
	/// </summary>
	public IEnumerator DeployPhalanx(Card card) {
		List<Coroutine> deploymentLoops = new List<Coroutine>();
		
		for(int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
			if(!IsLaneSealed(The.One.battleMgr.turnMgr.currentTeam, (LaneID)i)) {
				deploymentLoops.Add(StartCoroutine(DeployTroop(card, (LaneID)i)));
			}
		}
		
		foreach(Coroutine deploymentLoop in deploymentLoops) {
			yield return deploymentLoop;
		}

		// The calc, medal and score handlers fire only for blue plays. The tutorial handler runs
		// for either team.
		if(The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
			The.One.battleMgr.calcLogic.CardSuccessfullyUsedEventHandler(card);
			The.One.medalMgr.CardSuccessfullyUsedEventHandler(card);
			The.One.battleMgr.scoreMgr.CardSuccessfullyUsedEventHandler(card);
        }

		if(The.One.gameMgr.isTutorial) {
			The.One.battleMgr.tutorialMgr.CardSuccessfullyUsedEventHandler(card);
		}
	}
	
	/// <summary>
	/// Pops a pooled troop and sets its team before Deploy starts. It returns without waiting, so
	/// the caller can overwrite the card and troop fields while Deploy runs.
	/// </summary>
	public TroopSprite PlaceTroop(Team team, Card card, LaneID laneID, ZoneID zoneID) {
		GameObject troopGO = The.One.troopPool.Pop();
		TroopSprite troopSprite = troopGO.GetComponent<TroopSprite>();
		Zone zone = battleLanes.zoneDict[laneID][zoneID];
		troopSprite.team = team;

		StartCoroutine(troopSprite.Deploy(card, zone, true));
		return troopSprite;
	}

	/// <summary>
	/// Deploys one unit, or the SQUAD count, at the team's deployment zone. Before each unit it
	/// clears the way by crushing, advancing or retreating occupants, then resolves landmines.
	/// After all units it saves the game outside the tutorial and debug builds.
	/// </summary>
	public IEnumerator DeployTroop(Card card, LaneID laneID, Team forTeam = Team.None) {
		if(forTeam == Team.None) {
			forTeam = The.One.battleMgr.turnMgr.currentTeam;
		}

		int deployHowMany = 1;
		if(card.HasAbility("SQUAD")) {
			deployHowMany = card.abilityValues["SQUAD"];
		}
		
		// ensure the zone is clear
		Zone deploymentZone = UtilBattlefield.GetDeploymentZone(laneID, forTeam);
		// secondZone is the deploying team's forward neighbor: right for blue and left for yellow.
		// Size-2 units need it free and are placed into it.
		Zone secondZone = forTeam == Team.BlueTeam ? deploymentZone.RightNeighbor : deploymentZone.LeftNeighbor;
		
		for(int i = 0; i < deployHowMany; i++) {
			bool deploymentZoneClear = false;

			// Check if the deployment zone and any secondary zone is clear otherwise trigger a crushy
			while(!deploymentZoneClear) {
				deploymentZoneClear = !deploymentZone.IsOccupied;

				// if card is a 2-sized unit (tank), check both zones 
				if(deploymentZoneClear && card.troopSize == 2) {
					deploymentZoneClear = !secondZone.IsOccupied;
				}

				if(deploymentZoneClear) {
					break;
				}
				
				// Otherwise, there is a troop in the deployment zone so 
				// let's either destroy it or send it packing
				Zone crushyZone = battleLanes.zoneDict[laneID][ZoneID.BlueTube];
				if(forTeam == Team.BlueTeam) {
					crushyZone = battleLanes.zoneDict[laneID][ZoneID.YellowTube];
				}
				if(forTeam == Team.BlueTeam) {
					// Scanning upward keeps the last match, so for blue this is the
					// highest-numbered enemy structure and the zone to its left. The yellow scan
					// below mirrors this, keeping the lowest-numbered structure and the zone to
					// its right.
					for(int j = (int)ZoneID.One; j <= (int)ZoneID.NineTeen; j++) {
						Zone zone = battleLanes.zoneDict[laneID][(ZoneID)j];
						if(zone != null) {
							if(zone.ContainsStructure && zone.ContainsEnemy(Team.BlueTeam)) {
								crushyZone = zone.LeftNeighbor;
							}
						}
					}
				} else {
					for(int j = (int)ZoneID.NineTeen; j >= (int)ZoneID.One; j--) {
						Zone zone = battleLanes.zoneDict[laneID][(ZoneID)j];
						if(zone != null) {
							if(zone.ContainsStructure && zone.ContainsEnemy(Team.YellowTeam)) {
								crushyZone = zone.RightNeighbor;
							}
						}
					}
				}
				
				// ignoreZone is the team's own base zone, or the deployment zone itself for a
				// size-2 card. It is passed on to the lane-full test.
				ZoneID ignoreZone = ZoneID.YellowBase;
				if(forTeam == Team.BlueTeam) {
					ignoreZone = ZoneID.BlueBase;
				}

				if(card.troopSize == 2) {
					ignoreZone = deploymentZone.ZoneID;
				}
				
				// if lane is full, squash the guy in front of the deployment zone
				if(UtilBattlefield.IsLaneFull(laneID, ignoreZone) && crushyZone.IsOccupied) {
					crushyZone.Occupant.troop.healthPoints = 0;
					crushyZone.Occupant.UpdateApHpText();
					crushyZone.Occupant.StopShouting();

					// This counter is raised only for the enemy's units.
					if(crushyZone.Occupant.team == Team.YellowTeam) The.One.medalMgr.squashedUnitsYellowTotal++;

					yield return StartCoroutine(crushyZone.Occupant.AnimateDeath());
				} 
				yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

				// if card is a 2-sized unit (tank), move troops out of secondary zone
				if(card.troopSize == 2 && secondZone.IsOccupied) {
					// move friendly troops out of the way
					if(secondZone.Occupant.team == forTeam) {
						secondZone.Occupant.Advance(true, true);
					// or make the enemy in the secondary zone retreat
					} else {
						secondZone.Occupant.Retreat(true);
					}
				// otherwise move friendly troop out of the way
				} else if(deploymentZone.IsOccupied) {
					if(deploymentZone.Occupant.team == forTeam) {
						deploymentZone.Occupant.Advance(true, true);
					// or make the enemy in the deployment zone retreat
					} else {
						deploymentZone.Occupant.Retreat(true);
					}
				}

				yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopMoving());
            }
            
            // check if target zone has landmine and trigger it
            if(CheckForLandMines()) {
                yield return StartCoroutine(ProcessLandMines());
            }

			// Finally, deploy the card being used
			GameObject troopGO = The.One.troopPool.Pop();
			TroopSprite troopSprite = troopGO.GetComponent<TroopSprite>();	
			troopSprite.team = forTeam;

			// if card is a 2-sized unit (tank), deploy in secondary zone
			if(card.troopSize == 2) {
				yield return StartCoroutine(troopSprite.Deploy(card, secondZone, false, forTeam));
			// otherwise deploy in normal deployment zone
			} else {
				yield return StartCoroutine(troopSprite.Deploy(card, deploymentZone, false, forTeam));
			}
		}

		yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

        if(!The.One.gameMgr.isTutorial && !Debug.isDebugBuild) {
            The.One.persistenceMgr.SaveGameInProgress();
        }
	}
	
	/// <summary>
	/// Resolves combat one lane at a time, A to C. In each lane every counter-striker acts before
	/// any attacker, and after lane C it hands control back to the turn manager.
	/// </summary>
	public IEnumerator DoCombats() {
		for(int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
			validTargets[(LaneID)i] = new List<TroopSprite>();

			ZoneID startZoneID = The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ? ZoneID.One : ZoneID.NineTeen;
			Zone zone = battleLanes.zoneDict[(LaneID)i][startZoneID];
			while(zone != null) {
				// Collects engaged occupants of both teams, starting from the current team's end:
				// zone One for blue and NineTeen for yellow.
				if(zone.IsOccupied && zone.Occupant.isEngaged && !validTargets[(LaneID)i].Contains(zone.Occupant)) {
					validTargets[(LaneID)i].Add(zone.Occupant);
				}
				
				zone = The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ? zone.RightNeighbor : zone.LeftNeighbor;
			}

			// create a list of attacking units in order of left to right for yellow and right to left for blue
			List<TroopSprite> attackers = new List<TroopSprite>();
			startZoneID = The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ? ZoneID.One : ZoneID.NineTeen;
			zone = battleLanes.zoneDict[(LaneID)i][startZoneID];
			// For blue this walk runs from zone One upward, so the reversed loop below processes
			// the highest-numbered attacker first. Yellow is the mirror image. Troops that are not
			// engaged are included only if canAttackBase is set.
			while(zone != null) {
				if(zone.ContainsFriendly(The.One.battleMgr.turnMgr.currentTeam) && !attackers.Contains(zone.Occupant)) {
					if(zone.Occupant.isEngaged || zone.Occupant.canAttackBase) {
						attackers.Add(zone.Occupant);
					}
				}
				
				zone = The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ? zone.RightNeighbor : zone.LeftNeighbor;
			}

			// create a list of counter-strike capable units in order of right to left for yellow, left to right for blue
			List<TroopSprite> counterStrikers = new List<TroopSprite>();
			// Counter-strikers are enemies of the current team that are engaged and have COUNTER
			// STRIKE. They are collected from the far end, so on blue's turn the reversed loop
			// processes the lowest-numbered one first.
			startZoneID = The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ? ZoneID.NineTeen : ZoneID.One;
			zone = battleLanes.zoneDict[(LaneID)i][startZoneID];
			while(zone != null) {			
				if(zone.ContainsEnemy(The.One.battleMgr.turnMgr.currentTeam) && zone.Occupant.card.HasAbility("COUNTER STRIKE") && !counterStrikers.Contains(zone.Occupant) && zone.Occupant.isEngaged) {
					counterStrikers.Add(zone.Occupant);
				}
				
				zone = The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ? zone.LeftNeighbor : zone.RightNeighbor;
			}

			// work through the counter-strike troops first, in reverse order
			for(int c = counterStrikers.Count - 1; c >= 0; c--) {
				yield return StartCoroutine(ProcessAttacker(counterStrikers[c]));
			}
			
			// work through the attacking troops, in reverse order
			for(int a = attackers.Count - 1; a >= 0; a--) {
				yield return StartCoroutine(ProcessAttacker(attackers[a]));
			}
			
			yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
		}
		
		The.One.battleMgr.turnMgr.EndCombatPhase();
	}
	
	/// <summary>
	/// After one troop's Attack, every healer next to a casualty tries to heal it. The method then
	/// waits for the effect animations, clears the casualty list, and pauses briefly if any healing
	/// happened. A null attacker leaves casualties untouched.
	/// </summary>
	public IEnumerator ProcessAttacker(TroopSprite attacker) {
		if(attacker != null && attacker.troop != null) {
			yield return StartCoroutine(attacker.Attack());
			
			bool healingHappened = false;
			List<TroopSprite> healersAnimating = new List<TroopSprite>();
			
			foreach(TroopSprite casualty in _casualties) {
				if(casualty != null && casualty.troop != null) {
					List<TroopSprite> healers = casualty.GetHealers();
					
					foreach(TroopSprite healer in healers) {
						// For example, with maxHealth 5 and health 2 the value is 3. A healer with
						// 4 bandage points passes all 4 to AdjustHealth and keeps 1. A healer with
						// 2 points passes 2 and drops to -1, which fails the greater-than-zero
						// test on later casualties.
						int maxPointsHealable = casualty.maxHealth - casualty.troop.healthPoints;
						bool canHeal = false;
						string healingAbilityName = string.Empty;
						int healPoints = 0;						
				
						// Abilities are tried in the order BANDAGE, REPAIR, MUTATE FEEDER, each
						// with its matching troop type. A healer whose abilities don't match the
						// casualty's type, such as a BANDAGE-only healer beside a Vehicle, reaches
						// the warning branch.
						if(healer.card.HasAbility("BANDAGE") && casualty.card.troopType == Troop.Type.Soldier) {
							if(maxPointsHealable > 0 && healer.bandagePoints > 0) {
								canHeal = true;
								healingAbilityName = "BANDAGE";
								healPoints = healer.bandagePoints;
								healer.bandagePoints -= maxPointsHealable;
							}
						} else if(healer.card.HasAbility("REPAIR") && casualty.card.troopType == Troop.Type.Vehicle) {
							if(maxPointsHealable > 0 && healer.repairPoints > 0) {
								canHeal = true;
								healingAbilityName = "REPAIR";
								healPoints = healer.repairPoints;
								healer.repairPoints -= maxPointsHealable;
							}
						} else if(healer.card.HasAbility("MUTATE FEEDER") && casualty.card.troopType == Troop.Type.Mutate) {
							if(maxPointsHealable > 0 && healer.mutateFeederPoints > 0) {
								canHeal = true;
								healingAbilityName = "MUTATE FEEDER";
								healPoints = healer.mutateFeederPoints;
								healer.mutateFeederPoints -= maxPointsHealable;
							}
						} else {
							Debug.LogWarning(healer.name + " : healer proclaimed with no healing abilities");
						}
						
						if(canHeal && healingAbilityName != string.Empty && healPoints > 0) {
							healer.ShoutAbility(healingAbilityName);
							// AdjustHealth is started without waiting. The loops below wait on
							// each casualty's effect sprite and state instead.
							StartCoroutine(casualty.AdjustHealth(healPoints));
							healersAnimating.Add(healer);	

							The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Heal);
							healingHappened = true;
						}
					}
				}
			}
			
			foreach(TroopSprite casualty in _casualties) {
				while(casualty.effectSprite.IsAnimating()) {
					yield return null;
				}
				while(casualty.state == TroopSprite.State.AnimatingEffect) {
					yield return null;
				}
			}

			foreach(TroopSprite healer in healersAnimating) {
				healer.StopShouting();
			}

			// The list is replaced through battleMgr's battlefield reference, so the next attack
			// starts with no casualties.
			The.One.battleMgr.battlefield.casualties = new List<TroopSprite>(); // clears after attack
			
			if(healingHappened) {
				yield return new WaitForSeconds(0.25f);
			}
		}

	}
	
	/// <summary>
	/// Affects both teams. The Team.BlueTeam argument is ignored when bothTeams is true.
	/// </summary>
	public IEnumerator BuffDebuffUnits(BuffDebuffType buffDebuffType, int amount, LaneID laneID) {
		yield return StartCoroutine(BuffDebuffUnits(buffDebuffType, amount, laneID, Team.BlueTeam, true));
	}

	public IEnumerator BuffDebuffUnits(BuffDebuffType buffDebuffType, int amount, LaneID laneID, Team team, bool bothTeams = false) {
		// An amount of zero plays the debuff sound but shows neither icon.
		if(amount > 0) {
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
		} else {
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
		}
		
		// Each occupant is listed once, then every BuffDebuff is started before any waiting, so
		// the animations run side by side.
		List<TroopSprite> affectedTroops = new List<TroopSprite>();
		for(int i = (int)ZoneID.One; i <= (int)ZoneID.NineTeen; i++) {
			var zone = battleLanes.zoneDict[laneID][(ZoneID)i];
			if(zone.Occupant != null) {
				if(zone.Occupant.team == team || bothTeams) {
					if(!affectedTroops.Contains(zone.Occupant)) {
						affectedTroops.Add(zone.Occupant);
					}
				}
			}
		}
		
		foreach(TroopSprite troopSprite in affectedTroops) {
			StartCoroutine(troopSprite.BuffDebuff(buffDebuffType, amount));

			if(amount > 0) {
				troopSprite.ShowBuffIcon();
            } else if(amount < 0) {
				troopSprite.ShowDebuffIcon();
			}
		}

		foreach(TroopSprite troopSprite in affectedTroops) {
			while(troopSprite.state == TroopSprite.State.AnimatingEffect) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Counts dead troops of the team not taking its turn. Each living VAMPIRIC troop on the
	/// current team then gains that many points of max health and health. For example, on blue's
	/// turn two dead yellow troops give every blue VAMPIRIC troop +2.
	/// </summary>
	public IEnumerator CheckForScavengers(LaneID laneID) {
		Dictionary<Team, List<TroopSprite>> corpses = new Dictionary<Team, List<TroopSprite>>();
		corpses[Team.BlueTeam] = new List<TroopSprite>();
		corpses[Team.YellowTeam] = new List<TroopSprite>();

		Dictionary<Team, List<TroopSprite>> vampires = new Dictionary<Team, List<TroopSprite>>();
		vampires[Team.BlueTeam] = new List<TroopSprite>();
		vampires[Team.YellowTeam] = new List<TroopSprite>();

		for(int i = (int)ZoneID.One; i <= (int)ZoneID.NineTeen; i++) {
			TroopSprite ts = battleLanes.zoneDict[laneID][(ZoneID)i].Occupant;
			if(ts != null) {
				// Only the current team's opponents are collected as corpses, so at most one of
				// the two corpse lists below can be non-empty in a call.
				if(ts.troop.healthPoints <= 0 && ts.team == Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam)) {
					if(!corpses[ts.team].Contains(ts)) {
						corpses[ts.team].Add(ts);
					}
				} else if(ts.troop.healthPoints > 0 && ts.card.HasAbility("VAMPIRIC")) {
					if(!vampires[ts.team].Contains(ts)) {
						vampires[ts.team].Add(ts);
					}
				}
			}
		}

		if(corpses[Team.BlueTeam].Count > 0) {
			foreach(TroopSprite vampireTroopSprite in vampires[Team.YellowTeam]) {
				vampireTroopSprite.card.maxHealthPoints += corpses[Team.BlueTeam].Count;
				The.One.gameLogMgr.WriteLine(vampireTroopSprite.team + " " + vampireTroopSprite.name + " gained " + corpses[Team.BlueTeam].Count + " HP [VAMPIRIC]");
				StartCoroutine(vampireTroopSprite.AdjustHealth(corpses[Team.BlueTeam].Count));
			}
		}

		if(corpses[Team.YellowTeam].Count > 0) {
			foreach(TroopSprite vampireTroopSprite in vampires[Team.BlueTeam]) {
				vampireTroopSprite.card.maxHealthPoints += corpses[Team.YellowTeam].Count;
				The.One.gameLogMgr.WriteLine(vampireTroopSprite.team + " " + vampireTroopSprite.name + " gained " + corpses[Team.YellowTeam].Count + " HP [VAMPIRIC]");
				StartCoroutine(vampireTroopSprite.AdjustHealth(corpses[Team.YellowTeam].Count));
			}
		}

		yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
	}

	/// <summary>
	/// Clears the effects of the team whose turn begins, which lifts the seals it placed. It also
	/// hides the markers for the other team, which SealLane showed for those seals.
	/// </summary>
	public void TurnStartedEventHandler() {
		for(LaneID laneID = LaneID.A; laneID <= LaneID.C; laneID++) {
			activeEffects[laneID][The.One.battleMgr.turnMgr.currentTeam] = new List<string>();
		}

		if(The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
			tubeSealYellowLaneA.SetActive(false);
			tubeSealYellowLaneB.SetActive(false);
			tubeSealYellowLaneC.SetActive(false);
		} else {
			tubeSealBlueLaneA.SetActive(false);
			tubeSealBlueLaneB.SetActive(false);
			tubeSealBlueLaneC.SetActive(false);
		}
	}
	
	/// <summary>
	/// The first yield defers the phase by one frame. DOUBLE TIME troops then get 6 Advance calls
	/// on top of the normal 4, or 7 in the on-rails tutorial, so they get 10 calls in a normal
	/// game. Mines are checked after every step.
	/// </summary>
	public IEnumerator AdvanceTroops() {
		yield return null;

		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Marching);
		
		// handle DOUBLE TIME troops first
		int doubleTimeAddtlDistance = 6;
		for(int i = 1; i <= doubleTimeAddtlDistance; i++) {
			foreach(TroopSprite troopSprite in The.One.gameMgr.allTroopSprites) {
				// Stunned troops sit out. Unlike the normal loop below, this one does not exclude
				// Structure troops.
				if(troopSprite != null && troopSprite.team == The.One.battleMgr.turnMgr.currentTeam && !troopSprite.isStunned && troopSprite.card.HasAbility("DOUBLE TIME")) {
					troopSprite.ShoutAbility("DOUBLE TIME");
					troopSprite.Advance();
				}
			}
			
			yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopMoving());
		
			// check if any of the rest of the advancing troops have landmines
			if(CheckForLandMines()) {
				yield return StartCoroutine(ProcessLandMines());
			}
		}
		
		// now handle non-DOUBLE TIME troops
		int normalDistance = 4;	
		if(The.One.gameMgr.isOnRailsTutorial) {
			normalDistance = 7;
		}

		for(int i = 1; i <= normalDistance; i++) {
			foreach(TroopSprite troopSprite in The.One.gameMgr.allTroopSprites) {
				if(troopSprite != null && troopSprite.team == The.One.battleMgr.turnMgr.currentTeam && troopSprite.card.troopType != Troop.Type.Structure && !troopSprite.isStunned) {
					troopSprite.Advance();
				}
			}
			
			yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopMoving());
		
			// check if any of the rest of the advancing troops have landmines
			if(CheckForLandMines()) {
				yield return StartCoroutine(ProcessLandMines());
			}
		}

		if(The.One.gameMgr.isTutorial) {
			The.One.battleMgr.tutorialMgr.AdvancementPhaseFinishedEventHandler();
		}

		// In the on-rails tutorial, shouting is left on and the pushing phase is not started here.
		if(!The.One.gameMgr.isOnRailsTutorial) {
			foreach(TroopSprite troopSprite in The.One.gameMgr.allTroopSprites) {
				if(troopSprite != null) {
					troopSprite.StopShouting();
				}
			}

			The.One.battleMgr.turnMgr.BeginPushingPhase();
		}
	}
	
	/// <summary>
	/// Adds newly found pushers to the running totals. The pushers list stops a troop from being
	/// counted again on later calls, so pushCounts only grows from new arrivals.
	/// </summary>
	void UpdatePushStats(ref Dictionary<LaneID, Dictionary<Team, int>> pushCounts, ref Dictionary<LaneID, Dictionary<Team, List<TroopSprite>>> pushers, ref Dictionary<LaneID, Dictionary<Team, TroopSprite>> rearPushers) {
		for(LaneID i = LaneID.A; i <= LaneID.C; i++) {			
			int startZone = 1;
			int endZone = 19;
			int increment = 1;
			if(The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam) {
				startZone = 19;
				endZone = 1;
				increment = -1;
			}
			
			// from the far pushers first
			for(int zoneInt = startZone; zoneInt != endZone + increment; zoneInt += increment) {
				Zone zone = battleLanes.zoneDict[i][(ZoneID)zoneInt];
				if(zone.Occupant != null) {
					TroopSprite troopSprite = zone.Occupant;
					if(!troopSprite.isStunned && troopSprite.isEngaged && !pushers[i][troopSprite.team].Contains(troopSprite)) {
						// Role Push adds 1 and PUSHBACK adds its stored value, so a Push-role
						// troop with PUSHBACK 2 contributes 3.
						if(troopSprite.card.role == CardRole.Push || troopSprite.card.HasAbility("PUSHBACK")) {
							int advanceAmt = 0;
							if(troopSprite.card.role == CardRole.Push) {
								advanceAmt += 1;
							}
							if(troopSprite.card.HasAbility("PUSHBACK")) {
								advanceAmt += troopSprite.card.abilityValues["PUSHBACK"];
							}

							pushers[i][troopSprite.team].Add(troopSprite);
							pushCounts[i][troopSprite.team] += advanceAmt;
						}
					}
				}
			}
			
			// then the last pusher
			for(int zoneInt = (int)ZoneID.NineTeen; zoneInt >= (int)ZoneID.One; zoneInt--) {
				Zone zone = battleLanes.zoneDict[i][(ZoneID)zoneInt];
				if(zone.Occupant != null) {
					if(zone.Occupant.team == Team.BlueTeam && zone.Occupant.isEngaged) {
						rearPushers[i][Team.BlueTeam] = zone.Occupant;
					}
				}
			}
			for(int zoneInt = (int)ZoneID.One; zoneInt <= (int)ZoneID.NineTeen; zoneInt++) {
				Zone zone = battleLanes.zoneDict[i][(ZoneID)zoneInt];
				if(zone.Occupant != null) {
					if(zone.Occupant.team == Team.YellowTeam && zone.Occupant.isEngaged) {
						rearPushers[i][Team.YellowTeam] = zone.Occupant;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true as soon as any lane gives the current team more push points than its opponent.
	/// </summary>
	bool CurrentTeamCanPush(ref Dictionary<LaneID, Dictionary<Team, int>> pushCounts) {
		for(LaneID i = LaneID.A; i <= LaneID.C; i++) {
			int pushDiff = pushCounts[i][The.One.battleMgr.turnMgr.currentTeam] - pushCounts[i][Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam)];
			if(pushDiff > 0) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// While some lane favours the current team, each such lane advances its rear pusher once and
	/// spends one point. The winning side first crushes an engaged enemy in the target zone. For
	/// example, blue 3 against yellow 1 gives two pushes. Totals are refreshed after each round,
	/// and the loop stops after 100 rounds.
	/// </summary>
	public IEnumerator ResolvePushings() {
		Dictionary<LaneID, Dictionary<Team, int>> pushCounts = new Dictionary<LaneID, Dictionary<Team, int>>();
		Dictionary<LaneID, Dictionary<Team, List<TroopSprite>>> pushers = new Dictionary<LaneID, Dictionary<Team, List<TroopSprite>>>();
		Dictionary<LaneID, Dictionary<Team, TroopSprite>> rearPushers = new Dictionary<LaneID, Dictionary<Team, TroopSprite>>();
		
		pushCounts[LaneID.A] = new Dictionary<Team, int>();
		pushCounts[LaneID.A][Team.BlueTeam] = 0;
		pushCounts[LaneID.A][Team.YellowTeam] = 0;
		pushCounts[LaneID.B] = new Dictionary<Team, int>();
		pushCounts[LaneID.B][Team.BlueTeam] = 0;
		pushCounts[LaneID.B][Team.YellowTeam] = 0;
		pushCounts[LaneID.C] = new Dictionary<Team, int>();
		pushCounts[LaneID.C][Team.BlueTeam] = 0;
		pushCounts[LaneID.C][Team.YellowTeam] = 0;
		
		pushers[LaneID.A] = new Dictionary<Team, List<TroopSprite>>();
		pushers[LaneID.A][Team.BlueTeam] = new List<TroopSprite>();
		pushers[LaneID.A][Team.YellowTeam] = new List<TroopSprite>();
		pushers[LaneID.B] = new Dictionary<Team, List<TroopSprite>>();
		pushers[LaneID.B][Team.BlueTeam] = new List<TroopSprite>();
		pushers[LaneID.B][Team.YellowTeam] = new List<TroopSprite>();
		pushers[LaneID.C] = new Dictionary<Team, List<TroopSprite>>();
		pushers[LaneID.C][Team.BlueTeam] = new List<TroopSprite>();
		pushers[LaneID.C][Team.YellowTeam] = new List<TroopSprite>();
		
		rearPushers[LaneID.A] = new Dictionary<Team, TroopSprite>();
		rearPushers[LaneID.B] = new Dictionary<Team, TroopSprite>();
		rearPushers[LaneID.C] = new Dictionary<Team, TroopSprite>();
		
		UpdatePushStats(ref pushCounts, ref pushers, ref rearPushers);
		
		int loopInsurance = 0;
		while(CurrentTeamCanPush(ref pushCounts)) {
			for(LaneID laneID = LaneID.A; laneID <= LaneID.C; laneID++) {
				int pushDiff = pushCounts[laneID][The.One.battleMgr.turnMgr.currentTeam] - pushCounts[laneID][Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam)];
				if(pushDiff > 0) {
					// The target zone is chosen as in DeployTroop, but here there is no lane-full
					// test, and the occupant must be an engaged enemy.
					Zone crushyZone = battleLanes.zoneDict[laneID][ZoneID.YellowTube];
					if(The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam) {
						crushyZone = battleLanes.zoneDict[laneID][ZoneID.BlueTube];
					}
					
					if(The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
						for(int j = (int)ZoneID.One; j <= (int)ZoneID.NineTeen; j++) {
							Zone zone = battleLanes.zoneDict[laneID][(ZoneID)j];
							if(zone != null) {
								if(zone.ContainsStructure && zone.ContainsEnemy(Team.BlueTeam)) {
									crushyZone = zone.LeftNeighbor;
								}
							}
						}
					} else {
						for(int j = (int)ZoneID.NineTeen; j >= (int)ZoneID.One; j--) {
							Zone zone = battleLanes.zoneDict[laneID][(ZoneID)j];
							if(zone != null) {
								if(zone.ContainsStructure && zone.ContainsEnemy(Team.YellowTeam)) {
									crushyZone = zone.RightNeighbor;
								}
							}
						}
					}
					
					if(crushyZone.IsOccupied && crushyZone.Occupant.isEngaged && crushyZone.Occupant.team != The.One.battleMgr.turnMgr.currentTeam) {
						crushyZone.Occupant.troop.healthPoints = 0;
						crushyZone.Occupant.UpdateApHpText();
						crushyZone.Occupant.StopShouting();

						if(crushyZone.Occupant.team == Team.YellowTeam) The.One.medalMgr.squashedUnitsYellowTotal++;

						yield return StartCoroutine(crushyZone.Occupant.AnimateDeath());
					}
					
					rearPushers[laneID][The.One.battleMgr.turnMgr.currentTeam].Advance(true);
					pushCounts[laneID][The.One.battleMgr.turnMgr.currentTeam]--;
				}
			}

			yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopMoving());
		
			// check if any of the pushing troops have landmines
			if(CheckForLandMines()) {
				yield return StartCoroutine(ProcessLandMines());
			}
		
			UpdatePushStats(ref pushCounts, ref pushers, ref rearPushers);
			
			loopInsurance++;
			if(loopInsurance > 100) {
				Debug.LogWarning("triggered loop insurance");
				break;
			}
		}
		
		// DoCombats is started without waiting, so this coroutine finishes as soon as combat
		// begins.
		StartCoroutine(DoCombats());
	}
	
	/// <summary>
	/// Returns true when any non-FLYING troop stands on a mine of the opposing team. Because it
	/// returns at the first hit, flying troops at lower list indices are not shouted in that call.
	/// </summary>
	public bool CheckForLandMines() {
		for(int i = The.One.gameMgr.allTroopSprites.Count - 1; i >= 0; i--) {
			TroopSprite troopSprite = The.One.gameMgr.allTroopSprites[i];
			Team otherTeam = Util.GetOtherTeam(troopSprite.team);
			// ignore FLYING troops for landmine purposes
			if(!troopSprite.card.HasAbility("FLYING") && troopSprite.zone.hasLandMine[otherTeam]) {
				return true;
			}
			
			// display FLYING ability icon
			if(troopSprite.card.HasAbility("FLYING") && troopSprite.zone.hasLandMine[otherTeam]) {
				troopSprite.ShoutAbility("FLYING");
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Walking the list by index from the end keeps the remaining indices valid if the list shrinks
	/// during the yields.
	/// </summary>
	public IEnumerator ProcessLandMines() {
		for(int i = The.One.gameMgr.allTroopSprites.Count - 1; i >= 0; i--) {
			TroopSprite troopSprite = The.One.gameMgr.allTroopSprites[i];
			
			// ignore FLYING troops for landmine purposes
			if(!troopSprite.card.HasAbility("FLYING")) {
				yield return StartCoroutine(troopSprite.CheckForEnemyLandMine());
			}
		}
	}
	
	/// <summary>
	/// Only shows the marker for the affected team's lane. Team.None or an unknown lane does
	/// nothing, and hiding is left to Reset and TurnStartedEventHandler.
	/// </summary>
	public void SealLane(LaneID laneID, Team affectedTeam) {
		if(affectedTeam == Team.BlueTeam) {
			switch(laneID) {
			case LaneID.A:
				tubeSealBlueLaneA.SetActive(true);
				break;
			case LaneID.B:
				tubeSealBlueLaneB.SetActive(true);
				break;
			case LaneID.C:
				tubeSealBlueLaneC.SetActive(true);
				break;
			default:
				break;
			}
		} else if(affectedTeam == Team.YellowTeam) {
			switch(laneID) {
			case LaneID.A:
				tubeSealYellowLaneA.SetActive(true);
				break;
			case LaneID.B:
				tubeSealYellowLaneB.SetActive(true);
				break;
			case LaneID.C:
				tubeSealYellowLaneC.SetActive(true);
				break;
			default:
				break;
			}
		} else {
			return;
		}
	}
	
	public void DebugZoneOccupants() {
		for(int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
			for(int j = (int)ZoneID.One; j <= (int)ZoneID.NineTeen; j++) {
				Zone zone = battleLanes.zoneDict[(LaneID)i][(ZoneID)j];
				if(zone.IsOccupied) {
					Debug.Log(zone.name + " is occupied by " + zone.Occupant.name);
				}
			}
		}
	}	

	/// <summary>
	/// The loop runs on gameMgr, so this component's StopAllCoroutines in Reset does not stop it.
	/// </summary>
	public void EndCombatContinueTapped() {
		The.One.gameMgr.StartCoroutine(EndCombatLoop());
	}

	/// <summary>
	/// Recycles all troops, ends combat, and waits three frames for the recycle animations. It then
	/// picks the ending: victory when the yellow commander's health is zero or less, and defeat in
	/// every other case.
	/// </summary>
	public IEnumerator EndCombatLoop() {
		Time.timeScale = 1.0f; // restore time scale if speedup was enabled

		// recycle every TroopSprite
		for(int i = The.One.gameMgr.allTroopSprites.Count - 1; i >= 0; i--) {
			The.One.gameMgr.allTroopSprites[i].Recycle();
		}
		
		The.One.gameMgr.EndCombat();
		
		// the TroopSprite recycle animations need some cycles to finish
		yield return null;
		yield return null;
		yield return null;
		
		if(The.One.battleMgr.CommanderYellow.currentHp <= 0) {
			// Against HateBit with the persistence credits flag false, the ending sequence plays
			// instead of the victory debrief.
			if(The.One.gameMgr.opposingCommander == EnemyCommander.HateBit && !The.One.persistenceMgr.credits) {
				The.One.ending.Reset();
				The.One.ending.isVictory = true;
				The.One.ending.PlayEnding();
			} else {
				this.StartCoroutine(The.One.debrief.Victory());
			}
		} else {
			this.StartCoroutine(The.One.debrief.Defeat());
		}
	}
}
