/*
 * Scene-wide registry component that other code reaches through the static One property. It holds
 * serialized references to managers and object pools, and it creates each UI panel or prefab from
 * Resources the first time its property is read, caching the component it finds. The Unload
 * methods destroy a panel's whole GameObject. Once Unity treats the destroyed object as null, the
 * next read of that property builds a fresh instance. One stays null until Awake has run.
 */
using UnityEngine;

public class The : MonoBehaviour
{
   /// <summary>
   /// Serialized references; nothing in this class assigns them, so they must be set on the
   /// component or by other code.
   /// </summary>
   public MainCamera mainCamera;
   public StarfieldParallax starfield;
   public ExitConfirm exitConfirm;
   public BattleTransitionManager battleTransitionMgr;
   public CsvMgr csvMgr;
   public DeckManager deckMgr;
   public GameMgr gameMgr; 
   public GameLogMgr gameLogMgr;
   public MedalMgr medalMgr;
   public PersistenceMgr persistenceMgr; 
   public SoundMgr soundMgr;
   public SpeechManager speechMgr;   
   public XPManager xpMgr;
   public BattlefieldTests battlefieldTests;
   
   /// <summary>
   /// Pool references, also serialized only and never assigned here.
   /// </summary>
   public Pooler bombEffectPool; 
   public Pooler cardAbilityPool;
   public Pooler cardHologramPool;
   public Pooler cardListItemPool;
   public Pooler cardListItemMiniPool;
   public Pooler cardSkullPool;
   public Pooler combatCardPool;
   public Pooler combatCardYellowPool;
   public Pooler levelSelectBorderPool;
   public Pooler medalPool;          
   public Pooler troopPool;
   public Pooler tubeSealPool;
   public Pooler cardCatalogListItemPool;
   public Pooler tutorialArrowAngledPool;
   public Pooler tutorialArrowStraightPool;  

   /// <summary>
   /// Holds a FunctionMode value stored as an int; Awake resets it to None.
   /// </summary>
   public int functionMode { get; set; }

   Title _title;
   public Title title {
      get {
         // Unity's overloaded == also treats a destroyed object as null, so this reloads after
         // UnloadTitle. Resources.Load returns null for a missing path, and Instantiate then
         // throws.
         if( _title == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/Title") ) as GameObject;
            _title = go.GetComponent<Title>();
         }
         return _title;
      }
   }
   /// <summary>
   /// Destroy takes effect at the end of the frame, so a read of title later in the same frame
   /// still returns the old instance.
   /// </summary>
   public void UnloadTitle() {
      UnloadGO( _title );
   }

   MainMenu _mainMenu;
   public MainMenu mainMenu {
      get {
         if( _mainMenu == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/MainMenu") ) as GameObject;
            _mainMenu = go.GetComponent<MainMenu>();
         }
         return _mainMenu;
      }
   }
   public void UnloadMainMenu() {
      UnloadGO( _mainMenu );
   }

   BattleConfirm _battleConfirm;
   public BattleConfirm battleConfirm {
      get {
         if( _battleConfirm == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/BattleConfirm") ) as GameObject;
            _battleConfirm = go.GetComponent<BattleConfirm>();
         }
         return _battleConfirm;
      }
   }
   public void UnloadBattleConfirm() {
      UnloadGO( _battleConfirm );
   }

   VS _vs;
   public VS vs {
      get {
         if( _vs == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/VS") ) as GameObject;
            _vs = go.GetComponent<VS>();
         }
         return _vs;
      }
   }
   public void UnloadVS() {
      UnloadGO( _vs );
   }



   BattleMgr _battleMgr;
   public BattleMgr battleMgr {
      get {
         if( _battleMgr == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/Battle") ) as GameObject;
            _battleMgr = go.GetComponent<BattleMgr>();
         }
         return _battleMgr;
      }
   }
   /// <summary>
   /// Reports whether the battle panel is loaded without triggering the instantiation that reading
   /// battleMgr would cause.
   /// </summary>
   public bool battleMgrExists { get { return _battleMgr != null; } }
   public void UnloadBattle() {
      UnloadGO( _battleMgr );
   }


   /// <summary>
   /// This panel, and the overlay, tap-to-continue, store and credits panels, have no Unload method
   /// here; once created they stay cached.
   /// </summary>
   CombatCardExpanded _expandedCard;
   public CombatCardExpanded expandedCard {
      get {
         if( _expandedCard == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/CombatCardExpanded") ) as GameObject;
            _expandedCard = go.GetComponent<CombatCardExpanded>();
         }
         return _expandedCard;
      }
   }

   Overlay _overlay;
   public Overlay overlay {
      get {
         if( _overlay == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Overlay") ) as GameObject;
            _overlay = go.GetComponent<Overlay>();
         }
         return _overlay;
      }
   }
   
   TapToContinue _tapToContinue;
   public TapToContinue tapToContinue {
      get {
         if( _tapToContinue == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/TapToContinue") ) as GameObject;
            _tapToContinue = go.GetComponent<TapToContinue>();
         }
         return _tapToContinue;
      }
   }

   OptionsMenu _optionsMenu;
   public OptionsMenu optionsMenu {
      get {
         if( _optionsMenu == null ) {
            // Unlike the other panels, this one is placed at the origin with no rotation, and its
            // depth is then set by UpdateZ.
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/OptionsMenu"), Vector3.zero, Quaternion.identity ) as GameObject;
            _optionsMenu = go.GetComponent<OptionsMenu>();
            // The prefab must carry a FixedSpriteLayer component, or GetComponent returns null and
            // this line throws.
            go.GetComponent<FixedSpriteLayer>().UpdateZ();
         }
         return _optionsMenu;
      }
   }

   DeckEditor _deckEditor;
   /// <summary>
   /// Lets callers test for a loaded editor without creating one.
   /// </summary>
   public bool hasDeckEditor { get { return _deckEditor != null; } }
   public DeckEditor deckEditor {
      get {
         if( _deckEditor == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/DeckEditor") ) as GameObject;
            _deckEditor = go.GetComponent<DeckEditor>();
         }
         return _deckEditor;
      }
   }
   public void UnloadDeckEditor() {
      UnloadGO( _deckEditor );
   }

   Story _story;
   public Story story {
      get {
         if( _story == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/Story") ) as GameObject;
            _story = go.GetComponent<Story>();
         }
         return _story;
      }
   }
   public void UnloadStory() {
      UnloadGO( _story );
   }

   StoreUnity _store;
   public StoreUnity store {
      get {
         if( _store == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/Store") ) as GameObject;
            _store = go.GetComponent<StoreUnity>();
         }
         return _store;
      }
   }

   /// <summary>
   /// Exposed as ending but built from the Credits prefab.
   /// </summary>
   Credits _ending;
   public Credits ending {
      get {
         if( _ending == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/Credits") ) as GameObject;
            _ending = go.GetComponent<Credits>();
         }
         return _ending;
      }
   }

   Debrief _debrief;
   public Debrief debrief {
      get {
         if( _debrief == null ) {
            GameObject go = Instantiate( Resources.Load("Prefabs/Panels/Debrief") ) as GameObject;
            _debrief = go.GetComponent<Debrief>();
         }
         return _debrief;
      }
   }
   public void UnloadDebrief() {
      UnloadGO( _debrief );
   }

   static The _instance = null;
   /// <summary>
   /// Returns null until some The has run Awake.
   /// </summary>
   public static The One { get { return _instance; } }

   public void Awake()
   {
      functionMode = (int)FunctionMode.None;
      // Only the first instance to wake is registered; a later one still runs this method but One
      // keeps pointing at the first.
      if( _instance == null ) {
         _instance = this;
      }

      // Caps rendering at 30 frames per second for the whole application.
      Application.targetFrameRate = 30;
   }

   /// <summary>
   /// Takes the component but destroys its entire GameObject, so the whole panel is removed, not
   /// just the script.
   /// </summary>
   public void UnloadGO( MonoBehaviour behaviour ) {
      if( behaviour != null ) {
         UnloadGO( behaviour.gameObject );
      }
   }

   public void UnloadGO( GameObject go ) {
      // A null argument, such as a panel that was never loaded, is ignored, so every Unload method
      // can be called repeatedly.
      if( go != null ) {
         GameObject.Destroy( go );
         go = null;
      }
   }
}
