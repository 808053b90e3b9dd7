/*
 * Runs the game's tutorials: it loads which tutorials the player has finished, starts the
 * first-session sequence in id order, walks a tutorial through its steps, and chains follow-up
 * tutorials. Completion and skip are stored under "Tutorial_{id}" keys. Initialize must run before
 * PostInitialize, because PostInitialize reads the completed list that Initialize fills.
 * CurrentTutorial is the shared lock: a null value means no tutorial is running, and every
 * automatic start checks it first. Resource events can trigger the shop tutorial from a low food
 * level and the sleep tutorial from a low stamina level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UI;

public class TutorialManager : DataManagerSingleton<TutorialManager, TutorialDataModel>, ManagerInterface {
	
	private bool ready = false;
	private TutorialDataModel currentTutorial;
	private TutorialDataModel currentTutorialStep;
	/// <summary>
	/// Extra context passed to StartTutorial(int, string); SkipTutorial reads it to decide which
	/// shop popup to open when the shop tutorial is skipped, then resets it to null.
	/// </summary>
	private String tutorialData = string.Empty;
	
	/// <summary>
	/// Ids compared with TutorialDataModel.TutorialId; the names containing "Step" are matched
	/// against step models rather than top-level tutorials.
	/// </summary>
	public static int TutorialWelcome					= 1;
	
	public static int TutorialGameState 					= 7;
	public static int TutorialStepGymGameState		  		= 70;
	public static int TutorialStepJumpRopeGameState			= 71;
	public static int TutorialGoodLuck 						= 14;
	public static int TutorialNoStaminaInActivity			= 15;
	public static int TutorialHealthkit						= 16;
	public static int TutorialShop 							= 8;
	public static int TutorialStepShopButton			  	= 80;
	public static int TutorialStepShopInfoFoodButton  		= 83;
	public static int TutorialStepShopBuyFoodButton		= 85;
	public static int TutorialStepShopExitButton		  	= 86;
	public static int TutorialStepKitchenGameState			= 87;
	public static int TutorialStepInventoryFoodButton 		= 89;

	public static int TutorialGymBoxing 					= 9;
	public static int TutorialGymTreadmill 					= 10;
	public static int TutorialGymJumpRope 					= 11;
	public static int TutorialGymDumbbells 					= 12;
	public static int TutorialSleep 						= 13;
	public static int TutorialStepSleepGameState			= 132;
	public static int TutorialStepSleepWakeUp				= 134;
	
	/// <summary>
	/// Holds the ids of finished tutorials: those with a stored key at Initialize, plus ids added
	/// when a tutorial is completed or skipped.
	/// </summary>
	public List<int> tutorialsCompleted = new List<int>();

	public UI.Controllers.HUDTutorialViewController HUDTutorialViewController { get; set; }

	public TutorialDataModel CurrentTutorial {
		get { return currentTutorial; }
		set { currentTutorial = value; }
	}
	
	public TutorialDataModel CurrentTutorialStep {
		get { return currentTutorialStep; }
		set { currentTutorialStep = value; }
	}
	
	/// <summary>
	/// Registers with the engine before the base Awake runs.
	/// </summary>
	public override void Awake(){
		GameEngine.Instance.AddManager(this);
		base.Awake();
	}
	
	public void Initialize(){
		// Sorts by ascending id, so GetNextFirstSessionTutorial returns the lowest unfinished id;
		// for example, if 1 is done and 7 is not, 7 comes next.
		itemList.Sort((TutorialDataModel p1, TutorialDataModel p2) => { return p1.TutorialId - p2.TutorialId; });

		for(var i = 0; i < itemList.Count; i++){
			// Only top-level tutorials are restored; steps never get their own completion key.
			if(itemList[i].IsStep == false){
				var idUserDataKey = string.Format ("Tutorial_{0}", itemList[i].TutorialId);
				if(UserDataManager.Instance.HasUserData (idUserDataKey)){
					tutorialsCompleted.Add (itemList[i].TutorialId);
				}
			}
		}
	}

	public void PostInitialize(){
		
		//set main tutorial status
		var firstSessionCompleted = this.FirstSessionTutorialsCompleted ();
		// Starts the sequence after a 3-second delay when fewer first-session tutorials are done
		// than exist, e.g. 2 of 5.
		if( firstSessionCompleted == 0 || firstSessionCompleted < this.GetFirstSessionTutorialsNumber ()){
			this.StartFirstSessionTutorials (3);
		}
		
		GameEngine.Instance.EventManager.AddListener<GameEvents.ResourcesEvent>(OnResources);
		
	}
	
	public bool Ready(){
		return ready;
	}
	
	public override void SetData(string data){
		base.SetData(data);
		// The manager reports Ready only after the base has taken the data.
		ready = true;
	}
	
	public void StartTutorial(int tutorialId, string data = null){
		tutorialData = data;
		// Find returns null for an unknown id, and CreateTutorial then reads that model directly.
		CurrentTutorial = GetTutorialById(tutorialId);
		this.CreateTutorial (CurrentTutorial);
	}

	void CreateTutorial(TutorialDataModel tutorial){
		HUDTutorialViewController = UI.Controllers.HUDTutorialViewController.Create (tutorial, tutorial.NormalCamera);
		HUDTutorialViewController.ShowView ();
		// Stat auto-update is paused for the sleep tutorial; it resumes when the sleep game-state
		// step completes, when the sleep tutorial completes, or when it is skipped.
		if(tutorial.TutorialId == TutorialSleep){
			StatsManager.Instance.SetAutoUpdate(false, "CreateTutorial");
		}
	}

	
	public TutorialDataModel GetTutorialById(int id){
		return itemList.Find (e => e.TutorialId == id);
	}
	
	public TutorialDataModel GetNextFirstSessionTutorial(){
		
		for(int i=0;i<itemList.Count;i++){
			if(itemList[i].ETutorialType == TutorialDataModel.EnumTutorialType.FirstSession){
				if(!tutorialsCompleted.Contains(itemList[i].TutorialId)){
					return itemList[i];
				}
			}
		}
		
		return null;
	}
	
	public bool IsMainTutorialFinished(){
		return this.FirstSessionTutorialsCompleted () >= this.GetFirstSessionTutorialsNumber ();
	}

	public bool IsShopTutorialFinished(){
		return tutorialsCompleted.Contains (TutorialManager.TutorialShop);
	}

	public bool IsSleepTutorialFinished(){
		return tutorialsCompleted.Contains (TutorialManager.TutorialSleep);
	}

	private int GetFirstSessionTutorialsNumber(){
		var tutorialNumber = 0;
		
		for(int i=0;i<itemList.Count;i++){
			if(itemList[i].ETutorialType == TutorialDataModel.EnumTutorialType.FirstSession){
				tutorialNumber++;
			}
		}
		
		return tutorialNumber;
	}
	
	/// <summary>
	/// The coroutine runs on this MonoBehaviour, so it stops if the object is disabled.
	/// </summary>
	private void StartFirstSessionTutorials(float waitTime = 0){
		StartCoroutine (StartFirstSessionTutorialCoroutine (waitTime));
	}
	
	private IEnumerator StartFirstSessionTutorialCoroutine(float waitTime = 0){
		
		while(PlayerManager.Instance == null){
			yield return null;
		}
		
		// A sleeping player gets no first-session tutorial; the check happens again at the next
		// PostInitialize or completion.
		if(PlayerManager.Instance.IsSleeping){
			yield break;
		}
		
		// Waits until the GUI exists and the splash screen is gone.
		while(GUIManager.Instance == null || GUIManager.Instance.HUDSplashScreenViewController.SplashScreenView != null){
			yield return null;
		}
		
		if(TutorialManager.Instance.CurrentTutorial != null){
			yield break;
		}
		
		TutorialDataModel tutorial = this.GetNextFirstSessionTutorial ();
		if(tutorial != null){
			// CurrentTutorial is claimed before the delay, so resource-triggered tutorials see a
			// tutorial running and stay out during the wait.
			CurrentTutorial = tutorial;
			yield return new WaitForEndOfFrame();
			
			yield return new WaitForSeconds (waitTime);
			this.CreateTutorial(tutorial);
		}
	}
	
	public void ShowNextStep(TutorialDataModel nextStep){
		// A null step is ignored, and the current step is left unchanged.
		if(nextStep != null){
			CurrentTutorialStep = nextStep;
			
			this.CreateTutorial (nextStep);
		}
	}
	
	public bool IsTutorialValid(int tutorialId){
		return tutorialId > 0;
	}
	
	public bool IsTutorialCompleted(int tutorialId){
		return tutorialsCompleted.Contains (tutorialId);
	}
	
	/// <summary>
	/// Advances within tutorialDataModel. A null tutorialStep shows Steps[0]. Otherwise the step is
	/// found by reference: the last step finishes the parent, and any other step shows the one
	/// after it. A step that is not in the list does nothing.
	/// </summary>
	public void CompleteStepTutorial(TutorialDataModel tutorialStep, TutorialDataModel tutorialDataModel){
		
		if(tutorialStep == null){
			ShowNextStep(tutorialDataModel.Steps[0]);
		}else{
			
			for(int i=0;i<tutorialDataModel.Steps.Count;i++){
				if(tutorialDataModel.Steps[i] == tutorialStep){
					
					if(i == tutorialDataModel.Steps.Count-1){
						tutorialDataModel.IsTutorialStepsCompleted = true;
						
						this.CompleteTutorial(tutorialDataModel);
						
					}else{
						ShowNextStep(tutorialDataModel.Steps[i+1]);
					}
				}
			}

			// This re-enables the auto-update that CreateTutorial paused for the sleep tutorial.
			if(tutorialStep.TutorialId == TutorialStepSleepGameState){
				StatsManager.Instance.SetAutoUpdate(true, "CompleteStep");
			}
		}
	}
	
	/// <summary>
	/// Despite its name, this overload applies the model's stats and then runs the completion path.
	/// It does not open a view.
	/// </summary>
	public void StartTutorial(TutorialDataModel tutorialDataModel){
		tutorialDataModel.ApplyStats();
		this.CompleteTutorial (tutorialDataModel);
	}
	
	private void CompleteTutorial(TutorialDataModel tutorialDataModel){
		// A step advances within CurrentTutorial, not within the step's own parent list.
		if(tutorialDataModel.IsStep){
			this.CompleteStepTutorial(tutorialDataModel, this.CurrentTutorial);
		}else{
			// A tutorial with unfinished steps begins at its first step instead of being recorded
			// as done.
			if(tutorialDataModel.IsTutorialStepsCompleted == false && tutorialDataModel.Steps != null && tutorialDataModel.Steps.Count > 0){
				this.CompleteStepTutorial(null, this.CurrentTutorial);
			}else{

				tutorialsCompleted.Add (tutorialDataModel.TutorialId);

				var idUserDataKey = string.Format ("Tutorial_{0}", tutorialDataModel.TutorialId);
				UserDataManager.Instance.SetTutorial(idUserDataKey, true);

				// The type is read from CurrentTutorial, so CurrentTutorial must be non-null here.
				if(CurrentTutorial.ETutorialType == TutorialDataModel.EnumTutorialType.FirstSession){
					var firstSessionCompleted = this.FirstSessionTutorialsCompleted ();
					// Both current fields are cleared, also after the last one: the coroutine that
					// restarts the sequence and every later tutorial wait for CurrentTutorial to be null.
					CurrentTutorial = null;
					CurrentTutorialStep = null;
					if( firstSessionCompleted == 0 || firstSessionCompleted < this.GetFirstSessionTutorialsNumber ()){
						
						// The next tutorial in the sequence starts after 0.1 seconds.
						StartFirstSessionTutorials(0.1f);
					}
				} else {
	                CurrentTutorial = null;
	                CurrentTutorialStep = null;
					// The follow-up chain: Good Luck forces the shop tutorial, and the shop
					// tutorial forces the sleep tutorial. Finishing sleep also marks the
					// no-stamina tutorial as done.
					if(tutorialDataModel.TutorialId == TutorialGoodLuck){
						CheckAndApplyShopTutorial(true);
					}else if(tutorialDataModel.TutorialId == TutorialShop){
						// A forced sleep tutorial can still be blocked by the shop popup being
						// open or by a gym activity.
						CheckAndApplySleepTutorial(true);
					}else if(tutorialDataModel.TutorialId == TutorialNoStaminaInActivity && !GameStateManager.Instance.PlayerIsInGymActivity && !IsTutorialCompleted(TutorialGoodLuck)){
						// Closed after the run's reward ended, which could not start Good Luck while it ran.
						StartTutorial(TutorialGoodLuck);
					}else if (tutorialDataModel.TutorialId == TutorialSleep){
						StatsManager.Instance.SetAutoUpdate(true,"Tutorial");
						
						if (!TutorialManager.Instance.IsTutorialCompleted (TutorialManager.TutorialNoStaminaInActivity) ){
							tutorialsCompleted.Add (TutorialManager.TutorialNoStaminaInActivity);
							
							var noStaminaUserDataKey = string.Format ("Tutorial_{0}", TutorialManager.TutorialNoStaminaInActivity);
							UserDataManager.Instance.SetTutorial(noStaminaUserDataKey, true);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Needs a non-null CurrentTutorial. It records the skip, stores the keys, and then clears all
	/// current state.
	/// </summary>
	public void SkipTutorial(){
		tutorialsCompleted.Add (CurrentTutorial.TutorialId);
		
		var idUserDataKey = string.Format ("Tutorial_{0}", CurrentTutorial.TutorialId);
		UserDataManager.Instance.SetTutorial(idUserDataKey, true);
		
		if(CurrentTutorial.ETutorialType == TutorialDataModel.EnumTutorialType.FirstSession){
			// Only the stored keys are set for the rest of the first-session sequence;
			// tutorialsCompleted itself gains just the current id.
			for(int i=0;i<itemList.Count;i++){
				if(itemList[i].ETutorialType == TutorialDataModel.EnumTutorialType.FirstSession){
					//set first session tutorials completed
					idUserDataKey = string.Format ("Tutorial_{0}", itemList[i].TutorialId);
					UserDataManager.Instance.SetTutorial(idUserDataKey, true);
				}
			}
		}
		
		// Skipping any of the four gym tutorials also counts Good Luck as done, as long as it was
		// not finished already.
		if(IsTutorialCompleted(TutorialManager.TutorialGoodLuck) == false){
			if(CurrentTutorial.TutorialId == TutorialManager.TutorialGymJumpRope ||
				CurrentTutorial.TutorialId == TutorialManager.TutorialGymTreadmill ||
					CurrentTutorial.TutorialId == TutorialManager.TutorialGymDumbbells ||
						CurrentTutorial.TutorialId == TutorialManager.TutorialGymBoxing){
				
				tutorialsCompleted.Add (TutorialManager.TutorialGoodLuck);
				idUserDataKey = string.Format ("Tutorial_{0}", TutorialManager.TutorialGoodLuck);
				UserDataManager.Instance.SetTutorial(idUserDataKey, true);
			}
		}
		
		if( CurrentTutorial.TutorialId == TutorialSleep){
			StatsManager.Instance.SetAutoUpdate(true,"TutorialSleepSkipped");
			
			if (!TutorialManager.Instance.IsTutorialCompleted (TutorialManager.TutorialNoStaminaInActivity) ){
				tutorialsCompleted.Add (TutorialManager.TutorialNoStaminaInActivity);
				
				idUserDataKey = string.Format ("Tutorial_{0}", TutorialManager.TutorialNoStaminaInActivity);
				UserDataManager.Instance.SetTutorial(idUserDataKey, true);
			}

		}
		
		// Saves the settings before any popup or state change below.
		GameEngine.Instance.SaveSettings();
		
		//active popups
		if(CurrentTutorial.TutorialId == TutorialManager.TutorialShop && !string.IsNullOrEmpty(tutorialData)){
			
			switch( tutorialData){
			case "ShopButton":
			case "StaminaButton":
				GUIManager.Instance.ActivePopupShop (true, UI.Popups.Controllers.EShopState.Food);
				break;
			case "KitchenButton":
				GUIManager.Instance.ActivePopupShop (false, UI.Popups.Controllers.EShopState.None);
				GameStateManager.Instance.ChangeGameState(new GameStateKitchen());
				break;
			}
		}
		
		CurrentTutorial = null;
		CurrentTutorialStep = null;
		tutorialData = null;
	}
	
	/// <summary>
	/// Counts finished ids whose model is first-session. Each id in tutorialsCompleted must match a
	/// loaded model, because the lookup result is used without a null check.
	/// </summary>
	public int FirstSessionTutorialsCompleted(){
		int firstSessionTutorials = 0;
		
		for(int i=0;i<tutorialsCompleted.Count;i++){
			var t = GetTutorialById (tutorialsCompleted[i]);
			if(t.ETutorialType == TutorialDataModel.EnumTutorialType.FirstSession){
				firstSessionTutorials ++;
			}
		}
		
		return firstSessionTutorials;
	}
	
	/// <summary>
	/// Returns true only when the sleep tutorial actually starts. It is blocked once finished,
	/// during a gym activity, or while the shop popup is shown.
	/// </summary>
	public bool CheckAndApplySleepTutorial(bool forceTutorial = false){
		
		//block sleep tutorial other tutorial in progress
		if(TutorialManager.Instance.IsSleepTutorialFinished() || GameStateManager.Instance.PlayerIsInGymActivity || 
			(GUIManager.Instance.PopupShopViewController != null && GUIManager.Instance.PopupShopViewController.IsShown)){
			return false;
		}
		
		if(TutorialManager.Instance.CurrentTutorial == null){

			var applyTutorial = false;
			if(forceTutorial){
				applyTutorial = true;
			}else{
				var currentHealthPercent = StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.STAMINA);
				// The setting is a percentage; for example, a value of 25 becomes 0.25, matching
				// GetPercentResource's 0 to 1 range.
				var healthPercentNeeded = SettingsGlobalsManager.Instance.GetSettings("ThinkingBubbleInfo").GetProperty<float>("StaminaPercent") / 100f;

				applyTutorial = currentHealthPercent <= healthPercentNeeded;
			}

			if(applyTutorial){
				// Closes the inventory and moves the player to the bedroom before the tutorial
				// view opens.
				if(GUIManager.Instance.IsInventoryShown()){
					GUIManager.Instance.ActivateInventory(false, UI.Popups.Controllers.EInventoryState.Food);
				}

				if (!GameStateManager.Instance.IsInState<GameStateBedroom>()){
					GameStateManager.Instance.ChangeGameState(new GameStateBedroom());
				}
				
				GUIManager.Instance.ActiveHUDThinkingBubblesForceState(UI.Controllers.EBubbleType.BEDROOM);
				
				TutorialManager.Instance.StartTutorial(TutorialManager.TutorialSleep);
				
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns false only when blocked; if it is not blocked, it returns true even when no tutorial
	/// was started.
	/// </summary>
	public bool CheckAndApplyShopTutorial(bool forceTutorial = false, string source = null){
		//block food tutorial in gym
		if(TutorialManager.Instance.IsShopTutorialFinished() || GameStateManager.Instance.PlayerIsInGymActivity){
			return false;
		}
		
		if(TutorialManager.Instance.CurrentTutorial == null){
			
			var applyTutorial = false;
			if(forceTutorial){
				applyTutorial = true;
			}else{
				var currentHungerPercent = StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.FOOD);
				// The threshold is a percentage, as in the sleep check; for example, 30 becomes
				// 0.3.
				var hungerPercentNeeded = SettingsGlobalsManager.Instance.GetSettings("ThinkingBubbleInfo").GetProperty<float>("HungerPercent") / 100f;
				
				applyTutorial = currentHungerPercent <= hungerPercentNeeded;
			}
			
			if(applyTutorial){
				if (!GameStateManager.Instance.IsInState<GameStateBedroom>()){
					GameStateManager.Instance.ChangeGameState(new GameStateBedroom());
				}
				GUIManager.Instance.ActiveHUDThinkingBubblesForceState(UI.Controllers.EBubbleType.FOOD);
				// The source is stored as tutorialData for SkipTutorial.
				TutorialManager.Instance.StartTutorial(TutorialManager.TutorialShop, source);
			}
		}
		return true;
	}

	
	/// <summary>
	/// Resource changes trigger the shop and sleep tutorials, except while the player sleeps, while
	/// a tutorial runs, or while in the gym state.
	/// </summary>
	private void OnResources(GameEvents.ResourcesEvent e){

		if(PlayerManager.Instance.IsSleeping){
			return;
		}

		if(TutorialManager.Instance.CurrentTutorial != null){
			return;
		}

		if(GameStateManager.Instance.IsInState<GameStateGym>()){
			return;
		}
		
		switch(e.ResourceType){
		case Resource.ResourceType.FOOD:
			if(TutorialManager.Instance.IsShopTutorialFinished ()){
                return;
			}

			var currentHungerPercent = StatsManager.Instance.GetPercentResource (StatDataModel.EnumStatsType.FOOD);
			// Food has a fixed 0.2 gate here, and CheckAndApplyShopTutorial then applies the
			// settings threshold, so both must pass. For example, 0.15 with a setting of 10 does
			// not start it.
			if(currentHungerPercent <= 0.2f){
				CheckAndApplyShopTutorial();
			}
			break;
		case Resource.ResourceType.STAMINA:
			if(TutorialManager.Instance.IsSleepTutorialFinished()){
				return;
			}

			// Stamina has no gate here; CheckAndApplySleepTutorial applies the settings threshold.
			CheckAndApplySleepTutorial();
			break;
		}
		
	}
}
