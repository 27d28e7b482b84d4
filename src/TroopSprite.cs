/*
 * Drives one troop on a lane of zones. Deploy occupies one or two zones by troop size, builds live
 * AP/HP from a private copy of the card and runs its deploy abilities; Advance, Retreat and Attack
 * then move the troop and resolve combat. AdjustHealth and BuffDebuff change stats and hold state
 * at AnimatingEffect while their animations play, and other coroutines poll that state and
 * effectSprite.IsAnimating to wait on each other. Attack gathers every troop it hits in the
 * battlefield's shared casualties list before starting CheckForDeath on them. Deploy sets the
 * card, troop, team and zone the rest reads; Recycle clears them and returns the object to the
 * pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Instances come from and go back to The.One.troopPool, so any per-troop state that Deploy sets
/// has to be undone in Recycle before the object is handed out again.
/// </summary>
public class TroopSprite : MonoBehaviour {
	/// <summary>
	/// Only one of the run and shoot sprites is active at a time: StartRunning and StartShooting
	/// switch between them, and Stun shows the run sprite frozen on its first frame.
	/// </summary>
	public PackedSprite runSprite;
	public PackedSprite shootSprite;
	/// <summary>
	/// The bubble's active state is what isShouting reports; ShoutAbility turns it on and
	/// StopShouting turns it off.
	/// </summary>
	public GameObject abilityBubbleGO;
	public PackedSprite abilityIconSprite;
	public PackedSprite effectSprite;
	/// <summary>
	/// The red, green and structure boxes mark the card role and the blue and yellow boxes mark the
	/// team; while shooting, Update swaps the role box with the team box every _blinkSpeed seconds.
	/// </summary>
	public BTButton aphpButtonRed;
	public BTButton aphpButtonGreen;
	public BTButton aphpButtonBlue;
	public BTButton aphpButtonYellow;
	public BTButton aphpButtonStructure;
	public SpriteText aphpText;
	public PackedSprite aphpBuffIconSprite;
	public PackedSprite aphpDebuffIconSprite;
	/// <summary>
	/// Deploy sets this layer from the lane (A, B or anything else maps to C) so troops in
	/// different lanes get separate depth layers.
	/// </summary>
	public FixedSpriteLayer spriteLayer;
	/// <summary>
	/// Shown at the end of Stun and hidden by UnStun and Morph.
	/// </summary>
	public PackedSprite zzzSprite;
	/// <summary>
	/// Deploy and Morph scale this on x by troop size so a two-wide troop has a touch area twice as
	/// wide; Recycle resets the scale to one.
	/// </summary>
	public GameObject buttonGO;
	public UIButton3D button;
	/// <summary>
	/// A duplicate of the deployed card, so buffs, debuffs and ability removals change only this
	/// troop; it is null after Recycle.
	/// </summary>
	private Card _card;
	/// <summary>
	/// Live AP and HP used in combat; Deploy, BuffDebuff and AdjustHealth copy these values back
	/// into _card so the two stay in step.
	/// </summary>
	private Troop _troop;
	/// <summary>
	/// Other troops' coroutines read this to wait: a loop keeps yielding while a troop's state is
	/// AnimatingEffect.
	/// </summary>
	private State _state;
	private Team _team;
	/// <summary>
	/// These three pools are refilled to the card's ability value at each turn start, not added to,
	/// and GetHealers only lists a troop while its matching pool is above zero.
	/// </summary>
	private int _bandagePoints;
	private int _repairPoints;
	private int _mutateFeederPoints;
	/// <summary>
	/// Both flags start true and Recycle sets them back to true; Clicked ignores presses when
	/// _tapEnabled is false.
	/// </summary>
	private bool _tapEnabled = true;
	private bool _doubleTapEnabled = true;
	private bool _isStunned;
	private bool _isSelfDestructing;
	/// <summary>
	/// Update compares Time.time to this plus _blinkSpeed to decide when to swap the box colors.
	/// </summary>
	private float _lastBlinkChangeTime;
	/// <summary>
	/// Seconds allowed between two presses for Clicked to treat the second one as a double tap.
	/// </summary>
	private const float _dblClickThreshold = 0.5f;
	private float _lastClickTime;
	private float _blinkSpeed = 0.25f;

	public Card card {
		get { return _card; }
	}

	public Troop troop {
		get { return _troop; }
	}

	public State state {
		get { return _state; }
		set { _state = value; }
	}

	public Team team { 
		get { return _team; }
		set { _team = value; }
	}

	public int bandagePoints {
		get { return _bandagePoints; }
		set { _bandagePoints = value; }
	}

	public int repairPoints {
		get { return _repairPoints; }
		set { _repairPoints = value; }
	}

	public int mutateFeederPoints {
		get { return _mutateFeederPoints; }
		set { _mutateFeederPoints = value; }
	}

	public bool tapEnabled {
		get { return _tapEnabled; }
		set { _tapEnabled = value; }
	}

	public bool doubleTapEnabled { 
		get { return _doubleTapEnabled; }
		set { _doubleTapEnabled = value; }
	}

	public bool isStunned {
		get { return _isStunned; }
	}

	public bool isSelfDestructing {
		get { return _isSelfDestructing; }
	}

	public int maxHealth {
		get { return _card.maxHealthPoints; }
	}

	/// <summary>
	/// Set during Deploy by MINE LAYER and cleared the first time Advance drops the mine in the
	/// zone being left.
	/// </summary>
	public bool hasLandMine { get; set; }

	public Zone zone { get; set; }

	public bool isMoving { 
		get { return _state == State.Moving;  }
	}

	public bool isShooting {
		get { return _state == State.Shooting; }
	}

	public bool isShouting {
		get { return abilityBubbleGO.activeSelf; }
	}

	/// <summary>
	/// True while live HP is below the card's max, which BuffDebuff raises on HP buffs and SCROUNGE
	/// raises by one.
	/// </summary>
	public bool isHurt {
		get { return _troop.healthPoints < _card.maxHealthPoints; }
	}

	/// <summary>
	/// The first two checks cover a troop already standing in the enemy tube zone. Otherwise the
	/// question is passed to a same-team occupant directly ahead, so a line of friendlies queued
	/// behind one in the tube all report true; an enemy, an empty zone or no zone ahead stops the
	/// chain with false.
	/// </summary>
	public bool canAttackBase {
		get {
			if (_team == Team.BlueTeam && zone.ZoneID == ZoneID.YellowTube)
				return true;
			if (_team == Team.YellowTeam && zone.ZoneID == ZoneID.BlueTube)
				return true;
			if (ForwardZone != null && ForwardZone.Occupant != null && ForwardZone.Occupant.team == _team)
				return ForwardZone.Occupant.canAttackBase;
			
			return false;
		}
	}

	/// <summary>
	/// Blue moves toward RightNeighbor and Yellow toward LeftNeighbor. For a two-wide troop, zone
	/// holds the front cell, so this is the zone just past the front.
	/// </summary>
	public Zone ForwardZone {
		get { 
			if(_card == null) {
				Debug.LogError(name + " is checking forward zone with a null card");
				return null;
			}
			return _team == Team.BlueTeam ? zone.RightNeighbor : zone.LeftNeighbor; 
		}
	}

	//gets n distinct zones away in the forward or backward direction
	public Zone getNeighborZone(int distance = 1, bool forward = true) {
		// Forward steps start from the front cell; backward steps add troopSize - 1 so the troop's
		// own rear cell is not counted. For a two-wide troop, distance 1 backward walks two zones
		// and lands just behind the rear cell. The walk stops early at a null neighbor and returns
		// null. With a null card it returns the troop's own zone.
		Zone curZone = zone;
		
		if(_card != null) {
			if(forward) {
				for (int i=0; i<distance; i++) {
					if(curZone == null) {
						break;
					}
					
					curZone = _team == Team.BlueTeam ? curZone.RightNeighbor : curZone.LeftNeighbor;
				}
			}
			else {
				distance += _card.troopSize - 1; //adjust for troop size if backwards
				for (int i=0; i<distance; i++) {
					if(curZone == null) {
						break;
					}
					
					curZone = _team == Team.BlueTeam ? curZone.LeftNeighbor : curZone.RightNeighbor;
				}
			}
		}
		
		return curZone;
	}

	//for ease of reading, will return the zone behind the troop - accounts for troop size
	public Zone aftZone {
		// Steps one zone toward the rear and, for a two-wide troop, one more to skip the rear
		// cell. For a Blue two-wide troop with front Z this gives Z.Left.Left.
		get {
			Zone retZone = _team == Team.BlueTeam ? zone.LeftNeighbor : zone.RightNeighbor;
			if(retZone != null && _card.troopSize == 2) {
				retZone = _team == Team.BlueTeam ? retZone.LeftNeighbor : retZone.RightNeighbor;
			}
			
			return retZone;
		}
	}
	
	//for ease of reading, will return the zone left of the troop - accounts for troop size
	public Zone leftZone {
		// For Blue, left is the rear, so a two-wide troop skips its own rear cell; for Yellow,
		// left is forward, so the direct left neighbor of the front cell is used.
		get {
			Zone retZone = null;
			if (team == Team.BlueTeam) {
				retZone = zone.LeftNeighbor;
				if (retZone != null && _card.troopSize == 2) {
					retZone = retZone.LeftNeighbor;
				}
			}
			else {
				retZone = zone.LeftNeighbor;
			}
			
			return retZone;
		}
	}
	
	//for ease of reading, will return the zone right of the troop - accounts for troop size
	public Zone rightZone {
		// Mirror of leftZone: for Yellow, right is the rear and gets the two-wide skip, while for
		// Blue it is the front's direct neighbor.
		get {
			Zone retZone = null;
			if (team == Team.BlueTeam) {
				retZone = zone.RightNeighbor;
			}
			else {
				retZone = zone.RightNeighbor;
				if (retZone != null && _card.troopSize == 2) {
					retZone = retZone.RightNeighbor;
				}
			}
			
			return retZone;
		}
	}

	//true if there is an enemy troop or structure in your forward zone OR
	//you have a friendly HP box in front of you that is engaged
	public bool isEngaged {
		// The friendly case recurses through the occupant ahead, so a troop at the back of a
		// friendly column counts as engaged when the front of the column faces an enemy.
		get {
			if(ForwardZone != null) {
				if(ForwardZone.ContainsEnemy(_team)) {
					return true;
				}
				if(ForwardZone.ContainsFriendly(_team) && ForwardZone.Occupant.isEngaged) {
					return true;
				}
			}
			
			return false;
		}
	}

	//true if there is an enemy troop or structure in your forward zone
	public bool isDirectlyEngaged {
		// Unlike isEngaged, this does not look through friendly troops ahead.
		get {
			if(ForwardZone.ContainsEnemy(_team)) {
				return true;
			}
			return false;
		}
	}

	// Use this for initialization
	public void Start () {
		// Clicked only receives input after this registration; the blink timer starts from the
		// current time.
		button.AddInputDelegate(Clicked);
		_lastBlinkChangeTime = Time.time;
	}
	
	// Update is called once per frame
	public void Update () {
		// While the state is Shooting, the role box and the team box swap active states each time
		// _blinkSpeed passes. For a Blue Push troop this alternates the blue and green boxes.
		// StopShooting ends the blink by showing the role box.
		if(isShooting) {
			//alternate between color and black aphp box colors if we're shooting to signal that we're going to attack
			if(Time.time > _lastBlinkChangeTime + _blinkSpeed) {
				GameObject currentColorGO = _team == Team.BlueTeam ? aphpButtonBlue.gameObject : aphpButtonYellow.gameObject;
				GameObject blackGO = aphpButtonRed.gameObject;
				if(_card.role == CardRole.Push) {
					blackGO = aphpButtonGreen.gameObject;
				}
				if(_card.role == CardRole.Structure) {
					blackGO = aphpButtonStructure.gameObject;
				}
				
				if (currentColorGO.activeSelf) {
					blackGO.SetActive(true);
					currentColorGO.SetActive(false);
				}
				else {
					currentColorGO.SetActive(true);
					blackGO.SetActive(false);
				}
				
				_lastBlinkChangeTime = Time.time;
			}
		}
	}
	
	/// <summary>
	/// Runs the whole placement as one coroutine. It resets all child visuals, takes team and
	/// position, claims the zones, builds stats from a card copy, plays the summon effect and then
	/// each deploy ability in a fixed order, waiting for animations between steps. With place true,
	/// the team, summon effect, abilities, log and medal events are skipped. forTeam defaults to
	/// the team whose turn it is.
	/// </summary>
	public IEnumerator Deploy(Card inCard, Zone deploymentZone, bool place = false, Team forTeam = Team.None) {
		if(forTeam == Team.None) {
			forTeam = The.One.battleMgr.turnMgr.currentTeam;
		}
		
		//stupid ngui stuff...seems like we can't change the gameobject active states until this point, because the prefabs need to work
		//in various containers, like popups and button holders
		transform.parent = The.One.battleMgr.battlefield.troopBucketGO.transform;
		effectSprite.gameObject.SetActive(false);
		aphpButtonRed.gameObject.SetActive(false);
		aphpButtonGreen.gameObject.SetActive(false);
		aphpButtonStructure.gameObject.SetActive(false);
		aphpButtonBlue.gameObject.SetActive(false);
		aphpButtonYellow.gameObject.SetActive(false);
		abilityBubbleGO.SetActive(false);
		runSprite.gameObject.SetActive(false);
		shootSprite.gameObject.SetActive(false);
		zzzSprite.gameObject.SetActive (false);
		aphpBuffIconSprite.gameObject.SetActive(false);
		aphpDebuffIconSprite.gameObject.SetActive(false);
		aphpText.gameObject.SetActive(false);
		
		// With place true, _team keeps whatever was set through the team property beforehand, and
		// the code below uses it for position and zone claims.
		if (!place) {
			_team = forTeam;
		}
		
		// A two-wide troop is shifted 11 units toward its rear so it sits across the front zone
		// and the rear zone it also claims.
		if(inCard.troopSize == 2) {
			int xOffset = _team == Team.BlueTeam ? -11 : 11;
			transform.position = deploymentZone.transform.position + new Vector3(xOffset,0,-15);
		}
		else {
			transform.position = deploymentZone.transform.position + new Vector3(0,0,-15);
		}
		
		zone = deploymentZone;
	
		// Both cells of a two-wide troop point at this troop: the deployment zone is the front,
		// and the rear is Left for Blue or Right for Yellow. Recycle and AnimateMoving clear the
		// same two cells.
		deploymentZone.Occupant = this;
		
		if(inCard.troopSize == 2) {
			if(_team == Team.BlueTeam) {
				deploymentZone.LeftNeighbor.Occupant = this;
			}
			else {
				deploymentZone.RightNeighbor.Occupant = this;
			}
		}
		
		_state = State.Deploying;
		
		// Recycle removes the troop from this registry again.
		The.One.gameMgr.allTroopSprites.Add(this);
		
		if(zone.LaneID == LaneID.A) {
			spriteLayer.layer = SpriteLayer.TroopSpritesA;
		}
		else if (zone.LaneID == LaneID.B) {
			spriteLayer.layer = SpriteLayer.TroopSpritesB;
		}
		else {
			spriteLayer.layer = SpriteLayer.TroopSpritesC;
		}
		
		spriteLayer.UpdateZ();
		
		//making a copy so each card in the game has a unique card with unique stats
		_card = inCard.Duplicate();
		
		//update go name to match the card name + lane + zone
		RefreshGameObjectName ();
	
		// The fresh Troop starts from the card's AP and HP; the end of Deploy copies the final
		// values back to _card.
		_troop = new Troop();
		_troop.type = _card.troopType;
		_troop.attackPoints = _card.attackPoints;
		_troop.healthPoints = _card.healthPoints;
		
		// COMMANDER ignores the card's stats: AP and HP both become the number of distinct
		// occupants found in friendly zones of this lane, plus one. The Contains check keeps a
		// two-wide troop, which fills two zones, from being counted twice. If three distinct
		// occupants are found, the troop becomes 4/4.
		if(_card.HasAbility("COMMANDER")) {
			List<TroopSprite> friendliesInLane = new List<TroopSprite>();
			foreach(KeyValuePair<ZoneID, Zone> zoneKVP in The.One.battleMgr.battlefield.battleLanes.zoneDict[deploymentZone.LaneID]) {
				if(zoneKVP.Value != null && zoneKVP.Value.ContainsFriendly(_team)) {
					if(!friendliesInLane.Contains(zoneKVP.Value.Occupant)) {
						friendliesInLane.Add(zoneKVP.Value.Occupant);
					}
				}
			}
			
			_troop.attackPoints = friendliesInLane.Count + 1;
			_troop.healthPoints = friendliesInLane.Count + 1;
		}
		
		// The touch area matches the troop's width in zones.
		buttonGO.transform.localScale = new Vector3(_card.troopSize,1f,1f);
		
		// The summon effect and the deploy sound are skipped when placing or in turbo mode, and
		// the coroutine yields until the role-specific animation finishes.
		if(!place && !The.One.persistenceMgr.isTurboMode) {
			effectSprite.gameObject.SetActive(true);
			if(_card.role == CardRole.Push) {
				effectSprite.PlayAnim("summon green");
			}
			else if(_card.role == CardRole.Structure) {
				effectSprite.PlayAnim("summon structure");
			}
			else {
				effectSprite.PlayAnim("summon red");
			}
			while(effectSprite.IsAnimating()) {
				yield return null;
			}
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Deploy);
		}
		
		effectSprite.gameObject.SetActive(false);
		
		// Refreshes depth ordering on this object and its children now that they are active and
		// the layers are set.
		this.gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
		
		//for z layering 
		foreach (Transform childTransform in this.transform) {
			childTransform.gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
		}
		
		// StartRunning reads card.cardName, so it needs the duplicated card set above.
		StartRunning();
		
		// Turns on the box that matches the card role; a role outside these three cases logs a
		// warning and leaves every box off.
		switch(_card.role) {
		case CardRole.Offensive:
			aphpButtonRed.gameObject.SetActive(true);
			break;
		case CardRole.Push:
			aphpButtonGreen.gameObject.SetActive(true);
			break;
		case CardRole.Structure:
			aphpButtonStructure.gameObject.SetActive(true);
			break;
		default:
			Debug.LogWarning("unsupported card role type when activating aphp box");
			break;
		}
		
		switch(_card.role) {
		case CardRole.Offensive:
			aphpButtonRed.gameObject.SetActive(true);
			break;
		case CardRole.Structure:
			aphpButtonStructure.gameObject.SetActive(true);
			break;
		case CardRole.Push:
			aphpButtonGreen.gameObject.SetActive(true);
			break;
		default:
			Debug.LogWarning("invalid card role for colorizing the aphp box: " + _card.role);
			break;
		}
		
		// All five boxes get the same width: one zone button per cell, the gap between the cells,
		// and one spacing on each side. With a button width of 40 and spacing 2, a one-wide troop
		// gets 44 and a two-wide troop 86.
		aphpButtonRed.width = aphpButtonGreen.width = aphpButtonStructure.width = aphpButtonBlue.width = aphpButtonYellow.width = 
				The.One.battleMgr.battlefield.battleLanes.zoneButtonWidth * _card.troopSize + 
					The.One.battleMgr.battlefield.battleLanes.zoneSpacing * (_card.troopSize - 1) + 
					The.One.battleMgr.battlefield.battleLanes.zoneSpacing * 2;
					
		// An odd width gets a half-unit x offset, and a two-wide troop shifts one unit further
		// left. Width 44 gives 0, width 86 on a two-wide troop gives -1.
		float offsetX = (aphpButtonRed.width % 2 == 0) ? 0f : 0.5f;
		if(_card.troopSize == 2) {
			offsetX -= 1f;
		}
		
		aphpButtonRed.SetOffset(new Vector3(offsetX, aphpButtonRed.offset.y, aphpButtonRed.offset.z));
		aphpButtonGreen.SetOffset(new Vector3(offsetX, aphpButtonGreen.offset.y, aphpButtonGreen.offset.z));
		aphpButtonStructure.SetOffset(new Vector3(offsetX, aphpButtonStructure.offset.y, aphpButtonStructure.offset.z));
		aphpButtonYellow.SetOffset(new Vector3(offsetX, aphpButtonYellow.offset.y, aphpButtonYellow.offset.z));
		aphpButtonBlue.SetOffset(new Vector3(offsetX, aphpButtonBlue.offset.y, aphpButtonBlue.offset.z));
		
		//move the sprites a little bit up and to the back if it is 2 wide so shit fits on the card better
		if(_card.troopSize == 1) {
			// A one-wide troop's sprites sit 9 units toward its forward side, +9 for Blue and -9
			// for Yellow; two-wide sprites stay centered. Yellow sprites are then mirrored with a
			// -1 x scale. Morph and ChangeTeam repeat this layout.
			if (_team == Team.BlueTeam) {
				runSprite.transform.localPosition = new Vector3(9,25,0);
				shootSprite.transform.localPosition = new Vector3(9,25,0);
			}
			else {
				runSprite.transform.localPosition = new Vector3(-9,25,0);
				shootSprite.transform.localPosition = new Vector3(-9,25,0);
			}
		}
		else {
			if (_team == Team.BlueTeam) {
				runSprite.transform.localPosition = new Vector3(0f,25,0);
				shootSprite.transform.localPosition = new Vector3(0f,25,0);
			}
			else {
				runSprite.transform.localPosition = new Vector3(0f,25,0);
				shootSprite.transform.localPosition = new Vector3(0f,25,0);
			}
		}
		
		if (_team == Team.YellowTeam) {
			runSprite.transform.localScale = new Vector3(-1f, 1f, 1f);
			shootSprite.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else {
			runSprite.transform.localScale = new Vector3(1f, 1f, 1f);
			shootSprite.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		aphpText.gameObject.SetActive(true);
		
		//set aphp text fixed sprite layer
		FixedSpriteLayer aphpFixedSpriteLayer = aphpText.GetComponent<FixedSpriteLayer>();
		// The AP/HP text gets a per-lane layer of its own, matching the troop sprite layer chosen
		// above.
		if(zone.LaneID == LaneID.A) {
			aphpFixedSpriteLayer.layer = SpriteLayer.APHPTextA;
		}
		else if(zone.LaneID == LaneID.B) {
			aphpFixedSpriteLayer.layer = SpriteLayer.APHPTextB;
		}
		else {
			aphpFixedSpriteLayer.layer = SpriteLayer.APHPTextC;
		}
		
		aphpFixedSpriteLayer.UpdateZ();
		
		UpdateApHpText();
		
		//move the buff and debuff icons so they look more centered when in the aphp box
		aphpBuffIconSprite.transform.localPosition = new Vector3(_card.troopSize == 2 ? 23 : 12, aphpBuffIconSprite.transform.localPosition.y, aphpBuffIconSprite.transform.localPosition.z);
		// Buff and debuff icons sit 12 units either side of center, or 23 for a two-wide troop
		// whose box is wider.
		aphpDebuffIconSprite.transform.localPosition = new Vector3(_card.troopSize == 2 ? -23 : -12, aphpDebuffIconSprite.transform.localPosition.y, aphpDebuffIconSprite.transform.localPosition.z);
			
		// Each ability below waits for its animations before the next one starts, so the effects
		// play one after another in this order.
		if(!place) {
			if(_card.HasAbility("MINE LAYER")) {
				hasLandMine = true;
			}
			
			// The surprise shot uses the ability value as damage, and its isSurprise flag lets
			// GetNearestTarget accept any enemy, not only those in the lane's validTargets.
			if(_card.HasAbility("SURPRISE")) {
				ShoutAbility("SURPRISE");
				int surpriseDamage = _card.abilityValues["SURPRISE"];
				yield return StartCoroutine(Attack(surpriseDamage, true));
			}
			
			// Every enemy in the lane starts its stun at once, and the loop then waits until each
			// one's magic effect has finished.
			if(_card.HasAbility("PSYBLAST")) {
				ShoutAbility("PSYBLAST");
				List<TroopSprite> enemyTroops = The.One.battleMgr.battlefield.GetEnemyTroopsInLane(deploymentZone.LaneID, _team);
				foreach(TroopSprite troopSprite in enemyTroops) {
					StartCoroutine(troopSprite.Stun(true));
				}
				
				foreach(TroopSprite troopSprite in enemyTroops) {
					while(troopSprite.effectSprite.IsAnimating()) {
						yield return null;
					}
					while(troopSprite.state == TroopSprite.State.AnimatingEffect) {
						yield return null;
					}
				}
			}
			
			// The UPGRADE, FRENZY and INSPIRE targets are gathered here so the buff sound plays
			// once and one pass waits for all of their effects.
			List<TroopSprite> buffedTroopSprites = new List<TroopSprite>();
			
			if(inCard.HasAbility("UPGRADE")) {
				List<TroopSprite> upgradedTroopSprites = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, forTeam, Troop.Type.Vehicle);
				foreach(TroopSprite troopSprite in upgradedTroopSprites) {
					StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, inCard.abilityValues["UPGRADE"]));
					troopSprite.ShowBuffIcon();
				}
				buffedTroopSprites.AddRange(upgradedTroopSprites);
			}
			
			if(inCard.HasAbility("FRENZY")) {
				List<TroopSprite> frenziedTroopSprites = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, forTeam, Troop.Type.Mutate);
				foreach(TroopSprite troopSprite in frenziedTroopSprites) {
					StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, inCard.abilityValues["FRENZY"]));
					troopSprite.ShowBuffIcon();
				}
				buffedTroopSprites.AddRange(frenziedTroopSprites);
			}
			
			if(inCard.HasAbility("INSPIRE")) {
				List<TroopSprite> inspiredTroopSprites = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, forTeam, Troop.Type.Soldier);
				foreach(TroopSprite troopSprite in inspiredTroopSprites) {
					StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, inCard.abilityValues["INSPIRE"]));
					troopSprite.ShowBuffIcon();
				}
				buffedTroopSprites.AddRange(inspiredTroopSprites);
			}
			
			if(buffedTroopSprites.Count > 0) {
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
			}
			
			foreach(TroopSprite troopSprite in buffedTroopSprites) {
				while(troopSprite.effectSprite.IsAnimating()) {
					yield return null;
				}
			}
			
			// Every enemy in the lane loses 1 AP; BuffDebuff keeps AP from going below zero.
			if(_card.HasAbility("SUPPRESSION")) {
				List<TroopSprite> suppressedTroops = The.One.battleMgr.battlefield.GetEnemyTroopsInLane(deploymentZone.LaneID, forTeam);
				if(suppressedTroops.Count > 0) {
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
					foreach(TroopSprite troopSprite in suppressedTroops) {
						StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, -1));
						troopSprite.ShowDebuffIcon();
					}
					
					foreach(TroopSprite troopSprite in suppressedTroops) {
						while(troopSprite.state == TroopSprite.State.AnimatingEffect || troopSprite.effectSprite.IsAnimating()) {
							yield return null;
						}
					}
				}
			}

			// Every other same-team troop in the lane with SCROUNGE gains one max HP and then one
			// HP. Max HP is raised first because AdjustHealth clamps to max: a full 3/3 scrounger
			// goes to max 4 and then heals to 4.
			List<TroopSprite> scrounges = The.One.battleMgr.battlefield.GetTroopsInLaneWithAbility(deploymentZone.LaneID, "SCROUNGE");
			if(scrounges.Count > 0) {
				bool playBuffSound = false;
				foreach(TroopSprite troopSprite in scrounges) {
					if(troopSprite != this && troopSprite.team == _team) {
						troopSprite.card.maxHealthPoints += 1;
						StartCoroutine(troopSprite.AdjustHealth(1));
						troopSprite.ShowBuffIcon();
						playBuffSound = true;
					}
				}
				if(playBuffSound) {
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				}
				
				foreach(TroopSprite troopSprite in scrounges) {
					while(troopSprite.state == TroopSprite.State.AnimatingEffect || troopSprite.effectSprite.IsAnimating()) {
						yield return null;
					}
				}
			}
			
			// TINKER, STIMPACK and GENEPUMP buff HP through BuffDebuff, which raises max HP by the
			// same amount, so even a full-health troop gains.
			if(_card.HasAbility("TINKER")) {
				List<TroopSprite> tinkedTroops = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, forTeam, Troop.Type.Vehicle);
				if(tinkedTroops.Count > 0) {
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
					foreach(TroopSprite troopSprite in tinkedTroops) {
						StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.HP, _card.abilityValues["TINKER"]));
						troopSprite.ShowBuffIcon();
					}
					
					foreach(TroopSprite troopSprite in tinkedTroops) {
						while(troopSprite.state == TroopSprite.State.AnimatingEffect || troopSprite.effectSprite.IsAnimating()) {
							yield return null;
						}
					}
				}
			}
			
			if(_card.HasAbility("STIMPACK")) {
				List<TroopSprite> stimdTroops = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, forTeam, Troop.Type.Soldier);
				if(stimdTroops.Count > 0) {
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
					foreach(TroopSprite troopSprite in stimdTroops) {
						StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.HP, _card.abilityValues["STIMPACK"]));
						troopSprite.ShowBuffIcon();
					}
					
					foreach(TroopSprite troopSprite in stimdTroops) {
						while(troopSprite.state == TroopSprite.State.AnimatingEffect || troopSprite.effectSprite.IsAnimating()) {
							yield return null;
						}
					}
				}
			}
			
			if(_card.HasAbility("GENEPUMP")) {
				List<TroopSprite> genePumpedTroops = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, forTeam, Troop.Type.Mutate);
				if(genePumpedTroops.Count > 0) {
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
					foreach(TroopSprite troopSprite in genePumpedTroops) {
						StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.HP, _card.abilityValues["GENEPUMP"]));
						troopSprite.ShowBuffIcon();
					}
					
					foreach(TroopSprite troopSprite in genePumpedTroops) {
						while(troopSprite.state == TroopSprite.State.AnimatingEffect || troopSprite.effectSprite.IsAnimating()) {
							yield return null;
						}
					}
				}
			}
			
			// An abducted enemy skips AnimateDeath: it plays the magic effect and is recycled
			// directly, so no death log, score or self-destruct occurs.
			if(inCard.HasAbility("ABDUCT")) {
				TroopSprite abductionCandidate = The.One.battleMgr.battlefield.GetWeakestEnemyInLane(deploymentZone.LaneID);
				if(abductionCandidate != null && abductionCandidate.troop.healthPoints <= 4) {
					yield return StartCoroutine(abductionCandidate.AnimateMagic());
					abductionCandidate.Recycle();
					
					//the scrounge effect would normally be type animatingeffect, so worst case scenario we skip over 
					//the step of animatingeffect for a frame so we dont short circuit the condition in the for loop
					yield return null;
				}
			}
	
			// Values 0 to 9 each have their own shout icon; anything else shows the generic one.
			if(inCard.HasAbility("TACTICIAN")) {
				int tacticianAmount = inCard.abilityValues["TACTICIAN"];
				if(tacticianAmount <= 9 && tacticianAmount >= 0) {
					ShoutAbility("TACTICIAN " + tacticianAmount);
				}
				else {
					ShoutAbility("TACTICIAN OTHER");
				}
				
				if(forTeam == Team.BlueTeam) {
					//this is only the blue team player's tactician because they get click the pick, yellow gets picked for them
					yield return The.One.battleMgr.calcLogic.StartCoroutine(The.One.battleMgr.calcLogic.Tactician(tacticianAmount));
				}
				else {
					yield return new WaitForSeconds(0.75f);
				}
			}
			
			// RESUPPLY acts on the deploying team's own hand.
			if(inCard.HasAbility("RESUPPLY")) {
				ShoutAbility("RESUPPLY");
				if(forTeam == Team.YellowTeam) {
					yield return StartCoroutine(The.One.battleMgr.cardHandYellow.Resupply());
				}
				else {
					yield return StartCoroutine(The.One.battleMgr.cardHand.Resupply());
				}
			}
			
			// BRAINJAB acts on the opposing hand: Yellow's deploy uses cardHand and Blue's uses
			// cardHandYellow.
			if(inCard.HasAbility("BRAINJAB")) {
				ShoutAbility("BRAINJAB");
				if(forTeam == Team.YellowTeam) {
					yield return StartCoroutine(The.One.battleMgr.cardHand.BrainJab());
				}
				else {
					yield return StartCoroutine(The.One.battleMgr.cardHandYellow.BrainJab());
				}
			}
			
			// Hides the bubble left by the last ability shout.
			StopShouting();
		}
		
		// Until this line the state is Deploying, through every ability step above.
		_state = State.Default;
		
		// Only real deploys are logged and reported to the medal manager, and the tutorial manager
		// when in a tutorial.
		if (!place) {
			The.One.gameLogMgr.WriteLine(forTeam + " deployed " + this.name);
			The.One.medalMgr.FinishedDeployingTroopSpriteEventHandler(this);
			if (The.One.gameMgr.isTutorial) {
				The.One.battleMgr.tutorialMgr.FinishedDeployingTroopSpriteEventHandler(this);
			}
		}
		
		aphpFixedSpriteLayer.UpdateZ();
		
		// Carries deploy-time changes such as COMMANDER stats back into the card copy.
		_card.attackPoints = _troop.attackPoints;
		_card.healthPoints = _troop.healthPoints;
	}
	
	public IEnumerator Morph(Card inCard) {
		zzzSprite.gameObject.SetActive(false);
		// Morph replaces the card and builds a fresh Troop, so any earlier buffs, damage and stun
		// are dropped along with the old stats.
		_card = inCard.Duplicate();
		
		//update go name to match the card name + lane + zone
		RefreshGameObjectName ();
		
		_troop = new Troop();
		_troop.type = _card.troopType;
		_troop.attackPoints = _card.attackPoints;
		_troop.healthPoints = _card.healthPoints;
		
		buttonGO.transform.localScale = new Vector3(_card.troopSize, 1f, 1f);

		effectSprite.gameObject.SetActive(true);
		effectSprite.PlayAnim("magic");
		// The team changes to the current turn's team before the magic animation finishes;
		// ChangeTeam also moves zone for a two-wide card.
		ChangeTeam(The.One.battleMgr.turnMgr.currentTeam);
		
		while(effectSprite.IsAnimating()) {
			yield return null;
		}
		
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
		
		this.gameObject.BroadcastMessage("UpdateZ");
		
		//for z layering 
		foreach (Transform childTransform in transform) {
			childTransform.gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
		}
		
		effectSprite.gameObject.SetActive(false);
		
		StartRunning();
		
		switch(_card.role) {
		case CardRole.Offensive:
			aphpButtonRed.gameObject.SetActive(true);
			break;
		case CardRole.Push:
			aphpButtonGreen.gameObject.SetActive(true);
			break;
		case CardRole.Structure:
			aphpButtonStructure.gameObject.SetActive(true);
			break;
		default:
			Debug.LogWarning("invalid card role for colorizing the aphp box: " + _card.role);
			break;
		}
		
		// The new stats come straight from the card, so leftover buff and debuff icons are hidden.
		HideBuffIcon();
		HideDebuffIcon();
		
		//same sprite positioning as in Deploy
		//it has to be done every time a unit moves to the other team
		if(_card.troopSize == 1) {
			if (_team == Team.BlueTeam) {
				runSprite.transform.localPosition = new Vector3(9,25,0);
				shootSprite.transform.localPosition = new Vector3(9,25,0);
			}
			else {
				runSprite.transform.localPosition = new Vector3(-9,25,0);
				shootSprite.transform.localPosition = new Vector3(-9,25,0);
			}
		}
		else {
			if (_team == Team.BlueTeam) {
				runSprite.transform.localPosition = new Vector3(0f,25,0);
				shootSprite.transform.localPosition = new Vector3(0f,25,0);
			}
			else {
				runSprite.transform.localPosition = new Vector3(0f,25,0);
				shootSprite.transform.localPosition = new Vector3(0f,25,0);
			}
		}

		if (_team == Team.YellowTeam) {
			runSprite.transform.localScale = new Vector3(-1f, 1f, 1f);
			shootSprite.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else {
			runSprite.transform.localScale = new Vector3(1f, 1f, 1f);
			shootSprite.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		UpdateApHpText();

		StopShouting();
	}
	
	/// <summary>
	/// Returns the troop to the pool and resets what Deploy set.
	/// </summary>
	public void Recycle() {
		_state = State.Default;
		
		The.One.gameMgr.allTroopSprites.Remove(this);
		
		// Occupancy is cleared while _card is still set, because troop size decides whether the
		// rear cell, Left for Blue or Right for Yellow, is freed too.
		if(zone != null) {
			zone.Occupant = null;
			if(_card.troopSize == 2) {
				if(_team == Team.BlueTeam) {
					zone.LeftNeighbor.Occupant = null;
				}
				else {
					zone.RightNeighbor.Occupant = null;
				}
			}
		}
		else {
			Debug.LogWarning("zone was null for " + name + " while trying to undeploy");
		}
		
		zone = null;
		
		tapEnabled = true;
		doubleTapEnabled = true;
		buttonGO.SetActive(true);
		hasLandMine = false;
		
		// After this, _card and _troop are null; CheckForDeath and the casualty waits in Attack
		// and AnimateDeath check for null before using the troop.
		_card = null;
		_troop = null;
		_team = Team.None;
		
		aphpButtonRed.gameObject.SetActive(false);
		aphpButtonGreen.gameObject.SetActive(false);
		aphpButtonStructure.gameObject.SetActive(false);
		aphpButtonBlue.gameObject.SetActive(false);
		aphpButtonYellow.gameObject.SetActive(false);
		
		_isSelfDestructing = false;
		_isStunned = false;
		
		runSprite.gameObject.SetActive(false);
		shootSprite.gameObject.SetActive(false);
		
		buttonGO.transform.localScale = Vector3.one;
		
		HideBuffIcon();
		HideDebuffIcon();
		
		The.One.troopPool.Add(this.gameObject);
	}

	//returns the closest enemy TroopSprite or null if there is none
	public TroopSprite GetNearestTarget(bool isSurprise = false) {
		// Walks zone by zone in the forward direction until the lane ends and returns the first
		// enemy occupant that is in the lane's validTargets, or the first enemy at all when
		// isSurprise is set. If the nearer enemy is not a valid target, the walk goes on past it.
		Zone currentZone = zone;
		while(currentZone != null) {
			if(currentZone.ContainsEnemy(_team)) {
				if(The.One.battleMgr.battlefield.validTargets[currentZone.LaneID].Contains(currentZone.Occupant) || isSurprise) {
					return currentZone.Occupant;
				}
			}
			
			currentZone = _team == Team.BlueTeam ? currentZone.RightNeighbor : currentZone.LeftNeighbor;
		}
		
		return null;
	}
	
	//returns a list of friendly troopsprites with healing points
	public List<TroopSprite> GetHealers() {
		// Walks backward from this troop's own zone through a line of occupied zones and stops at
		// the first empty zone or the end of the lane. The walk starts at the troop's own zone, so
		// the troop can list itself. A healer qualifies when it has points left and an ability
		// matching this troop's type: BANDAGE for soldiers, REPAIR for vehicles, MUTATE FEEDER for
		// mutates.
		List<TroopSprite> healers = new List<TroopSprite>();
		Zone currentZone = zone;
		while(currentZone != null && currentZone.Occupant != null) {
			if(currentZone.Occupant.bandagePoints > 0 || currentZone.Occupant.repairPoints > 0 || currentZone.Occupant.mutateFeederPoints > 0) {
				if(_card.troopType == Troop.Type.Soldier && currentZone.Occupant.card.HasAbility("BANDAGE")) {
					healers.Add(currentZone.Occupant);
				}
				
				if(_card.troopType == Troop.Type.Vehicle && currentZone.Occupant.card.HasAbility("REPAIR")) {
					healers.Add(currentZone.Occupant);
				}
				
				if(_card.troopType == Troop.Type.Mutate && currentZone.Occupant.card.HasAbility("MUTATE FEEDER")) {
					healers.Add(currentZone.Occupant);
				}
			}
			
			// From a friendly occupant the walk steps to its aftZone; from an enemy it steps to
			// that enemy's ForwardZone, which points the same way because the enemy faces the
			// other direction.
			currentZone = currentZone.Occupant.team == team ? currentZone.Occupant.aftZone : currentZone.Occupant.ForwardZone;
		}

		return healers;
	}
	
	/// <summary>
	/// Switches sides in place and redoes the sprite offsets and mirroring for the new team. A
	/// two-wide troop keeps the same two cells, but zone must point at the front for the new
	/// facing: a Blue troop on Z and Z.Left becomes Yellow with zone Z.Left, which faces left.
	/// </summary>
	public void ChangeTeam(Team team) {
		_team = team;

		if(_card.troopSize == 1) {
			if (_team == Team.BlueTeam) {
				runSprite.transform.localPosition = new Vector3(9,25,0);
				shootSprite.transform.localPosition = new Vector3(9,25,0);
			}
			else {
				runSprite.transform.localPosition = new Vector3(-9,25,0);
				shootSprite.transform.localPosition = new Vector3(-9,25,0);
			}
		}
		else {
			if (_team == Team.BlueTeam) {
				runSprite.transform.localPosition = new Vector3(0f,25,0);
				shootSprite.transform.localPosition = new Vector3(0f,25,0);
			}
			else {
				runSprite.transform.localPosition = new Vector3(0f,25,0);
				shootSprite.transform.localPosition = new Vector3(0f,25,0);
			}
		}

		if (_team == Team.BlueTeam) {
			runSprite.transform.localScale = new Vector3(1f, 1f, 1f);
			shootSprite.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else {
			runSprite.transform.localScale = new Vector3(-1f, 1f, 1f);
			shootSprite.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		
		if(_card.troopSize == 2) {
			if(_team == Team.BlueTeam) {
				zone = zone.RightNeighbor;
			}
			else {
				zone = zone.LeftNeighbor;
			}
		}
		
	}
	
	/// <summary>
	/// A stunned troop only logs. Otherwise the troop hits the enemy base when canAttackBase holds;
	/// failing that, it hits the nearest target. Against a troop, PENETRATE and SPLASH add more
	/// victims, and after the damage the method waits on the casualties, checks for scavengers and
	/// starts death checks. overrideAP only applies to the troop branch.
	/// </summary>
	public IEnumerator Attack(int overrideAP = -1, bool isSurprise = false) {
		string logString = string.Empty;
		string modifiersLogString = string.Empty;

		if(_isStunned) {
			The.One.gameLogMgr.WriteLine(_team + " " + name + " is stunned and can't attack");
		}
		else {
			logString = _team + " " + name + " attacked";
			
			//base attack
			if (canAttackBase) {
				// Base damage adds 2 for C4 before doubling for REMEMBER T-ZAN!, so 3 AP becomes
				// (3 + 2) * 2 = 10.
				StartShooting();
				int damage = _troop.attackPoints;
	
				if (_card.HasAbility("C4")) {
					damage += 2;
					modifiersLogString += "[C4]";
				}
				
				// activeEffects is keyed by lane and then by team, so the doubling only applies
				// where this team has the effect active in this lane.
				if(The.One.battleMgr.battlefield.activeEffects[zone.LaneID][_team].Contains("REMEMBER T-ZAN!")) {
					damage *= 2;
					modifiersLogString += "[REMEMBER T-ZAN!]";
				}
		
				logString += " the enemy base with " + damage + " total AP " + modifiersLogString;
				The.One.gameLogMgr.WriteLine(logString);
					
				// The turn manager flag lets the damage speech play at most once per side per
				// turn; turbo mode skips the speech but still sets the flag.
				if(_team == Team.BlueTeam) {
					if(!The.One.battleMgr.turnMgr.yellowDamageDialogThisTurn) {
						The.One.battleMgr.turnMgr.yellowDamageDialogThisTurn = true;
						
						if(!The.One.persistenceMgr.isTurboMode) {
							StartCoroutine(The.One.speechMgr.SpeakLoop("AI DAMAGED", false));
						}
					}
					
					yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(damage));
				}
				else {
					if(!The.One.battleMgr.turnMgr.blueDamageDialogThisTurn) {
						The.One.battleMgr.turnMgr.blueDamageDialogThisTurn = true;
						
						if(!The.One.persistenceMgr.isTurboMode) {
							StartCoroutine(The.One.speechMgr.SpeakLoop("PLAYER DAMAGED", false));
							
						}
					}
					
					yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(damage));
				}
					
				StopShooting();
				StopShouting();
			}
			else {
				// GetNearestTarget may return null; then neither branch below runs and the attack
				// ends after logging.
				TroopSprite target = GetNearestTarget(isSurprise);
				if(target != null) {
					logString = logString + " " + target.name;
				}
				
				//implant lawls
				if(target != null && target.card.troopType == Troop.Type.Soldier && _card.HasAbility("IMPLANT")) {
					// IMPLANT turns the soldier into a FUNGOIDS card on the current turn's team
					// and recycles the attacker, then the converted troop checks its zone for an
					// enemy mine.
					logString += " and implanting an egg";
					
					The.One.gameLogMgr.WriteLine(logString);
					
					yield return StartCoroutine(target.Morph(The.One.csvMgr.GetCard("FUNGOIDS")));
					Recycle();
					
					yield return StartCoroutine(target.CheckForEnemyLandMine());
				}
				//typical attack
				else if(target != null) {
					// Shooting sets the state that makes Update blink the AP/HP box.
					StartShooting();
					
					// ARMOR PIERCING is passed through to every AdjustHealth call below, including
					// penetrate and splash victims.
					bool ignoreArmor = false;
					if (_card.HasAbility("ARMOR PIERCING")) {
						ignoreArmor = true;
						modifiersLogString += "[ARMOR PIERCING]";
					}
					
					// An overrideAP of -1, the default, means the troop's own AP is used. Doubling
					// comes before the +2 slayer bonuses, so 3 AP with REMEMBER T-ZAN! against a
					// soldier with SOLDIER SLAYER deals 3 * 2 + 2 = 8.
					int damage = _troop.attackPoints;
					if(overrideAP >= 0) {
						damage = overrideAP;
					}
	
					if(The.One.battleMgr.battlefield.activeEffects[zone.LaneID][_team].Contains("REMEMBER T-ZAN!")) {
						damage *= 2;
						modifiersLogString += "[REMEMBER T-ZAN!]";
					}

					if(target.card.troopType == Troop.Type.Soldier && _card.HasAbility("SOLDIER SLAYER")) {
						damage += 2;
						ShoutAbility("SOLDIER SLAYER");
						modifiersLogString += "[SOLDIER SLAYER]";
					}
					
					if(target.card.troopType == Troop.Type.Mutate && _card.HasAbility("MUTATE SLAYER")) {
						damage += 2;
						ShoutAbility("MUTATE SLAYER");
						modifiersLogString += "[MUTATE SLAYER]";
					}
					
					if(target.card.troopType == Troop.Type.Vehicle && _card.HasAbility("VEHICLE SLAYER")) {
						damage += 2;
						ShoutAbility("VEHICLE SLAYER");
						modifiersLogString += "[VEHICLE SLAYER]";
					}

					if(target._card.HasAbility("FLYING") && _card.HasAbility("FLYING SLAYER")) {
						damage += 2;
						ShoutAbility("FLYING SLAYER");
						modifiersLogString += "[FLYING SLAYER]";
					}
					
					// Leftover is raw damage minus the target's HP before the hit, with armor not
					// taken into account: 8 damage against 5 HP leaves 3.
					int leftoverDamage = damage - target.troop.healthPoints;
					
					logString += " with " + damage + " total AP " + modifiersLogString;
					The.One.gameLogMgr.WriteLine(logString);
					
					// AdjustHealth changes HP before its first yield, and StartCoroutine runs it
					// up to that yield, so the new HP is already in place when the next line runs
					// even though the animation is not awaited.
					StartCoroutine(target.AdjustHealth(-damage, ignoreArmor));
					The.One.battleMgr.battlefield.casualties.Add(target);
					
					TroopSprite nextVictim = target;
					
					if(leftoverDamage > 0 && _card.HasAbility("PENETRATE")) {
						ShoutAbility("PENETRATE");
						//leftover damage carries on to up to four friendly troops lined up behind the target
						for (int i=0; i<4; i++) {
							// Penetration moves through up to four more troops lined up behind the
							// target on the target's side, each taking the leftover. Example: 8 AP
							// on a 5 HP target sends 3 to a 2 HP troop behind it, then 1 to the
							// next; with 4 HP that one leaves -3 and the chain stops.
							if(leftoverDamage <= 0 || nextVictim.aftZone == null || nextVictim.aftZone.Occupant == null || nextVictim.aftZone.Occupant.team != nextVictim.team) {
								break;
							}
							
							nextVictim = nextVictim.aftZone.Occupant;
							damage = leftoverDamage;
							The.One.gameLogMgr.WriteLine(damage + " AP penetrated to " + nextVictim.name);
							leftoverDamage -= nextVictim.troop.healthPoints;
							StartCoroutine(nextVictim.AdjustHealth(-damage, ignoreArmor));
							The.One.battleMgr.battlefield.casualties.Add(nextVictim);
						}
					}
					
					nextVictim = target;
					
					// SPLASH deals its fixed ability value to up to three troops in a row behind
					// the target, following aftZone on whatever side each one is on. FLYING troops
					// shout instead of taking damage but are still added to casualties.
					if(_card.HasAbility("SPLASH")) {
						ShoutAbility("SPLASH");
						int splashDamage = _card.abilityValues["SPLASH"];
						if(nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null) {
							nextVictim = target.aftZone.Occupant;
							
							if(nextVictim.card.HasAbility("FLYING")) {
								nextVictim.ShoutAbility("FLYING");
							}
							else {
								The.One.gameLogMgr.WriteLine(splashDamage + " AP splashed to " + nextVictim.name);
								StartCoroutine(nextVictim.AdjustHealth(-splashDamage, ignoreArmor));
							}
							
							The.One.battleMgr.battlefield.casualties.Add(nextVictim);
							
							if(nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null) {
								nextVictim = nextVictim.aftZone.Occupant;
								
								if(nextVictim.card.HasAbility("FLYING")) {
									nextVictim.ShoutAbility("FLYING");
								}
								else {
									The.One.gameLogMgr.WriteLine(splashDamage + " AP splashed to " + nextVictim.name);
									StartCoroutine(nextVictim.AdjustHealth(-splashDamage, ignoreArmor));
								}
								
								The.One.battleMgr.battlefield.casualties.Add(nextVictim);
								
								if(nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null) {
									nextVictim = nextVictim.aftZone.Occupant;
									
									if(nextVictim.card.HasAbility("FLYING")) {
										nextVictim.ShoutAbility("FLYING");
									}
									else {
										The.One.gameLogMgr.WriteLine(splashDamage + " AP splashed to " + nextVictim.name);
										StartCoroutine(nextVictim.AdjustHealth(-splashDamage, ignoreArmor));
									}
									
									The.One.battleMgr.battlefield.casualties.Add(nextVictim);
								}
							
							}
						}
						
						// The base splash is decided by the zone number behind the target, 18 and
						// up for Yellow and 2 and below for Blue, or no zone behind it at all.
						if(target.team == Team.YellowTeam && (target.aftZone == null || (int)target.aftZone.ZoneID >= 18)) {
							The.One.gameLogMgr.WriteLine(splashDamage + " AP splashed to Yellow Base");
							yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(_card.abilityValues["SPLASH"]));
						}
						
						if(target.team == Team.BlueTeam && (target.aftZone == null || (int)target.aftZone.ZoneID <= 2)) {
							The.One.gameLogMgr.WriteLine(splashDamage +  " AP splashed to Blue Base");
							yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(_card.abilityValues["SPLASH"]));
						}
					}
					
					// Waiting on every casualty's effect and AnimatingEffect state makes sure all
					// the damage coroutines started above have finished before deaths are checked.
					if(The.One.battleMgr.battlefield.casualties.Count > 0) {
						for (int i=The.One.battleMgr.battlefield.casualties.Count-1; i>=0; i--) { //go backwards in case a casualty is recycled during the iteration
							TroopSprite casualty = The.One.battleMgr.battlefield.casualties[i];
							
							while(casualty != null && casualty.effectSprite.IsAnimating()) {
								yield return null;
							}
							while(casualty != null && casualty.state == TroopSprite.State.AnimatingEffect) {
								yield return null;
							}
						}
					}

					StopShooting();
					StopShouting();
					
					// Clears ability bubbles the victims showed, such as ARMOR or FLYING shouts.
					for (int i=The.One.battleMgr.battlefield.casualties.Count-1; i>=0; i--) { //go backwards in case a casualty is recycled during the iteration
						TroopSprite casualty = The.One.battleMgr.battlefield.casualties[i];
						
						if(casualty != null) {
							casualty.StopShouting();
						}
					}
					
					//must check for scavengers between these two loops because scavenger may act on a casualty's death (likely)
					yield return StartCoroutine(The.One.battleMgr.battlefield.CheckForScavengers(zone.LaneID));
					
					//must have two loops or checking for the death of a casualty will evaluate before all casualties are done taking damage :\			
					
					foreach(TroopSprite casualty in The.One.battleMgr.battlefield.casualties) {
						// Death checks start together and are not awaited here; the lane-wide wait
						// below covers their animations.
						if(casualty != null) {
							StartCoroutine(casualty.CheckForDeath());
						}
					}
					
					//wait for all effects in the lane to be finished
					//for example, if a troop dies there is often
					//a healing effect for the priest because he killed it
					//this wait for the healing effect to be done
					if(zone != null) {
						List<TroopSprite> troopSpritesInLane = The.One.battleMgr.battlefield.GetTroopsInLane(zone.LaneID);
						foreach(TroopSprite troopsprite in troopSpritesInLane) {
							while(troopsprite != null && troopsprite.effectSprite.gameObject.activeInHierarchy && (troopsprite.effectSprite.IsAnimating() || troopsprite.state == TroopSprite.State.AnimatingEffect)) {
								yield return null;
							}
						}
					}
				
				}
			} 
		}
	}
	
	public IEnumerator AdjustHealth(int amount, bool ignoreArmor = false) {
		// Armor only softens damage: its value is added to a negative amount, and a result above
		// zero becomes zero. -3 with ARMOR 2 becomes -1, and -1 with ARMOR 2 becomes 0.
		if(!ignoreArmor && amount < 0) {
			if(_card.HasAbility("ARMOR")) {
				amount += _card.abilityValues["ARMOR"];
				ShoutAbility("ARMOR " + _card.abilityValues["ARMOR"]);
			}
			if(amount > 0) { //armor can't cause healing
				amount = 0;
			}
		}
		
		// HP is clamped to 0 through max, so netAdjustment is the real change: a 2 HP troop hit
		// for 5 ends at 0 with a net change of -2, and that is what gets logged and animated.
		int originalHealth = _troop.healthPoints;
		_troop.healthPoints = Mathf.Clamp(_troop.healthPoints + amount, 0, _card.maxHealthPoints);
		int netAdjustment = _troop.healthPoints - originalHealth;
	
		if(netAdjustment > 0) {
			The.One.gameLogMgr.WriteLine(_team + " " + name + " healed " + netAdjustment);
		}
		else {
			string logString = _team + " " + name + " took " + (netAdjustment * -1) + " damage";
			if(_card.HasAbility("ARMOR")) {
				logString += " (blocked " + _card.abilityValues["ARMOR"] + " with ARMOR)";
			}
			The.One.gameLogMgr.WriteLine(logString);
		}
		
		// Only damage that Yellow troops take during Blue's turn adds to the medal counter.
		if(netAdjustment < 0 && The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && _team == Team.YellowTeam) {
			//this is used for endurance medal -- how much damage was dealt by blue team player this turn
			The.One.medalMgr.damageDoneThisTurn += (netAdjustment * -1);
		}
		
		// Turbo mode skips the animation and the delay.
		if(!The.One.persistenceMgr.isTurboMode) {
			// The effect name carries the amount for 1 to 9, as in "damage 4" or "heal 3"; bigger
			// changes use the "big" animation. A zero change on an armored troop plays the armor
			// animation and sound.
			_state = State.AnimatingEffect;
			effectSprite.gameObject.SetActive(true);
			
			if(netAdjustment < 0) {
				if(netAdjustment < -9) {
					effectSprite.PlayAnim("damage big");
				}
				else {
					effectSprite.PlayAnim("damage " + ((netAdjustment * -1).ToString()));
				}
			}
			else if(netAdjustment > 0) {
				if(netAdjustment > 9) {
					effectSprite.PlayAnim("heal big");
				}
				else {
					effectSprite.PlayAnim("heal " + netAdjustment.ToString());
				}
				
				if(_team == Team.BlueTeam) {
					The.One.medalMgr.pointsHealedBlueTotal += netAdjustment;
				}
			}
			//zero health adjustment with armor plays the armor clunk sound and animates armor in the effect sprite
			else if(netAdjustment == 0 && _card.HasAbility("ARMOR")) {
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Armor);
				effectSprite.PlayAnim("armor zero");
			}
			
			while(effectSprite.IsAnimating()) {
				yield return null;
			}
			
			yield return new WaitForSeconds(.2f); //pause for a bit after the effects so it doesn't all happen at once
		}
			
		//must be negative, so rage triggers on real damage but not on armor with 0 net damage
		if(netAdjustment < 0 && _troop.healthPoints > 0 && _card.HasAbility("RAGE")) {
			// RAGE adds AP after a real loss of HP, only while the troop survives, and is awaited
			// so the buff finishes before the state goes back to Default.
			yield return StartCoroutine(BuffDebuff(BuffDebuffType.AP, _card.abilityValues["RAGE"]));
		}
		
		// The card copy gets the new HP, which BuffDebuff and the deploy hand abilities rely on.
		_card.healthPoints = _troop.healthPoints;
		
		//refresh the troopsprite number text to account for changes in ap/hp
		UpdateApHpText();
		
		effectSprite.gameObject.SetActive(false);
		
		StopShouting();
		
		// Setting Default releases any coroutine waiting on this troop's AnimatingEffect state.
		_state = State.Default;
	}
	
	/// <summary>
	/// A null troop means the sprite was already recycled, for example by an earlier death or
	/// ABDUCT; that case only logs a warning.
	/// </summary>
	public IEnumerator CheckForDeath() {
		if(_troop != null) {
			if(_troop.healthPoints <= 0) {
				yield return StartCoroutine(AnimateDeath());
			}
		}
		else {
			Debug.LogWarning(name + " has a null troop");
		}
	}
	
	public IEnumerator AnimateDeath() {
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Death);
		The.One.gameLogMgr.WriteLine(_team + " " + name + " died");
		
		// Each Yellow death raises the turn's kill count and adds the score for that count: the
		// third kill this turn adds UNIT_KILLED_3, and the tenth and later add UNIT_KILLED_10 and
		// set the master killer medal.
		if(_team == Team.YellowTeam) {
			The.One.battleMgr.scoreMgr.TroopsKilledThisTurn++;
			
			if(The.One.battleMgr.scoreMgr.TroopsKilledThisTurn > 0 && The.One.battleMgr.scoreMgr.TroopsKilledThisTurn < 10) {
				The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["UNIT_KILLED_" + The.One.battleMgr.scoreMgr.TroopsKilledThisTurn.ToString()]);
			}
			else if(The.One.battleMgr.scoreMgr.TroopsKilledThisTurn >= 10) {
				The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["UNIT_KILLED_10"]);
				The.One.medalMgr.isMasterKiller = true;
			}
			else {
				Debug.LogWarning("no score for the kill; troops killed this turn = " + The.One.battleMgr.scoreMgr.TroopsKilledThisTurn);
			}
		}
		
		// Any Blue death clears the indestructible medal.
		if(team == Team.BlueTeam) {
			The.One.medalMgr.isIndestructible = false;
		}
		
		runSprite.gameObject.SetActive(false);
		shootSprite.gameObject.SetActive(false);
		
		// _isSelfDestructing marks the exploding troop, so a troop already exploding is not added
		// to another blast's victims, and its later death skips the normal death animation.
		if(_card.HasAbility("SELF DESTRUCT") && !_isSelfDestructing) {
			_state = State.AnimatingEffect;
			_isSelfDestructing = true;
			
			The.One.gameLogMgr.WriteLine(_team + " " + name + " exploded");
			
			// The bomb effect comes from a shared pool and goes back once its animation is done;
			// turbo mode shows one fixed frame, paused, for a single frame instead.
			GameObject bombEffectGO = The.One.bombEffectPool.Pop();
			bombEffectGO.transform.position = this.transform.position;
			bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();
			PackedSprite bombEffect = bombEffectGO.GetComponent<PackedSprite>();
												
			if(The.One.persistenceMgr.isTurboMode) {
				bombEffect.PlayAnim(team + " big");
				bombEffect.SetCurFrame(2);
				bombEffect.PauseAnim();
				yield return null;
			}
			else {
				bombEffect.PlayAnim(team + " big");
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
				
				while(bombEffect.IsAnimating()) {
					yield return null;
				}
			}
			
			The.One.bombEffectPool.Add(bombEffectGO);
			
			//the existing sploders that we are about to slay
			List<TroopSprite> splodees = new List<TroopSprite>();
			Zone zoneTemp = this.zone;
			bool affectedBaseAlready = false;
			
			// The blast reaches 1 to 3 zones ahead and behind, with the backward reach measured
			// from the rear cell. An occupant is hit if it is not FLYING, not already exploding,
			// still alive and not already listed, on either team. When an existing zone yields no
			// victim, the base is damaged once per blast.
			for(int i=1; i<=3; i++) {
				zoneTemp = getNeighborZone(i, true);
				if(zoneTemp != null && zoneTemp.Occupant != null && !splodees.Contains(zoneTemp.Occupant) && !zoneTemp.Occupant._card.HasAbility("FLYING") && !zoneTemp.Occupant.isSelfDestructing && zoneTemp.Occupant.troop.healthPoints > 0) {
					splodees.Add(zoneTemp.Occupant);
				}
				else if(!affectedBaseAlready && zoneTemp != null) {
					// The commander is chosen from the exploding troop's own zone ID: 3 or below
					// hits Blue, 17 or above hits Yellow, and any zone ID in between hits neither.
					if((int)this.zone.ZoneID <= 3) {
						if(The.One.battleMgr.CommanderBlue.damageLeftToTake > 0) {
							The.One.battleMgr.CommanderBlue.QueueUpDamage(_card.abilityValues["SELF DESTRUCT"]); //this comes up if the base gets targeted AND an explosive target is targeted and dies before the damage for base is done, so it needs to be queued up, so it doesnt fuck up the tube for the player happening again
						}
						else {
							yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(_card.abilityValues["SELF DESTRUCT"], "SELF DESTRUCT"));
						}
						affectedBaseAlready = true;
					}
					if((int)this.zone.ZoneID >= 17) {
						if(The.One.battleMgr.CommanderYellow.damageLeftToTake > 0) {
							The.One.battleMgr.CommanderYellow.QueueUpDamage(_card.abilityValues["SELF DESTRUCT"]); //this comes up if the base gets targeted AND an explosive target is targeted and dies before the damage for base is done, so it needs to be queued up, so it doesnt fuck up the tube for the player happening again
						}
						else {
							yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(_card.abilityValues["SELF DESTRUCT"], "SELF DESTRUCT"));
						}
						affectedBaseAlready = true;
					}
				}
				
				zoneTemp = getNeighborZone(i, false);
				if(zoneTemp != null && zoneTemp.Occupant != null && !splodees.Contains(zoneTemp.Occupant) && !zoneTemp.Occupant._card.HasAbility("FLYING") && !zoneTemp.Occupant.isSelfDestructing && zoneTemp.Occupant.troop.healthPoints > 0) {
					splodees.Add(zoneTemp.Occupant);
				}
				else if(!affectedBaseAlready && zoneTemp != null) {
					if((int)this.zone.ZoneID <= 3) {
						if(The.One.battleMgr.CommanderBlue.damageLeftToTake > 0) {
							The.One.battleMgr.CommanderBlue.QueueUpDamage(_card.abilityValues["SELF DESTRUCT"]); //this comes up if the base gets targeted AND an explosive target is targeted and dies before the damage for base is done, so it needs to be queued up, so it doesnt fuck up the tube for the player happening again
						}
						else {
							yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(_card.abilityValues["SELF DESTRUCT"], "SELF DESTRUCT"));
						}
						affectedBaseAlready = true;
					}
					if((int)this.zone.ZoneID >= 17) {
						if(The.One.battleMgr.CommanderYellow.damageLeftToTake > 0) {
							The.One.battleMgr.CommanderYellow.QueueUpDamage(_card.abilityValues["SELF DESTRUCT"]); //this comes up if the base gets targeted AND an explosive target is targeted and dies before the damage for base is done, so it needs to be queued up, so it doesnt fuck up the tube for the player happening again
						}
						else {
							yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(_card.abilityValues["SELF DESTRUCT"], "SELF DESTRUCT"));
						}
						affectedBaseAlready = true;
					}
				}
			}
			
			// The damage is negated so AdjustHealth treats it as a hit; armor still applies
			// because ignoreArmor is not set.
			int damageAmount = 0;
			if(_card != null) {
				damageAmount = _card.abilityValues["SELF DESTRUCT"] * -1;
			}
			
			//take damage foreach in seperate loop for timing purposes
			foreach(TroopSprite troopSprite in splodees) {
				// All victims start taking damage together, then the next loop waits for each
				// one's effect and state to clear.
				if(troopSprite != null && troopSprite.troop != null) {
					StartCoroutine(troopSprite.AdjustHealth(damageAmount));
				}
			}
			
			//wait till the damage is finished in task graph
			foreach(TroopSprite troopSprite in splodees) {
				while(troopSprite != null && troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.effectSprite.IsAnimating()) {
					yield return null;
				}
				while(troopSprite != null && troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.state == TroopSprite.State.AnimatingEffect) {
					yield return null;
				}
			}
			
			aphpButtonRed.gameObject.SetActive(false);
			aphpButtonGreen.gameObject.SetActive(false);
			aphpButtonStructure.gameObject.SetActive(false);
			aphpButtonBlue.gameObject.SetActive(false);
			aphpButtonYellow.gameObject.SetActive(false);
			
			// Victims that die here go through AnimateDeath themselves, so a SELF DESTRUCT victim
			// explodes in turn.
			foreach(TroopSprite troopSprite in splodees) {
				if(troopSprite.troop != null) {
					StartCoroutine(troopSprite.CheckForDeath());
				}
			}
			
			//must wait until all other splode explosion anim are done
			foreach(TroopSprite troopSprite in splodees) {
				while(troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.effectSprite.IsAnimating()) {
					yield return null;
				}
				while(troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.state == TroopSprite.State.AnimatingEffect) {
					yield return null;
				}
			}
			
			// The exploding troop is recycled only after every victim's animations have finished.
			Recycle();
		}
		else {
			// Troops in the middle of self-destructing and turbo mode both skip the team-colored
			// death animation.
			if(!The.One.persistenceMgr.isTurboMode && !_isSelfDestructing) {
				effectSprite.gameObject.SetActive(true);
				if(team == Team.BlueTeam) {
					effectSprite.PlayAnim("death blue");
				}
				else {
					effectSprite.PlayAnim("death yellow");
				}
				
				while(effectSprite.IsAnimating()) {
					yield return null;
				}
			}
		
			Recycle();
		}
	}
	
	public IEnumerator BuffDebuff(BuffDebuffType buffDebuffType, int amount) {
		switch(buffDebuffType) {
		// AP changes hit both the live troop and the card copy, and each is kept at zero or above:
		// -1 on 0 AP stays 0.
		case BuffDebuffType.AP:
			_troop.attackPoints += amount;
			if(_troop.attackPoints < 0) {
				_troop.attackPoints = 0;
			}
			_card.attackPoints += amount;
			if(_card.attackPoints < 0) {
				_card.attackPoints = 0;
			}
			UpdateApHpText();
			break;
		// An HP change also moves max HP by the same amount, so a 2/3 troop with max 3 buffed by 2
		// becomes 2/5 with max 5.
		case BuffDebuffType.HP:
			_troop.healthPoints += amount;
			if(_troop.healthPoints < 0) {
				_troop.healthPoints = 0;
			}
			_card.healthPoints += amount;
			if(_card.healthPoints < 0) {
				_card.healthPoints = 0;
			}
			//also increase the max health points if hp is being buffed
			_card.maxHealthPoints += amount;
			if(_card.maxHealthPoints < 0) {
				_card.maxHealthPoints = 0;
			}
			UpdateApHpText();
			break;
		}
		
		// Any amount that is not positive, zero included, plays the debuff animation.
		if(amount > 0) {
			yield return StartCoroutine(AnimateBuff());
		}
		else {
			yield return StartCoroutine(AnimateDebuff());
		}
		
		//refresh the card info so it is up to date for brainjab/resupply
		_card.attackPoints = _troop.attackPoints;
		_card.healthPoints = _troop.healthPoints;
	}
	
	/// <summary>
	/// In turbo mode this returns at once and leaves the state alone, so waiters do not block.
	/// </summary>
	public IEnumerator AnimateBuff() {
		if(!The.One.persistenceMgr.isTurboMode) {
			_state = State.AnimatingEffect;
			effectSprite.gameObject.SetActive(true);
			effectSprite.PlayAnim("buff");
			
			while(effectSprite.IsAnimating()) {
				yield return null;
			}
		
			effectSprite.gameObject.SetActive(false);
			_state = State.Default;
		}
	}
	
	public IEnumerator AnimateDebuff() {
		if(!The.One.persistenceMgr.isTurboMode) {
			_state = State.AnimatingEffect;
			effectSprite.gameObject.SetActive(true);
			effectSprite.PlayAnim("debuff");
			
			while(effectSprite.IsAnimating()) {
				yield return null;
			}
			
			effectSprite.gameObject.SetActive(false);
			_state = State.Default;
		}
	}
	
	/// <summary>
	/// Unlike the buff and debuff animations, this one also plays in turbo mode.
	/// </summary>
	public IEnumerator AnimateMagic() {
		_state = State.AnimatingEffect;
		effectSprite.gameObject.SetActive(true);
		effectSprite.PlayAnim("magic");
		
		while(effectSprite.IsAnimating()) {
			yield return null;
		}
	
		effectSprite.gameObject.SetActive(false);
		
		_state = State.Default;
	}
	
	public void ShowBuffIcon() {
		aphpBuffIconSprite.gameObject.SetActive(true);
	}
	
	public void ShowDebuffIcon() {
		aphpDebuffIconSprite.gameObject.SetActive(true);
	}
	
	public void HideBuffIcon() {
		aphpBuffIconSprite.gameObject.SetActive(false);
	}
	
	public void HideDebuffIcon() {
		aphpDebuffIconSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Removes the ability from this troop's card copy only.
	/// </summary>
	public void RemoveAbility(string abilityName) {
		_card.RemoveAbility(abilityName);
	}
	
	public void StopShouting() {
		abilityBubbleGO.SetActive(false);
	}
	
	/// <summary>
	/// Sets the stun flag at once, so Attack and unpushed Advance stop working even while the magic
	/// effect still plays; the state is not changed, so waiters poll effectSprite.IsAnimating
	/// instead.
	/// </summary>
	public IEnumerator Stun(bool animate=true) {
		_isStunned = true;
		
		runSprite.StopAnim();
		runSprite.gameObject.SetActive(true);
		shootSprite.StopAnim();
		shootSprite.gameObject.SetActive(false);
		
		runSprite.SetFrame(card.cardName + " run", 0);
		
		if(animate) {
			effectSprite.gameObject.SetActive(true);
			effectSprite.PlayAnim("magic");
			while(effectSprite.IsAnimating()) {
				yield return null;
			}
			
			effectSprite.gameObject.SetActive(false);
		}
		
		zzzSprite.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Called from TurnStartedEventHandler when another team's turn begins; it also restarts the
	/// run animation.
	/// </summary>
	public void UnStun() {
		zzzSprite.gameObject.SetActive(false);
		StartRunning();
		_isStunned = false;
	}
	
	/// <summary>
	/// The DOUBLE TIME and PUSHBACK icons point in the troop's direction, so they are mirrored for
	/// Yellow; all others stay unmirrored. The bubble opens even when no icon animation by that
	/// name exists.
	/// </summary>
	public void ShoutAbility(string abilityName) {
		if(abilityName == "DOUBLE TIME" || abilityName == "PUSHBACK") {
			if(team == Team.YellowTeam) {
				abilityIconSprite.transform.localScale = new Vector3(-1f,1f,1f);
			}
			else {
				abilityIconSprite.transform.localScale = new Vector3(1f,1f,1f);
			}
		}
		else {
			abilityIconSprite.transform.localScale = new Vector3(1f,1f,1f);
		}
		abilityBubbleGO.SetActive(true);
		if(abilityIconSprite.GetAnim(abilityName) != null) {
			abilityIconSprite.PlayAnim(abilityName);
		}
	}
	
	private void Clicked(ref POINTER_INFO ptr) {
		// Only presses count, and only while tapping is enabled.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS && _tapEnabled) {
			// A press within 0.5 seconds of the previous press is a double tap. The time is stored
			// on every enabled press, so presses at 1.0, 1.3 and 1.7 make two double taps.
			if(ptr.activeTime - _lastClickTime <= _dblClickThreshold && _doubleTapEnabled) {
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
				// Switch mode moves the troop to the other team; the other listed modes do
				// nothing, and any other mode opens the expanded card view.
				switch(The.One.functionMode) {
				case (int)FunctionMode.Switch:
					ChangeTeam(Util.GetOtherTeam(_team));
					break;
				case (int)FunctionMode.Kill:
					break;
				case (int)FunctionMode.Logistics:
					break;
				case (int)FunctionMode.Maintenance:
					break;
				case (int)FunctionMode.Tactics:
					break;
				case (int)FunctionMode.Healing:
					break;
				default:
					The.One.expandedCard.Show (_card, true, false);
					break;
				}
			}
			_lastClickTime = ptr.activeTime;
		}
	}
	
	public void UpdateApHpText() {
		//we have these ifs because on occasion we hit this method with no troop
		if (_troop != null) {
			aphpText.Text = _troop.attackPoints.ToString() + "/" + _troop.healthPoints.ToString();
		}
	}
	
	/// <summary>
	/// Healing pools are reset to the ability value at each turn start, and a stunned troop is
	/// released when a turn starts for a team other than its own.
	/// </summary>
	public void TurnStartedEventHandler() {
		if(_card != null) {
			if(_card.HasAbility("BANDAGE")) {
				_bandagePoints = _card.abilityValues["BANDAGE"];
			}
			
			if(_card.HasAbility("REPAIR")) {
				_repairPoints = _card.abilityValues["REPAIR"];
			}
			
			if(_card.HasAbility("MUTATE FEEDER")) {
				_mutateFeederPoints = _card.abilityValues["MUTATE FEEDER"];
			}

			if(The.One.battleMgr.turnMgr.currentTeam != _team) {
				UnStun();
			}
		}
	}
	
	//push and deploying stuff added because we want the moves of a push or deploy to be instantaneously recursive for involved cases
	public void Advance(bool push = false, bool deploying = false) {
		// Each gate that fails sets the state back to Default and the troop stays put. Structures
		// and stunned troops only move when pushed or deploying, a base zone is never entered, and
		// a zone holding a structure is entered only while deploying.
		if(ForwardZone != null) {
			if(card.troopType != Troop.Type.Structure || push || deploying) {
				if(!isStunned || push || deploying) {
					if(!ForwardZone.IsBase) {
						if(!ForwardZone.ContainsStructure || deploying) {
							_state = State.Moving;
							
							//must do mine layer before moving so we have to remember what zone it was in
							if(hasLandMine && !zone.hasLandMine[_team]) {
								// The mine goes down in the zone being left, and only when this
								// team has no mine there yet; the flag clears so it is laid only
								// once.
								ShoutAbility("MINE LAYER");
								zone.DropLandMine(_team, _card.abilityValues["MINE LAYER"]);
								hasLandMine = false;
							}
							
							// Without a push, an occupied zone ahead stops the move.
							if(!ForwardZone.IsOccupied) {
								StartCoroutine(AnimateAdvancing());
							}
							else {
								TroopSprite victim = ForwardZone.Occupant;
								if(push) {
									//push one time
									if(victim.team == _team) {
										// With a push, the occupant ahead moves first: a friendly
										// is pushed forward and an enemy is pushed back. The
										// victim's AnimateMoving clears its zone's occupant before
										// its first yield, so the unpushed retry here finds the
										// zone free; if the victim could not move, the retry
										// stops.
										victim.Advance(true, deploying);
										Advance(false, deploying);
									}
									else {
										victim.Retreat(true);
										Advance(false, deploying);
									}
								}
								else {
									_state = State.Default;
								}
							}
						}
						else {
							_state = State.Default;
						}
					}
					else {
						_state = State.Default;
					}
				}
				else {
					_state = State.Default;
				}
			}
			else {
				_state = State.Default;
			}
		}
		else {
			_state = State.Default;
		}
	}
	
	//push: push one time
	public void Retreat(bool push = false) {
		// A troop with no zone behind, or only a base, stays where it is.
		_state = State.Default;
		
		// Same pattern as Advance: an empty zone behind starts the move; with a push, whoever is
		// behind, on either team, is pushed back first and then this troop retries without
		// pushing.
		if(aftZone != null && !aftZone.IsBase) {
			_state = State.Moving;
			if(!aftZone.IsOccupied) {
				StartCoroutine(AnimateRetreating());
			}
			else {
				TroopSprite victim = aftZone.Occupant;
				if(push) {
					victim.Retreat(true);
					Retreat(false);
				}
				else {
					_state = State.Default;
				}
			}
		} 
	}
	
	/// <summary>
	/// The destination is the neighbor of the front cell, so a two-wide troop's rear cell moves
	/// into its old front zone.
	/// </summary>
	public IEnumerator AnimateAdvancing() {
		Zone destinationZone = _team == Team.BlueTeam ? zone.RightNeighbor : zone.LeftNeighbor;
		yield return StartCoroutine(AnimateMoving(destinationZone));
	}

	/// <summary>
	/// Uses the neighbor of the front cell on the rear side; AnimateMoving applies the same
	/// two-wide offset at the destination.
	/// </summary>
	public IEnumerator AnimateRetreating() {
		Zone destinationZone = _team == Team.BlueTeam ? zone.LeftNeighbor : zone.RightNeighbor;
		yield return StartCoroutine(AnimateMoving(destinationZone, true));
	}

	public IEnumerator AnimateMoving(Zone destinationZone ,bool retreating = false) { 
		// The old zones are freed at once, but the new ones are claimed only on arrival, so during
		// the slide neither set of zones lists this troop.
		zone.Occupant = null;
		if(_card.troopSize == 2) {
			if(_team == Team.BlueTeam) {
				zone.LeftNeighbor.Occupant = null;
			}
			else {
				zone.RightNeighbor.Occupant = null;
			}
		}

		// Same offset as Deploy: 0 for one-wide troops and 11 toward the rear for two-wide ones.
		int xOffset = (_card.troopSize - 1) * (_team == Team.BlueTeam ? -11 : 11);
		
		// Scaled by Time.timeScale; turbo mode skips the slide and goes straight to the snap
		// below.
		float stepDistance = 4f * Time.timeScale;
		if(!The.One.persistenceMgr.isTurboMode) {
			if((_team == Team.BlueTeam && !retreating) || (_team == Team.YellowTeam && retreating)) {
				//moving right
				while(transform.position.x + stepDistance < destinationZone.transform.position.x + xOffset) {
					// Steps stop before overshooting. With 4-unit steps and a target 30 units to
					// the right, seven steps reach 28, the eighth would pass 30, and the snap
					// covers the last 2.
					transform.Translate(new Vector3(stepDistance, 0));
					yield return new WaitForSeconds(.025f);
				}
			}
			else {
				//moving left
				while(transform.position.x - stepDistance > destinationZone.transform.position.x + xOffset) {
					transform.Translate(new Vector3(-stepDistance, 0));
					yield return new WaitForSeconds(.025f);
				}		
			}
		}
		
		//snap to exact position to make sure it's not off by a little something something
		transform.position = new Vector3(destinationZone.transform.position.x + xOffset, transform.position.y, transform.position.z);
		
		// Claims both cells again as in Deploy, then renames the object for its new zone.
		zone = destinationZone;
		destinationZone.Occupant = this;
		if(_card != null) {
			if(_card.troopSize == 2) {
				if(_team == Team.BlueTeam) {
					destinationZone.LeftNeighbor.Occupant = this;
				}
				else {
					destinationZone.RightNeighbor.Occupant = this;
				}
			}
		}
		else {
			Debug.LogWarning("card is null for " + name + " while trying to move");
		}
		
		//update go name to match the card name + lane + zone
		RefreshGameObjectName ();
		
		_state = State.Default;
	}
	
	public IEnumerator CheckForEnemyLandMine() {
		Team enemyTeam = Util.GetOtherTeam(_team);
		
		// The front zone is checked for the other team's mine, and a two-wide troop also checks
		// its rear cell; each blast is awaited before the next check.
		if(zone.hasLandMine[enemyTeam]) {
			The.One.gameLogMgr.WriteLine(_team + " " + name + " triggered an enemy land mine");
			yield return StartCoroutine(zone.SplodeLandMine(this));
		}
		
		if(_card != null && _card.troopSize == 2) {
			if(_team == Team.BlueTeam && zone.LeftNeighbor.hasLandMine[enemyTeam]) {
				The.One.gameLogMgr.WriteLine(_team + " " + name + " triggered an enemy land mine");
				yield return StartCoroutine(zone.LeftNeighbor.SplodeLandMine(this));
			}
			else if(_team == Team.YellowTeam && zone.RightNeighbor.hasLandMine[enemyTeam]) {
				The.One.gameLogMgr.WriteLine(_team + " " + name + " triggered an enemy land mine");
				yield return StartCoroutine(zone.RightNeighbor.SplodeLandMine(this));
			}
		}
	}
	
	/// <summary>
	/// The run animation is looked up as the card name plus " run"; a missing one only logs a
	/// warning.
	/// </summary>
	public void StartRunning() {
		shootSprite.gameObject.SetActive(false);
		runSprite.gameObject.SetActive(true);
		
		string runAnimName = card.cardName + " run";
		if(runSprite.GetAnim(runAnimName) != null) {
			runSprite.PlayAnim(runAnimName);
		}
		else {
			Debug.LogWarning("no run animation found for " + runAnimName);
		}
	}
		
	public void StartShooting() {
		_state = State.Shooting;
		// The shooting troop's local z is set to -500; StopShooting puts it back through
		// FixedSpriteLayer.UpdateZ.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -500);
		runSprite.gameObject.SetActive(false);
		shootSprite.gameObject.SetActive(true);

		string shootAnimName = card.cardName + " shoot";
		if(shootSprite.GetAnim(shootAnimName) != null) {
			shootSprite.PlayAnim(shootAnimName);
		}
		else {
			Debug.LogWarning("no shoot animation found for " + shootAnimName);
		}
		
		// The sound loop runs until the shoot sprite is switched off, which StartRunning does.
		StartCoroutine(ShootSoundLoop());
	}
	
	public IEnumerator ShootSoundLoop() {
		//animation length = 1 / framerate * number of frames
		UVAnimation currentUVAnimation = shootSprite.animations[shootSprite.CurAnimIndex];
		
		// The sound repeats once per pass of the current shoot animation, whose length is frame
		// count divided by framerate: 8 frames at 16 fps gives 0.5 seconds.
		while(shootSprite.gameObject.activeSelf) {
			//play sound
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Shoot1);
			
			yield return new WaitForSeconds(1 / currentUVAnimation.framerate * currentUVAnimation.GetFrameCount());
		}
}
	
	public void StopShooting() {
		// Restores the depth changed by StartShooting before going back to running.
		GetComponent<FixedSpriteLayer>().UpdateZ();

		_state = State.Default;
		StartRunning();
		
		// Whatever phase the blink was in, the role box ends up shown and the team box hidden.
		GameObject currentApHpBoxGO = _team == Team.BlueTeam ? aphpButtonBlue.gameObject : aphpButtonYellow.gameObject;
		GameObject roleColorApHpBoxGO = aphpButtonRed.gameObject;
		if(_card.role == CardRole.Push) {
			roleColorApHpBoxGO = aphpButtonGreen.gameObject;
		}
		if(_card.role == CardRole.Structure) {
			roleColorApHpBoxGO = aphpButtonStructure.gameObject;
		}
		
		//turn off attack color and go back to role color (red or green)
		roleColorApHpBoxGO.SetActive(true);
		currentApHpBoxGO.SetActive(false);
	}
	
	/// <summary>
	/// Builds names such as Card_Name_Lane&lt;lane&gt;_Zone&lt;zone&gt;, with spaces replaced by
	/// underscores; it needs both _card and zone set. The name appears in game log lines.
	/// </summary>
	public void RefreshGameObjectName() {
		this.name = _card.cardName.Replace(" ", "_") + "_Lane" + zone.LaneID + "_Zone" + zone.ZoneID;
	}
	
	/// <summary>
	/// Coroutines poll AnimatingEffect to wait for another troop; Shooting drives the blinking in
	/// Update, and isMoving reads Moving.
	/// </summary>
	public enum State {
		Default,
		Deploying,
		Moving,
		Shooting,
		AnimatingDeath,
		AnimatingEffect
	};
}
