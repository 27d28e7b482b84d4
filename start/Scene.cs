using System;
using UnityEngine;

/// <summary>
/// Builds the main scene as the host would: the camera, The with every manager and pool it holds,
/// the exit confirmation, and the script that starts the game (the game's Startup, or the scene
/// script named). The program and the tests build it the same way.
/// </summary>
public static class Scene
{
   /// <summary>
   /// Drops everything from a previous scene (engine objects, time, input, PlayerPrefs cache), then
   /// builds a new one keeping saves and PlayerPrefs under dataDir. The.One follows the new The,
   /// since the old one now compares equal to null.
   /// </summary>
   public static The Build(string dataDir, bool development = false, string script = null) {
      Engine.Reset();
      Application.persistentDataPath = dataDir;
      Debug.isDebugBuild = development;
      Prefabs.Register();

      // DisplayManager's camera, 160 units high (a 640 pixel screen magnified twice).
      GameObject cameraGO = new GameObject("Camera");
      cameraGO.SetActive(false);
      Camera camera = cameraGO.AddComponent<Camera>();
      camera.orthographicSize = 160;
      camera.transform.position = new Vector3(0, 0, -1000);
      MainCamera mainCamera = cameraGO.AddComponent<MainCamera>();
      mainCamera.theCamera = camera;
      cameraGO.AddComponent<DisplayManager>().mainCamera = camera;

      GameObject go = new GameObject("The");
      go.SetActive(false);
      The the = go.AddComponent<The>();
      the.mainCamera = mainCamera;
      the.exitConfirm = ExitConfirm();
      the.battleTransitionMgr = go.AddComponent<BattleTransitionManager>();
      the.csvMgr = go.AddComponent<CsvMgr>();
      the.deckMgr = go.AddComponent<DeckManager>();
      the.gameMgr = go.AddComponent<GameMgr>();
      the.gameLogMgr = go.AddComponent<GameLogMgr>();
      the.medalMgr = go.AddComponent<MedalMgr>();
      the.persistenceMgr = go.AddComponent<PersistenceMgr>();
      the.soundMgr = go.AddComponent<SoundMgr>();
      the.speechMgr = go.AddComponent<SpeechManager>();
      the.xpMgr = go.AddComponent<XPManager>();
      the.battlefieldTests = go.AddComponent<BattlefieldTests>();
      the.starfield = Prefabs.Make<StarfieldParallax>("Starfield", go);
      Prefabs.Make("FarStars", the.starfield.gameObject);
      Prefabs.Make("NearStars", the.starfield.gameObject);

      // The pools keep their spare instances far below the screen.
      GameObject pools = Prefabs.Make("Pools", go);
      pools.transform.position = new Vector3(0, -5000, 0);
      for( int i = 0; i < Prefabs.PoolPaths.GetLength(0); i++ ) {
         Pooler pool = Prefabs.Make<Pooler>(Prefabs.PoolPaths[i, 0], pools);
         pool.prefabPath = Prefabs.PoolPaths[i, 1];
         pool.poolSize = int.Parse(Prefabs.PoolPaths[i, 2]);
         typeof(The).GetField(Prefabs.PoolPaths[i, 0]).SetValue(the, pool);
      }
      // SoundMgr's audio sources and anything else left unset.
      Prefabs.Fill(go);

      cameraGO.SetActive(true);
      go.SetActive(true);
      the.exitConfirm.gameObject.SetActive(true);

      string name = script ?? "Startup";
      Type type = typeof(The).Assembly.GetType(name);
      if( type == null || !typeof(MonoBehaviour).IsAssignableFrom(type) ) {
         throw new ArgumentException("no scene script named " + name);
      }
      GameObject scriptGO = new GameObject(name);
      scriptGO.SetActive(false);
      scriptGO.AddComponent(type);
      Prefabs.Fill(scriptGO);
      scriptGO.SetActive(true);
      return the;
   }

   /// <summary>
   /// The exit prompt: its overlay holds the question and the two answers.
   /// </summary>
   static ExitConfirm ExitConfirm() {
      GameObject go = new GameObject("ExitConfirm");
      go.SetActive(false);
      ExitConfirm exit = go.AddComponent<ExitConfirm>();
      exit.overlayButton = Prefabs.Make<UIButton>("ExitOverlay", go);
      Prefabs.Make<SpriteText>("Question", exit.overlayButton.gameObject).Text = "EXIT THE GAME?";
      Prefabs.Button("OkayButton", exit.overlayButton.gameObject, exit, "OkayTapped");
      Prefabs.Button("CancelButton", exit.overlayButton.gameObject, exit, "CancelTapped");
      return exit;
   }
}
