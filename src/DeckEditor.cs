using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The deck editor: the player's library in the top band and one of the three decks in the bottom
/// band. A short tap on a library card puts a copy into the deck, on a deck card takes one out; the
/// number editor does the same with numerals. Save writes the chosen deck, Load reads it back and
/// Exit returns to the main menu.
/// </summary>
public class DeckEditor : MonoBehaviour
{
   public enum State
   {
      Default,
      CardDetail
   }

   public enum Sort
   {
      Duty,
      Type,
      Abc,
      Cost
   }

   const int maxCopies = 3;
   const int maxNumeralCopies = 8;
   const float numeralSpacing = 40f;

   public DeckEditorLayout layout;
   public SpriteText statsLabel;

   public State state { get; set; }

   int deckNumber;
   bool numberEditor;
   Sort sort;
   Dictionary<string, int> _library;
   Dictionary<string, int> _libraryNumerals;
   Dictionary<string, int> _deck;
   Dictionary<string, int> _deckNumerals;
   Dictionary<UIScrollList, List<GameObject>> _items = new Dictionary<UIScrollList, List<GameObject>>();

   public void Show() {
      DeckEditorLayout l = layout;
      Util.CenterOnScreen(gameObject);
      // Only one label set shows: the mini one on a squished screen. InitLayout measures the one
      // that is active.
      SpriteText[] full = { l.SortButtonLabel, l.DutySortLabel, l.TypeSortLabel, l.AbcSortLabel, l.CostSortLabel, l.DeckNameLabel, l.DeckNameLabelShadow };
      SpriteText[] mini = { l.SortButtonLabelMini, l.DutySortLabelMini, l.TypeSortLabelMini, l.AbcSortLabelMini, l.CostSortLabelMini, l.DeckNameLabelMini, l.DeckNameLabelShadowMini };
      for( int i = 0; i < full.Length; i++ ) {
         full[i].gameObject.SetActive(!The.One.mainCamera.isSquished);
         mini[i].gameObject.SetActive(The.One.mainCamera.isSquished);
      }
      l.InitLayout();
      l.NumeralLibraryScrollList.transform.position = l.LibraryScrollList.transform.position;
      l.NumeralDeckScrollList.transform.position = l.DeckScrollList.transform.position;
      l.LibrarySlider.SetInputDelegate(Scrolled);
      l.DeckSlider.SetInputDelegate(Scrolled);
      state = State.Default;
      sort = Sort.Duty;
      ColourSortLabels();
      SetNumberEditor(false);
      ShowDeck(1);
      // Until the overview has been seen, it shows over the editor.
      l.overviewOverlay.gameObject.SetActive(The.One.persistenceMgr.deckEditorOverviewStep > 0);
   }

   /// <summary>
   /// A tap closes the overview for good: later visits go straight to the editor.
   /// </summary>
   public void OverviewTapped() {
      layout.overviewOverlay.gameObject.SetActive(false);
      The.One.persistenceMgr.deckEditorOverviewStep = 0;
      The.One.persistenceMgr.SavePrefs();
   }

   /// <summary>
   /// The detail opened by holding a card closes with a tap on it; editing resumes then.
   /// </summary>
   public void Update() {
      if( state == State.CardDetail && !The.One.expandedCard.isVisible ) {
         state = State.Default;
      }
   }

   public void CombatCardDeckEditorTapEventHandler(CombatCard combatCard) {
      if( state == State.Default ) {
         bool fromLibrary = combatCard.transform.parent.parent == layout.LibraryScrollList.transform;
         Move(combatCard.card.cardName, fromLibrary, _library, _deck, maxCopies);
      }
   }

   /// <summary>
   /// Adds a copy to the deck (while it holds fewer than the library and the limit) or takes one
   /// out; anything else is refused.
   /// </summary>
   void Move(string name, bool add, Dictionary<string, int> library, Dictionary<string, int> deck, int limit) {
      int inDeck = deck.ContainsKey(name) ? deck[name] : 0;
      int held = library.ContainsKey(name) ? library[name] : 0;
      if( add ? inDeck >= Mathf.Min(held, limit) : inDeck <= 0 ) {
         The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
         return;
      }
      deck[name] = inDeck + (add ? 1 : -1);
      if( deck[name] == 0 ) {
         deck.Remove(name);
      }
      The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardTransfer);
      Refresh();
   }

   /// <summary>
   /// Each deck background stands for its deck; a tap on it moves on to the next deck as saved.
   /// </summary>
   public void DeckBackgroundTapped() {
      ShowDeck(deckNumber % 3 + 1);
   }

   void ShowDeck(int number) {
      deckNumber = number;
      layout.Deck1Background.gameObject.SetActive(number == 1);
      layout.Deck2Background.gameObject.SetActive(number == 2);
      layout.Deck3Background.gameObject.SetActive(number == 3);
      foreach( SpriteText label in new SpriteText[] { layout.DeckNameLabel, layout.DeckNameLabelMini, layout.DeckNameLabelShadow, layout.DeckNameLabelShadowMini } ) {
         label.Text = "DECK " + number;
      }
      LoadTapped();
   }

   public void NumberEditorTapped() {
      SetNumberEditor(true);
   }

   public void BackToDeckEditorTapped() {
      SetNumberEditor(false);
   }

   void SetNumberEditor(bool on) {
      numberEditor = on;
      layout.LibraryScrollList.gameObject.SetActive(!on);
      layout.DeckScrollList.gameObject.SetActive(!on);
      layout.NumeralLibraryScrollList.gameObject.SetActive(on);
      layout.NumeralDeckScrollList.gameObject.SetActive(on);
      layout.HelpLabel.gameObject.SetActive(!on);
      layout.NumberEditorHelpLabel.gameObject.SetActive(on);
      layout.lockedNumbersSprite.gameObject.SetActive(on);
      layout.NumberEditorButton.gameObject.SetActive(!on);
      layout.BackToDeckEditorButton.gameObject.SetActive(on);
      if( _deck != null ) {
         Refresh();
      }
   }

   public void SortTapped() {
      sort = (Sort)(((int)sort + 1) % 4);
      ColourSortLabels();
      Refresh();
   }

   void ColourSortLabels() {
      DeckEditorLayout l = layout;
      SpriteText[] labels = { l.DutySortLabel, l.DutySortLabelMini, l.TypeSortLabel, l.TypeSortLabelMini, l.AbcSortLabel, l.AbcSortLabelMini, l.CostSortLabel, l.CostSortLabelMini };
      for( int i = 0; i < labels.Length; i++ ) {
         labels[i].color = i / 2 == (int)sort ? Color.white : Color.gray;
      }
   }

   public void SaveTapped() {
      string deckName = "player1_deck" + deckNumber;
      The.One.deckMgr.SaveDeck(Expand(_deck), deckName, maxCopies);
      The.One.deckMgr.SaveDeck(Expand(_deckNumerals), deckName + "_numerals", maxNumeralCopies);
      if( deckNumber > 1 ) {
         if( deckNumber == 2 ) {
            The.One.persistenceMgr.editedDeck2 = true;
         } else {
            The.One.persistenceMgr.editedDeck3 = true;
         }
         The.One.persistenceMgr.SavePrefs();
      }
      The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.OK);
   }

   /// <summary>
   /// Reads the library and the chosen deck as saved, dropping unsaved changes.
   /// </summary>
   public void LoadTapped() {
      string deckName = "player1_deck" + deckNumber;
      The.One.deckMgr.LoadLibrary();
      _library = The.One.deckMgr.libraryDict;
      _libraryNumerals = The.One.deckMgr.libraryNumeralDict;
      _deck = The.One.deckMgr.LoadDeckAsDict(deckName);
      _deckNumerals = The.One.deckMgr.LoadDeckAsDict(deckName + "_numerals");
      Refresh();
   }

   public void ExitTapped() {
      foreach( GameObject go in _items.Values.SelectMany(items => items) ) {
         Recycle(go);
      }
      The.One.mainMenu.Show();
      The.One.UnloadDeckEditor();
   }

   static List<string> Expand(Dictionary<string, int> counts) {
      return counts.SelectMany(kv => Enumerable.Repeat(kv.Key, kv.Value)).ToList();
   }

   /// <summary>
   /// Brings the lists of the mode shown (cards or numerals) and the stats up to date; the other
   /// mode's lists are emptied.
   /// </summary>
   void Refresh() {
      Fill(layout.LibraryScrollList, numberEditor ? null : _library, true);
      Fill(layout.DeckScrollList, numberEditor ? null : _deck, false);
      Fill(layout.NumeralLibraryScrollList, numberEditor ? _libraryNumerals : null, true);
      Fill(layout.NumeralDeckScrollList, numberEditor ? _deckNumerals : null, false);
      if( numberEditor ) {
         statsLabel.Text = "NUMERALS: " + _deckNumerals.Values.Sum();
      } else {
         statsLabel.Text = "CARDS: " + _deck.Values.Sum();
         foreach( CardRole role in new CardRole[] { CardRole.Offensive, CardRole.Push, CardRole.Structure, CardRole.Tactic } ) {
            statsLabel.Text += "\n" + role.ToString().ToUpper() + ": " + _deck.Where(kv => The.One.csvMgr.GetCard(kv.Key).role == role).Sum(kv => kv.Value);
         }
      }
      Place();
   }

   /// <summary>
   /// One item per card or numeral in counts, in the chosen order, its stack showing the copies:
   /// an item is kept while its card is listed, made when the card comes in and recycled when it
   /// goes (all of them when counts is null).
   /// </summary>
   void Fill(UIScrollList list, Dictionary<string, int> counts, bool library) {
      List<GameObject> old = _items.ContainsKey(list) ? _items[list] : new List<GameObject>();
      List<GameObject> now = new List<GameObject>();
      foreach( string name in counts == null ? new string[0] : Sorted(counts.Keys) ) {
         GameObject go = old.Find(o => o.name == name.Replace(' ', '_'));
         if( go == null ) {
            go = Item(list, name, library);
         }
         old.Remove(go);
         if( numberEditor ) {
            go.GetComponent<NumeralCardListItem>().HowMany(counts[name]);
         } else {
            go.GetComponent<CombatCardListItem>().HowMany(counts[name]);
         }
         now.Add(go);
      }
      foreach( GameObject go in old ) {
         Recycle(go);
      }
      _items[list] = now;
   }

   /// <summary>
   /// A pooled item named after its card or numeral (spaces as '_'). A numeral's is a copy of the
   /// numeral card template, whose tap moves it like a card's.
   /// </summary>
   GameObject Item(UIScrollList list, string name, bool library) {
      GameObject go = (numberEditor ? The.One.cardListItemMiniPool : The.One.cardListItemPool).Pop();
      go.SetActive(true);
      go.name = name.Replace(' ', '_');
      go.transform.parent = list.transform;
      if( numberEditor ) {
         Transform numeral = go.transform.Find("NumeralCard");
         if( numeral == null ) {
            numeral = (Instantiate(layout.numeralCardTemplateGO) as GameObject).transform;
            numeral.gameObject.name = "NumeralCard";
            numeral.parent = go.transform;
         }
         numeral.localPosition = Vector3.zero;
         UIButton button = numeral.GetComponent<UIButton>();
         button.Text = name;
         button.SetInputDelegate((ref POINTER_INFO ptr) => {
            if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && state == State.Default ) {
               Move(name, library, _libraryNumerals, _deckNumerals, maxNumeralCopies);
            }
         });
      } else {
         CombatCardListItem item = go.GetComponent<CombatCardListItem>();
         item.cardName = name;
         item.containerGO = go;
         item.container = go.GetComponent<UIListItemContainer>();
         item.SetRole(The.One.csvMgr.GetCard(name).role);
      }
      return go;
   }

   IEnumerable<string> Sorted(IEnumerable<string> names) {
      if( numberEditor ) {
         return names.OrderBy(n => { int i; int.TryParse(n, out i); return i; });
      }
      Func<Card, int> key = c => sort == Sort.Duty ? (int)c.role : sort == Sort.Type ? (int)c.troopType : sort == Sort.Cost ? c.cost : 0;
      return names.OrderBy(n => key(The.One.csvMgr.GetCard(n))).ThenBy(n => n, StringComparer.Ordinal);
   }

   /// <summary>
   /// The items go side by side; each band's slider scrolls its list across when it is wider than
   /// the band.
   /// </summary>
   void Place() {
      float spacing = numberEditor ? numeralSpacing : The.One.mainCamera.cardWidth + 8f;
      // A card hangs from its top-left corner, so it is moved up and left to sit centred.
      Vector3 corner = numberEditor ? Vector3.zero : new Vector3(-The.One.mainCamera.cardWidth / 2f, Mathf.Ceil(layout.LibraryScrollList.viewableArea.y / 2f), -1f);
      Place(_items[numberEditor ? layout.NumeralLibraryScrollList : layout.LibraryScrollList], layout.LibrarySlider, spacing, corner);
      Place(_items[numberEditor ? layout.NumeralDeckScrollList : layout.DeckScrollList], layout.DeckSlider, spacing, corner);
   }

   void Place(List<GameObject> items, UISlider slider, float spacing, Vector3 corner) {
      float view = layout.LibraryScrollList.viewableArea.x;
      float left = -view / 2f + spacing / 2f - slider.Value * Mathf.Max(0f, items.Count * spacing - view);
      for( int i = 0; i < items.Count; i++ ) {
         items[i].transform.localPosition = corner + new Vector3(Mathf.Round(left + i * spacing), 0f, 0f);
      }
   }

   void Scrolled(ref POINTER_INFO ptr) {
      Place();
   }

   /// <summary>
   /// The item goes back to its pool, inactive so that it stays idle there.
   /// </summary>
   void Recycle(GameObject go) {
      CombatCardListItem item = go.GetComponent<CombatCardListItem>();
      if( item != null ) {
         item.Hide();
      }
      go.SetActive(false);
      (item != null ? The.One.cardListItemPool : The.One.cardListItemMiniPool).Add(go);
   }
}
