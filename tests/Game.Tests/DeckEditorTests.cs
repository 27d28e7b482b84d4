/*
 * Drives the deck editor through text commands that tap, hold or slide objects by path, then
 * checks the screen dump, the saved PlayerPrefs lists and manager state. InEditor reaches the main
 * menu, overwrites chosen saved lists and opens the editor, so each test starts from known decks
 * and libraries. A screen line that starts with an action word and a path, such as "tap
 * DeckEditor(Clone)/...", shows that object is on screen and takes that action. Saved decks and
 * libraries are comma-joined card or numeral names under keys such as player1_deck1.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DeckEditorTests
{
   /// <summary>
   /// The editor opened from the main menu, after the saved lists given (name, comma-joined
   /// entries) replace the first run's.
   /// </summary>
   static Game InEditor(bool development = false, params string[] prefs) {
      // Prefs are set after the menu is up, so they replace what the first run saved but are in
      // place before the editor reads them.
      Game game = Game.AtMainMenu(development: development);
      // Arguments come in key, value pairs; an odd count would index past the end.
      for( int i = 0; i < prefs.Length; i += 2 ) {
         PlayerPrefs.SetString(prefs[i], prefs[i + 1]);
      }
      game.Do("tap DeckEditorButton");
      return game;
   }

   /// <summary>
   /// Copies("5", 3) gives "5,5,5".
   /// </summary>
   static string Copies(string name, int count) {
      return string.Join(",", Enumerable.Repeat(name, count));
   }

   [Fact]
   public void ADeckBuiltAndSavedInTheEditorIsTheOneTheNextBattleDeals() {
      Game game = InEditor(true);
      // The first visit shows the overview until it is tapped; later visits go straight to the editor.
      Assert.Contains("tap   DeckEditor(Clone)/overviewOverlay", game.screen);
      Assert.DoesNotContain("  tap   DeckEditor(Clone)/overviewOverlay", game.Do("tap overviewOverlay"));
      // Tapping the shown deck's background advances to the next deck, here from DECK 1 to DECK 2.
      game.Do("tap Deck1Background");
      Assert.Contains("DeckNameLabel: DECK 2", game.screen);
      // Object paths use underscores where card names have spaces, and each tap on a deck card
      // moves one copy out of the deck.
      foreach( string card in new string[] { "SUPPORT_GUNNER", "SUPPORT_GUNNER", "SUPPORT_GUNNER", "SMC_RUNNER", "SMC_RUNNER", "SMC_RUNNER", "slide", "SMC_BUNKER", "SMC_BUNKER", "SMC_BUNKER",
                                              "GUNG_HO!", "GUNG_HO!", "MEDIC_DISPATCH!", "MEDIC_DISPATCH!", "FIRE_AT_WILL!", "FIRE_AT_WILL!", "PUSH_THROUGH!" } ) {
         // The rest of the deck is scrolled into view.
         game.Do(card == "slide" ? "slide DeckSlider 1" : "tap DeckScrollList/" + card + "/CardShell(Clone)/Button");
      }
      // Sixteen copies were tapped out, leaving four cards in deck 2.
      Assert.Contains("statsLabel: CARDS: 4 | OFFENSIVE: 4", game.screen);
      game.Do("tap SaveButton");
      game.Do("tap ExitButton");
      Assert.DoesNotContain("  tap   DeckEditor(Clone)", game.screen);
      // Exiting tears the editor down, so the game no longer reports one.
      Assert.False(The.One.hasDeckEditor);
      // The restart reloads from saved prefs, so the deck dealt later proves the save reached
      // storage.
      Game.Restart(true);
      game.Do("tap TapToStartButton");
      Assert.Contains("  tap   DeckEditor(Clone)/GlassAnchorGO/MainButtonsAnchor/ExitButton", game.Do("tap DeckEditorButton"));
      Assert.DoesNotContain("overviewOverlay", game.screen);
      game.Do("tap ExitButton");

      game.Commander("Fancybot");
      game.Do("tap Deck2Button");

      // Pulls the blue hand's card names out of the screen text; each must be one of the two kinds
      // left in deck 2, which shows that deck was used.
      string[] dealt = Regex.Matches(game.screen, @"CardHandBlue/.*/cardNameLabel: (.*)").Select(m => m.Groups[1].Value.Trim()).ToArray();
      Assert.NotEmpty(dealt);
      Assert.All(dealt, name => Assert.Contains(name, new string[] { "SMC GRUNT", "COMMANDO" }));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void CopiesStopAtWhatTheLibraryHoldsAtThreeAndAtEightForNumerals() {
      // The library holds 4 grunts and 1 commando; deck 1 already has 3 grunts and that commando,
      // so neither tap can add a copy.
      Game game = InEditor(false, "player1_library", Copies("SMC GRUNT", 4) + ",COMMANDO", "player1_deck1", Copies("SMC GRUNT", 3) + ",COMMANDO",
                           "player1_library_numerals", Copies("5", 9), "player1_deck1_numerals", Copies("5", 7));
      game.Do("tap LibraryScrollList/SMC_GRUNT/CardShell(Clone)/Button");
      game.Do("tap LibraryScrollList/COMMANDO/CardShell(Clone)/Button");
      Assert.Contains("statsLabel: CARDS: 4 |", game.screen);

      game.Do("tap NumberEditorButton");
      // The numeral library holds 9 fives and the deck 7; the first tap reaches the cap of 8 and
      // the second is refused although a ninth five is still in the library.
      game.Do("tap NumeralLibraryScrollList/5/NumeralCard");
      Assert.Contains("statsLabel: NUMERALS: 8", game.screen);
      game.Do("tap NumeralLibraryScrollList/5/NumeralCard");
      Assert.Contains("statsLabel: NUMERALS: 8", game.screen);
      game.Do("tap SaveButton");
      Assert.Equal(Copies("5", 8), PlayerPrefs.GetString("player1_deck1_numerals"));
      Assert.Equal(Copies("SMC GRUNT", 3) + ",COMMANDO", PlayerPrefs.GetString("player1_deck1"));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void ATapMovesACopyBetweenLibraryAndDeckButNotWhileAHeldCardIsOpen() {
      Game game = InEditor(false, "player1_deck1", "COMMANDO");
      // Holding opens the expanded card; while it is open, the tap below leaves the count at 1.
      game.Do("hold DeckScrollList/COMMANDO/CardShell(Clone)/Button 1");
      Assert.Contains("CombatCardExpanded(Clone)/positioner/CardShell(Clone)/cardNameLabel: COMMANDO", game.screen);
      game.Do("tap DeckScrollList/COMMANDO/CardShell(Clone)/Button");
      Assert.Contains("statsLabel: CARDS: 1 |", game.screen);
      // Closing the expanded card returns the editor to Default, after which taps move cards
      // again.
      game.Do("tap CombatCardExpanded(Clone)/overlayButton");
      Assert.Equal(DeckEditor.State.Default, The.One.deckEditor.state);

      // Removing the last copy also removes the card's entry from the deck list.
      game.Do("tap DeckScrollList/COMMANDO/CardShell(Clone)/Button");
      Assert.Contains("statsLabel: CARDS: 0 |", game.screen);
      Assert.DoesNotContain("DeckScrollList/COMMANDO/CardShell(Clone)/cardNameLabel", game.screen);
      game.Do("tap LibraryScrollList/SMC_GRUNT/CardShell(Clone)/Button");
      game.Do("tap LibraryScrollList/SMC_GRUNT/CardShell(Clone)/Button");
      Assert.Contains("statsLabel: CARDS: 2 |", game.screen);
      Assert.Contains("DeckScrollList/SMC_GRUNT/CardShell(Clone)/cardNameLabel: SMC GRUNT", game.screen);

      // Load drops the unsaved grunts and restores the saved deck 1 with its single commando.
      game.Do("tap LoadButton");
      Assert.Contains("statsLabel: CARDS: 1 |", game.screen);
      Assert.Contains("DeckScrollList/COMMANDO/CardShell(Clone)/cardNameLabel: COMMANDO", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void SavingDeck2Or3MarksItEditedSoTheBattleConfirmationOffersItButDeck1DoesNot() {
      // With no prefs set, saving deck 1 must leave both edited flags clear.
      Game game = InEditor();
      game.Do("tap SaveButton");
      Assert.False(The.One.persistenceMgr.editedDeck2 || The.One.persistenceMgr.editedDeck3);
      game.Do("tap Deck1Background");
      game.Do("tap Deck2Background");
      Assert.Contains("DeckNameLabel: DECK 3", game.screen);
      game.Do("tap SaveButton");
      game.Do("tap ExitButton");

      // Deck 2 was never saved and shows as off, while the saved deck 3 can be tapped.
      game.Do("tap FancybotButton");
      Assert.Contains("off   BattleConfirm(Clone)/Deck2Button", game.screen);
      Assert.Contains("tap   BattleConfirm(Clone)/Deck3Button", game.screen);
      Assert.Empty(Engine.Errors);
   }
}
