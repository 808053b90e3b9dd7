using UnityEngine;

public class GameStateInit : GameStateManager.GameState 
{		
	private float logTimeout = 30;
	
	public GameStateInit() : base() 
	{
	}

	public override void Begin()
	{
		MonoBehaviourSingleton<PlayFabManager>.Instance.FetchItemCatalog();

		// prepare the user data manager which loads and sets up things after playfab is all set
		MonoBehaviourSingleton<UserDataManager>.Instance.SetupData();
	}
	
	public override void Update() 
	{
		// Wait until all managers are ready
		bool isReady = true;
		foreach (ManagerInterface manager in MonoBehaviourSingleton<GameEngine>.Instance.AllManagers)
		{
			bool managerReady = manager.Ready();
			// Readiness is ANDed over every manager rather than breaking early, so each pass still
			// polls all of them and can name every slow one once the timeout has run out.
			isReady &= managerReady;

			if (logTimeout <= 0 && !managerReady)
			{
				Debug.LogWarningFormat("[GameStateInit] taking a long time to init Manager {0}", manager.GetType().Name);
			}
		}
		// Resetting here makes the slow-manager warnings repeat about every 30 seconds of waiting
		// instead of on every frame after the first 30 seconds.
		if (logTimeout <= 0)
		{
			logTimeout = 30;
		}
		
		if (isReady)
		{
			// call the initialize function on all managers
			foreach (ManagerInterface manager in MonoBehaviourSingleton<GameEngine>.Instance.AllManagers)
			{
				// Initialize runs on every manager before any PostInitialize, so PostInitialize
				// can rely on all other managers already being initialized.
				manager.Initialize();
			}
			
			// now all managers are initialized, so call PostInitialize() on each to let them talk or set things up once 
			// they all know what state things are in
			foreach (ManagerInterface manager in MonoBehaviourSingleton<GameEngine>.Instance.AllManagers)
			{
				manager.PostInitialize();
			}
	
			// spawn player
			GameObject playerResource = Resources.Load<GameObject>("Player");
			GameObject finalPosition = GameObject.Find("FinalPlayerPosition");
			GameObject playerGO = GameObject.Instantiate(playerResource);
			// Without a FinalPlayerPosition object in the scene, the player falls back to the
			// fixed point (4, 0, -3).
			Vector3 playerStartPos = finalPosition == null ? new Vector3(4.0f, 0.0f, -3.0f) : finalPosition.transform.position;
			playerGO.transform.position = playerStartPos;
	
			// camera
			// spawn singleton main camera
			GameObject mainCameraPrefab = Resources.Load<GameObject>("MainCamera");
			GameObject mainCamera = GameObject.Instantiate(mainCameraPrefab);
			// The camera outlives scene loads, so later states reuse this single instance.
			GameObject.DontDestroyOnLoad(mainCamera);
	
			SmoothFollowCamera camera = mainCamera.GetComponentInChildren<SmoothFollowCamera>();
			camera.SetSettings(Player.Instance.cameraTransform,
				GameEngine.Instance.DefaultCameraSettings);
			Debug.LogFormat("[GameStateInit] Player spawned at {0}, MainCamera following it", playerStartPos);

			// the managers are ready: the game state's part of the loading bar (0.8); End marks the load finished
			UI.GUIManager.Instance.HUDSplashScreenViewController.NotifyGameStateInit();

			UI.GUIManager.Instance.CreateMainGUI();
			UI.GUIManager.Instance.ActiveHUDThinkingBubbles(show:true);
	
			// set next gamestate after this finishes
			GameStateManager.Instance.ChangeGameState(new GameStateBedroom());
		}
		logTimeout -= Time.deltaTime;
	}
	
	public override void End()
	{
		UI.GUIManager.Instance.HUDSplashScreenViewController.NotifyLoadFinished ();
	}
}
