/*
 * Runs the pre-battle confirmation screen for one enemy commander. Show resets the layout through
 * InitLayout, unlocks deck slots from saved prefs, shows the enemy's sprite and the medals won
 * against it, then centres the screen. The state property records which layer is open, so Update
 * can route the Escape key to the right close or retreat action. Deck buttons pick a deck name and
 * start the battle transition. The cards popup pulls items from a shared pool, lays them out in
 * rows by rarity, and hands them back on close.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleConfirm : MonoBehaviour {
	/// <summary>
	/// Hidden is the value of state until Show runs. The two popup states let Escape close the open
	/// popup instead of leaving the screen.
	/// </summary>
	public enum State {
		Hidden,
		Visible,
		MedalsPopup,
		CardsPopup,
	}
	
	public State state { get; set; }
	
	public BTButton retreatButton;
	public BTButton medalsButton;
	public BTButton cardsButton;
	public UIButton deck2Button;
	public UIButton deck3Button;
	public SpriteText deck2LabelShadow1; // Code-hack: To cut the shadow off the 'empty' deck labels, and give room for the Duelist text to show
	public SpriteText deck2LabelShadow2; // Code-hack: To cut the shadow off the 'empty' deck labels, and give room for the Duelist text to show
	public SpriteText deck3LabelShadow1; // Code-hack: To cut the shadow off the 'empty' deck labels, and give room for the Duelist text to show
	public SpriteText deck3LabelShadow2; // Code-hack: To cut the shadow off the 'empty' deck labels, and give room for the Duelist text to show
	public PackedSprite deck2Icon;
	public PackedSprite deck3Icon;
	public PackedSprite deck2IconDisabled;
	public PackedSprite deck3IconDisabled;
	/// <summary>
	/// Indexed by the EnemyCommander value cast to int, so the array order must follow that enum.
	/// Entries may be null.
	/// </summary>
	public GameObject[] enemySpriteGOs;
	public PackedSprite[] medalIconSprites;
	public GameObject medalLegendPopupGO;
	public GameObject cardCollectionPopupGO;
	public UIButton cardCollectionOverlayButton;
	
	/// <summary>
	/// Items popped from the shared pool for the open cards popup. CloseCardsPopup hands each one
	/// back, so every popped item has to be recorded here.
	/// </summary>
	List<CardCatalogListItem> _currentCardCatalogListItems = new List<CardCatalogListItem>();
	
	// Update is called once per frame
	void Update () {
		// 'Back' Press Quitting (Android)
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Escape closes the topmost layer. An open popup returns to Visible, the bare screen
			// retreats to the main menu, and Hidden ignores the key.
			switch (state) {
			case (State.MedalsPopup):
				CloseMedalsPopup();
				
				break;
			case (State.CardsPopup):
				CloseCardsPopup();
				
				break;
			case (State.Visible):
				RetreatTapped();
				
				break;
			default:
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Puts the screen back in its locked default: both extra deck slots greyed and disabled, every
	/// enemy sprite hidden, and the object parked below the screen. Show calls this first so
	/// nothing from a previous opponent is left over.
	/// </summary>
	public void InitLayout()
	{
		Util.CenterOnScreen(this);
		
		deck2LabelShadow1.color = Color.gray;
		deck2LabelShadow2.color = Color.gray;
		deck3LabelShadow1.color = Color.gray;
		deck3LabelShadow2.color = Color.gray;
		
		deck2Icon.gameObject.SetActive(false);
		deck3Icon.gameObject.SetActive(false);
		deck2IconDisabled.gameObject.SetActive(true);
		deck3IconDisabled.gameObject.SetActive(true);

		deck2Button.controlIsEnabled = false;
		deck3Button.controlIsEnabled = false;

		for (int i = enemySpriteGOs.Length-1; i >= 0; i--)
		{
			if (enemySpriteGOs[i] != null)
			{
				enemySpriteGOs[i].SetActive(false);
			}
		}

		Util.MoveOffScreen(this);
	}
	
	public void Show(EnemyCommander enemyCommander) {
		InitLayout();
		
		// Prefs are reloaded on every Show, so a deck slot edited since the last visit is unlocked
		// now.
		The.One.persistenceMgr.LoadPrefs();
		
		if (The.One.persistenceMgr.editedDeck2)
		{
			deck2Button.controlIsEnabled = true;
			deck2Icon.gameObject.SetActive(true);
			deck2IconDisabled.gameObject.SetActive(false);
		}

		if (The.One.persistenceMgr.editedDeck3)
		{
			deck3Button.controlIsEnabled = true;
			deck3Icon.gameObject.SetActive(true);
			deck3IconDisabled.gameObject.SetActive(false);
		}
		
		for (int i = 0; i < enemySpriteGOs.Length; i++)
		{
			if (enemySpriteGOs[i] != null)
			{
				enemySpriteGOs[i].SetActive(false);
			}
		}
		
		The.One.gameMgr.opposingCommander = enemyCommander;
		The.One.gameMgr.lastCommanderFought = enemyCommander;
		
		// The loop above has hidden every other sprite. This lookup fails if the commander's value
		// is outside the array or its entry is null.
		enemySpriteGOs[(int)enemyCommander].SetActive(true);
		
		// Every medal icon starts hidden. Only labels won against this commander switch their icon
		// back on.
		for (int i = 0; i < medalIconSprites.Length; i++) {
			medalIconSprites[i].gameObject.SetActive(false);
		}
		
		// Each known label maps to one fixed icon slot from 0 to 18. A label not listed falls to
		// default and shows nothing.
		foreach (string medalLabel in The.One.medalMgr.medalsWon[enemyCommander]) {
			switch (medalLabel) {
			case ("BARBARIAN"):
				medalIconSprites[0].gameObject.SetActive(true);
				break;
			case ("HOPLITE"):
				medalIconSprites[1].gameObject.SetActive(true);

				break;
			case ("TACTICIAN"):
				medalIconSprites[2].gameObject.SetActive(true);

				break;
			case ("PERFECTIONIST"):
				medalIconSprites[3].gameObject.SetActive(true);

				break;
			case ("EPIC STAR NERD"):
				medalIconSprites[4].gameObject.SetActive(true);

				break;
			case ("TRUE CALCULORD"):
				medalIconSprites[5].gameObject.SetActive(true);

				break;
			case ("KRYPTO KING"):
				medalIconSprites[6].gameObject.SetActive(true);

				break;
			case ("BORDER GUARD"):
				medalIconSprites[7].gameObject.SetActive(true);

				break;
			case ("INDESTRUCTIBLE"):
				medalIconSprites[8].gameObject.SetActive(true);

				break;
			case ("PURPLE HEART"):
				medalIconSprites[9].gameObject.SetActive(true);

				break;
			case ("COMPACTOR"):
				medalIconSprites[10].gameObject.SetActive(true);

				break;
			case ("INVADER"):
				medalIconSprites[11].gameObject.SetActive(true);

				break;
			case ("MASTER KILLER"):
				medalIconSprites[12].gameObject.SetActive(true);

				break;
			case ("JUGGERNAUT"):
				medalIconSprites[13].gameObject.SetActive(true);

				break;
			case ("UNDER SIEGE"):
				medalIconSprites[14].gameObject.SetActive(true);

				break;
			case ("SURGEON"):
				medalIconSprites[15].gameObject.SetActive(true);

				break;
			case ("SHOCK AND AWE"):
				medalIconSprites[16].gameObject.SetActive(true);

				break;
			case ("COLLECTOR"):
				medalIconSprites[17].gameObject.SetActive(true);

				break;
			case ("EPIC COLLECTOR"):
				medalIconSprites[18].gameObject.SetActive(true);

				break;
			default:
				break;
			}
		}
		
		medalLegendPopupGO.SetActive(false);
		cardCollectionPopupGO.SetActive(false);
		
		Util.CenterOnScreen(this);
		
		state = State.Visible;
	}
	
	/// <summary>
	/// The three deck handlers differ only in the deck name they store. State goes to Hidden first
	/// so Escape has no effect while the transition runs.
	/// </summary>
	public void Deck1Tapped() {
		state = State.Hidden;
		
		The.One.battleTransitionMgr.deckNameToLoad = "player1_deck1";
		
		StartBattle();
	}
	
	public void Deck2Tapped() {
		state = State.Hidden;
		
		The.One.battleTransitionMgr.deckNameToLoad = "player1_deck2";
		
		StartBattle();
	}

	public void Deck3Tapped() {
		state = State.Hidden;

		The.One.battleTransitionMgr.deckNameToLoad = "player1_deck3";

		StartBattle();
	}
	
	/// <summary>
	/// Only opposingCommander is reset here, so lastCommanderFought still names this opponent after
	/// a retreat.
	/// </summary>
	public void RetreatTapped() {
		state = State.Hidden;
		
		The.One.gameMgr.opposingCommander = EnemyCommander.None;
		
		Util.MoveOffScreen(this);
		
		The.One.mainMenu.Show();
	}
	
	public void MedalsTapped() {
		state = State.MedalsPopup;
		
		medalLegendPopupGO.SetActive(true);
	}
	
	public void CloseMedalsPopup() {
		state = State.Visible;
		
		medalLegendPopupGO.SetActive(false);
	}
	
	public void CardsTapped() {
		state = State.CardsPopup;
		
		cardCollectionPopupGO.SetActive(true);
		// The overlay is made 20 units wider and taller than the magnified screen so it covers the
		// whole view behind the popup.
		cardCollectionOverlayButton.width = The.One.mainCamera.screenWidthMagnified + 20;
		cardCollectionOverlayButton.height = The.One.mainCamera.screenHeightMagnified + 20;
		
		// All three rarities get a list up front. A card of any other rarity would throw when it
		// is added below.
		Dictionary<CardRarity, List<CardCatalogListItem>> rarityDict = new Dictionary<CardRarity, List<CardCatalogListItem>>();
		rarityDict[CardRarity.Common] = new List<CardCatalogListItem>();
		rarityDict[CardRarity.Rare] = new List<CardCatalogListItem>();
		rarityDict[CardRarity.SuperRare] = new List<CardCatalogListItem>();
		
		List<Card> enemyCards = The.One.csvMgr.GetCardsByOwner(The.One.gameMgr.opposingCommanderCardOwnerName);
		// Owned copy counts keyed by card name. A card missing from the library is shown with 0.
		Dictionary<string,int> libraryDict = The.One.deckMgr.LoadLibraryDict();
		
		foreach (Card card in enemyCards) {
			GameObject catalogListItemGO = The.One.cardCatalogListItemPool.Pop();
			
			CardCatalogListItem cardItem = catalogListItemGO.GetComponent<CardCatalogListItem>();
			cardItem.gameObject.transform.parent = cardCollectionPopupGO.transform;
			if (libraryDict.ContainsKey(card.cardName)) {
				cardItem.Configure(card, libraryDict[card.cardName]);
			} else {
				cardItem.Configure(card, 0);
			}
			
			rarityDict[card.rarity].Add(cardItem);
			
			_currentCardCatalogListItems.Add(cardItem);
		}
		
		// Center cards
		float cardWidth = 34;
		float xMargin = 9;
		
		float topRowY = 59;
		float middleRowY = 8;
		float bottomRowY = -54;
		
		// Commons are split over two rows. The count is halved with integer division before Ceil,
		// so 5 commons give commonCardHalfCount 2 and topRowCount 3, and the top row takes the
		// larger half.
		float commonCardHalfCount = Mathf.Ceil(rarityDict[CardRarity.Common].Count / 2);
		float topRowCount = rarityDict[CardRarity.Common].Count - commonCardHalfCount;
		float rareCount = rarityDict[CardRarity.Rare].Count;
		float superRareCount = rarityDict[CardRarity.SuperRare].Count;
		
		// Each row is centred by starting at minus half its span. Three cards span 3*34 + 2*9 =
		// 120, so the first x is -60 and the rest follow 43 apart, at -17 and 26.
		float topRowFirstCardX = -Mathf.Ceil(((topRowCount * cardWidth) + (topRowCount-1) * xMargin)/2);
		float middleRowFirstCardX = -Mathf.Ceil(((commonCardHalfCount * cardWidth) + (commonCardHalfCount-1) * xMargin)/2);
		// The Rare cards fill the bottom row and the SuperRare cards a row below it.
		float bottomRowFirstCardX = -Mathf.Ceil(((rareCount * cardWidth) + (rareCount-1) * xMargin)/2);
		float bottomMostRowFirstCardX = -Mathf.Ceil(((superRareCount * cardWidth) + (superRareCount-1) * xMargin)/2);
		
		// The first topRowCount commons fill the top row. The middle-row loop continues from that
		// offset in the same list.
		for (int i = 0; i < topRowCount; i++) {
			rarityDict[CardRarity.Common][i].gameObject.transform.localPosition = new Vector3(topRowFirstCardX + (cardWidth * i) + (xMargin * i), topRowY, -1);
		}
		
		for (int i = 0; i < commonCardHalfCount; i++) {
			rarityDict[CardRarity.Common][i + (int)topRowCount].gameObject.transform.localPosition = new Vector3(middleRowFirstCardX + (cardWidth * i) + (xMargin * i), middleRowY, -1);
		}
		
		for (int i = 0; i < rarityDict[CardRarity.Rare].Count; i++) {
			rarityDict[CardRarity.Rare][i].gameObject.transform.localPosition = new Vector3(bottomRowFirstCardX + (cardWidth * i) + (xMargin * i), bottomRowY, -1);
		}
		
		for (int i = 0; i < rarityDict[CardRarity.SuperRare].Count; i++) {
			rarityDict[CardRarity.SuperRare][i].gameObject.transform.localPosition = new Vector3(bottomMostRowFirstCardX + (cardWidth * i) + (xMargin * i), -116, -1);
		}
	}
	
	/// <summary>
	/// Returns every pooled item, oldest first, before hiding the popup, so the next CardsTapped
	/// starts from an empty list.
	/// </summary>
	public void CloseCardsPopup() {
		while (_currentCardCatalogListItems.Count > 0) {
			CardCatalogListItem currentItem = _currentCardCatalogListItems[0];
			
			currentItem.Recycle();
			
			_currentCardCatalogListItems.RemoveAt(0);
		}
		
		state = State.Visible;
		
		cardCollectionPopupGO.SetActive(false);
	}
	
	/// <summary>
	/// Saves the player1_first_protip pref straight away. The coroutine is started on
	/// battleTransitionMgr, so it is hosted by that object rather than this one.
	/// </summary>
	public void StartBattle() {
		PlayerPrefs.SetInt("player1_first_protip", 1);
		PlayerPrefs.Save();
		
		The.One.battleTransitionMgr.StartCoroutine(The.One.battleTransitionMgr.TransitionIntoBattle());
	}
}
