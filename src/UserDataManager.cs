/*
 * Stores user values in PlayerPrefs, as strings for general data and as integers for statistics,
 * and records the name of every key written so the whole set can later be pushed to PlayFab.
 * SetupData chooses the direction: with no LocalDataAvailable flag it waits for PlayFabManager and
 * pulls server data into PlayerPrefs; otherwise it pushes local values up. Ready stays false until
 * that step completes. Pausing or quitting stops the timer session and saves, which writes both
 * key lists and flushes PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserDataManager : MonoBehaviourSingleton<UserDataManager>, ManagerInterface 
{
	/// <summary>
	/// Reported by Ready. It becomes true once setup has pulled or pushed, and nothing here sets it
	/// back to false.
	/// </summary>
	private bool ready = false;

    private List<string> _savedUserKeys;
    /// <summary>
    /// Loaded lazily from the comma-joined SavedUserKeys pref, with empty pieces dropped. A key
    /// must not contain a comma, or it would come back split in two. The list only grows, because
    /// SetUserData adds each new key once.
    /// </summary>
    private List<string> SavedUserKeys
    {
        get
        {
            if (_savedUserKeys == null)
            {
                if (PlayerPrefs.HasKey("SavedUserKeys"))
                {
                    string result = PlayerPrefs.GetString("SavedUserKeys");
                    _savedUserKeys = new List<string>(result.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                }
                else
                {
                    _savedUserKeys = new List<string>();
                }
            }
            return _savedUserKeys;
        }
    }

    private List<string> _savedStatisticKeys;
    /// <summary>
    /// Uses the same scheme as SavedUserKeys, for the integer statistic keys.
    /// </summary>
    private List<string> SavedStatisticKeys
    {
        get
        {
            if (_savedStatisticKeys == null)
            {
                if (PlayerPrefs.HasKey("SavedStatisticKeys"))
                {
                    string result = PlayerPrefs.GetString("SavedStatisticKeys");
                    _savedStatisticKeys = new List<string>(result.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                }
                else
                {
                    _savedStatisticKeys = new List<string>();
                }
            }
            return _savedStatisticKeys;
        }
    }

    // Use this for initialization
	public void Awake () 
	{
		GameEngine.Instance.AddManager(this);
	}

	public void Initialize()
	{

	}

    public void PostInitialize()
	{

	}

	public bool Ready()
	{
		return ready;
	}

    public void OnApplicationPause(bool paused) {
        // The timer suspend time is saved and the session stopped before Save flushes PlayerPrefs.
        // Resuming only restarts the session.
        if (paused) {
            Timers.SaveSuspendTime();
            Timers.StopSession();
            Save();
        } else {
            Timers.StartSession();
        }
    }

    public void OnApplicationQuit() {
        Timers.SaveSuspendTime();
        Timers.StopSession();
        Save();
    }

    /// <summary>
    /// A device without the "LocalDataAvailable" flag pulls from the server; otherwise local data
    /// is pushed up. The pull waits for the server's answer; an account with nothing to pull is new.
    /// </summary>
    public void SetupData()
    {
        // On the pull path, ready is not set here; the coroutine sets it after PlayFabManager
        // answers.
        if (ShouldSyncFromServer()) {
            StartCoroutine(SyncFromServerDelay());
        }
        else {
            SyncToServer();
            ready = true;
        }
    }

    public void Save()
    {
        // Update Saved Keys.
        SetKeysList();

        // SetKeysList runs first, so the key lists are written before the flush.
        PlayerPrefs.Save();

        Debug.Log("[UserDataManager] Local save completed!");
    }

    public void SetNewAccount()
    {
        // ShouldSyncFromServer only checks whether this key exists; the stored text is True.
        PlayerPrefs.SetString("LocalDataAvailable", Convert.ToString(true));
    }

    public bool ShouldSyncFromServer()
    {
        return !PlayerPrefs.HasKey("LocalDataAvailable");
    }

    private IEnumerator SyncFromServerDelay()
    {
        // Waits half a second, then checks once per frame until PlayFabManager reports ready.
        yield return new WaitForSeconds(0.5f);
        while (!PlayFabManager.Instance.Ready()) {
            yield return null;
        }
        SyncFromServer();
        // If ready is still false here, SyncFromServer found no user data. Setting the flag makes
        // the next launch push instead of pulling.
        if (!ready) {
            SetNewAccount();
            ready = true;
        }
        yield return null;
    }

    public void SyncFromServer()
    {
        // Only the user data count is checked, so statistics on the server are not pulled when
        // user data is empty.
        if (PlayFabManager.Instance.UserData.Count > 0) {
            Debug.Log("[UserDataManager] SyncFromServer starting");

            foreach (KeyValuePair<string, string> pair in PlayFabManager.Instance.UserData) {
                // SetUserData and SetStatistic also record each key, so the Save below stores the
                // key lists along with the values.
                SetUserData(pair.Key, pair.Value);
            }

            foreach (KeyValuePair<string, int> pair in PlayFabManager.Instance.UserStatisticsData) {
                SetStatistic(pair.Key, pair.Value);
            }

            PlayerPrefs.SetString("LocalDataAvailable", Convert.ToString(true));

            Save();

            Debug.LogFormat("[UserDataManager] Sync Finished. {0} UserData Keys. {1} UserStatisticsData Keys", PlayFabManager.Instance.UserData.Count, PlayFabManager.Instance.UserStatisticsData.Count);

            ready = true;
        }
    }

    public void SyncToServer()
    {
        // Send all saved UserData pairs to the server.
        if (SavedUserKeys.Count > 0) {
            Dictionary<string, string> userDataDic = new Dictionary<string, string>();

            foreach (string key in SavedUserKeys) {
                // Keys that are still listed but no longer present in PlayerPrefs are skipped. The
                // list never holds duplicates, so Add never meets a repeated key.
                if (PlayerPrefs.HasKey(key)) {
                    string value = PlayerPrefs.GetString(key);
                    userDataDic.Add(key, value);
                }
            }

            PlayFabManager.Instance.SaveUserData(userDataDic);
        }

        // Send all saved Statistic pairs to the server.
        if (SavedStatisticKeys.Count > 0) {
            Dictionary<string, int> userStatsDic = new Dictionary<string, int>();

            foreach (string key in SavedStatisticKeys) {
                if (PlayerPrefs.HasKey(key)) {
                    int value = PlayerPrefs.GetInt(key);
                    userStatsDic.Add(key, value);
                }
            }

            PlayFabManager.Instance.SaveStatistics(userStatsDic);
        }

        Debug.Log("[UserDataManager] Finished SyncToServer");
    }

    private void SetKeysList()
    {
        // Join all keys separated by ',' to string and save it on PlayerPrefs, so when First Sync comes, we know which keys we need to read from PlayFab. 
        if (SavedUserKeys.Count > 0) {
            string lKeys = string.Empty;
            // Joins the keys with commas and no trailing comma: a, b, c become a,b,c. An empty
            // list leaves the stored string as it was.
            for (int i = 0; i < SavedUserKeys.Count; i++) {
                lKeys += SavedUserKeys[i];
                if (i < SavedUserKeys.Count - 1)
                    lKeys += ",";
            }

            if (!string.IsNullOrEmpty(lKeys)) {
                PlayerPrefs.SetString("SavedUserKeys", lKeys);
                Debug.LogFormat("[UserDataManager] Saved {0} UserData keys", SavedUserKeys.Count);
            }
        }

        if (SavedStatisticKeys.Count > 0) {
            string lKeys = string.Empty;
            for (int i = 0; i < SavedStatisticKeys.Count; i++) {
                lKeys += SavedStatisticKeys[i];
                if (i < SavedStatisticKeys.Count - 1)
                    lKeys += ",";
            }

            if (!string.IsNullOrEmpty(lKeys)) {
                PlayerPrefs.SetString("SavedStatisticKeys", lKeys);
                Debug.LogFormat("[UserDataManager] Saved {0} SavedStatistic keys", SavedStatisticKeys.Count);
            }
        }
    }

    public void SetUserData<T>(string key, T value)
    {
        // Values are stored as text, so true becomes True and 12 becomes 12. GetUserData converts
        // them back.
        PlayerPrefs.SetString(key, Convert.ToString(value));

        if (!SavedUserKeys.Contains(key)) {
            SavedUserKeys.Add(key);
        }
    }

    public T GetUserData<T>(string key) {
        // Falls back to default(T): false for bool, 0 for int, null for string.
        return GetUserData(key, default(T));
    }

    public T GetUserData<T>(string key, T value)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // Convert.ChangeType parses the stored text into T, for example True into the bool
            // true. Text that does not parse as T throws.
            return (T)Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T));
        }
        return value;
    }

    public bool HasUserData(string key)
    {
        // Checks for any PlayerPrefs key, so it also returns true for a key written as a
        // statistic.
        return PlayerPrefs.HasKey(key);
    }

    public void SetStatistic(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);

        if (!SavedStatisticKeys.Contains(key)) {
            SavedStatisticKeys.Add(key);
        }
    }

    public int GetStatistic(string key) {
        return GetStatistic(key, 0);
    }

    public int GetStatistic(string key, int defaultValue)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetInt(key);
        }
        return defaultValue;
    }

    public bool HasStatistic(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

	#region Interaction with specific UserData (Wrappers to GenericUserData

	public void SetTutorial(string tutorialId, bool completed){
		SetUserData(tutorialId, completed);
	}

	public bool TutorialCompleted(string tutorialId){
		// A tutorial that was never written counts as not completed.
		return GetUserData<bool>(tutorialId, false);
	}
		
	#endregion
}
