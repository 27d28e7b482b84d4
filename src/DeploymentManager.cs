/*
 * Lets the player pick a lane for a card already chosen from the hand. ShowLaneButtons shows the
 * lanes the card may use, a lane tap runs LaneButtonTappedLoop, and the cancel button runs
 * CancelDeployment. nextCardToDeploy must be set before the buttons are shown or tapped, and both
 * the tap and cancel paths clear the card pile manager's selection.
 */
using UnityEngine;
using System.Collections;

public class DeploymentManager : MonoBehaviour
{
	public PackedSprite selectLaneSprite;
	public UIButton cancelButton;
	public LaneButton laneButtonA; 
	public LaneButton laneButtonB;
	public LaneButton laneButtonC; 
	
	private Card _nextCardToDeploy;
	public Card nextCardToDeploy {
		get { return _nextCardToDeploy; }
		set { _nextCardToDeploy = value; }
	}
	
	public void Awake()
	{
		// The cancel button calls CancelDeployment by method name, so renaming that method breaks
		// the button.
		cancelButton.scriptWithMethodToInvoke = this;
		cancelButton.methodToInvoke = "CancelDeployment";
	}
	
	public void Reset()
	{
		HideLaneButtons();
		_nextCardToDeploy = null;
		laneButtonA.tapEnabled = true;
		laneButtonB.tapEnabled = true;
		laneButtonC.tapEnabled = true;
	}
	
	public void ShowLaneButtons()
	{
		if (!The.One.gameMgr.isOnRailsTutorial) {
			cancelButton.gameObject.SetActive(true);
		}
		
		// Tactic cards may target any lane. Other cards may use only lanes not sealed for the team
		// whose turn it is.
		if (_nextCardToDeploy.role == CardRole.Tactic) {
			laneButtonA.gameObject.SetActive(true);
			laneButtonC.gameObject.SetActive(true);
			laneButtonB.gameObject.SetActive(true);
		} else {
			if (!(The.One.battleMgr.battlefield.IsLaneSealed(The.One.battleMgr.turnMgr.currentTeam, LaneID.A))) {
				laneButtonA.gameObject.SetActive(true);
			}
					
			if (!(The.One.battleMgr.battlefield.IsLaneSealed(The.One.battleMgr.turnMgr.currentTeam, LaneID.B))) {
				laneButtonB.gameObject.SetActive(true);
			}
		
			if (!(The.One.battleMgr.battlefield.IsLaneSealed(The.One.battleMgr.turnMgr.currentTeam, LaneID.C))) {
				laneButtonC.gameObject.SetActive(true);
			}
		}
		
		selectLaneSprite.gameObject.SetActive(true);
	}
	
	public void LaneButtonTapped(LaneID laneID) {
		StartCoroutine(LaneButtonTappedLoop(laneID));
	}
	
	public IEnumerator LaneButtonTappedLoop(LaneID laneID)
	{
		// Hide our lane buttons and cancel button
		HideLaneButtons();
		
		// Hide the expanded card that was displayed
		The.One.expandedCard.Hide();
		
		// Needs the card pile manager's selected card to be set; it is discarded or recycled
		// before the card's effect runs.
		The.One.battleMgr.cardPileMgr.DiscardSelectedCard();
		
		if (_nextCardToDeploy.role == CardRole.Tactic) {
			// Random.Range(0,100) gives 0 to 99, so the card name is spoken on 30 of 100 values,
			// and never in turbo mode.
			if (!The.One.persistenceMgr.isTurboMode && Random.Range(0,100)<30) {
				StartCoroutine(The.One.speechMgr.SpeakLoop(_nextCardToDeploy.cardName, false));
			}
			yield return StartCoroutine(The.One.battleMgr.tactics.Execute(_nextCardToDeploy, laneID));
		} else { 
			// Animate the card going down the appropriate lane
			if (!The.One.persistenceMgr.isTurboMode && Random.Range(0,100)<30) {
				StartCoroutine(The.One.speechMgr.SpeakLoop(_nextCardToDeploy.cardName, false)); 
			}

			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(_nextCardToDeploy, laneID, Team.None));
			
			// Only the troop path notifies these handlers, saves the game in non-debug builds
			// outside the tutorial, and clears nextCardToDeploy.
			The.One.battleMgr.calcLogic.CardSuccessfullyUsedEventHandler(_nextCardToDeploy);
			The.One.medalMgr.CardSuccessfullyUsedEventHandler(_nextCardToDeploy);
			The.One.battleMgr.scoreMgr.CardSuccessfullyUsedEventHandler(_nextCardToDeploy);
			if (The.One.gameMgr.isTutorial) {
				The.One.battleMgr.tutorialMgr.CardSuccessfullyUsedEventHandler(_nextCardToDeploy);
			} else if (!Debug.isDebugBuild) {
				The.One.persistenceMgr.SaveGameInProgress();
			}
			
			// Setting this to null isn't really necessary, but it helps us debug
			_nextCardToDeploy = null;
		}
		
		// Enable the cards in the hand (because the player can deploy again next turn)
		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && !The.One.gameMgr.isOnRailsTutorial) {

			// The dashboard and numerals are re-enabled only while still in the Deployment phase;
			// the hand is re-enabled in any phase.
			if (The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment) {
				The.One.battleMgr.dashboard.EnableAll();
				The.One.battleMgr.calcLogic.EnableAllNumerals();
			}
			
			The.One.battleMgr.cardHand.EnableAllCards();
		}
	}
	
	public void HideLaneButtons()
	{		
		cancelButton.gameObject.SetActive(false);
		laneButtonA.gameObject.SetActive(false);
		laneButtonB.gameObject.SetActive(false);
		laneButtonC.gameObject.SetActive(false);
		selectLaneSprite.gameObject.SetActive(false);
	}
	
	public void CancelDeployment()
	{
		HideLaneButtons();
		
		The.One.expandedCard.Hide();
		
		_nextCardToDeploy = null;
		
		The.One.battleMgr.cardPileMgr.selectedCardGO = null;
		The.One.battleMgr.cardHand.EnableAllCards();
		
		// A numeral must be selected when cancelling, since Deselect is called on it directly.
		The.One.battleMgr.calcLogic.selectedNumeral.Deselect();
		The.One.battleMgr.calcLogic.selectedNumeral = null;
		The.One.battleMgr.calcLogic.EnableAllNumerals();
		
		The.One.battleMgr.dashboard.EnableAll();
	}
}
