/*
 * Builds the game's prefabs in code and registers a builder for each under a resource path.
 * Register runs once and hands Resources a path and a function, so nothing is built until that
 * function is called. Each builder makes a root with Make and hangs under it the children that
 * code reads or that two fields must share, using Make, Button, Label and the other helpers, and
 * stores them in its components' fields. Most builders end with Filled, whose Fill walks the
 * finished tree by reflection and gives each still-null public field of the game's own scripts an
 * empty value, a matching object of the tree or a new child. PoolPaths pairs each pool field of
 * The with its prefab name and size.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The game's prefabs, each registered under the path the code loads it from and built as a tree
/// in its plainest working form: the components the code takes from it, the values that differ per
/// instance and the objects two fields must share. Fill gives every other reference what the
/// inspector would have held. Art is a blank placeholder.
/// </summary>
public static class Prefabs
{
   /// <summary>
   /// Set by the first Register call; later calls see it and return at once, so the paths are not
   /// registered again.
   /// </summary>
   static bool _registered;

   public static void Register() {
      if( _registered ) {
         return;
      }
      _registered = true;

      // Each panel is passed as a method group, so the panel is built only when its path is asked
      // for, not here.
      Resources.Register("Prefabs/Panels/Title", TitlePanel);
      Resources.Register("Prefabs/Panels/MainMenu", MainMenuPanel);
      Resources.Register("Prefabs/Panels/BattleConfirm", BattleConfirmPanel);
      Resources.Register("Prefabs/Panels/VS", VSPanel);
      Resources.Register("Prefabs/Panels/Battle", BattlePanel);
      Resources.Register("Prefabs/Panels/OptionsMenu", OptionsMenuPanel);
      Resources.Register("Prefabs/Panels/DeckEditor", DeckEditorPanel);
      Resources.Register("Prefabs/Panels/Story", StoryPanel);
      Resources.Register("Prefabs/Panels/Store", StorePanel);
      Resources.Register("Prefabs/Panels/Credits", CreditsPanel);
      Resources.Register("Prefabs/Panels/Debrief", DebriefPanel);
      // The expanded card is built with no children of its own; Fill supplies each of its
      // references.
      Resources.Register("Prefabs/CombatCardExpanded", () => Filled(Make<CombatCardExpanded>("CombatCardExpanded")));
      Resources.Register("Prefabs/Overlay", OverlayPrefab);
      Resources.Register("Prefabs/TapToContinue", TapToContinuePrefab);
      Resources.Register("Prefabs/VICTORY", () => Sprite("VICTORY", true).gameObject);
      // The enemy's card shell, popped from combatCardYellowPool by CardHandYellow when it deals,
      // restores or inserts a trap card.
      Resources.Register("Prefabs/CardShellYellow", () => Filled(Make<CombatCardYellow>("CardShellYellow")));

      // Four colours times eleven glyphs gives 44 paths, such as Prefabs/Fonts/Numbers/Red/neg,
      // each a bare 7 by 11 sprite named after its glyph.
      foreach( string colour in new string[] { "Red", "Green", "Purple", "Cyan" } ) {
         foreach( string digit in new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "neg" } ) {
            // The glyph is copied into a local declared in the loop body, so each lambda captures
            // its own value whatever the language rules for foreach variables.
            string name = digit;
            Resources.Register("Prefabs/Fonts/Numbers/" + colour + "/" + digit, () => {
               PackedSprite sprite = Make<PackedSprite>(name);
               sprite.width = 7;
               sprite.height = 11;
               return sprite.gameObject;
            });
         }
      }

      // The pools' prefabs, under the prefabPath each pool is given in the scene (PoolPaths).
      Resources.Register("Prefabs/TroopSprite", TroopSpritePrefab);
      // The combat card shell that combatCardPool fills with 20 copies.
      Resources.Register("Prefabs/CardShell", CardShellPrefab);
      Resources.Register("Prefabs/BombEffect", () => Sprite("BombEffect", true).gameObject);
      // A bare object whose components are added directly; it is not passed to Filled, so its
      // fields stay as AddComponent left them.
      Resources.Register("Prefabs/CardSkull", () => {
         GameObject go = Make("CardSkull");
         go.AddComponent<FixedSpriteLayer>();
         go.AddComponent<Renderer>();
         return go;
      });
      // The button and the ability text are set by hand before Filled, and Fill only writes fields
      // that are still null, so it keeps them.
      Resources.Register("Prefabs/CardAbility", () => {
         CombatCardAbility ability = Make<CombatCardAbility>("CardAbility");
         ability.button = Make<UIButton>("Button", ability.gameObject);
         ability.abilityText = Make<SpriteText>("abilityText", ability.gameObject);
         ability.abilityText.gameObject.AddComponent<FixedSpriteLayer>();
         return Filled(ability);
      });
      Resources.Register("Prefabs/CardCatalogListItem", () => Filled(Make<CardCatalogListItem>("CardCatalogListItem")));
      Resources.Register("Prefabs/CardHologram", () => Sprite("CardHologram", false).gameObject);
      // DeckEditor.Item reads the container with GetComponent on the item's own object, so the
      // container goes on the root and not on a child.
      Resources.Register("Prefabs/CardListItem", () => {
         CombatCardListItem item = Make<CombatCardListItem>("CardListItem");
         item.gameObject.AddComponent<UIListItemContainer>();
         return Filled(item);
      });
      // The numeral list item starts with no NumeralCard child; DeckEditor.Item copies the
      // template in on first use and finds it again when the item is reused from the pool.
      Resources.Register("Prefabs/CardListItemMini", () => Filled(Make<NumeralCardListItem>("CardListItemMini")));
      Resources.Register("Prefabs/LevelSelectBorder", () => Sprite("LevelSelectBorder", false).gameObject);
      Resources.Register("Prefabs/Medal", () => Sprite("Medal", false).gameObject);
      // The tube and its sprite share one object, and neither is filled.
      Resources.Register("Prefabs/TubeSeal", () => {
         Tube tube = Make<Tube>("TubeSeal");
         tube.gameObject.AddComponent<PackedSprite>();
         return tube.gameObject;
      });
      Resources.Register("Prefabs/TutorialArrowAngled", () => Sprite("TutorialArrowAngled", true).gameObject);
      Resources.Register("Prefabs/TutorialArrowStraight", () => Sprite("TutorialArrowStraight", true).gameObject);

      // A blank portrait for each card of the cards table, under the name the cards load it by.
      foreach( CsvCard card in CsvReaderX.GetCsvItemArray(typeof(CsvCard), "cards") ) {
         // A tactic (role "T") goes under Tactics/ with every "!" and "'" removed; a card named
         // A'B! would use Tactics/AB. Any other card uses its name as it stands.
         string portrait = card.role == "T" ? "Tactics/" + card.name.Replace("!", string.Empty).Replace("'", string.Empty) : card.name;
         // Every portrait is the same blank sprite named Portrait.
         Resources.Register("Prefabs/CardPortraits/" + portrait, () => Sprite("Portrait", false).gameObject);
      }
   }

   /// <summary>
   /// Each pool of The (by field name) with the prefab path and size its Pooler is given.
   /// </summary>
   public static readonly string[,] PoolPaths = {
      { "bombEffectPool", "BombEffect", "40" },
      { "cardAbilityPool", "CardAbility", "10" },
      { "cardHologramPool", "CardHologram", "6" },
      { "cardListItemPool", "CardListItem", "30" },
      { "cardListItemMiniPool", "CardListItemMini", "30" },
      { "cardSkullPool", "CardSkull", "10" },
      { "combatCardPool", "CardShell", "20" },
      { "combatCardYellowPool", "CardShellYellow", "10" },
      { "levelSelectBorderPool", "LevelSelectBorder", "10" },
      { "medalPool", "Medal", "19" },
      { "troopPool", "TroopSprite", "30" },
      { "tubeSealPool", "TubeSeal", "6" },
      { "cardCatalogListItemPool", "CardCatalogListItem", "30" },
      { "tutorialArrowAngledPool", "TutorialArrowAngled", "3" },
      { "tutorialArrowStraightPool", "TutorialArrowStraight", "3" },
   };

   // ---------------------------------------------------------------------------------------------
   // Panels
   // ---------------------------------------------------------------------------------------------

   static GameObject TitlePanel() {
      // Title panel: the falling numbers' button template, the tap-to-start overlay and its label;
      // Fill gives the rest.
      Title title = Make<Title>("Title");
      GameObject go = title.gameObject;
      GameObject numbers = Make("FallingNumbers", go);
      // The field holds the template's object rather than its button, so the Renderer is added
      // through that object.
      title.numberButtonTemplate = Make<BTButton>("Number", numbers).gameObject;
      title.numberButtonTemplate.AddComponent<Renderer>();
      title.overlayButton = Make<UIButton>("TapToStartButton", go);
      // Label returns the SpriteText, and the field keeps the object that carries it.
      title.tapGO = Label("tapGO", go, "TAP TO START").gameObject;
      // Filled comes last, after every field the builder sets, since Fill leaves set fields alone
      // and resolves only the null ones.
      return Filled(title);
   }

   /// <summary>
   /// Main menu: the menu buttons, the star map with one object per commander and the ShadowNerd
   /// promo; each Button is wired to a method of MainMenu by name.
   /// </summary>
   static GameObject MainMenuPanel() {
      MainMenu menu = Make<MainMenu>("MainMenu");
      GameObject go = menu.gameObject;

      menu.buttonsBackgroundButton = Make<BTButton>("MenuButtons", go);
      GameObject buttons = menu.buttonsBackgroundButton.gameObject;
      menu.deckEditorButton = Button("DeckEditorButton", buttons, menu, "DeckEditorTapped");
      menu.storeButton = Button("StoreButton", buttons, menu, "StoreTapped");
      menu.optionsButton = Button("OptionsButton", buttons, menu, "OptionsTapped");

      // The star map: one object per commander on the draggable panel; the campaign's planets,
      // Fancybot to HateBit, are the route's destinations.
      StarMap map = menu.starMap = Make<StarMap>("starMap", go);
      map.starMapPanel = Make<UIInteractivePanel>("starMapPanel", map.gameObject);
      // The star map panel can be dragged from x -470 to 140 and from y -100 to 100.
      map.starMapPanel.dragBoundaryMin = new Vector3(-470, -100, 0);
      map.starMapPanel.dragBoundaryMax = new Vector3(140, 100, 0);
      map.whitePixelTemplate = Make("whitePixel", map.starMapPanel.gameObject);
      // An empty suffix names the eleven objects None to ShadowNerd, so commanderGOs[i] belongs to
      // commander i.
      map.commanderGOs = PerCommander(map.starMapPanel.gameObject, "");
      // One x, y pair per commander number: for instance row 4, CplKrak, puts that star at (100,
      // -90).
      float[,] places = { { 0, 0 }, { -140, -100 }, { -60, -80 }, { 20, -20 }, { 100, -90 }, { 170, 30 }, { 240, -40 }, { 310, 60 }, { 380, 0 }, { 450, 100 }, { 300, -100 } };
      // Sized 11 so they index by EnemyCommander value; the loop below fills the discovered and
      // undiscovered entries only for 2 to 9.
      menu.discoveredCommanderGOs = new GameObject[11];
      menu.undiscoveredCommanderGOs = new GameObject[11];
      menu.lockBoxPositions = new Vector3[11];
      // The bound 10 is inclusive, so all eleven stars are placed, and each lock box sits at (0,
      // 20, 0).
      for( int i = 0; i <= 10; i++ ) {
         map.commanderGOs[i].transform.localPosition = new Vector3(places[i, 0], places[i, 1], 0);
         menu.lockBoxPositions[i] = new Vector3(0, 20, 0);
      }
      // Eight destinations: index i - 2 holds commander i, so Fancybot (2) is destination 0 and
      // HateBit (9) is destination 7.
      map.destinations = new GameObject[8];
      for( int i = 2; i <= 9; i++ ) {
         // The enum name builds both object names and method names: for i = 3 this gives
         // StardogButton calling StardogTapped, and StardogLocked.
         string name = ((EnemyCommander)i).ToString();
         map.destinations[i - 2] = map.commanderGOs[i];
         menu.discoveredCommanderGOs[i] = Button(name + "Button", map.commanderGOs[i], menu, name + "Tapped").gameObject;
         // A collider, so that a tap on the panel that StarMap.OnInput forwards by raycast finds the button.
         menu.discoveredCommanderGOs[i].AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
         menu.undiscoveredCommanderGOs[i] = Make(name + "Locked", map.commanderGOs[i]);
      }
      // ShadowNerd is outside the loop: its star carries two buttons of its own, one for the promo
      // and one for the battle.
      GameObject shadowNerd = map.commanderGOs[(int)EnemyCommander.ShadowNerd];
      menu.shadowNerdButtonPromo = Button("ShadowNerdPromoButton", shadowNerd, menu, "ShadowNerdPromoTapped");
      menu.shadowNerdButton = Button("ShadowNerdButton", shadowNerd, menu, "ShadowNerdTapped");

      // The promo panel hangs off the menu root, not the star map, so it does not move when the
      // map is dragged.
      GameObject promo = menu.shadowNerdPromoPanelGO = Make("ShadowNerdPromo", go);
      menu.shadowNerdPromoOverlayButton = Button("PromoOverlay", promo, menu, "ShadowNerdPromoCancelTapped");
      // The store and cancel buttons are not kept in fields; they are reached only through their
      // taps.
      Button("GoToStoreButton", promo, menu, "ShadowNerdPromoGoToStoreTapped");
      menu.shadowNerdKickstarterButton = Button("KickstarterButton", promo, menu, "ShadowNerdPromoKickstarterTapped");
      Button("CancelButton", promo, menu, "ShadowNerdPromoCancelTapped");
      return Filled(menu);
   }

   /// <summary>
   /// Battle confirm: three deck buttons, the retreat, medals and cards buttons, one enemy sprite
   /// per commander and two popups.
   /// </summary>
   static GameObject BattleConfirmPanel() {
      BattleConfirm confirm = Make<BattleConfirm>("BattleConfirm");
      GameObject go = confirm.gameObject;
      Button("Deck1Button", go, confirm, "Deck1Tapped");
      confirm.deck2Button = Button("Deck2Button", go, confirm, "Deck2Tapped");
      confirm.deck3Button = Button("Deck3Button", go, confirm, "Deck3Tapped");
      confirm.retreatButton = Button<BTButton>("RetreatButton", go, confirm, "RetreatTapped");
      confirm.medalsButton = Button<BTButton>("MedalsButton", go, confirm, "MedalsTapped");
      confirm.cardsButton = Button<BTButton>("CardsButton", go, confirm, "CardsTapped");
      confirm.enemySpriteGOs = PerCommander(go, "");
      // Nineteen medal icons, medalIcon0 to medalIcon18, the same count as the medal pool in
      // PoolPaths.
      confirm.medalIconSprites = Many<PackedSprite>(go, "medalIcon", 19);
      confirm.medalLegendPopupGO = Make("MedalLegendPopup", go);
      Button("CloseMedalsButton", confirm.medalLegendPopupGO, confirm, "CloseMedalsPopup");
      confirm.cardCollectionPopupGO = Make("CardCollectionPopup", go);
      // The cards popup's close button is also the popup's overlay field, so that one button both
      // covers the popup and closes it.
      confirm.cardCollectionOverlayButton = Button("CloseCardsButton", confirm.cardCollectionPopupGO, confirm, "CloseCardsPopup");
      return Filled(confirm);
   }

   /// <summary>
   /// VS panel: a blue and a yellow door, each with a Background template, and per-commander name
   /// and avatar sprites on the yellow door.
   /// </summary>
   static GameObject VSPanel() {
      VS vs = Make<VS>("VS");
      GameObject go = vs.gameObject;
      vs.blue = Make("BlueDoor", go);
      vs.yellow = Make("YellowDoor", go);
      vs.backgroundTemplateBlue = Make<BTButton>("Background", vs.blue);
      vs.backgroundTemplateYellow = Make<BTButton>("Background", vs.yellow);
      // Suffixes keep the two sprite sets apart: StardogName and StardogAvatar, for example.
      vs.yellowNameSprites = PerCommander<PackedSprite>(vs.yellow, "Name");
      vs.yellowAvatarSprites = PerCommander<PackedSprite>(vs.yellow, "Avatar");
      return Filled(vs);
   }

   /// <summary>
   /// Options menu: the normal, developer and cloud option groups, the confirm popups and the modal
   /// wait panel, all under one overlay button.
   /// </summary>
   static GameObject OptionsMenuPanel() {
      OptionsMenu o = Make<OptionsMenu>("OptionsMenu");
      GameObject go = o.gameObject;
      go.AddComponent<FixedSpriteLayer>();
      // Everything sits on the full-screen overlay, which Show centres and Hide moves off.
      o.overlayButton = Button("OptionsOverlay", go, o, "OverlayTapped");
      GameObject all = o.overlayButton.gameObject;

      // In the normal options, InBattle and OutOfBattle wrap the buttons for each situation, so
      // the menu can show one wrapper or the other.
      GameObject normal = o.NormalOptionsGO = Make("NormalOptions", all);
      o.TurboModeToggleBtn = Button<UIStateToggleBtn>("TurboModeToggle", normal, o, "TurboModeToggleTapped");
      o.TurboFlame = Make<PackedSprite>("TurboFlame", normal);
      o.MusicVolumeSlider = Make<UISlider>("MusicVolumeSlider", normal);
      o.SoundFXVolumeSlider = Make<UISlider>("SoundFXVolumeSlider", normal);
      o.DevOptionsButton = Button("DevOptionsButton", normal, o, "DevOptionsButtonTapped");
      GameObject battle = o.ButtonWrapperBattle = Make("InBattle", normal);
      o.RestartButton = Button("RestartButton", battle, o, "RestartButtonTapped");
      o.QuitButton = Button("QuitButton", battle, o, "QuitButtonTapped");
      o.FeedbackButtonBattle = Button("FeedbackButton", battle, o, "FeedbackButtonTapped");
      o.RateButtonBattle = Button("RateButton", battle, o, "RateButtonTapped");
      GameObject other = o.ButtonWrapperOther = Make("OutOfBattle", normal);
      Button("TutorialButton", other, o, "TutorialButtonTapped");
      o.CreditsButton = Button("CreditsButton", other, o, "ViewCreditsButtonTapped");
      o.ViewLogButton = Button("ViewLogButton", other, o, "ViewLogButtonTapped");
      o.FeedbackButtonOther = Button("FeedbackButton", other, o, "FeedbackButtonTapped");
      o.RateButtonOther = Button("RateButton", other, o, "RateButtonTapped");
      o.CloudOptionsButton = Button("CloudOptionsButton", other, o, "CloudSyncButtonTapped");

      // The developer toggles and the XP field are made with Make and given no method to call
      // here.
      GameObject dev = o.DevOptionsGO = Make("DevOptions", all);
      o.UnlockAllEnemiesToggleBtn = Make<UIStateToggleBtn>("UnlockAllEnemiesToggle", dev);
      o.PayAnyNumeralToggleBtn = Make<UIStateToggleBtn>("PayAnyNumeralToggle", dev);
      o.PacifistCommandersToggleBtn = Make<UIStateToggleBtn>("PacifistCommandersToggle", dev);
      o.XPTextField = Make<UITextField>("XPTextField", dev);
      Button("BackButton", dev, o, "BackToNormalOptionsButtonTapped");
      // The developer options have their own InBattle and OutOfBattle wrappers, with the same
      // names as the normal ones but under DevOptions.
      GameObject battleDev = o.ButtonWrapperBattleDev = Make("InBattle", dev);
      o.DrawAgainButton = Button("DrawAgainButton", battleDev, o, "DrawAgainTapped");
      Button("VictoryNowButton", battleDev, o, "VictoryNowButtonTapped");
      Button("SaveStateButton", battleDev, o, "SaveStateButtonTapped");
      GameObject otherDev = o.ButtonWrapperOtherDev = Make("OutOfBattle", dev);
      Button("FillLibraryButton", otherDev, o, "FillLibraryButtonTapped");
      Button("NukeLibraryButton", otherDev, o, "NukeLibraryButtonTapped");
      // The battlefield test button goes in the in-battle developer wrapper, not in the
      // out-of-battle one built just before it.
      Button("BattlefieldTestButton", battleDev, o, "BattlefieldTestButtonTapped");

      // The cloud dialog's overlay and its cancel button both call CloudSyncCancelPressed.
      GameObject cloud = o.CloudOptionsGO = Make("CloudOptions", all);
      o.cloudOptionsOverlayButton = Button("CloudOverlay", cloud, o, "CloudSyncCancelPressed");
      o.SaveToCloudButton = Button("SaveToCloudButton", cloud, o, "CloudSyncSavePressed");
      o.LoadFromCloudButton = Button("LoadFromCloudButton", cloud, o, "CloudSyncLoadPressed");
      Button("CancelButton", cloud, o, "CloudSyncCancelPressed");

      // The shared overlay behind the popups calls PopupCancelTapped, as each popup's cancel
      // button does.
      o.popupOverlayButton = Button("PopupOverlay", all, o, "PopupCancelTapped");
      // Popup returns the dialog and passes its okay and cancel buttons out, here straight into
      // the menu's fields.
      o.quitMenuGO = Popup(all, "QuitPopup", o, "QuitConfirmTapped", out o.PopupQuitOKButton, out o.PopupQuitCancelButton);
      o.restartMenuGO = Popup(all, "RestartPopup", o, "RestartConfirmTapped", out o.PopupRestartOKButton, out o.PopupRestartCancelButton);
      o.rateMenuGO = Popup(all, "RatePopup", o, "RateButtonTapped", out o.PopupRateOKButton, out o.PopupRateCancelButton);
      o.cloudSaveConfirmDialogGO = Popup(all, "CloudSavePopup", o, "CloudSyncSaveConfirmOkayPressed", out o.PopupSaveToCloudOkayButton, out o.PopupSaveToCloudCancelButton);
      o.cloudLoadConfirmDialogGO = Popup(all, "CloudLoadPopup", o, "CloudSyncLoadConfirmOkayPressed", out o.PopupLoadFromCloudOkayButton, out o.PopupLoadFromCloudCancelButton);
      // Locals catch the library dialogs' buttons, which the menu does not keep.
      UIButton okay, cancel;
      o.FillLibraryDialogGO = Popup(all, "FillLibraryPopup", o, "FillLibraryOkTapped", out okay, out cancel);
      o.NukeLibraryDialogGO = Popup(all, "NukeLibraryPopup", o, "NukeLibraryOkTapped", out okay, out cancel);
      // Only its own okay button moves this one off again, so it starts off the panel.
      o.SaveStateDialogGO = Make("SaveStatePopup", all);
      o.SaveStateDialogGO.transform.localPosition = new Vector3(0, -Screen.height, 0);
      // The label lives inside the save-state dialog, so it moves with it.
      o.SaveStateDialogLabel = Make<SpriteText>("SaveStateDialogLabel", o.SaveStateDialogGO);
      Button("OkayButton", o.SaveStateDialogGO, o, "SaveStateOkayTapped");

      // Both of the wait panel's buttons call HideModalWait; its overlay is made with Make and has
      // no method set here.
      GameObject wait = o.modalWaitPanelGO = Make("ModalWait", all);
      o.modalWaitOverlayButton = Make<UIButton>("WaitOverlay", wait);
      o.modalWaitLabel = Make<SpriteText>("modalWaitLabel", wait);
      o.spinner = Make<Spinner>("spinner", wait);
      o.modalWaitCancelButton = Button("CancelButton", wait, o, "HideModalWait");
      o.modalWaitOkayButton = Button("OkayButton", wait, o, "HideModalWait");
      return Filled(o);
   }

   /// <summary>
   /// Story panel: a full overlay whose tap calls StoryTapped.
   /// </summary>
   static GameObject StoryPanel() {
      Story story = Make<Story>("Story");
      story.overlayButton = Button("StoryOverlay", story.gameObject, story, "StoryTapped");
      return Filled(story);
   }

   /// <summary>
   /// Store panel: one buy button per SKU and a back button.
   /// </summary>
   static GameObject StorePanel() {
      StoreUnity store = Make<StoreUnity>("Store");
      GameObject go = store.gameObject;
      // A row per product, named after its SKU, with its buy button.
      store.buyButtons = new UIButton[StoreUnity.skus.Length];
      for( int i = 0; i < StoreUnity.skus.Length; i++ ) {
         store.buyButtons[i] = Make<UIButton>("BuyButton", Make(StoreUnity.skus[i], go));
      }
      Button("BackButton", go, store, "BackTapped");
      return Filled(store);
   }

   /// <summary>
   /// Credits panel: its overlay calls CreditsTapped, which sets the flag that ends the running
   /// part of the roll early.
   /// </summary>
   static GameObject CreditsPanel() {
      Credits credits = Make<Credits>("Credits");
      credits.overlayButton = Button("CreditsOverlay", credits.gameObject, credits, "CreditsTapped");
      return Filled(credits);
   }

   /// <summary>
   /// The deck editor: the parts InitLayout places relative to each other sit under their anchors
   /// (the library band, the deck band with a background per deck, the glass pane with the sort
   /// button, the stats and the main buttons); the numeral lists copy the NumeralCard button.
   /// </summary>
   static GameObject DeckEditorPanel() {
      DeckEditor editor = Make<DeckEditor>("DeckEditor");
      GameObject go = editor.gameObject;
      // The layout sits on the panel root, so DeckEditor.layout and the anchors it positions
      // belong to one object.
      DeckEditorLayout l = editor.layout = go.AddComponent<DeckEditorLayout>();
      l.LibraryAnchorGO = Make("LibraryAnchorGO", go);
      l.LibraryHeader = Make<BTButton>("LibraryHeader", l.LibraryAnchorGO);
      l.LibraryHeader.Text = "LIBRARY";
      // The header is 16 high, and each background below sits 16 down, just under its header.
      l.LibraryHeader.height = 16;
      l.LibraryBackground = Make<BTButton>("LibraryBackground", l.LibraryAnchorGO);
      l.LibraryBackground.transform.localPosition = new Vector3(0, -16, 0);
      l.DeckAnchorGO = Make("DeckAnchorGO", go);
      l.DeckHeader = Make<BTButton>("DeckHeader", l.DeckAnchorGO);
      l.DeckHeader.height = 16;
      BTButton[] backgrounds = new BTButton[3];
      for( int i = 0; i < 3; i++ ) {
         // The three deck backgrounds overlap in one place; ShowDeck activates only the current
         // one, and a tap calls DeckBackgroundTapped, which moves 1 to 2, 2 to 3 and 3 to 1.
         backgrounds[i] = Button<BTButton>("Deck" + (i + 1) + "Background", l.DeckAnchorGO, editor, "DeckBackgroundTapped");
         backgrounds[i].transform.localPosition = new Vector3(0, -16, 0);
      }
      l.Deck1Background = backgrounds[0];
      l.Deck2Background = backgrounds[1];
      l.Deck3Background = backgrounds[2];

      GameObject glass = l.GlassAnchorGO = Make("GlassAnchorGO", go);
      l.SortButton = Button<BTButton>("SortButton", glass, editor, "SortTapped");
      // The sort button sits 40 to the right of the glass anchor.
      l.SortButton.transform.localPosition = new Vector3(40, 0, 0);
      l.SortButtonLabel = Label("SortButtonLabel", l.SortButton.gameObject, "SORT");
      // These are kept in Sort order (Duty, Type, Abc, Cost) to match the index that
      // ColourSortLabels tests.
      SpriteText[] orders = { l.DutySortLabel = Label("DutySortLabel", l.SortButton.gameObject, "DUTY"),
                              l.TypeSortLabel = Label("TypeSortLabel", l.SortButton.gameObject, "TYPE"),
                              l.AbcSortLabel = Label("AbcSortLabel", l.SortButton.gameObject, "ABC"),
                              l.CostSortLabel = Label("CostSortLabel", l.SortButton.gameObject, "COST") };
      for( int i = 0; i < 4; i++ ) {
         // Stacked 10 apart at x 30: y is 15, 5, -5 and -15.
         orders[i].transform.localPosition = new Vector3(30, 15 - 10 * i, 0);
      }
      l.StatsPanel = Make<PackedSprite>("StatsPanel", glass);
      // The stats panel is 90 wide, and the stats label is its child.
      l.StatsPanel.width = 90;
      editor.statsLabel = Make<SpriteText>("statsLabel", l.StatsPanel.gameObject);
      l.MainButtonsAnchor = Make("MainButtonsAnchor", glass);
      // SAVE, LOAD and EXIT sit at x -70, 0 and 70.
      l.SaveButton = TextButton("SaveButton", l.MainButtonsAnchor, editor, "SaveTapped", "SAVE", -70);
      l.LoadButton = TextButton("LoadButton", l.MainButtonsAnchor, editor, "LoadTapped", "LOAD", 0);
      l.ExitButton = TextButton("ExitButton", l.MainButtonsAnchor, editor, "ExitTapped", "EXIT", 70);
      // NUMBERS and CARDS share x 0; SetNumberEditor shows only one of them, and CARDS is then
      // raised to y 15.
      l.NumberEditorButton = TextButton("NumberEditorButton", l.MainButtonsAnchor, editor, "NumberEditorTapped", "NUMBERS", 0);
      l.BackToDeckEditorButton = TextButton("BackToDeckEditorButton", l.MainButtonsAnchor, editor, "BackToDeckEditorTapped", "CARDS", 0);
      l.BackToDeckEditorButton.transform.localPosition = new Vector3(0, 15, 0);
      l.HelpLabel = Label("HelpLabel", glass, "TAP A CARD TO ADD OR REMOVE IT, HOLD IT TO SEE IT");
      l.NumberEditorHelpLabel = Label("NumberEditorHelpLabel", glass, "TAP A NUMERAL TO ADD OR REMOVE IT; 1 TO 10 ARE ALWAYS DEALT");
      // Both help labels sit at (237, -55); SetNumberEditor shows one of them at a time.
      l.HelpLabel.transform.localPosition = l.NumberEditorHelpLabel.transform.localPosition = new Vector3(237, -55, 0);
      // The template from which DeckEditor.Item makes each numeral item's NumeralCard: a bare
      // UIButton whose text and tap Item set.
      l.numeralCardTemplateGO = Make<UIButton>("NumeralCard", go).gameObject;
      // Show makes this overlay active while deckEditorOverviewStep is above 0; a tap calls
      // OverviewTapped.
      l.overviewOverlay = Button("overviewOverlay", go, editor, "OverviewTapped");
      return Filled(editor);
   }

   /// <summary>
   /// Debrief panel: the enemy's speech and per-commander portraits, the defeat screen, and the
   /// victory screen with its loot, medals, level-up and club teaser.
   /// </summary>
   static GameObject DebriefPanel() {
      Debrief d = Make<Debrief>("Debrief");
      GameObject go = d.gameObject;
      d.enemyGO = Make("Enemy", go);
      d.avatarSpeechText = Make<SpriteText>("avatarSpeechText", d.enemyGO);
      // Suffixes give the two portrait sets names such as StardogDefeated and StardogVictorious.
      d.defeatedPortraits = PerCommander<PackedSprite>(d.enemyGO, "Defeated");
      d.victoriousPortraits = PerCommander<PackedSprite>(d.enemyGO, "Victorious");

      d.defeatGO = Make("Defeat", go);
      d.redHazeButton = Make<UIButton>("RedHaze", d.defeatGO);
      d.tapAnywhereLabelGO = Label("TapAnywhereLabel", d.defeatGO, "TAP TO CONTINUE").gameObject;
      d.tapAnywhereButton = Make<UIButton>("TapAnywhereButton", d.defeatGO);

      GameObject v = d.victoryGO = Make("Victory", go);
      d.lootGO = Make("Loot", v);
      d.MainMenuButton = Make<UIButton>("MainMenuButton", v);
      // Shown with the Main Menu button once the results are in.
      Button("DeckEditorButton", d.MainMenuButton.gameObject, d, "DeckEditorTapped");
      d.clubButton = Make("ClubTeaser", v);
      d.FunClubJoinButton = Make<UIButton>("FunClubJoinButton", d.clubButton);
      // Five of each, named medal0 to medal4 and so on, held as lists.
      d.medalSprites = new List<PackedSprite>(Many<PackedSprite>(v, "medal", 5));
      d.medalTexts = new List<SpriteText>(Many<SpriteText>(v, "medalText", 5));
      d.medalTextsMini = new List<SpriteText>(Many<SpriteText>(v, "medalTextMini", 5));
      d.newMedalSprites = new List<PackedSprite>(Many<PackedSprite>(v, "newMedal", 5));
      d.levelUpGO = Make("LevelUp", v);
      d.levelUpNewLevelText = Make<SpriteText>("levelUpNewLevelText", d.levelUpGO);
      d.levelUpLootText = Make<SpriteText>("levelUpLootText", d.levelUpGO);
      // Fill runs here, before the loose numeral exists, and its return value is dropped since the
      // root is returned at the end.
      Filled(d);

      // A loose prefab, not part of the panel: the loot numerals are copies of it, named so that
      // Reset finds them.
      GameObject numeral = Make("NumeralCard");
      numeral.AddComponent<UIButton>();
      d.numberCardPrefab = numeral;
      // The panel root is returned; the numeral is reached only through numberCardPrefab.
      return go;
   }

   /// <summary>
   /// The overlay's fields are set by hand, and it is not filled.
   /// </summary>
   static GameObject OverlayPrefab() {
      Overlay overlay = Make<Overlay>("Overlay");
      overlay.fixedSpriteLayer = overlay.gameObject.AddComponent<FixedSpriteLayer>();
      overlay.button = Make<UIButton>("OverlayButton", overlay.gameObject);
      return overlay.gameObject;
   }

   /// <summary>
   /// Not filled either: the button and its text are the only references set.
   /// </summary>
   static GameObject TapToContinuePrefab() {
      TapToContinue tap = Make<TapToContinue>("TapToContinue");
      tap.button = Make<UIButton>("TapToContinueButton", tap.gameObject);
      tap.button.Text = "TAP TO CONTINUE";
      return tap.gameObject;
   }

   // ---------------------------------------------------------------------------------------------
   // The battle
   // ---------------------------------------------------------------------------------------------

   static GameObject BattlePanel() {
      // Battle panel: builds the managers that share objects and links each to both of its holders
      // with chained assignments.
      BattleMgr b = Make<BattleMgr>("Battle");
      GameObject go = b.gameObject;

      // The right column lays out the bottom and top ones; the battle managers share these.
      DashboardRight right = Make<DashboardRight>("DashboardRight", go);
      // The right column's sprite is kept here so the lanes can measure it below.
      right.packedSprite = right.gameObject.AddComponent<PackedSprite>();
      // A chained assignment: the battle and the right column hold the same DashboardBottom.
      DashboardBottom bottom = b.dashBottom = right.dashboardBottom = Make<DashboardBottom>("DashboardBottom", go);
      bottom.packedSprite = bottom.gameObject.AddComponent<PackedSprite>();
      DashboardTop top = right.dashboardTop = Make<DashboardTop>("DashboardTop", go);
      // The calculator and the right column link both ways, and BattleMgr.InitLayout starts the
      // layout through calcLogic.dashboardRight.
      CalculatorLogic calc = b.calcLogic = right.calculatorLogic = Make<CalculatorLogic>("calcLogic", go);
      calc.dashboardRight = right;

      // Three plain buttons, then three toggles (add, subtract and multiply) that have a selected
      // button of their own.
      right.optionButton = DashButton(right, "OptionButton", false);
      right.fightButton = DashButton(right, "FightButton", false);
      right.clearButton = DashButton(right, "ClearButton", false);
      right.addButton = DashButton(right, "AddButton", true);
      right.subtractButton = DashButton(right, "SubtractButton", true);
      right.multiplyButton = DashButton(right, "MultiplyButton", true);
      Dashboard dash = b.dashboard = Make<Dashboard>("dashboard", go);
      // The dashboard takes the inner UIButton of each plain button but the whole DashboardButton
      // of each toggle.
      dash.optionButton = right.optionButton.uiButton;
      dash.fightButton = right.fightButton.uiButton;
      dash.clearButton = right.clearButton.uiButton;
      dash.addButton = right.addButton;
      dash.subtractButton = right.subtractButton;
      dash.multiplyButton = right.multiplyButton;

      // The blue hand and the numerals sit in the bottom dashboard, whose sprite they measure.
      CardHandBlue hand = bottom.cardHandBlue = Make<CardHandBlue>("CardHandBlue", bottom.gameObject);
      // The CardHand shares an object with CardHandBlue and plays for the blue team.
      b.cardHand = hand.gameObject.AddComponent<CardHand>();
      b.cardHand.team = Team.BlueTeam;
      hand.borderButton = Make<BTButton>("borderButton", hand.gameObject);
      // Six projectors for the hand and nine for the numerals.
      hand.projectors = new List<BTButton>(Many<BTButton>(hand.gameObject, "projector", 6));
      CardHandNumbers nums = bottom.cardHandNumbers = calc.cardHandNumerals = Make<CardHandNumbers>("CardHandNumbers", bottom.gameObject);
      // The numerals use the hand's border button, so both refer to one object.
      nums.cardHandBlueButton = hand.borderButton;
      nums.projectors = new List<BTButton>(Many<BTButton>(nums.gameObject, "projector", 9));
      nums.numerals = new List<Numeral>();
      for( int i = 0; i < 9; i++ ) {
         // Nine numerals, Numeral0 to Numeral8, each with a normal and a calculord button in plain
         // and selected forms, each wired to the Numeral by name.
         Numeral n = Make<Numeral>("Numeral" + i, nums.gameObject);
         n.buttonNormal = Button("NormalButton", n.gameObject, n, "NormalTapped");
         n.buttonNormalSelected = Button("NormalSelectedButton", n.gameObject, n, "NormalActiveTapped");
         n.buttonCalculord = Button("CalculordButton", n.gameObject, n, "CalculordTapped");
         n.buttonCalculordSelected = Button("CalculordSelectedButton", n.gameObject, n, "CalculordActiveTapped");
         n.label = Make<SpriteText>("label", n.gameObject);
         // The label carries its own layer component, like the other labels drawn over sprites.
         n.label.gameObject.AddComponent<FixedSpriteLayer>();
         nums.numerals.Add(n);
      }
      BonusManager bonus = b.bonusMgr = Make<BonusManager>("bonusMgr", go);
      // Each bonus button is shared: the star nerd one sits under the hand, and the two calculord
      // ones under the numerals.
      bonus.starNerdBonusButton = hand.starNerdBonusButton = Make<UIButton>("StarNerdBonus", hand.gameObject);
      bonus.calculordBonusButton = nums.calculordBonusButton = Make<UIButton>("CalculordBonus", nums.gameObject);
      bonus.doubleCalculordBonusButton = nums.doubleCalculordBonusButton = Make<UIButton>("DoubleCalculordBonus", nums.gameObject);

      // The lanes: 21 zones each, the lane buttons and the cancel button, shared with deployment.
      Battlefield field = b.battlefield = Make<Battlefield>("battlefield", go);
      // One BattleLanes serves both the battlefield and the bottom dashboard.
      BattleLanes lanes = field.battleLanes = bottom.lanes = Make<BattleLanes>("BattleLanes", field.gameObject);
      lanes.laneAGO = Make("LaneA", lanes.gameObject);
      lanes.laneBGO = Make("LaneB", lanes.gameObject);
      lanes.laneCGO = Make("LaneC", lanes.gameObject);
      // Zones gives each lane 21 zones, Zone0 to Zone20.
      lanes.zonesLaneA = Zones(lanes.laneAGO);
      lanes.zonesLaneB = Zones(lanes.laneBGO);
      lanes.zonesLaneC = Zones(lanes.laneCGO);
      lanes.dashboardRightSprite = right.packedSprite;
      lanes.dashboardBottomSprite = bottom.packedSprite;
      DeploymentManager deploy = b.deploymentMgr = Make<DeploymentManager>("deploymentMgr", go);
      // The SELECT A LANE label's object also carries a PackedSprite, and that sprite is what
      // deployment and the lanes share.
      deploy.selectLaneSprite = lanes.selectLaneSprite = Label("SelectLane", lanes.gameObject, "SELECT A LANE").gameObject.AddComponent<PackedSprite>();
      deploy.cancelButton = lanes.cancelButton = Make<UIButton>("CancelDeploymentButton", lanes.gameObject);
      // One lane button per lane, tagged A, B and C, shared by deployment and the lanes.
      deploy.laneButtonA = lanes.laneButtonA = LaneButtonFor(lanes, "LaneButtonA", LaneID.A);
      deploy.laneButtonB = lanes.laneButtonB = LaneButtonFor(lanes, "LaneButtonB", LaneID.B);
      deploy.laneButtonC = lanes.laneButtonC = LaneButtonFor(lanes, "LaneButtonC", LaneID.C);

      // Each commander has its own avatar, in its frame at the top.
      top.avatarFrameBlueGO = Make("AvatarFrameBlue", top.gameObject);
      top.avatarFrameYellowGO = Make("AvatarFrameYellow", top.gameObject);
      // Each commander gets its avatar under its own frame; BattleMgr.InitLayout later sets the
      // yellow avatar's commander.
      b.CommanderBlue = CommanderFor(top.avatarFrameBlueGO, "CommanderBlue", Team.BlueTeam);
      b.CommanderYellow = CommanderFor(top.avatarFrameYellowGO, "CommanderYellow", Team.YellowTeam);
      // The yellow speech bubble sits in the yellow avatar's frame.
      b.yellowBubbleGO = Make("yellowBubbleGO", top.avatarFrameYellowGO);
      b.yellowSpriteText = Make<SpriteText>("yellowSpriteText", b.yellowBubbleGO);

      // The score shows in the right column's score box; the draw and discard piles lie off screen.
      b.scoreMgr = Make<ScoreManager>("scoreMgr", go);
      right.scoreBox = Make<UIButton>("scoreBox", right.gameObject);
      right.scoreBoxMini = Make<UIButton>("scoreBoxMini", right.gameObject);
      b.scoreMgr.scoreSpriteText = Make<SpriteText>("score", right.scoreBox.gameObject);
      // Both score texts are named score but sit under different boxes, the normal one and the
      // mini one.
      b.scoreMgr.scoreSpriteTextMini = Make<SpriteText>("score", right.scoreBoxMini.gameObject);
      b.cardPileMgr = Make<CardPileManager>("cardPileMgr", go);
      b.cardPileMgr.transform.localPosition = new Vector3(0, -2000, 0);

      Tactics tactics = b.tactics = Make<Tactics>("tactics", go);
      // Four groups of four phasers, named with a trailing underscore: phaserBlue1_0 to
      // phaserBlue1_3, and so on.
      tactics.phasersBlue1 = Many<BTButton>(tactics.gameObject, "phaserBlue1_", 4);
      tactics.phasersBlue2 = Many<BTButton>(tactics.gameObject, "phaserBlue2_", 4);
      tactics.phasersYellow1 = Many<BTButton>(tactics.gameObject, "phaserYellow1_", 4);
      tactics.phasersYellow2 = Many<BTButton>(tactics.gameObject, "phaserYellow2_", 4);
      // The debug menu's overlay carries the dev button that replays the dashboard's appear animation.
      BattleDebug debug = Make<BattleDebug>("BattleDebug", go);
      debug.overlayButton = Make<UIButton>("overlayButton", debug.gameObject);
      // The AnimateAgain object hangs under the debug overlay, and its button calls Tapped on it.
      AnimateAgain again = Make<AnimateAgain>("AnimateAgain", debug.overlayButton.gameObject);
      Button("AnimateAgainButton", again.gameObject, again, "Tapped");
      // Fill gives the battle's remaining fields, such as turnMgr, AI or cardHandYellow, a
      // component already in the tree, or else a new child named after the field.
      return Filled(b);
   }

   /// <summary>
   /// A toggle's two buttons call Tapped and ActiveTapped on the DashboardButton; a plain one's
   /// buttons are bare, with no method set here.
   /// </summary>
   static DashboardButton DashButton(DashboardRight right, string name, bool toggle) {
      DashboardButton d = Make<DashboardButton>(name, right.gameObject);
      d.uiButton = toggle ? Button("Button", d.gameObject, d, "Tapped") : Make<UIButton>("Button", d.gameObject);
      d.uiButtonSelected = toggle ? Button("SelectedButton", d.gameObject, d, "ActiveTapped") : Make<UIButton>("SelectedButton", d.gameObject);
      return d;
   }

   /// <summary>
   /// The bound 20 is inclusive, so each lane has 21 zones, each also carrying a BTButton.
   /// </summary>
   static List<Zone> Zones(GameObject lane) {
      List<Zone> zones = new List<Zone>();
      for( int i = 0; i <= 20; i++ ) {
         Zone zone = Make<Zone>("Zone" + i, lane);
         zone.gameObject.AddComponent<BTButton>();
         zones.Add(zone);
      }
      return zones;
   }

   /// <summary>
   /// The lane button's UIButton shares its object, and laneID records which lane it serves.
   /// </summary>
   static LaneButton LaneButtonFor(BattleLanes lanes, string name, LaneID laneID) {
      LaneButton button = Make<LaneButton>(name, lanes.gameObject);
      button.buttonScript = button.gameObject.AddComponent<UIButton>();
      button.laneID = laneID;
      return button;
   }

   /// <summary>
   /// The commander's team is set here; its avatar is a child named avatar.
   /// </summary>
   static Commander CommanderFor(GameObject frame, string name, Team team) {
      Commander commander = Make<Commander>(name, frame);
      commander.team = team;
      commander.avatar = Make<CommanderAvatar>("avatar", commander.gameObject);
      return commander;
   }

   // ---------------------------------------------------------------------------------------------
   // Pooled prefabs
   // ---------------------------------------------------------------------------------------------

   static GameObject TroopSpritePrefab() {
      // The troop's layer component is on its root and its UIButton3D on a child, whose object is
      // kept as buttonGO too.
      TroopSprite troop = Make<TroopSprite>("TroopSprite");
      troop.spriteLayer = troop.gameObject.AddComponent<FixedSpriteLayer>();
      troop.button = Make<UIButton3D>("Button", troop.gameObject);
      troop.buttonGO = troop.button.gameObject;
      troop.aphpText = Make<SpriteText>("aphpText", troop.gameObject);
      troop.aphpText.gameObject.AddComponent<FixedSpriteLayer>();
      return Filled(troop);
   }

   /// <summary>
   /// The combat card; the deck lists take its child named Button.
   /// </summary>
   static GameObject CardShellPrefab() {
      CombatCard card = Make<CombatCard>("CardShell");
      // The shell and each of its labels carry a layer component of their own.
      card.gameObject.AddComponent<FixedSpriteLayer>();
      card.button = Make<UIButton>("Button", card.gameObject);
      card.cardNameLabel = LayeredLabel("cardNameLabel", card.gameObject);
      card.tacticDescriptionLabel = LayeredLabel("tacticDescriptionLabel", card.gameObject);
      card.apValueLabel = LayeredLabel("apValueLabel", card.gameObject);
      card.hpValueLabel = LayeredLabel("hpValueLabel", card.gameObject);
      return Filled(card);
   }

   // ---------------------------------------------------------------------------------------------
   // Building blocks
   // ---------------------------------------------------------------------------------------------

   /// <summary>
   /// A new object named name at the origin of parent, or a root when parent is null.
   /// </summary>
   public static GameObject Make(string name, GameObject parent = null) {
      // An object named name with no parent sits at the world origin.
      GameObject go = new GameObject(name);
      if( parent != null ) {
         // With false the local position, rotation and scale stay as made, so the child sits at
         // its parent's origin and later localPosition values are relative to the parent.
         go.transform.SetParent(parent.transform, false);
      }
      return go;
   }

   public static T Make<T>(string name, GameObject parent = null) where T : Component {
      // Returns the new component, not the object; the object is reached through its gameObject.
      return Make(name, parent).AddComponent<T>();
   }

   /// <summary>
   /// A control named after what it does: a tap calls method on target.
   /// </summary>
   public static T Button<T>(string name, GameObject parent, MonoBehaviour target, string method) where T : UIControl {
      // The control calls method on target by name, so the string must match a method of target,
      // such as SortTapped on DeckEditor.
      T button = Make<T>(name, parent);
      button.scriptWithMethodToInvoke = target;
      button.methodToInvoke = method;
      return button;
   }

   /// <summary>
   /// The UIButton form of Button, the one the builders use most.
   /// </summary>
   public static UIButton Button(string name, GameObject parent, MonoBehaviour target, string method) {
      return Button<UIButton>(name, parent, target, method);
   }

   static SpriteText Label(string name, GameObject parent, string text) {
      SpriteText label = Make<SpriteText>(name, parent);
      label.Text = text;
      return label;
   }

   /// <summary>
   /// The x sets where the button sits in its row; y stays 0 unless the caller moves it.
   /// </summary>
   static BTButton TextButton(string name, GameObject parent, MonoBehaviour target, string method, string text, float x) {
      BTButton button = Button<BTButton>(name, parent, target, method);
      button.Text = text;
      button.transform.localPosition = new Vector3(x, 0, 0);
      return button;
   }

   /// <summary>
   /// A label with its own layer component, as the card shell uses.
   /// </summary>
   static SpriteText LayeredLabel(string name, GameObject parent) {
      SpriteText label = Make<SpriteText>(name, parent);
      label.gameObject.AddComponent<FixedSpriteLayer>();
      return label;
   }

   /// <summary>
   /// A root sprite, not filled; layered adds a FixedSpriteLayer.
   /// </summary>
   static PackedSprite Sprite(string name, bool layered) {
      PackedSprite sprite = Make<PackedSprite>(name);
      if( layered ) {
         sprite.gameObject.AddComponent<FixedSpriteLayer>();
      }
      return sprite;
   }

   /// <summary>
   /// A dialog with an okay button calling method and a cancel button closing the popups.
   /// </summary>
   static GameObject Popup(GameObject parent, string name, OptionsMenu menu, string method, out UIButton okay, out UIButton cancel) {
      // The cancel button calls PopupCancelTapped, whatever method the okay button calls.
      GameObject popup = Make(name, parent);
      okay = Button("OkayButton", popup, menu, method);
      cancel = Button("CancelButton", popup, menu, "PopupCancelTapped");
      return popup;
   }

   /// <summary>
   /// Count objects named prefix plus index: Many(go, "medal", 5) gives medal0 to medal4.
   /// </summary>
   static T[] Many<T>(GameObject parent, string prefix, int count) where T : Component {
      T[] items = new T[count];
      for( int i = 0; i < count; i++ ) {
         items[i] = Make<T>(prefix + i, parent);
      }
      return items;
   }

   /// <summary>
   /// One object per EnemyCommander value, in enum order, named after the commander.
   /// </summary>
   static GameObject[] PerCommander(GameObject parent, string suffix) {
      // Eleven entries, 0 for None up to 10 for ShadowNerd, named by the enum plus suffix, so
      // "Name" gives StardogName at index 3.
      GameObject[] items = new GameObject[11];
      for( int i = 0; i <= 10; i++ ) {
         items[i] = Make(((EnemyCommander)i).ToString() + suffix, parent);
      }
      return items;
   }

   static T[] PerCommander<T>(GameObject parent, string suffix) where T : Component {
      T[] items = new T[11];
      for( int i = 0; i <= 10; i++ ) {
         items[i] = Make<T>(((EnemyCommander)i).ToString() + suffix, parent);
      }
      return items;
   }

   /// <summary>
   /// Fills the root's whole tree and returns the root object, so a builder can end with return
   /// Filled(x).
   /// </summary>
   static GameObject Filled(Component root) {
      Fill(root.gameObject);
      return root.gameObject;
   }

   /// <summary>
   /// Gives every unset public field of the game's components in the tree what the inspector would
   /// have held: a null string, array or list becomes empty, and a component or GameObject field gets
   /// the tree's own object named after the field, else (for the game's scripts other than
   /// its buttons) the tree's own component of that type, else a new child named after the field carrying it, filled in turn. A
   /// new child's field asking for a type it was made for gets that owner back (no cycles).
   /// </summary>
   public static void Fill(GameObject root) {
      // The root and every descendant, parents before their children, as the tree stood when Fill
      // began.
      List<GameObject> built = new List<GameObject>();
      Collect(root.transform, built);
      // Only components compiled with the game's scripts are filled; library components keep their
      // own defaults.
      List<MonoBehaviour> todo = new List<MonoBehaviour>();
      foreach( GameObject go in built ) {
         todo.AddRange(Ours(go));
      }
      // Maps each component Resolve creates to the component whose field asked for it, so the
      // owner chain can be walked back up.
      Dictionary<MonoBehaviour, MonoBehaviour> madeFor = new Dictionary<MonoBehaviour, MonoBehaviour>();
      for( int i = 0; i < todo.Count; i++ ) {
         MonoBehaviour c = todo[i];
         // GetFields includes the public fields a type inherits, so the next test sorts them by
         // the assembly that declares them.
         foreach( FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance) ) {
            Type t = f.FieldType;
            // Fields declared outside the game's assembly are skipped, and so is any set field;
            // value types are never null, so they are skipped as well.
            if( f.DeclaringType.Assembly != typeof(Prefabs).Assembly || f.GetValue(c) != null ) {
               continue;
            }
            // A null string becomes empty.
            if( t == typeof(string) ) {
               f.SetValue(c, string.Empty);
            } else if( t.IsArray && Fillable(t.GetElementType()) ) {
               f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
            } else if( t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Fillable(t.GetGenericArguments()[0]) ) {
               f.SetValue(c, Activator.CreateInstance(t));
            } else if( Fillable(t) ) {
               f.SetValue(c, Resolve(c, f.Name, t, built, madeFor, todo));
            }
         }
      }
   }

   /// <summary>
   /// Tries four sources in order: the owner chain, an object of the tree named like the field, any
   /// component of the type in the tree, and a new child.
   /// </summary>
   static object Resolve(MonoBehaviour c, string name, Type t, List<GameObject> built, Dictionary<MonoBehaviour, MonoBehaviour> madeFor, List<MonoBehaviour> todo) {
      // Starting at c itself, then the component c was made for, and so on: the first that fits
      // the type is returned. A child made for field x of A thus gets A back for a field of A's
      // type, and nothing is created again.
      for( MonoBehaviour owner = c; owner != null; owner = madeFor.ContainsKey(owner) ? madeFor[owner] : null ) {
         if( t.IsInstanceOfType(owner) ) {
            return owner;
         }
      }
      // An object of the tree named exactly like the field wins if it is, or carries, the type; a
      // GameObject field named FallingNumbers would get that object.
      foreach( GameObject go in built ) {
         object own = Of(go, t);
         if( go.name == name && own != null ) {
            return own;
         }
      }
      // For the game's own types, other than SpriteRoot types, the first object in tree order that
      // carries one is used, so such fields share one component. Sprites never share this way.
      if( t.Assembly == typeof(Prefabs).Assembly && !typeof(SpriteRoot).IsAssignableFrom(t) ) {
         foreach( GameObject go in built ) {
            object own = Of(go, t);
            if( own != null ) {
               return own;
            }
         }
      }
      // The child hangs under c's object with the field's name; built is not extended, so later
      // searches by name or type do not see it.
      GameObject child = Make(name, c.gameObject);
      if( t == typeof(GameObject) ) {
         return child;
      }
      if( t == typeof(Transform) ) {
         return child.transform;
      }
      // The type passed Fillable, so it is a concrete component that AddComponent can create.
      Component made = child.AddComponent(t);
      // Only the game's MonoBehaviours are queued to be filled and linked to their owner.
      if( made is MonoBehaviour && t.Assembly == typeof(Prefabs).Assembly ) {
         madeFor[(MonoBehaviour)made] = c;
         todo.Add((MonoBehaviour)made);
      }
      return made;
   }

   /// <summary>
   /// Preorder: each object comes before its children, and the root first.
   /// </summary>
   static void Collect(Transform t, List<GameObject> all) {
      all.Add(t.gameObject);
      foreach( Transform child in t ) {
         Collect(child, all);
      }
   }

   /// <summary>
   /// Every object is a GameObject and has a Transform; other types need a component on the object.
   /// </summary>
   static object Of(GameObject go, Type t) {
      if( t == typeof(GameObject) ) {
         return go;
      }
      if( t == typeof(Transform) ) {
         return go.transform;
      }
      Component own = go.GetComponent(t);
      // Unity's == counts a missing component as null; returning a real null lets callers test the
      // result as an object.
      return own == null ? null : own;
   }

   /// <summary>
   /// A GameObject, or a concrete component type that is not Component or MonoBehaviour itself,
   /// since AddComponent needs a concrete type.
   /// </summary>
   static bool Fillable(Type t) {
      return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && t != typeof(MonoBehaviour) && t != typeof(Component) && !t.IsAbstract);
   }

   /// <summary>
   /// Keeps the scripts compiled in the same assembly as Prefabs and drops library components.
   /// </summary>
   static List<MonoBehaviour> Ours(GameObject go) {
      List<MonoBehaviour> ours = new List<MonoBehaviour>();
      foreach( MonoBehaviour m in go.GetComponents<MonoBehaviour>() ) {
         if( m.GetType().Assembly == typeof(Prefabs).Assembly ) {
            ours.Add(m);
         }
      }
      return ours;
   }
}
