/*
 * Exposes debug controls to the SRDebug options panel. Properties and methods are grouped by
 * Category attributes: getters read live values from game singletons, setters write them back, and
 * parameterless methods act as buttons. One shared instance is reached through Current. The camera
 * entries edit the active settings of a SmoothFollowCamera that is found once under the main
 * camera. The nested attributes carry a label, a slider step, a slider range and a sort order for
 * the panel to read.
 */
using System;
using System.ComponentModel;
using System.Timers;

using UnityEngine;

/// <summary>
/// Sample SRDebugging properties.
/// </summary>
public class SROptions
{
	private SmoothFollowCamera _cachedCamera;

    /// <summary>
    /// Created once when the class is first used. Every caller of Current gets this same object, so
    /// the cached camera and the camera cycle count are shared.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    public event SROptionsPropertyChanged PropertyChanged;


	/// <summary>
	/// Used when the GUICamera are disabled. 
	/// </summary>
	private int _camerasCount;

    #region Current
    /// <summary>
    /// The current instance of SROptions
    /// </summary>
    public static SROptions Current
    {
        get
        {
            return _current;
        }
    }

	/// <summary>
	/// Reads fat from Player but writes it through StatsManager, whose FAT resource is what
	/// FitnessManager reads for CurrentWeight.
	/// </summary>
	[Category("Player")]
    public float Fat {
		get {
			return Player.Instance.Fat;
		}
		set {
            StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FAT, value);
		}
	}

	[Category("Player")]
	public float Thin {
		get {
			return Player.Instance.Thin;
		}
		set {
            StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.THIN, value);
		}
	}

	[Category("Player")]
	public float Muscle {
		get {
			return Player.Instance.Muscle;
		}
		set {
            StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.MUSCLE, value);
		}
	}

	/// <summary>
	/// Read-only: with no setter, the panel can only show the coin count.
	/// </summary>
	[Category("Player")]
	public uint Coins {
		get {
			return InventoryManager.Instance.Coins;
		}
	}


	/// <summary>
	/// Each facial entry pushes one expression, always with the same argument of 30.
	/// </summary>
	[Category("Facial")]
	public void PushConfused()
	{
		Player.Instance.PushFacialExpression(AnimationConstants.Facial.Confused, 30);
	}

	[Category("Facial")]
	public void PushTired()
	{
		Player.Instance.PushFacialExpression(AnimationConstants.Facial.VeryTired, 30);
	}

	[Category("Facial")]
	public void PushLaugh()
	{
		Player.Instance.PushFacialExpression(AnimationConstants.Facial.LOL, 30);
	}

	// Tutorials

	[Category("Tutorials")]
	public void ShowEatTutorial()
	{
		// The debug panel is hidden first so it does not cover the tutorial, and no extra argument
		// is passed.
		SRDebug.Instance.HideDebugPanel();

		TutorialManager.Instance.StartTutorial(TutorialManager.TutorialShop, null);
	}

	[Category("Tutorials")]
	public void ShowSleepTutorial()
	{
		SRDebug.Instance.HideDebugPanel();

		TutorialManager.Instance.StartTutorial(TutorialManager.TutorialSleep, null);
	}

	#region Test Anims
	/// <summary>
	/// Each entry hides the panel and plays the reaction of the item type it passes. That item
	/// type, not the method name, decides which animation runs.
	/// </summary>
	[Category("Test Anims")]
	public void PlaySitTired()
	{
		SRDebug.Instance.HideDebugPanel();
		Player.Instance.PlayReaction(ItemData.ItemType.Eat_TakeNap);
	}

	[Category("Test Anims")]
	public void PlayPushups()
	{
		SRDebug.Instance.HideDebugPanel();
		Player.Instance.PlayReaction(ItemData.ItemType.Workout_Pushups);
	}

	[Category("Test Anims")]
	public void PlayStretch()
	{
		SRDebug.Instance.HideDebugPanel();
		Player.Instance.PlayReaction(ItemData.ItemType.Workout_StretchRope);
	}

	[Category("Test Anims")]
	public void PlayFunnyFaces()
	{
		SRDebug.Instance.HideDebugPanel();
		Player.Instance.PlayReaction(ItemData.ItemType.Eat_FunnyFaces);
	}

	[Category("Test Anims")]
	public void PlayHungry()
	{
		SRDebug.Instance.HideDebugPanel();
		Player.Instance.PlayReaction(ItemData.ItemType.Eat_Hungry);
	}


	[Category("Test Anims")]
	public void PlayRobotDancing()
	{
		SRDebug.Instance.HideDebugPanel();
		Player.Instance.PlayReaction(ItemData.ItemType.Eat_Jog);
	}

	[Category("Test Anims")]
	public void PlayFarting()
	{
		SRDebug.Instance.HideDebugPanel();
		Player.Instance.PlayReaction(ItemData.ItemType.Eat_HaveChicken);
	}

	[Category("Test Anims")]
	public void PlayBodyBuilder()
	{
		SRDebug.Instance.HideDebugPanel();
		Player.Instance.PlayReaction(ItemData.ItemType.Eat_WorkoutBike);
	}
	#endregion

    #endregion Current

	/// <summary>
	/// Looked up under Camera.main on first use and kept after that. Camera.main must exist at that
	/// point, because it is dereferenced without a check.
	/// </summary>
	private SmoothFollowCamera cachedCamera {
		get {
			if(this._cachedCamera == null)
			{
				this._cachedCamera = Camera.main.GetComponentInChildren<SmoothFollowCamera>();
			}
			return this._cachedCamera;
		}
	}

	#region Stats
	[Category("Stats")]
	public float Stamina {
		get {
			return StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.STAMINA).Value;
		}
		set {
			BaseStat staminaStat = StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.STAMINA);
			// Passes the difference between the requested and current value to Consume instead of
			// assigning. Asking for 70 while the stat holds 40 passes 30.
			float modifierAmount = value - staminaStat.Value;

			staminaStat.Consume(modifierAmount);
		}
	}

	[Category("Stats")]
	public float Mood {
		get {
			return StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.MOOD).Value;
		}
		set {
			BaseStat moodStat = StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.MOOD);
			// Uses the same difference-based change as Stamina.
			float modifierAmount = value - moodStat.Value;
			
			moodStat.Consume(modifierAmount);
		}
	}

	[Category("Stats")]
	public float Food {
		get {
			return StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.FOOD).Value;
		}
		set {
			BaseStat foodStat = StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.FOOD);
			float modifierAmount = value - foodStat.Value;

			foodStat.Consume(modifierAmount);
		}
	}
	#endregion

	#region Camera
	/// <summary>
	/// Camera entries edit currentSettings on the cached camera directly, so a change applies to
	/// whichever settings object it holds at that moment.
	/// </summary>
	[Category("Camera")]
	public string DisplayName {
		get {
			return cachedCamera.currentSettings.Name;
		}
		set {
			cachedCamera.currentSettings.Name = value;
		}
	}

	[Category("Camera")]
	public float Distance {
		get {
			return cachedCamera.currentSettings.Distance;
		}
		set {
			cachedCamera.currentSettings.Distance = value;
		}
	}

	[Category("Camera")]
	public float Height
	{
		get
		{
			return cachedCamera.currentSettings.Height;
		}
		set
		{
			cachedCamera.currentSettings.Height = value;
		}
	}

	[Category("Camera")]
	public float RotationDamping {
		get {
			return cachedCamera.currentSettings.RotationDamping;
		}
		set {
			cachedCamera.currentSettings.RotationDamping = value;
		}
	}

	[Category("Camera")]
	public float HeightDamping {
		get {
			return cachedCamera.currentSettings.HeightDamping;
		}
		set {
			cachedCamera.currentSettings.HeightDamping = value;
		}
	}

	[Category("Camera")]
	public float XOffset {
		get {
			return cachedCamera.currentSettings.TargetOffset.x;
		}
		set {
			// Vector3 is a value type, so the offset is rebuilt whole, keeping y and z, rather
			// than setting x in place.
			cachedCamera.currentSettings.TargetOffset = new Vector3(value, cachedCamera.currentSettings.TargetOffset.y, cachedCamera.currentSettings.TargetOffset.z);
		}
	}

	[Category("Camera")]
	public float YOffset {
		get {
			return cachedCamera.currentSettings.TargetOffset.y;
		}
		set {
			// Uses the same whole-vector rebuild, keeping x and z.
			cachedCamera.currentSettings.TargetOffset = new Vector3(cachedCamera.currentSettings.TargetOffset.x, value, cachedCamera.currentSettings.TargetOffset.z);
		}
	}

	[Category("Camera")]
	public float ZOffset {
		get {
			return cachedCamera.currentSettings.TargetOffset.z;
		}
		set {
			cachedCamera.currentSettings.TargetOffset = new Vector3(cachedCamera.currentSettings.TargetOffset.x, cachedCamera.currentSettings.TargetOffset.y, value);
		}
	}
	#endregion


	/// <summary>
	/// Disables the current GUICamera that has nguiCamera enabled component. 
	/// </summary>
	[Category("DisableGUICameras")]
	public void DisableGUICameras()
	{
		// Each call re-enables the camera disabled last time and disables the next one, cycling by
		// the count of calls, so the last camera is enabled again when the cycle wraps.
		UICamera[] cameras = MonoBehaviour.FindObjectsOfType<UICamera>();

		// With three cameras, the first call disables camera 0. The second enables 0 and disables
		// 1, the third enables 1 and disables 2, and the fourth enables 2 and disables 0 again.
		if(_camerasCount > 0)
		{
			cameras[(_camerasCount - 1) % cameras.Length].GetComponent<Camera>().enabled = true;
		}

		cameras[_camerasCount % cameras.Length].GetComponent<Camera>().enabled = false;

		_camerasCount ++;

		// The count is advanced before logging, so the name logged is the next camera in the
		// cycle, not the one just disabled.
		Debug.Log("DISABLE CAMERA " + cameras[_camerasCount % cameras.Length].transform.name);
	}

	[Category("Health Data")]
	public void AuthenticateHealthData()
	{
		// Hands authentication straight to HealthDataManager and, unlike the tutorial and
		// animation entries, leaves the panel open.
		HealthDataManager.Instance.Authenticate();
	}

	/// <summary>
	/// Raises the event only when there is a subscriber, and passes the property name as given,
	/// without checking it.
	/// </summary>
	public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }

    #region Nested type: DisplayNameAttribute

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;


        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    #endregion

    #region Nested type: IncrementAttribute

	/// <summary>
	/// Used only by slider
	/// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        /// <summary>
        /// The slider step, fixed once the attribute is constructed.
        /// </summary>
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    #endregion

    #region Nested type: NumberRangeAttribute

	/// <summary>
	/// Used only by Slider
	/// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        /// <summary>
        /// The slider bounds. The constructor takes min first and then max, the reverse of the
        /// field order here.
        /// </summary>
        public readonly double Max;
        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            this.Min = min;
            this.Max = max;
        }
    }

    #endregion

    #region Nested type: SortAttribute

	/// <summary>
	/// Used for Ordering Sorting the panel within the CategoryAttribute, Nothing to do with the Category itself. 
	/// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }
    #endregion
}
