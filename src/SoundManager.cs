/*
 * Plays music, effect and UI sounds from a pool of inactive soundPrefab instances. SpawnSound
 * moves an instance from the free list to the used list and grows the pool by five when it is
 * empty; OnSoundEnds, passed to Sound.Play, deactivates the instance and returns it to the free
 * list. Player animation sounds are registered by event name and, when triggered, gated by a step
 * count and by clip weights on animator layers 0 and 3; Update stops tracked ones whose animations
 * have ended. Awake registers the manager and its event listeners, Initialize fills the pool and
 * loads clips, and PostInitialize applies the saved settings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviourSingleton<SoundManager> , ManagerInterface
{

  /// <summary>
  /// Must carry a Sound component, because InternalPlay and MuteAllExceptUI call
  /// GetComponent&lt;Sound&gt; and use the result without a check.
  /// </summary>
  public GameObject soundPrefab;
  /// <summary>
  /// The looping music currently playing, or null after StopMusic.
  /// </summary>
  Sound playingMusic;

  // Music stye
  public enum Music
  {
    Main,
    Box
  };

  // Internal audiosources pool
  List<GameObject> freePool = new List<GameObject>();
  /// <summary>
  /// Active instances; MuteAllExceptUI walks this list, so only sounds already playing are affected
  /// by a mute change.
  /// </summary>
  List<GameObject> usedPool = new List<GameObject>();

  // Music soundtracks 
  Dictionary<Music, AudioClip> musicClips = new Dictionary<Music, AudioClip>();

  // Sounds triggered by player anims
  private class SoundByPlayerAnimEvent
  {
    public AudioClip[] clips;
    public AudioClip fatClip;

    public string[] anims;
    public bool stoppableOnPlay;
    public float volume;
    /// <summary>
    /// The event plays on every steps-th trigger; stepsCounter counts all triggers, including the
    /// ones rejected later.
    /// </summary>
    public int steps;
    public int stepsCounter;

    // Handles multiple clips
    public int playCounter;

    /// <summary>
    /// Loads each file into its slot in order; volume and steps default to 1, which makes every
    /// trigger eligible at full volume.
    /// </summary>
    public SoundByPlayerAnimEvent(string[] files, string[] animsName, bool stoppable, float volume = 1f, int steps = 1)
    {
      clips = new AudioClip[files.Length];

      for (int i = 0; i < files.Length; i++)
        clips[i] = Resources.Load<AudioClip>(files[i]);
      anims = animsName;
      stoppableOnPlay = stoppable;
      this.volume = volume;
      this.steps = steps;
    }

    public AudioClip Clip
    {
      get
      {
        // When the player's FatBlend is at least 0.7, the fat variant replaces the rotation and
        // playCounter does not advance.
        if(fatClip != null && MonoBehaviourSingleton<Player>.Instance.FatBlend >= 0.7f)
        {
          return fatClip;     
        }

        // Round robin over the clips: with two clips, successive calls return clip 0, 1, 0, 1.
        return clips[playCounter++ % clips.Length];
      }
    }

    public int NumAnims
    {
      get
      {
        // A null anims list counts as zero, and then no animation check applies to the event.
        return anims != null ? anims.Length : 0;
      }
    }

    public void SetFatClip(string file)
    {
      fatClip = Resources.Load<AudioClip>(file);
    }
  }

  Dictionary<string, SoundByPlayerAnimEvent> soundsByEvent = new Dictionary<string, SoundByPlayerAnimEvent>();
  Dictionary<string, Sound> playingSoundsByEvent = new Dictionary<string, Sound>();

  /// <summary>
  /// Only these animator layers are searched, by both IsPlayingAnim and GetAnimWeight.
  /// </summary>
  int[] animLayers = new int[] { 0, 3 };
  Animator playerAnimator;

  /// <summary>
  /// Used both for the initial pool and for each growth step in SpawnSound.
  /// </summary>
  const int initialNumAudioSources = 5;
  /// <summary>
  /// Serves as the music fade-in time in PlayMusic and as the fade-out time in StopMusic.
  /// </summary>
  const float musicFadeValue = 0.8f;
  /// <summary>
  /// Clip weights at or below this value count as not playing, in both the trigger check and the
  /// Update check.
  /// </summary>
  const float minValidAnimWeight = 0.01f;

  bool muteExceptUI;

  //-----------------------------------------------------------------------------------------------------------
	public void Awake () 
  {
    // Registration happens in Awake so that the engine can call Initialize and PostInitialize
    // later and the state events reach this manager.
    MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);
    MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.MusicState>(OnMusicState);
    MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.AudioState>(OnAudioState);
  }
  //-----------------------------------------------------------------------------------------------------------
  public bool Ready()
  {
    return true;
  }
  //-----------------------------------------------------------------------------------------------------------
  public void Initialize()
  {
    //------
    CreateSounds(initialNumAudioSources);
    //------
    musicClips[Music.Main] = Resources.Load<AudioClip>("Music/Fit the fat Main Theme");
    musicClips[Music.Box] = Resources.Load<AudioClip>("Music/Box Music");

    //------
    Resources.LoadAll("FX/");

    //------
    PreloadPlayerSounds();
  }
  //-----------------------------------------------------------------------------------------------------------
  public void PostInitialize()
  {
    // The saved settings: sounds muted when off, and the music starts now that the game is loaded.
    MuteAllExceptUI = !MonoBehaviourSingleton<PlayerManager>.Instance.AudioEnabled;
    // Music starts here only when the saved setting allows it; later changes arrive through
    // OnMusicState.
    if(MonoBehaviourSingleton<PlayerManager>.Instance.MusicEnabled)
      PlayMusic(Music.Main);
  }
  //-----------------------------------------------------------------------------------------------------------

  // Update is called once per frame
  public void Update () 
  {
		if(playingSoundsByEvent.Count > 0)
    {
      // Keys are gathered first and removed afterwards, because a Dictionary cannot be modified
      // while it is being enumerated.
      List<string> toEraseList = new List<string>();

      // Check if any sound needs to be removed from here
      foreach(string key in playingSoundsByEvent.Keys) 
      {
        Sound snd = playingSoundsByEvent[key];

        // A finished sound is only dropped from tracking; its instance has already gone back to
        // the pool through OnSoundEnds.
        if(!snd.IsPlaying)
        {
          toEraseList.Add(key);
        }
        else if(soundsByEvent[key].NumAnims > 0)
        {
          // A sound tied to animations is faded out over 0.1 seconds once none of its clips plays
          // above the minimum weight.
          if(!IsPlayingAnim(soundsByEvent[key].anims))
          {
            playingSoundsByEvent[key].Stop(0.1f);
            toEraseList.Add(key);
          }
        }
      }

      // Remove them
      foreach(string key in toEraseList)
      {
        playingSoundsByEvent.Remove(key);
      }
    }
	}
  //-----------------------------------------------------------------------------------------------------------
  public Sound PlayFX(string path, float volume = 1f, bool loop = false, float fadeIn = 0f)
  {
    // The clip is loaded by path on every call, and a looping sound keeps its pooled instance
    // until it is stopped.
    return InternalPlay(Resources.Load<AudioClip>(path), volume, loop, fadeIn, Sound.Type.FX);
  }
  //-----------------------------------------------------------------------------------------------------------
  public Sound PlayUI(string path, float volume = 1f, bool loop = false, float fadeIn = 0f)
  {
    return InternalPlay(Resources.Load<AudioClip>(path), volume, loop, fadeIn, Sound.Type.UI);
  }
  //-----------------------------------------------------------------------------------------------------------
  public void LoadSoundPlayerAnimEvent(string eventName, string[] files, string[] animsName = null, 
                                       float volume = 1f, int steps = 1, bool stoppable = false)
  {
    // The first registration under a name wins; later calls with the same name are ignored.
    if(soundsByEvent.ContainsKey(eventName))
    {
      return;
    }

    soundsByEvent[eventName] = new SoundByPlayerAnimEvent(files, animsName, stoppable, volume, steps);
  }
  //-----------------------------------------------------------------------------------------------------------
  public void LoadSoundPlayerAnimEvent(string eventName, string file, string[] animsName = null, 
                                       float volume = 1f, int steps = 1, bool stoppable = false)
  {
    LoadSoundPlayerAnimEvent(eventName, new string[] {file}, animsName, volume, steps, stoppable);
  }
  //-----------------------------------------------------------------------------------------------------------
  public void LoadSoundPlayerAnimEvent(string eventName, string file, string animsName, 
                                       float volume = 1f, int steps = 1, bool stoppable = false)
  {
    LoadSoundPlayerAnimEvent(eventName, new string[] {file}, new string[] {animsName}, volume, steps, stoppable);
  }
  //-----------------------------------------------------------------------------------------------------------
  public void AddFatSoundPlayerAnimEvent(string eventName, string file)
  {
    // A fat variant can only be attached to an event that is already loaded, which is why each fat
    // call follows its load call.
    if(!soundsByEvent.ContainsKey(eventName))
    {
      Debug.LogFormat("Error! {0} event does not exist", eventName);
      return;
    }

    soundsByEvent[eventName].SetFatClip(file);
  }
  //-----------------------------------------------------------------------------------------------------------
  public Sound PlaySoundByPlayerAnimEvent(string eventName)
  {
    if(playerAnimator == null)
    {
      // The player's animator is fetched on the first trigger and cached for later calls.
      playerAnimator = MonoBehaviourSingleton<Player>.Instance.animator;
    }

    if(!soundsByEvent.ContainsKey(eventName))
    {
      return null;
    }

    SoundByPlayerAnimEvent e = soundsByEvent[eventName];
    e.stepsCounter++;

    // Example with steps 2: the first trigger makes the counter 1 and 1 % 2 is not 0, so it is
    // skipped; the second trigger plays.
    if(e.stepsCounter % e.steps != 0)
    {
      return null;
    }

    // Events without animation names always pass the weight gate.
    float animWeight = 1f;
    if(e.NumAnims > 0)
    {
      // The first listed clip found on a searched layer decides, even if its weight is low. If
      // none is found the weight stays 0 and the trigger is rejected.
      animWeight = 0f;

      //Find a valid anim between the given
      foreach (string s in e.anims)
      {
        float w = GetAnimWeight(s);

        if(w > -1f)
        {
          animWeight = w;
          break;
        }
      }
    }

    if(animWeight <= minValidAnimWeight)
    {
      return null;
    }

    //------
    if(playingSoundsByEvent.ContainsKey(eventName))
    {
      // Stop previous if should
      if(e.stoppableOnPlay)
      {
        // A stoppable event fades its previous sound over 0.1 seconds and starts a new one in its
        // place.
        playingSoundsByEvent[eventName].Stop(0.1f);
        playingSoundsByEvent[eventName] = InternalPlay(e.Clip, e.volume, false, 0f, Sound.Type.FX);
        return playingSoundsByEvent[eventName];
      }
    }
    else
    {
      playingSoundsByEvent.Add(eventName, InternalPlay(e.Clip, e.volume, false, 0f, Sound.Type.FX));
      return playingSoundsByEvent[eventName];
    }   
    
    // A non-stoppable event that is still tracked returns null, so its sounds never overlap.
    return null;
  }
  //-----------------------------------------------------------------------------------------------------------
  public void PlayMusic(Music theme)
  {
    // Ignore if we are already playing the music
    if(playingMusic != null && musicClips[theme] == playingMusic.Clip)
      return;

    StopMusic();
    // Music loops, so it stays in the used pool until StopMusic fades it out.
    playingMusic = InternalPlay(musicClips[theme], 1f, true, musicFadeValue, Sound.Type.Music);
    Debug.LogFormat("[SoundManager] Playing music {0}", theme);
  }
  //-----------------------------------------------------------------------------------------------------------
  public void StopMusic()
  {
    if(playingMusic != null)
    {
      // The reference is cleared at once while the old sound fades, so PlayMusic can start the
      // next theme immediately.
      playingMusic.Stop(musicFadeValue);
      playingMusic = null;
      Debug.Log("[SoundManager] Music stopped");
    }
  }

  //-----------------------------------------------------------------------------------------------------------
  public bool MuteAllExceptUI
  {
    get
    {
      return muteExceptUI;
    }

    set
    {
      // UI sounds are skipped, so they keep whatever mute state they already had.
      muteExceptUI = value;

      // Mute all except ui. Keep with the state it was for ui sounds
      foreach(GameObject snd in usedPool)
      {
        Sound comp = snd.GetComponent<Sound>();

        if(comp.IsUI)
          continue;

        comp.Mute(muteExceptUI);
      }
    }
  }

  //-----------------------------------------------------------------------------------------------------------
  void OnMusicState(GameEvents.MusicState state)
  {
    if(state.Enabled)
      PlayMusic(Music.Main);
    else
      StopMusic();
  }
  //-----------------------------------------------------------------------------------------------------------
  void OnAudioState(GameEvents.AudioState state)
  {
    // The music sound is not a UI sound, so the line above muted it along with the effects.
    MuteAllExceptUI = !state.Enabled;

    // The music has its own setting.
    if(playingMusic != null)
      playingMusic.Mute(false);
  }

  //-----------------------------------------------------------------------------------------------------------
  bool IsPlayingAnim(string[] anims)
  {
    // Returns true as soon as any listed clip runs on layer 0 or 3 with a weight above the
    // minimum.
    foreach(int layer in animLayers)
    {
      AnimatorClipInfo[] clips =  playerAnimator.GetCurrentAnimatorClipInfo(layer);

      foreach(AnimatorClipInfo clip in clips)
      {
        // Is it on the given layer?
        if(anims.Contains(clip.clip.name) && clip.weight > minValidAnimWeight)
        {
          return true;
        }
      }
    }

    return false;
  }
  //-----------------------------------------------------------------------------------------------------------
  float GetAnimWeight(string anim)
  {
    foreach(int layer in animLayers)
    {
      AnimatorClipInfo[] clips =  playerAnimator.GetCurrentAnimatorClipInfo(layer);

      foreach(AnimatorClipInfo clip in clips)
      {
        if(clip.clip.name == anim)
        {
          return clip.weight;
        }
      }
    }

    // -1 marks a clip that was not found, which keeps it apart from a clip found with weight 0.
    return -1f;
  }
  //-----------------------------------------------------------------------------------------------------------
  Sound InternalPlay (AudioClip clip, float volume, bool loop, float fadeIn, Sound.Type sndType)
  {
    GameObject go = SpawnSound();
    Sound soundComp = go.GetComponent<Sound>();

    // OnSoundEnds is passed as the end callback, so the instance goes back to the free pool when
    // the sound ends.
    soundComp.Play(clip, OnSoundEnds, volume, loop, fadeIn, sndType);
    return soundComp;
  }

  //-----------------------------------------------------------------------------------------------------------
  void OnSoundEnds(Sound sound)
  {
    RecycleSound(sound.gameObject);
  }
  //-----------------------------------------------------------------------------------------------------------
  GameObject SpawnSound()
  {
    if (freePool.Count == 0)
      CreateSounds(initialNumAudioSources);

    // Takes the first free instance and activates it before it moves to the used list.
    GameObject go = freePool[0];
    go.SetActive(true);
    freePool.RemoveAt(0);
    usedPool.Add(go);

    return go;
  }

  //-----------------------------------------------------------------------------------------------------------
  void RecycleSound(GameObject sound)
  {
    // Deactivated instances stay parented under the manager for reuse.
    sound.SetActive(false);
    usedPool.Remove(sound);
    freePool.Add(sound);
  }

  //-----------------------------------------------------------------------------------------------------------
  void CreateSounds(int number)
  {
    for (int i = 0; i < number; i++)
    {
      GameObject go = Instantiate(soundPrefab, Vector3.zero, Quaternion.identity);
      go.SetActive(false);
      go.transform.parent = transform;
      freePool.Add(go);
    }
  }

  //-----------------------------------------------------------------------------------------------------------
  void PreloadPlayerSounds()
  {
    // Events given no animation names play whenever they are triggered; the others need one of
    // their named clips to be active on the player.
    LoadSoundPlayerAnimEvent("TreadmillUp", "FX/Treadmill Inplace");
    LoadSoundPlayerAnimEvent("TreadmillDown", "FX/DownThreadmill");
    LoadSoundPlayerAnimEvent("TreadmillFall", "FX/FallTreadmill");

    string[] clips = new string[] {"FX/StumbleTreadmill 01", "FX/StumbleTreadmill 02"};
    // The stumble event is stoppable and alternates between its two clips.
    LoadSoundPlayerAnimEvent("TreadmillStumble", clips, null, 1f, 1, true);

    LoadSoundPlayerAnimEvent("StartDrinking", "FX/Drinks");
    LoadSoundPlayerAnimEvent("StartEating", "FX/eat");
    LoadSoundPlayerAnimEvent("StartEatingSpoon", "FX/EatSpoon");

    LoadSoundPlayerAnimEvent("NotEat", "FX/NotEat", "not_eat");

    clips = new string[] {"body_build_normal", "body_build_fat"};
    LoadSoundPlayerAnimEvent("BodyBuild", "FX/BodyBuild", clips);

    LoadSoundPlayerAnimEvent("GotoBed", "FX/go to bed");
    LoadSoundPlayerAnimEvent("WakeUp", "FX/Wake up- Roll And Jump out of bed");

    // The idle events play at volume 0.1 on every second trigger.
    LoadSoundPlayerAnimEvent("Idle", "FX/Idle", "Idle", 0.1f, 2);
    LoadSoundPlayerAnimEvent("IdleTired", "FX/IdleTired", "idle_tired", 0.1f, 2);
    LoadSoundPlayerAnimEvent("IdleVeryTired", "FX/IdleVeryTired", "idle_very_tired", 0.1f, 2);

    LoadSoundPlayerAnimEvent("JumpRope", "FX/JumpRope");
    LoadSoundPlayerAnimEvent("JumpRopeDouble", "FX/JumpRopeDouble");
    LoadSoundPlayerAnimEvent("JumpRopeLeft", "FX/JumpRopeLeft");
    LoadSoundPlayerAnimEvent("JumpRopeRight", "FX/JumpRopeRight");
    LoadSoundPlayerAnimEvent("JumpRopeStumble", "FX/JumpRopeStumble");
    LoadSoundPlayerAnimEvent("JumpRopeFall", "FX/JumpRopeFall");

    LoadSoundPlayerAnimEvent("SitTired", "FX/Sit tired_Normal", "sit_tired_normal");
    AddFatSoundPlayerAnimEvent("SitTired", "FX/Sit tired_Fat");

    clips = new string[] {"eat_cheat_meal_normal", "eat_cheat_meal_fat"};
    LoadSoundPlayerAnimEvent("CheatMeal", "FX/CheatMeal", clips);

    LoadSoundPlayerAnimEvent("Farting", "FX/Farting", "farting");
    AddFatSoundPlayerAnimEvent("Farting", "FX/Farting_Fat");

    LoadSoundPlayerAnimEvent("Hungry", "FX/Hungry_Normal", "hungry_normal");
    AddFatSoundPlayerAnimEvent("Hungry", "FX/Hungry_Fat");

    LoadSoundPlayerAnimEvent("Pushups", "FX/Pushups", "pushups");

    LoadSoundPlayerAnimEvent("FunnyFaces", "FX/FunnyFaces", "funny_faces_fat");

    clips = new string[] {"FX/Scratch_Head 01", "FX/Scratch_Head 02"};
    LoadSoundPlayerAnimEvent("ScratchHead", clips, new string[] {"scratch_head"});

    LoadSoundPlayerAnimEvent("HitPunch", "FX/HitPunching");
    LoadSoundPlayerAnimEvent("HighFiveStart", "FX/High Five A");
    LoadSoundPlayerAnimEvent("HighFiveEnd", "FX/High Five C");
    LoadSoundPlayerAnimEvent("MissPunch", "FX/MissPunch");

    clips = new string[] {"FX/StreightJab 01", "FX/StreightJab 02", "FX/StreightJab 03"};
    LoadSoundPlayerAnimEvent("StreightJab", clips);

    LoadSoundPlayerAnimEvent("Soldier", "FX/Soldier", "soldier");
    LoadSoundPlayerAnimEvent("Robot", "FX/Robot 01", "robot");

    clips = new string[] {"FX/Left foot step 2", "FX/Left foot step"};
    LoadSoundPlayerAnimEvent("LeftFoot", clips);

    clips = new string[] {"FX/Right foot step 2", "FX/Right foot step"};
    LoadSoundPlayerAnimEvent("RightFoot", clips);

    // The cast selects the string[] overload, because a bare null would be ambiguous between the
    // overloads that take a string and a string[].
    LoadSoundPlayerAnimEvent("Snore", "FX/Ronquido Loop", (string[])null);
    LoadSoundPlayerAnimEvent("Strech", "FX/Stretch_normal", "strech");
    LoadSoundPlayerAnimEvent("Hyperactive", "FX/Hyperactive", (string[])null);

    // Each touch event plays its normal clip and switches to the fat variant added after it once
    // FatBlend reaches 0.7.
    LoadSoundPlayerAnimEvent("TouchBody01", "FX/TouchReaction 01", "touch_left_up");
    AddFatSoundPlayerAnimEvent("TouchBody01", "FX/Touch _Body 01");

    LoadSoundPlayerAnimEvent("TouchBody02", "FX/TouchReaction 02", "touch_center_up");
    AddFatSoundPlayerAnimEvent("TouchBody02", "FX/Touch _Body 02");

    LoadSoundPlayerAnimEvent("TouchBody03", "FX/TouchReaction 03", "touch_right_up");
    AddFatSoundPlayerAnimEvent("TouchBody03", "FX/Touch _Body 03");

    LoadSoundPlayerAnimEvent("TouchBody04", "FX/TouchReaction 04", "touch_left_down");
    AddFatSoundPlayerAnimEvent("TouchBody04", "FX/Touch _Body 04");

    LoadSoundPlayerAnimEvent("TouchBody05", "FX/TouchReaction 05", "touch_center_down");
    AddFatSoundPlayerAnimEvent("TouchBody05", "FX/Touch _Body 05");

    LoadSoundPlayerAnimEvent("TouchBody06", "FX/TouchReaction 06", "touch_right_down");
    AddFatSoundPlayerAnimEvent("TouchBody06", "FX/Touch _Body 06");
  }
  //-----------------------------------------------------------------------------------------------------------
}
