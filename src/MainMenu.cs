/*
 * Runs the main menu screen, built around a star map of enemy commanders. Show lays the menu out
 * and unloads the other screens. It also starts coroutines that fill the XP and tip labels once
 * csvMgr is ready, corrects Shadow Nerd collector medals, and marks the menu Visible. Hide moves
 * the menu off screen and marks it Hidden, and Update reads that state to decide whether Escape
 * acts. Commander taps hide the menu and open the battle confirmation for that commander; other
 * handlers open the deck editor, store, options or the promo panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MainMenu : MonoBehaviour {
	public enum State {
		Hidden,
		Visible
	}

	public SpriteText playerXPLabel;
	public SpriteText protipLabel;
	public StarMap starMap;
	
	public BTButton buttonsBackgroundButton;
	
	public UIButton deckEditorButton;
	public UIButton storeButton;
	public UIButton optionsButton;
	
	public BTButton unlockBox;
	
	/// <summary>
	/// Both arrays, like lockBoxPositions, are indexed by EnemyCommander value, and entries may be
	/// null.
	/// </summary>
	public GameObject[] undiscoveredCommanderGOs;
	public GameObject[] discoveredCommanderGOs;
	
	public Vector3[] lockBoxPositions;

	public UIButton shadowNerdButtonPromo;
	public UIButton shadowNerdButton;
	public UIButton shadowNerdKickstarterButton;
	
	public GameObject shadowNerdPromoPanelGO;
	public UIButton shadowNerdPromoOverlayButton;
	
	public State state {get; set;}

	public void Awake() {
		state = State.Hidden;
		The.One.optionsMenu.Hide(); // Just in case it was opened when we went to the store.
		
		Util.MoveOffScreen(shadowNerdPromoPanelGO);
		
		// Once UTC now passes a fixed cutoff, parsed with the invariant culture, the time-limited
		// promo button is deactivated.
		if(DateTime.UtcNow > Convert.ToDateTime("10/26/2016 23:00:00.00", CultureInfo.InvariantCulture) ) {
			shadowNerdKickstarterButton.gameObject.SetActive(false);
		}
	}
	
	public void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// Escape acts only while the menu is Visible or a "Title(Clone)" object exists. It
			// closes the options menu if that is open; otherwise it cancels an open exit
			// confirmation, or else opens one.
			if(state == State.Visible || GameObject.Find("Title(Clone)") != null) {
				// The options menu counts as open when its overlay button sits at world y 0.
				if( The.One.optionsMenu.overlayButton.transform.position.y == 0.0f) {
					The.One.optionsMenu.SaveChanges();
					The.One.optionsMenu.Hide();
				} else if(The.One.exitConfirm.overlayButton.gameObject.activeInHierarchy) {
					The.One.exitConfirm.CancelTapped();
				}
				else {
					The.One.exitConfirm.overlayButton.gameObject.SetActive(true);
				}
			}
		}
	}
	
	public void InitLayout() { 
		state = State.Hidden;
		
		Util.CenterOnScreen(this.gameObject);
		
		// Move buttons background button
		float buttonsBackgroundPaddingFromEdge = 1f;
		// Places the background in the top-left corner, inset by one unit: x = -halfWidth + 1, y =
		// halfHeight - 1.
		buttonsBackgroundButton.transform.localPosition = new Vector3((The.One.mainCamera.screenHalfWidthMagnified * -1) + buttonsBackgroundPaddingFromEdge,
																		The.One.mainCamera.screenHalfHeightMagnified - buttonsBackgroundPaddingFromEdge,
																		buttonsBackgroundButton.transform.localPosition.z);
		
		// The overlay is made 10 units larger than the screen in each dimension so it covers the
		// edges.
		float panelWidth = The.One.mainCamera.screenWidthMagnified + 10;
		float panelHeight = The.One.mainCamera.screenHeightMagnified + 10;
		
		shadowNerdPromoOverlayButton.SetSize(panelWidth, panelHeight);
		
		starMap.InitLayout();
		
		The.One.battleConfirm.InitLayout();
		
		// minY and maxY start at 0, so the spread always includes 0: destinations at y 300 and
		// -200 give 500, and 1000 is passed to MoveOffScreen.
		float minY = 0.0f;
		float maxY = 0.0f;
		
		for (int i = 0; i < starMap.destinations.Length; i++) {
			if(starMap.destinations[i] != null) {
				float y = starMap.destinations[i].transform.localPosition.y;
				if( y > maxY) {
					maxY = y;
				}
				if (y < minY) {
					minY = y;
				}
			}
		}
		
		Util.MoveOffScreen(this.gameObject, (maxY - minY) * 2.0f);
	}
	
	public void FancybotTapped() {
		BattleConfirmation(EnemyCommander.Fancybot);
	}
	
	public void StardogTapped() {
		BattleConfirmation(EnemyCommander.Stardog);
	}
	
	public void CplKrakTapped() {
		BattleConfirmation(EnemyCommander.CplKrak);
	}
	
	public void CytosinorTapped() {
		BattleConfirmation(EnemyCommander.Cytosinor);
	}
	
	public void SgtBlokTapped() {
		BattleConfirmation(EnemyCommander.SgtBlok);
	}
	
	public void CosblastTapped() {
		BattleConfirmation(EnemyCommander.Cosblast);
	}
	
	public void UracillonTapped() {
		BattleConfirmation(EnemyCommander.Uracillon);
	}
	
	public void HateBitTapped() {
		BattleConfirmation(EnemyCommander.HateBit);
	}
	
	public void ShadowNerdTapped() {
		BattleConfirmation(EnemyCommander.ShadowNerd);
	}
	
	/// <summary>
	/// Hide sets state to Hidden first, so this menu ignores Escape while the confirmation is up,
	/// unless a title clone exists.
	/// </summary>
	private void BattleConfirmation(EnemyCommander cmdr) {
		Hide();
		The.One.battleConfirm.Show(cmdr);
	}
	
	public void DeckEditorTapped() {
		Hide();
		The.One.deckEditor.Show();
	}
	
	public void OptionsTapped() {
		The.One.optionsMenu.Show();
	}
	
	public void StoreTapped() {
		Hide();
		The.One.store.Show();
	}
	
	public void Hide() {
		state = State.Hidden;
		Util.MoveOffScreen(this.gameObject, 2000);
	}
	
	public void Show() {		
		// InitLayout also resets state to Hidden and moves the menu off screen; state becomes
		// Visible only at the very end of Show.
		InitLayout();
		
		StartCoroutine(LoadPlayerInfo());
		StartCoroutine(LoadProtip());
		
		FixShadowNerdCollectorMedals();
		
		Util.CenterOnScreen(this.gameObject);
		
		// Show star map
		starMap.Show();
		
		// Set shadow nerd buttons
		shadowNerdButtonPromo.gameObject.SetActive(true);
		shadowNerdButton.gameObject.SetActive(false);
		
		// Owning the "shadownerd" SKU swaps the promo button for the regular Shadow Nerd button.
		if(The.One.persistenceMgr.ownedSkus.Contains("shadownerd"))
		{
			shadowNerdButtonPromo.gameObject.SetActive(false);
			shadowNerdButton.gameObject.SetActive(true);
		}
		
		// Center the star map on the last opponent fought
		if(The.One.gameMgr.lastCommanderFought == EnemyCommander.None) {
			// With no commander fought yet, the map centers on Fancybot.
			starMap.CenterOn(EnemyCommander.Fancybot);
		}
		else {
			starMap.CenterOn(The.One.gameMgr.lastCommanderFought);
		}
		
		// Other screens are unloaded before UnloadUnusedAssets, so their assets are no longer
		// referenced when it runs.
		The.One.UnloadDebrief();
		The.One.UnloadTitle();
		The.One.UnloadBattle();
		
		if(The.One.cardListItemPool != null) {
			The.One.cardListItemPool.Clear();
		}
		
		Resources.UnloadUnusedAssets();
		
		// Force GC collection to force a prefab recompile
		// http://forum.unity3d.com/threads/issue-assigning-material-to-particle-system-in-a-prefab-when-playing-in-editor.241303/
		GC.Collect();
		
		state = State.Visible;
	}
	
	public IEnumerator LoadPlayerInfo() {
		// The label is rebuilt by appending, so it is cleared first; nothing after the wait loop
		// runs until csvMgr is ready.
		playerXPLabel.Text = String.Empty;
		
		while(!The.One.csvMgr.isReady) {
			yield return null;
		}
		
		playerXPLabel.Text += "PLAYER ONE";
		playerXPLabel.Text += Environment.NewLine;
		playerXPLabel.Text += "LVL: ";
		yield return null;
		yield return null;
		
		playerXPLabel.Text += The.One.xpMgr.levelInfo.level.ToString();
		playerXPLabel.Text += Environment.NewLine;
		playerXPLabel.Text += "NEXT:";
		// At level 20 or above, the next-level figure reads MAX.
		if(The.One.xpMgr.levelInfo.level >= 20) {
			playerXPLabel.Text += "MAX";
		}
		else {
			playerXPLabel.Text += The.One.xpMgr.NeededForNextLevel().ToString();
		}
		
		// All lock box and commander objects are deactivated before the chosen ones are switched
		// back on.
		unlockBox.gameObject.SetActive(false);
		
		for (int i = 0; i < undiscoveredCommanderGOs.Length; ++i)
		{
			if(undiscoveredCommanderGOs[i] != null)
			{
				undiscoveredCommanderGOs[i].SetActive(false);
			}
		}
		
		for (int i = 0; i < discoveredCommanderGOs.Length; ++i)
		{
			if(discoveredCommanderGOs[i] != null)
			{
				discoveredCommanderGOs[i].SetActive(false);
			}
		}
		
		// With unlockAllEnemies set, every commander from Fancybot to HateBit is shown as
		// discovered and no lock box appears.
		if(The.One.persistenceMgr.unlockAllEnemies)
		{
			for (int i = (int)EnemyCommander.Fancybot; i <= (int)EnemyCommander.HateBit; ++i)
			{
				if(discoveredCommanderGOs[i] != null)
				{
					discoveredCommanderGOs[i].SetActive(true);
				}
			}
		}

		else
		{	
			int maxCommander = PlayerPrefs.GetInt("max_commander", (int)EnemyCommander.Fancybot); // automatically start at fancybot, if nothing is set default to 2 (fancybot)
			
			int nextCommanderIndex = (int)EnemyCommander.Fancybot;
			
			for (int i = (int)EnemyCommander.Fancybot; i <= (int)EnemyCommander.HateBit; ++i)
			{
				CommanderInfo info = The.One.csvMgr.GetCommanderInfo((EnemyCommander) i);
				
				if(info != null)
				{
					// A commander is discovered when the player's level reaches its required level
					// and the stored max_commander is at least its index minus one, so storing
					// index k opens commanders up to k + 1, subject to level.
					if(The.One.xpMgr.levelInfo.level >= info.level && maxCommander >= i - 1)
					{
						if(i < discoveredCommanderGOs.Length && discoveredCommanderGOs[i] != null)
						{
							discoveredCommanderGOs[i].SetActive(true);
						}
						// nextCommanderIndex counts up from Fancybot once per discovered
						// commander; with the first two discovered, it points at the third, which
						// gets the lock box.
						++nextCommanderIndex;
					}
					
					else
					{
						undiscoveredCommanderGOs[i].SetActive(true);
						
						// Put unlockbox on next undiscovered commander
						if(i == nextCommanderIndex)
						{
							unlockBox.gameObject.SetActive(true);
							unlockBox.transform.parent = undiscoveredCommanderGOs[i].transform;
							unlockBox.transform.localPosition = lockBoxPositions[i];
							
							// player level has reached required level, so must beat previous commander to assemble unlock box
							if(The.One.xpMgr.levelInfo.level >= info.level)
							{
								CommanderInfo previousInfo = The.One.csvMgr.GetCommanderInfo((EnemyCommander) i - 1);
								unlockBox.Text = String.Format("DEFEAT {0}{1}TO UNLOCK!", previousInfo.name, Environment.NewLine);
							}
							
							// player level hasn't reached required level
							else
							{
								unlockBox.Text = String.Format("UNLOCK AT{0}LEVEL {1}!", Environment.NewLine, info.level);
							}
						}
					}
				}
			}
		}
	}
	
	public IEnumerator LoadProtip() {
		protipLabel.Text = "...";
		
		while(!The.One.csvMgr.isReady) {
			yield return null;
		}
		
		int hasSeenFirstTip = PlayerPrefs.GetInt("player1_first_protip", 0);
		string quote = "TAP FANCYBOT TO BATTLE! DEFEAT ENEMIES TO WIN CARDS AND LEVEL UP!";
		// Players whose first-tip flag is not 1 get the fixed opening tip. Others get a random
		// line; Range's upper bound is exclusive, so any index of the list can be picked, and the
		// list must not be empty.
		if(hasSeenFirstTip == 1) {
			List<string> quotes = The.One.csvMgr.GetDialog("WORD BUBBLE", "RANDOM");
			quote = quotes[UnityEngine.Random.Range(0, quotes.Count)];
		}

		protipLabel.Text = quote;
	}
	
	public void ShadowNerdPromoTapped() {
		Util.CenterOnScreen(shadowNerdPromoPanelGO);
	}
	
	public void ShadowNerdPromoCancelTapped() {
		Util.MoveOffScreen(shadowNerdPromoPanelGO);
	}
	
	public void ShadowNerdPromoGoToStoreTapped() {
		Util.MoveOffScreen(shadowNerdPromoPanelGO);
		StoreTapped();
	}
	
	public void ShadowNerdPromoKickstarterTapped() {
		Util.MoveOffScreen(shadowNerdPromoPanelGO);
		// Hides the promo panel and opens an external page in the browser.
		Application.OpenURL("http://bit.ly/Calc2KS");
	}
	
	/// <summary>
	/// Fixes overwritten shadownerd medals.
	/// High Commander overwrote the old Collector medal, but an online player should definitely be allowed to win both.
	/// </summary>
	private void FixShadowNerdCollectorMedals()
	{
		The.One.medalMgr.Reset();
		
		List<string> cardsNeedingCollector = The.One.csvMgr.GetCardNamesByOwner("SHADOW");
		Dictionary<string, int> library = The.One.deckMgr.LoadLibraryDict();
		
		if(The.One.medalMgr.medalsWon[EnemyCommander.ShadowNerd].Contains("COLLECTOR"))
		{
			// Collector stays only if every SHADOW-owned card is in the library, at any count.
			// Iterating backward lets RemoveAt drop owned names without skipping entries.
			for(int i = cardsNeedingCollector.Count - 1; i >= 0; --i)
			{
				if(library.ContainsKey(cardsNeedingCollector[i]))
				{
					cardsNeedingCollector.RemoveAt(i);
				}
			}
			
			if(cardsNeedingCollector.Count > 0)
			{
				The.One.medalMgr.medalsWon[EnemyCommander.ShadowNerd].Remove("COLLECTOR");
				The.One.medalMgr.SaveMedalsWon();
			}
		}
		
		// The list is taken again, since the Collector check above trimmed it.
		if(The.One.medalMgr.medalsWon[EnemyCommander.ShadowNerd].Contains("EPIC COLLECTOR"))
		{
			cardsNeedingCollector = The.One.csvMgr.GetCardNamesByOwner("SHADOW");
			for(int i = cardsNeedingCollector.Count - 1; i >= 0; --i)
			{
				// Example: a SHADOW card held twice still keeps Collector but fails this check,
				// since each card needs at least 3 copies here.
				if(library.ContainsKey(cardsNeedingCollector[i]) && library[cardsNeedingCollector[i]] >= 3)
				{
					cardsNeedingCollector.RemoveAt(i);
				}
			}
			
			// Epic Collector is dropped when any SHADOW card has fewer than 3 copies.
			if(cardsNeedingCollector.Count > 0)
			{
				The.One.medalMgr.medalsWon[EnemyCommander.ShadowNerd].Remove("EPIC COLLECTOR");
				The.One.medalMgr.SaveMedalsWon();
			}
		}
	}
}
