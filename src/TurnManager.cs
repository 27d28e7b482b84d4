/*
 * Runs a two-team turn cycle through deployment, advancement, pushing and combat phases, tracking
 * the current phase, the active team and how many turns each team has had. Deployment fortifies
 * the active team's commander and then calls TurnStartedEventHandler on the battle subsystems and
 * troops. Advancement applies hand-card penalties, deals, counts the turn and starts troop
 * advancement. EndCombatPhase either starts game over or begins the other team's deployment. The
 * team, phase and turn counts can be saved and restored through ES2 under fixed keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurnManager : MonoBehaviour
{
	public enum Phase
	{
		None,
		Deployment,
		Advancement,
		Pushing,
		Combat,
		Length
	}
	Phase _phase;
	public Phase phase { get{ return _phase; } set{ _phase = value; } }
	public bool yellowDamageDialogThisTurn { get; set; }
	public bool blueDamageDialogThisTurn { get; set; }
	public Dictionary<Team, List<string>> turnStartTactics { get; set; }
	Team _currentTeam;
	public Team currentTeam { get{ return _currentTeam; } set{ _currentTeam = value; } }
	/// <summary>
	/// Keyed by Team cast to int, matching the int,int dictionary that SaveState writes and
	/// RestoreState reads back.
	/// </summary>
	public Dictionary<int,int> currentTurnCounts = new Dictionary<int, int>();
	public void Awake()
	{
		turnStartTactics = new Dictionary<Team, List<string>>();
		turnStartTactics [Team.BlueTeam] = new List<string> ();
		turnStartTactics [Team.YellowTeam] = new List<string> ();
		// Awake builds empty tactic lists for both teams; Reset never touches them.
		Reset();
	}
	
	public void Reset()
	{
		_currentTeam = Team.None;
		phase = Phase.None;
		currentTurnCounts[(int)Team.BlueTeam] = 0;
		currentTurnCounts[(int)Team.YellowTeam] = 0;
		yellowDamageDialogThisTurn = false;
		blueDamageDialogThisTurn = false;
	}
	
	public void SaveState(ES2Writer writer)
	{
		writer.Write((int)_currentTeam, "tm-crtm");
		writer.Write((int)phase, "tm-phse");
		writer.Write<int,int>(currentTurnCounts, "tm-tcts");
	}
	
	public void RestoreState(ES2Reader reader)
	{
		_currentTeam = (Team)reader.Read<int>("tm-crtm");
		phase = (Phase)reader.Read<int>("tm-phse");
		// The dictionary is replaced wholesale; tactics and damage-dialog flags are not saved and
		// keep their current values.
		currentTurnCounts = reader.ReadDictionary<int,int>("tm-tcts");
	}
	
	public IEnumerator BeginDeploymentPhase(Team team)
	{
		phase = Phase.Deployment;
		_currentTeam = team;
		// Checks once per frame and continues only after the speech manager stops talking.
		while (The.One.speechMgr.state == SpeechManager.State.Talking) {
			yield return null;
		}
		yield return StartCoroutine (FortifyBase());
		if(_currentTeam == Team.BlueTeam){
			// Only Blue's turn enables the hand and starts taunts; the taunt coroutine is stopped
			// by the same string name in BeginAdvancementPhase.
			The.One.battleMgr.cardHand.EnableAllCards();
			The.One.speechMgr.StartCoroutine("RandomTauntLoop");
		}
		The.One.battleMgr.battlefield.TurnStartedEventHandler();
		The.One.battleMgr.calcLogic.TurnStartedEventHandler();
		The.One.battleMgr.scoreMgr.TurnStartedEventHandler();
		The.One.battleMgr.bonusMgr.TurnStartedEventHandler();
		The.One.battleMgr.dashboard.TurnStartedEventHandler();
		The.One.battleMgr.AI.TurnStartedEventHandler();
		for(int i=The.One.gameMgr.allTroopSprites.Count-1; i>=0 ;i--)
		{
			if(The.One.gameMgr.allTroopSprites[i] != null)
				The.One.gameMgr.allTroopSprites[i].TurnStartedEventHandler();
		}
	}

	public IEnumerator BeginAdvancementPhase()
	{
		The.One.speechMgr.StopCoroutine ("RandomTauntLoop");
		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
			// ClearTapped may change isPerfectionist, so the value is captured beforehand and
			// written back.
			bool wasPerfectionist = The.One.medalMgr.isPerfectionist;
			The.One.battleMgr.calcLogic.ClearTapped();
			The.One.medalMgr.isPerfectionist = wasPerfectionist;
			// Medals drop for a light turn: for example, 5 cards clears isEpicStarNerd. The card
			// counter is zeroed here, but the numeral counter is not.
			if(The.One.medalMgr.cardsUsedThisTurn < 6) {
				The.One.medalMgr.isEpicStarNerd = false;
			}
			The.One.medalMgr.cardsUsedThisTurn = 0;
			if(The.One.battleMgr.calcLogic.numeralsUsedThisTurn < 18){
				The.One.medalMgr.isTrueCalculord = false;
			}
		}
		phase = Phase.Advancement;
		The.One.battleMgr.dashboard.DisableAll();
		The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;
		if(_currentTeam == Team.BlueTeam) {
			// Each copy in hand damages the commander in turn, 5 for "MUTATE INTRUDER!" and 1 plus
			// a half-second pause for "SPACE GARBAGE". For example, two intruders and one garbage
			// cost 11 HP.
			foreach(CombatCard card in The.One.battleMgr.cardHand.InstancesOfCard("MUTATE INTRUDER!"))
			{
				card.SkullStartBlinking();
				yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(5));
				card.SkullStopBlinking();
			}
			foreach(CombatCard card in The.One.battleMgr.cardHand.InstancesOfCard("SPACE GARBAGE"))
			{
				card.SkullStartBlinking();
				yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(1));
				yield return new WaitForSeconds(0.5f);
				card.SkullStopBlinking();
			}
			The.One.battleMgr.calculordRatingMgr.ResetTurn();
			The.One.battleMgr.calcLogic.ResetAllNumerals();
			// During the on-rails tutorial no cards are dealt.
			if(!The.One.gameMgr.isOnRailsTutorial) {
				yield return StartCoroutine(The.One.battleMgr.cardHand.Deal());
			}
		} else {
			foreach(CombatCardYellow card in The.One.battleMgr.cardHandYellow.InstancesOfCard("MUTATE INTRUDER!"))
			{
				card.cardBackSprite.PlayAnim("skull blink");
				yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(5, "MUTATE INTRUDER!"));
				card.cardBackSprite.PlayAnim("skull");
			}
			foreach(CombatCardYellow card in The.One.battleMgr.cardHandYellow.InstancesOfCard("SPACE GARBAGE"))
			{
				card.cardBackSprite.PlayAnim("skull blink");
				yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(1, "SPACE GARBAGE"));
				yield return new WaitForSeconds(0.5f);
				card.cardBackSprite.PlayAnim("skull");
			}
			if(!The.One.gameMgr.isOnRailsTutorial) {
				yield return StartCoroutine(The.One.battleMgr.cardHandYellow.Deal());
			}
		}
		// The team's tactics list is cleared and its turn count is incremented. AdvanceTroops is
		// started without being awaited, so this coroutine then finishes.
		turnStartTactics [_currentTeam] = new List<string>();
		currentTurnCounts[(int)_currentTeam]++;
		StartCoroutine(The.One.battleMgr.battlefield.AdvanceTroops());
	}
	
	public void BeginPushingPhase()
	{
		phase = Phase.Pushing;
		StartCoroutine(The.One.battleMgr.battlefield.ResolvePushings());
	}
	
	public void EndCombatPhase()
	{
		// Shock and Awe needs at least 40 damage in one Blue turn; the counter is cleared after
		// either team's combat.
		if(_currentTeam == Team.BlueTeam && The.One.medalMgr.damageDoneThisTurn >= 40) {
			The.One.medalMgr.isShockAndAwe = true;
		}
		The.One.medalMgr.damageDoneThisTurn = 0;
		phase = Phase.None;
		// During the on-rails tutorial nothing follows combat here, and the phase stays None.
		if(!The.One.gameMgr.isOnRailsTutorial)
		{
			if(The.One.battleMgr.CommanderBlue.currentHp <= 0  ||
			   The.One.battleMgr.CommanderYellow.currentHp <= 0  ) {
				The.One.gameMgr.StartCoroutine(The.One.gameMgr.GameOverMan());
			} else {
				StartCoroutine(BeginDeploymentPhase(Util.GetOtherTeam(_currentTeam)));
			}
		}
	}

	public IEnumerator FortifyBase()
	{
		for(int i=The.One.gameMgr.allTroopSprites.Count-1; i>=0 ;i--)
		{
			TroopSprite tr = The.One.gameMgr.allTroopSprites[i];
			// Only the active team's non-stunned troops with FORTIFY heal their commander by the
			// ability value, one after another.
			if(tr != null && tr.troop != null && tr.team == _currentTeam
			   && !tr.isStunned && tr.card.HasAbility("FORTIFY")) {
				tr.ShoutAbility("FORTIFY");
				switch(_currentTeam)
				{
				case Team.BlueTeam: yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Heal(tr.card.abilityValues["FORTIFY"]));
					break;
				case Team.YellowTeam: yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Heal(tr.card.abilityValues["FORTIFY"]));
					break;
				}
				tr.StopShouting();
			}
		}
	}
}
