/*
 * Holds one lane cell's state: its lane and zone IDs, its occupying troop, its left and right
 * neighbors, and per-team land mines that share a single damage value. Neighbors are found through
 * BattleLanes.zoneDict. SplodeLandMine plays an effect from the bomb effect pool and then damages
 * the troop that set the mine off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Zone : MonoBehaviour {
	public Dictionary<Team, PackedSprite> landMineSprites = new Dictionary<Team, PackedSprite>();
	public PackedSprite landMineSpriteBlue;
	public PackedSprite landMineSpriteYellow;
	public Dictionary<Team,bool> hasLandMine = new Dictionary<Team,bool>();
	public LaneID LaneID { get; set; }
	public ZoneID ZoneID { get; set; }
	public Zone LeftNeighbor {get;set;}
	public Zone RightNeighbor {get;set;}
	private TroopSprite _occupant;
	public TroopSprite Occupant {
		get {
			return _occupant;
		} set {
			_occupant = value;
		}
	}
	/// <summary>
	/// There is one damage value per zone, so dropping a second mine overwrites it.
	/// </summary>
	public int mineDamage {get;set;}
	
	public bool IsOccupied {
		get {
			return Occupant != null;
		}
	}
	
	public bool ContainsStructure {
		get {
			return IsOccupied && Occupant.card.HasAbility("STRUCTURE");
		}
	}
	
	public bool IsBase {
		get {
			return ZoneID == ZoneID.BlueBase || ZoneID == ZoneID.YellowBase;
		}
	}
	
	// Use this for initialization
	public void Awake () {
		// Maps each team to its mine sprite, skipping unassigned sprites; Reset then hides both
		// sprites and clears the mine flags.
		if (landMineSprites != null && landMineSpriteBlue != null) {
			landMineSprites[Team.BlueTeam] = landMineSpriteBlue;
		}
		if (landMineSprites != null && landMineSpriteYellow != null) {
			landMineSprites[Team.YellowTeam] = landMineSpriteYellow;
		}
		Reset();
	}
	
	public void DetectNeighbors() {
		try {
			// The neighbor IDs are one below and one above this zone's. When that key is absent,
			// as at the lane ends, the lookup throws and the neighbor becomes null. LaneID and
			// ZoneID must already be set, as LayoutLane does.
			LeftNeighbor = The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID][(ZoneID)((int)ZoneID - 1)];
		} catch {
			LeftNeighbor = null;
		}
		try {
			RightNeighbor = The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID][(ZoneID)((int)ZoneID + 1)];
		} catch {
			RightNeighbor = null;
		}
	}
	
	public void Reset() {
		mineDamage = 0;
		if (landMineSpriteBlue != null)
			landMineSpriteBlue.gameObject.SetActive(false);
		
		if (landMineSpriteYellow != null)
			landMineSpriteYellow.gameObject.SetActive(false);
		
		hasLandMine[Team.BlueTeam] = false;
		hasLandMine[Team.YellowTeam] = false;
	}
	
	public bool ContainsFriendly(Team friendlyTeam) {
		return Occupant != null && Occupant.team == friendlyTeam;
	}
	
	public bool ContainsEnemy(Team friendlyTeam) {
		return Occupant != null && Occupant.team != friendlyTeam;
	}
	
	public void DropLandMine(Team team, int damage) {
		landMineSprites[team].gameObject.SetActive(true);
		mineDamage = damage;
		hasLandMine[team] = true;
	}
	
	public IEnumerator SplodeLandMine(TroopSprite troopSprite) {
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
		GameObject bombEffectGO = The.One.bombEffectPool.Pop();
		bombEffectGO.transform.position = transform.position;
		bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();
		PackedSprite bombEffect = bombEffectGO.GetComponent<PackedSprite>();
		// The mine and effect used belong to the team that Util.GetOtherTeam returns for the
		// troop's team.
		bombEffect.PlayAnim(Util.GetOtherTeam(troopSprite.team) + " big");
		while (bombEffect.IsAnimating())
			yield return null;
		
		// The effect goes back to the pool only after its animation ends; damage and then the
		// death check follow in that order.
		The.One.bombEffectPool.Add(bombEffectGO);
		
		// Damage is read and negated because AdjustHealth takes a signed change. Only the mine
		// that went off is cleared.
		int damage = mineDamage * -1;
		landMineSprites[Util.GetOtherTeam(troopSprite.team)].gameObject.SetActive(false);
		hasLandMine[Util.GetOtherTeam(troopSprite.team)] = false;
		yield return StartCoroutine(troopSprite.AdjustHealth(damage, false));
		yield return StartCoroutine(troopSprite.CheckForDeath());
	}
}
