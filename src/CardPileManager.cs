/*
 * Keeps each team's card lists during a battle: a deck of card code strings, plus a draw pile and
 * a discard pile of card GameObjects, all keyed by Team. A deck is loaded as a code list, either
 * from CSV once the CSV manager is ready or from saved preferences. A FinishLoading method then
 * turns every code into a configured card parented under that team's draw pile object. Draw and
 * DrawSpecific take cards out of the draw pile and refill it from the discard pile when it runs
 * dry. DiscardSelectedCard puts back the player's chosen card, and SaveState and RestoreState
 * write and rebuild all six lists as code strings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine; 

public class CardPileManager : MonoBehaviour
{
	/// <summary>
	/// Reset to zero on each successful draw, and checked against 10 before a refill-and-retry in
	/// Draw and DrawSpecific.
	/// </summary>
	private int _recursionCount;
	
	public GameObject drawPileBlueGO; //Holds the player's cards that have not been drawn. (Top of pile to the bottom is the element at position zero to count-1)
	public GameObject discardPileBlueGO;
	
	/// <summary>
	/// Card code strings per team. An entry exists only after a load or RestoreState, and SaveState
	/// reads both teams' entries directly.
	/// </summary>
	private Dictionary<Team, List<string>> _decks = new Dictionary<Team, List<string>>();
	private GameObject _selectedCardGO;
	
	/// <summary>
	/// Index zero is the top of the pile. Awake creates no entries here, so Draw needs a deck load,
	/// RestoreState or EndCombat for that team first.
	/// </summary>
	private Dictionary<Team, List<GameObject>> _drawPiles = new Dictionary<Team, List<GameObject>>();
	
	private Dictionary<Team, List<GameObject>> _discardPiles = new Dictionary<Team, List<GameObject>>();
	public Dictionary<Team, List<GameObject>> discardPiles {
		get { return _discardPiles; }
		set { _discardPiles = value; }
	}
	
	public GameObject selectedCardGO {
		get { return _selectedCardGO; }
		set { _selectedCardGO = value; }
	}
	
	//For the opponent
	public GameObject drawPileYellowGO; //Holds the computer's cards that have not been drawn. (Top of pile to the bottom is the element at position zero to count-1)
	public GameObject discardPileYellowGO;

	/** MONOBEHAVIOUR METHODS **/
	public void Awake() {
		_discardPiles[Team.BlueTeam] = new List<GameObject>();
		_discardPiles[Team.YellowTeam] = new List<GameObject>();
	}
	
	/** METHODS **/
	public void SaveState(ES2Writer writer) {
		// Saves the deck codes and the code of every card object in each pile, in pile order,
		// under six separate keys that RestoreState reads back. Blue cards are read through
		// CombatCard and yellow cards through CombatCardYellow.
		writer.Write<string>(_decks[Team.BlueTeam], "cp-dkbl");
		writer.Write<string>(_decks[Team.YellowTeam], "cp-dkyl");
		
		var blueDrawCodes=new List<string>();
		foreach (var card in _drawPiles[Team.BlueTeam]) {
			blueDrawCodes.Add(card.GetComponent<CombatCard>().card.code);
		}
		writer.Write<string>(blueDrawCodes, "cp-drpb");
		
		var yellowDrawCodes=new List<string>();
		foreach (var card in _drawPiles[Team.YellowTeam]) {
			yellowDrawCodes.Add(card.GetComponent<CombatCardYellow>().card.code);
		}
		writer.Write<string>(yellowDrawCodes, "cp-drpy");
		
		var blueDiscardCodes=new List<string>();
		foreach (var card in _discardPiles[Team.BlueTeam]) {
			blueDiscardCodes.Add(card.GetComponent<CombatCard>().card.code);
		}
		writer.Write<string>(blueDiscardCodes, "cp-dcpb");
		
		var yellowDiscardCodes=new List<string>();
		foreach (var card in _discardPiles[Team.YellowTeam]) {
			yellowDiscardCodes.Add(card.GetComponent<CombatCardYellow>().card.code);
		}
		writer.Write<string>(yellowDiscardCodes, "cp-dcpy");
	}
	
	public void RestoreState(ES2Reader reader) {
		// Rebuilds every collection from the saved keys. Cards are taken from the blue or yellow
		// combat card pools and set up as in a fresh load, so pile order matches what SaveState
		// wrote.
		_selectedCardGO = null;
		
		_decks = new Dictionary<Team, List<string>>();
		_decks[Team.BlueTeam] = reader.ReadList<string>("cp-dkbl");
		_decks[Team.YellowTeam] = reader.ReadList<string>("cp-dkyl");
				
		_drawPiles = new Dictionary<Team, List<GameObject>>();
		_discardPiles = new Dictionary<Team, List<GameObject>>();
		
		var blueDrawCodes=reader.ReadList<string>("cp-drpb");
		_drawPiles[Team.BlueTeam]= new List<GameObject>();
		List<GameObject> blueDrawPile = new List<GameObject>();
		foreach(var cardcode in blueDrawCodes)
		{
			var cardGO = The.One.combatCardPool.Pop();
			CombatCard c = cardGO.GetComponent<CombatCard>();
			c.Configure(cardcode, false, 0f, 0f);
			cardGO.name = cardcode;
			cardGO.transform.parent = drawPileBlueGO.transform;
			// Zeroes x and y so every card sits at the pile object's origin while keeping its own
			// depth.
			cardGO.transform.localPosition = new Vector3(0,0,cardGO.transform.localPosition.z);
			blueDrawPile.Add(cardGO);
		}
		_drawPiles[Team.BlueTeam] = blueDrawPile;
		
		var blueDiscardCodes=reader.ReadList<string>("cp-dcpb");
		_discardPiles[Team.BlueTeam] = new List<GameObject>();
		var blueDiscardPile = new List<GameObject>();
		foreach(var cardcode in blueDiscardCodes)
		{
			var cardGO = The.One.combatCardPool.Pop();
			CombatCard c = cardGO.GetComponent<CombatCard>();
			c.Configure(cardcode, false, 0f, 0f);
			cardGO.name = cardcode;
			cardGO.transform.parent = discardPileBlueGO.transform;
			cardGO.transform.localPosition = new Vector3(0,0,cardGO.transform.localPosition.z);
			blueDiscardPile.Add(cardGO);
		}
		_discardPiles[Team.BlueTeam] = blueDiscardPile;
		
		var yellowDrawCodes=reader.ReadList<string>("cp-drpy");
		_drawPiles[Team.YellowTeam]= new List<GameObject>();
		List<GameObject> yellowDrawPile = new List<GameObject>();
		foreach(var cardcode in yellowDrawCodes)
		{
			var cardGO = The.One.combatCardYellowPool.Pop();
			CombatCardYellow c = cardGO.GetComponent<CombatCardYellow>();
			c.Configure(cardcode);
			cardGO.name = cardcode;
			cardGO.transform.parent = drawPileYellowGO.transform;
			cardGO.transform.localPosition = new Vector3(0, 0, cardGO.transform.localPosition.z);
			yellowDrawPile.Add(cardGO);
		}
		_drawPiles[Team.YellowTeam] = yellowDrawPile;

		var yellowDiscardCodes=reader.ReadList<string>("cp-dcpy");
		_discardPiles[Team.YellowTeam]= new List<GameObject>();
		List<GameObject> yellowDiscardPile = new List<GameObject>();
		foreach(var cardcode in yellowDiscardCodes)
		{
			var cardGO = The.One.combatCardYellowPool.Pop();
			CombatCardYellow c = cardGO.GetComponent<CombatCardYellow>();
			c.Configure(cardcode);
			cardGO.name = cardcode;
			cardGO.transform.parent = discardPileYellowGO.transform;
			cardGO.transform.localPosition = new Vector3(0,0,cardGO.transform.localPosition.z);
			yellowDiscardPile.Add(cardGO);
		}
		_discardPiles[Team.YellowTeam] = yellowDiscardPile;
		
		
	}
	
	public void EndCombat() {
		// Clear any messes the game didn't have a chance to clean up
		_selectedCardGO = null;
		_decks = new Dictionary<Team, List<string>>();
		
		// Both teams get empty lists rather than no entry, so a later Draw logs a warning and
		// returns null instead of failing on a missing key.
		_drawPiles = new Dictionary<Team, List<GameObject>>();
		_drawPiles[Team.BlueTeam] = new List<GameObject>();
		_drawPiles[Team.YellowTeam] = new List<GameObject>();
		
		_discardPiles = new Dictionary<Team, List<GameObject>>();
		_discardPiles[Team.BlueTeam] = new List<GameObject>();
		_discardPiles[Team.YellowTeam] = new List<GameObject>();
	}

	/// <summary>
	/// Coroutine, so it must be run with StartCoroutine. It yields one frame at a time until the
	/// CSV manager reports ready, then stores the deck's codes through the deck manager and
	/// finishes loading for the given team. Any team other than BlueTeam takes the yellow path.
	/// </summary>
	public IEnumerator LoadCSVDeck(string deckName, Team team) {
		// First off, wait until the deck is ready to be queried
		while (!The.One.csvMgr.isReady) {yield return null;}
		
		// Now we are ready to query the deck
		_decks[team] = The.One.deckMgr.ObfuscateDeck(The.One.csvMgr.GetDeck(deckName));
		
		if (team == Team.BlueTeam) {
			FinishLoadingBlueDeck();
		} else {
			FinishLoadingYellowDeck();
		}
		
	}
	
	/// <summary>
	/// Same as LoadCSVDeck without the wait: the codes come straight from the deck manager's saved
	/// deck.
	/// </summary>
	public void LoadPlayerPrefDeck(string deckName, Team team) {
		_decks[team] = The.One.deckMgr.LoadDeck(deckName);
		if (team == Team.BlueTeam) {
			FinishLoadingBlueDeck();
		} else {
			FinishLoadingYellowDeck();
		}
	}
	
	public void FinishLoadingBlueDeck() {
		
		var instantiatedDrawPile = new List<GameObject>();
		// Pad the deck out to 30 cards from the library
		if (_decks[Team.BlueTeam].Count < 30 && !Debug.isDebugBuild) {
			var library = The.One.deckMgr.LoadLibrary();
			int numToPad = 30 - _decks[Team.BlueTeam].Count;
			for (var i = numToPad; i > 0; i--) {
				var choices = library.Except(_decks[Team.BlueTeam]);
				if (choices.Count() > 0) {
					_decks[Team.BlueTeam].Add(choices.ElementAt(Random.Range(0, choices.Count())));
				}
			}
		}
		
		// The padded list goes through the deck manager again before any card objects are made,
		// and the result replaces the stored deck.
		_decks[Team.BlueTeam] = The.One.deckMgr.ObfuscateDeck(_decks[Team.BlueTeam]);
		
		foreach (string cardCode in _decks[Team.BlueTeam])
		{
			// Blue cards come from the combat card pool, while FinishLoadingYellowDeck
			// instantiates yellow cards from a prefab.
			var cardGO = The.One.combatCardPool.Pop();
			CombatCard c = cardGO.GetComponent<CombatCard>();
			c.Configure(cardCode, false, 0f, 0f);
			cardGO.name = cardCode;
			cardGO.transform.parent = drawPileBlueGO.transform;
			cardGO.transform.localPosition = new Vector3(0,0,cardGO.transform.localPosition.z);
			
			instantiatedDrawPile.Add(cardGO);
		}
		
		_drawPiles[Team.BlueTeam] = instantiatedDrawPile;
		_discardPiles[Team.BlueTeam] = new List<GameObject>();
	}
	
	public void FinishLoadingYellowDeck() {
		var instantiatedDrawPile = new List<GameObject>();
		
		_decks[Team.YellowTeam] = The.One.deckMgr.ObfuscateDeck(_decks[Team.YellowTeam]);
		
		foreach (string cardCode in _decks[Team.YellowTeam])
		{
			var cardGO = (GameObject)Instantiate(Resources.Load("Prefabs/CardShellYellow"));
			CombatCardYellow c = cardGO.GetComponent<CombatCardYellow>();
			c.Configure(cardCode);
			cardGO.name = cardCode;
			cardGO.transform.parent = drawPileYellowGO.transform;
			cardGO.transform.localPosition = new Vector3(0,0,cardGO.transform.localPosition.z);
			
			instantiatedDrawPile.Add(cardGO);
		}
		
		_drawPiles[Team.YellowTeam] = instantiatedDrawPile;
		_discardPiles[Team.YellowTeam] = new List<GameObject>();
	}
	
	/// <summary>
	/// Removes and returns one card. With i below zero (the default) the index is random: for 5
	/// cards, Random.Range(0, 5) gives 0 to 4. A given i must be a valid index. When the draw pile
	/// is empty but the discard pile is not, every discarded card moves back under the team's draw
	/// pile object, the discard list is cleared and the draw is retried. With both piles empty it
	/// warns and returns null.
	/// </summary>
	public GameObject Draw(Team team, int i=-1) {
		if (_drawPiles[team].Count > 0) {
			if (i < 0) {
				i = Random.Range(0, _drawPiles[team].Count);	
			}
			var card = _drawPiles[team][i];
			_drawPiles[team].RemoveAt(i);
			_recursionCount = 0;
			return card;
		}
		else if(_discardPiles[team].Count > 0) {
			for (int j=0; j < _discardPiles[team].Count; j++) {
				var card = _discardPiles[team][j];
				_drawPiles[team].Add(card);
				if (team == Team.BlueTeam) {
					card.transform.parent = drawPileBlueGO.transform;
				} 
				else {
					card.transform.parent = drawPileYellowGO.transform;
				}
				card.transform.localPosition = new Vector3(0,0,card.transform.localPosition.z);
			}
			_discardPiles[team].Clear();

			// Returns null without drawing once the counter exceeds 10, and the moved cards stay
			// in the draw pile.
			if (_recursionCount > 10) {
				Debug.LogWarning("Card pile manager reached max recursion while trying to reshuffle and draw! Make sure there are cards in this deck...");
				return null;
			}

			return Draw(team);
		}
		else {
			Debug.LogWarning("Card pile manager has an empty draw pile AND an empty discard pile. Put some more cards in that deck, soldier!");
			return null;
		}
	}
	
	/// <summary>
	/// Matches by the card's cardName, not its code, and returns the first hit in pile order. If
	/// nothing in the draw pile matches and the discard pile has cards, they all move back and the
	/// search runs again over the larger pile. If the discard pile is empty, even when a non-empty
	/// draw pile had no match, it warns and returns null.
	/// </summary>
	public GameObject DrawSpecific(Team team, string cardName) {
		int i=0;
		if (_drawPiles[team].Count > 0) {
		
			foreach (GameObject c in _drawPiles[team]) {
				string cardToFindName = string.Empty;
				if (team == Team.BlueTeam) {
					cardToFindName = c.GetComponent<CombatCard>().card.cardName;
				} else {
					cardToFindName = c.GetComponent<CombatCardYellow>().card.cardName;
				}
		
				if (cardToFindName == cardName) {
					// Returning right after RemoveAt keeps the foreach from touching the changed
					// list again.
					_drawPiles[team].RemoveAt(i);
					_recursionCount = 0;
					return c;
				}
				i++;
			}
		}
		
		if(_discardPiles[team].Count > 0) {
			for (int j=0; j < _discardPiles[team].Count; j++) {
				var card = _discardPiles[team][j];
				_drawPiles[team].Add(card);
				if (team == Team.BlueTeam) {
					card.transform.parent = drawPileBlueGO.transform;
				}
				else {
					card.transform.parent = drawPileYellowGO.transform;
				}
				card.transform.localPosition = new Vector3(0,0,card.transform.localPosition.z);
			}
			_discardPiles[team].Clear();

			if (_recursionCount > 10) {
				Debug.LogWarning("Card pile manager reached max recursion while trying to reshuffle and draw! Make sure there are cards in this deck...");
				return null;
			}

			return DrawSpecific(team, cardName);
		}
		else {
			Debug.LogWarning("Card pile manager has an empty draw pile AND an empty discard pile. Put some more cards in that deck, soldier!");
			return null;
		}
	}
	
	/// <summary>
	/// Needs a selected card that carries a CombatCard, so only blue cards go through here. Cards
	/// named MUTATE INTRUDER! or SPACE GARBAGE are recycled and never reach the discard pile. Any
	/// other card is added to the blue discard pile and moved under its object, and the selection
	/// is cleared either way.
	/// </summary>
	public void DiscardSelectedCard() {
		var cardName = 	_selectedCardGO.GetComponent<CombatCard>().card.cardName;
		if ( cardName == "MUTATE INTRUDER!" || cardName == "SPACE GARBAGE") {
			_selectedCardGO.GetComponent<CombatCard>().Recycle();
		} else {
			_discardPiles[Team.BlueTeam].Add(_selectedCardGO);
		
			_selectedCardGO.transform.parent = discardPileBlueGO.transform;
			_selectedCardGO.transform.localPosition = new Vector3(0,0,_selectedCardGO.transform.localPosition.z);
		}		
		_selectedCardGO = null;
	}
}
