/*
 * Drives the persistent player character each frame: it maps stat values onto body blend shapes
 * and a fat-pose layer, and blends the facial-expression, reaction and tired-idle animator layers.
 * Update runs its steps only once the stats manager is ready, in a fixed order: body shape, tired
 * idle, facial expressions, reactions, patrol movement, then the powerup brightness pulse on the
 * equipped wardrobe. Public calls mostly set fields that the next Update consumes. For example,
 * PlayReaction fills reactionExpression, assigning CurrentPatrol starts walking, and
 * SetPowerupColor starts the pulse. Awake resolves animator layers before Start fetches stamina,
 * equips the recorded wardrobe and hooks animation events.
 */
using Utils;
using UnityEngine;
using GameEvents;
using System;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviourSingleton<Player>, PlayerSkeletonInterface
{
    public Animator animator;
    public AnimationEventDispatcher animationEventDispatcher;
    /// <summary>
    /// Rate per second at which SHOW raises effectColor from 1 to 2; at the default 0.5 the rise
    /// takes two seconds.
    /// </summary>
    public float fadeInSpeed = 0.5f;
    /// <summary>
    /// Rate per second at which HIDE lowers effectColor back from 2 to 1.
    /// </summary>
    public float fadeOutSpeed = 0.5f;
    public Transform playerTransform;
    public Transform cameraTransform;
    public SkinnedMeshRenderer skinnedMesh;
    /// <summary>
    /// Units per second along the patrol spline; one lap lasts the spline length divided by this
    /// value.
    /// </summary>
    public float TravellingSpeed = 2f;
    [HideInInspector]
    public Material defaultMaterial;

    /// <summary>
    /// Blend shape indices looked up by name in Start; they stay 0 when the mesh has fewer than
    /// three blend shapes, and Update then skips writing them.
    /// </summary>
    int fatBlendShapeIndex;
    int muscleBlendShapeIndex;
    int skinnyBlendShapeIndex;

    /// <summary>
    /// Animator layer indices resolved once in Awake and reused by every per-frame layer-weight
    /// call.
    /// </summary>
    int facialLayerIndex;
    int fatBlendLayerIndex;
    int reactionsLayerIndex;

    /// <summary>
    /// Normalized position on the current patrol spline, from 0 to 1; it wraps back to 0 after
    /// passing 1.
    /// </summary>
    float patrolProgress;

    /// <summary>
    /// Camera local position captured in Start and restored by ResetCameraPosition.
    /// </summary>
    Vector3 originalCameraPos;

    /// <summary>
    /// Pulse cycle: SetPowerupColor enters SHOW, which rises into STAY, holds, then HIDE falls back
    /// to NONE.
    /// </summary>
    public enum PowerupEffectState { NONE, HIDE, STAY, SHOW };
    /// <summary>
    /// Grey level written to the wardrobe colour; it rests at 1 (white) and peaks at 2.
    /// </summary>
    float effectColor = 1f;
    float effectTime  = 1f;

    #region Facial Expressions

    /// <summary>
    /// Pairs an animator parameter value with an optional lifetime; a Timeout of zero or below
    /// never expires, which is how indefinite expressions and reactions are stored.
    /// </summary>
    class TimedAnimation
    {
        private float currentTime;

        public float Animation;
        public float Timeout;
        /// <summary>
        /// When set, the reaction update drives the tired-idle parameter and UpdateIdle stays out.
        /// </summary>
        public bool  RemoveTiredIdle { get; private set; }
        /// <summary>
        /// When set, UpdateFacialExpressions leaves the facial layer weight and value to
        /// SetFacialExpressionWeight.
        /// </summary>
        public bool  ManualControl { get; private set; }

        public TimedAnimation(float animation, float time, bool removeTiredIdle=false, bool manualControl=false)
        {
            currentTime = 0f;
            Animation = animation;
            Timeout = time;
            RemoveTiredIdle = removeTiredIdle;
            ManualControl = manualControl;
        }

        public bool Expired
        {
            get
            {
                if (Timeout > 0f) return currentTime >= Timeout;
                return false;
            }
        }

        /// <summary>
        /// Must be called once per frame for Expired to track real elapsed time.
        /// </summary>
        public void Update()
        {
            currentTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// currentExpression is the standing face, temporaryExpression overrides it until expiry,
    /// reactionExpression is the playing reaction, and lastReactionExpression is the one fading out
    /// after StopCurrentReaction.
    /// </summary>
    TimedAnimation currentExpression, temporaryExpression, reactionExpression, lastReactionExpression;

    #endregion
    #region Expose Methods

    public float FatBlend
    {
        // Fat counts fully but muscle only at 40%, whichever is larger; e.g. Fat 30 and Muscle 100
        // give max(0.30, 0.40) = 0.40. Stats are read as 0–100.
        get { return Mathf.Clamp01(Mathf.Max(Fat / 100f, Muscle / 100f * 0.4f)); }
    }

    public float Fat
    {
        // Read live from the stats manager on every access, so each call reflects the current
        // value.
        get { return MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT); }
    }

    public float Muscle
    {
        get { return MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE); }
    }

    public float Thin
    {
        get { return MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN); }
    }

    public CurvySpline CurrentPatrol
    {
        get { return currentPatrol; }
        // Assigning a spline starts walking; assigning null leaves playerState unchanged, so
        // CancelPatrol and ResetPatrol set the state themselves.
        set
        {
            currentPatrol = value;
            if (currentPatrol != null)
            {
                playerState = PlayerState.Walk;
            }
        }
    }

    #endregion
    #region Animation

    /// <summary>
    /// Subscribed in Start; forwards each animation event to the current game state, then to the
    /// sound manager.
    /// </summary>
    void OnAnimationEvent(GameObject sender, string eventName)
    {
        MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState.OnAnimationEvent(sender, eventName);
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySoundByPlayerAnimEvent(eventName);
    }

    #endregion

    /// <summary>
    /// Restarts at SHOW from the current effectColor, so a mid-cycle call continues brightening
    /// from wherever the pulse was.
    /// </summary>
    public void SetPowerupColor()
    {
        powerupEffectState = PowerupEffectState.SHOW;
    }

    #region Equipment Rendering

    [SerializeField]
    Color sleepingColor;

    /// <summary>
    /// True tints the wardrobe with the serialized sleeping colour, false restores white; does
    /// nothing when no wardrobe is equipped.
    /// </summary>
    public void SetWardrobeColor(bool active)
    {
        if (currentWardrobe != null)
        {
            currentWardrobe.SetColor(active ? sleepingColor : Color.white);
        }
    }

    /// <summary>
    /// Advances the pulse one frame. With default speeds SHOW takes 2 s to go from 1 to 2, STAY
    /// holds 1 s, and HIDE takes 2 s back to 1, where the state returns to NONE and the colour
    /// snaps to exactly 1.
    /// </summary>
    void UpdateColor()
    {
        if (powerupEffectState == PowerupEffectState.NONE)
        {
            return;
        }
        else if (powerupEffectState == PowerupEffectState.HIDE)
        {
            effectColor -= Time.deltaTime * fadeOutSpeed;
            if(effectColor <= 1.0f)
            {
                powerupEffectState  = PowerupEffectState.NONE;
                effectColor = 1.0f;
            }
        }
        else if(powerupEffectState == PowerupEffectState.STAY)
        {
            effectTime += Time.deltaTime;
            if(effectTime >= 1.0f)
            {
                powerupEffectState = PowerupEffectState.HIDE;
            }
        }
        else if (powerupEffectState == PowerupEffectState.SHOW)
        {
            effectColor += Time.deltaTime * fadeInSpeed;
            if(effectColor >= 2.0f)
            {
                // STAY holds the peak for one second before HIDE.
                effectTime = 0.0f;
                powerupEffectState = PowerupEffectState.STAY;
            }
            
        }

        // Values above 1 brighten past white; the colour is written only while a pulse runs,
        // because NONE returns early.
        if (currentWardrobe != null)
        {
            currentWardrobe.SetColor(new Color(effectColor, effectColor, effectColor));
        }
    }

    #endregion
    #region Animator

    /// <summary>
    /// A live temporary expression wins; otherwise the standing one is used and an expired
    /// temporary is dropped. The layer weight moves by 1 per second, so a face fades fully in or
    /// out in one second.
    /// </summary>
    void UpdateFacialExpressions()
    {
        float weight = animator.GetLayerWeight(facialLayerIndex);

        // Do not update this layer weight if the facial expression is manually controlled.
        TimedAnimation expression = null;
        if (temporaryExpression != null && !temporaryExpression.Expired)
        {
            expression = temporaryExpression;
        }
        else if (currentExpression != null)
        {
            temporaryExpression = null;
            expression = currentExpression;
        }

        if (expression != null)
        {
            if (!expression.ManualControl)
            {
                weight = Mathf.Clamp01(weight + Time.deltaTime);
                animator.SetLayerWeight(facialLayerIndex, weight);
                animator.SetFloat(AnimationConstants.Parameters.FacialExpression, expression.Animation);
            }

            // Timers advance even under manual control, so a temporary expression still expires on
            // schedule.
            expression.Update();
        }
        else
        {
            // With no expression the layer fades out and the parameter returns to the neutral
            // face.
            weight = Mathf.Clamp01(weight - Time.deltaTime);
            animator.SetLayerWeight(facialLayerIndex, weight);
            animator.SetFloat(AnimationConstants.Parameters.FacialExpression, AnimationConstants.Facial.Normal);
        }
    }

    /// <summary>
    /// Walk loops along the spline, RecoverIdlePosition walks to the fixed point (4, 0, -3), and
    /// Idle turns to yaw 0 before ending in None.
    /// </summary>
    void UpdatePatrol()
    {
        if (playerState == PlayerState.Walk)
        {
            animator.SetBool(AnimationConstants.Parameters.Walk,true);
            // Adds the fraction of a lap covered this frame: a 10-unit spline at speed 2 takes 5
            // s, so each second adds 0.2. CurrentPatrol must be set while walking.
            patrolProgress += Time.deltaTime / (CurrentPatrol.Length / TravellingSpeed);
    
            if (patrolProgress > 1)
            {
                // Wrapping to 0 restarts the lap at the spline start instead of interpolating past
                // its end.
                patrolProgress = 0;
            }
    
            transform.position = CurrentPatrol.InterpolateFast(patrolProgress);
            transform.rotation = CurrentPatrol.GetOrientationFast(patrolProgress);
        }
        else if(playerState == PlayerState.RecoverIdlePosition)
        {
            animator.SetBool(AnimationConstants.Parameters.Walk, true);
            // Moves at 3 units per second and switches to Idle only once the position equals the
            // target.
            if (RestorePosition(MonoBehaviourSingleton<Player>.Instance.transform.position, new Vector3(4f, 0f, -3f), 3f))
            {
                playerState = PlayerState.Idle;
            }
        }
        else if (playerState == PlayerState.Idle)
        {
            animator.SetBool(AnimationConstants.Parameters.Walk, false);
            // Eases yaw toward 0; once AngleDifference reports under one degree, the sequence ends
            // and an interstitial ad is requested.
            float rotation = Rotate(0f, 3f);
            if(MathUtils.AngleDifference(0f, rotation) < 1f)
            {
                playerState = PlayerState.None;
                MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("IdleAnimationEnded");
            }
        }
    }

    /// <summary>
    /// While a reaction plays, its layer fades in at 1.5 per second, reaching full in about 0.67 s.
    /// After StopCurrentReaction the previous reaction fades out at the same rate and is forgotten
    /// once the weight reaches 0.
    /// </summary>
    void UpdateReactions()
    {
        float weight = animator.GetLayerWeight(reactionsLayerIndex);

        if (reactionExpression != null)
        {
            weight = Mathf.Clamp01(weight + 1.5f * Time.deltaTime);
            animator.SetLayerWeight(reactionsLayerIndex, weight);
            animator.SetFloat(AnimationConstants.Parameters.Reaction, reactionExpression.Animation);

            reactionExpression.Update();

            // Pushes tired idle toward 0 while the reaction plays; UpdateIdle does not interfere
            // because ReactionRemovesIdle is true.
            if (reactionExpression.RemoveTiredIdle)
            {
                float currentIdle = animator.GetFloat(AnimationConstants.Parameters.Idle);
                currentIdle   = Mathf.Clamp01(currentIdle - 1.5f * Time.deltaTime);
                animator.SetFloat(AnimationConstants.Parameters.Idle, currentIdle);
            }
        }
        else if (lastReactionExpression != null)
        {
            weight = Mathf.Clamp01(weight - 1.5f * Time.deltaTime);
            animator.SetLayerWeight(reactionsLayerIndex, weight);
            animator.SetFloat(AnimationConstants.Parameters.Reaction, AnimationConstants.Facial.Normal);

            if (lastReactionExpression.RemoveTiredIdle)
            {
                // Same target as UpdateIdle. Below 20% of max stamina the value is 1 minus stamina
                // over that threshold, and moving toward it at 3 per second brings tiredness back
                // as the reaction fades.
                float stamina = staminaStat.Max * 0.2f;
                float idle = Mathf.Clamp01(1f - (staminaStat.Value / stamina));

                float currentIdle = animator.GetFloat(AnimationConstants.Parameters.Idle);
                currentIdle = Mathf.MoveTowards(currentIdle, idle, 3 * Time.deltaTime);
                currentIdle = Mathf.Clamp01(currentIdle);
                animator.SetFloat(AnimationConstants.Parameters.Idle, currentIdle);
            }

            if (weight <= 0f)
            {
                lastReactionExpression = null;
            }
        }
    }

    /// <summary>
    /// Sets an indefinite standing expression with Timeout -1, which never expires, replacing any
    /// previous one.
    /// </summary>
    public void SetFacialExpression(float expression, bool removeTired = false, bool manualControl = false)
    {
        currentExpression = new TimedAnimation(expression, -1f, removeTired, manualControl);
    }

    /// <summary>
    /// Applies only when the standing expression is manually controlled; otherwise the per-frame
    /// ramp keeps ownership of the weight.
    /// </summary>
    public void SetFacialExpressionWeight(float weight)
    {
        if (currentExpression != null && currentExpression.ManualControl)
        {
            animator.SetLayerWeight(facialLayerIndex, weight);
            animator.SetFloat(AnimationConstants.Parameters.FacialExpression, currentExpression.Animation);
        }
    }

    /// <summary>
    /// With animated true the layer fades out over about one second in UpdateFacialExpressions;
    /// false zeroes it at once.
    /// </summary>
    public void RemoveFacialExpression(bool animated = true)
    {
        currentExpression = null;
        temporaryExpression = null;
        if (!animated)
        {
            animator.SetLayerWeight(facialLayerIndex, 0f);
        }
    }

    /// <summary>
    /// A non-positive time is ignored, since such a timer would never expire. The parameter is set
    /// immediately so the face shows without waiting a frame.
    /// </summary>
    public void PushFacialExpression(float expression, float time)
    {
        if (time > 0f)
        {
            temporaryExpression = new TimedAnimation(expression, time, false, false);
            animator.SetFloat(AnimationConstants.Parameters.FacialExpression, expression);
        }
    }

    /// <summary>
    /// Any playing reaction is stopped first so its additive layer fades out instead of overlapping
    /// the triggered animation.
    /// </summary>
    public void SetTriggerAnimation(string anim)
    {
        if (IsPlayingReaction())
        {
            StopCurrentReaction();
        }

        animator.SetTrigger(anim);
    }

    /// <summary>
    /// Ignored while any reaction is playing; the new reaction has no timeout and lasts until
    /// StopCurrentReaction.
    /// </summary>
    public void PlayReaction(float reaction, bool removeTiredIdle=false)
    {
        if (!IsPlayingReaction())
        {
            reactionExpression = new TimedAnimation(reaction, -1f, removeTiredIdle, false);

            animator.SetTrigger(AnimationConstants.Triggers.PlayReaction);
            animator.SetFloat(AnimationConstants.Parameters.Reaction, reaction);
        }
    }

    /// <summary>
    /// With nothing playing, this sets the fade-out slot to null, so UpdateReactions stops
    /// adjusting the layer.
    /// </summary>
    public void StopCurrentReaction()
    {
        lastReactionExpression = reactionExpression;
        reactionExpression = null;
    }

    /// <summary>
    /// A negative argument matches any reaction; otherwise the current reaction's value must equal
    /// it exactly.
    /// </summary>
    public bool IsPlayingReaction(float reaction = -1f)
    {
        return reactionExpression != null && (reaction >= 0f ? reactionExpression.Animation == reaction : true);
    }

    /// <summary>
    /// Checks the playing reaction, then the one fading out, so tired idle stays suppressed until
    /// the fade-out finishes.
    /// </summary>
    public bool ReactionRemovesIdle()
    {
        TimedAnimation reaction = null;
        if (reactionExpression != null)
        {
            reaction = reactionExpression;
        }
        else if (lastReactionExpression != null)
        {
            reaction = lastReactionExpression;
        }

        return reaction != null && reaction.RemoveTiredIdle;
    }

    /// <summary>
    /// Shows a confused face for 3 seconds alongside a head-scratch reaction; does nothing if a
    /// reaction is already playing.
    /// </summary>
    public void PlayConfused()
    {
        if (!IsPlayingReaction())
        {
            PushFacialExpression(AnimationConstants.Facial.Confused, 3f);
            PlayReaction(AnimationConstants.Reaction.ScratchHead);
        }
    }

    #endregion

    /// <summary>
    /// Fetched in Start; until then UpdateIdle does nothing.
    /// </summary>
    BaseStat staminaStat;
    CurvySpline currentPatrol;

    /// <summary>
    /// Threshold is 20% of max stamina. E.g. Max 100 gives 20, and Value 5 gives 1 − 5/20 = 0.75; a
    /// Value of 20 or more sets the normal idle.
    /// </summary>
    void UpdateIdle()
    {
        if (staminaStat == null) return;

        if (ReactionRemovesIdle()) return;

        float stamina = staminaStat.Max * 0.2f;
        if (staminaStat.Value < stamina)
        {
            float idle = Mathf.Clamp01(1f - (staminaStat.Value / stamina));
            animator.SetFloat(AnimationConstants.Parameters.Idle, idle);
        }
        else
        {
            animator.SetFloat(AnimationConstants.Parameters.Idle, AnimationConstants.Idle.Normal);
        }
    }

    /// <summary>
    /// Resolves layer indices before Start and keeps the object across scene loads with
    /// DontDestroyOnLoad.
    /// </summary>
    public void Awake()
    {
        name = "Player";
        facialLayerIndex = animator.GetLayerIndex(AnimationConstants.Layers.Facial);
        fatBlendLayerIndex = animator.GetLayerIndex(AnimationConstants.Layers.FatPose);
        reactionsLayerIndex = animator.GetLayerIndex(AnimationConstants.Layers.ReactionsAdditive);

        defaultMaterial = skinnedMesh.sharedMaterial;

        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    public void Start()
    {
        staminaStat = MonoBehaviourSingleton<StatsManager>.Instance.GetStat(StatDataModel.EnumStatsType.STAMINA);

        // Blend shapes are used only when the mesh has at least three; Update applies the same
        // guard.
        if (skinnedMesh.sharedMesh && skinnedMesh.sharedMesh.blendShapeCount >= 3)
        {       
            fatBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex ("Fat");
            muscleBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Strong");
            skinnyBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Thin");
        }

        // Re-equips the wardrobe the manager has recorded and resets its tint to white.
        SetWardrobe(MonoBehaviourSingleton<WardrobeItemsManager>.Instance.CurrentWardrobe);
        SetWardrobeColor(false);

        animationEventDispatcher.AnimationEvent += OnAnimationEvent;

        originalCameraPos = MonoBehaviourSingleton<Player>.Instance.cameraTransform.localPosition;

        // Other systems are notified only after stamina, wardrobe and the event hook-up are in
        // place.
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new PlayerCreated());
    }

    Dictionary<HumanBodyBones, Transform> mBonesDictionary;

    /// <summary>
    /// Built lazily from the serialized Bones list on first access; Dictionary.Add throws if two
    /// entries share a bone name, and later edits to Bones are not picked up.
    /// </summary>
    Dictionary<HumanBodyBones, Transform> BonesDictionary
    {
        get
        {
            if (mBonesDictionary == null)
            {
                mBonesDictionary = new Dictionary<HumanBodyBones, Transform>();
                Bones.ForEach(bone =>
                              {
                                  mBonesDictionary.Add(bone.name, bone.transform);
                              });
            }
            return mBonesDictionary;
        }
    }

    [SerializeField]
    List<BoneObject> Bones;

    PlayerWardrobe currentWardrobe;

    /// <summary>
    /// Skips the whole frame until stats are ready, since the shape, idle and facial steps read
    /// them.
    /// </summary>
    public void Update()
    {
        if (!MonoBehaviourSingleton<StatsManager>.Instance.Ready()) return;

        if (skinnedMesh.sharedMesh && skinnedMesh.sharedMesh.blendShapeCount >= 3)
        {
            // Stat values pass straight through as blend shape weights, which Unity expresses on a
            // 0–100 scale.
            skinnedMesh.SetBlendShapeWeight (fatBlendShapeIndex, Fat);
            skinnedMesh.SetBlendShapeWeight (muscleBlendShapeIndex, Muscle);
            skinnedMesh.SetBlendShapeWeight (skinnyBlendShapeIndex, Thin);
            animator.SetLayerWeight (fatBlendLayerIndex, FatBlend);
            animator.SetFloat(AnimationConstants.Parameters.ActivityFatBlend, FatBlend);
        }

        UpdateIdle ();
        UpdateFacialExpressions ();
        UpdateReactions ();
        UpdatePatrol();
        UpdateColor();
    }

    /// <summary>
    /// FatBlend scaled back to 0–100; e.g. 0.4 becomes 40.
    /// </summary>
    public float GetFatBlendAmount()
    {
        return FatBlend * 100f;
    }

    public Renderer GetMesh()
    {
        return skinnedMesh;
    }

    #region PlayerSkeletonInterface implementation
    /// <summary>
    /// Looks only in the serialized bone map, not the transform hierarchy.
    /// </summary>
    public bool TryGetBone(HumanBodyBones bone, out Transform transform)
    {
        transform = null;
        if (BonesDictionary.ContainsKey(bone))
        {
            transform = BonesDictionary[bone];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Depth-first search that checks the node before its children and returns the first match;
    /// with no match, bone stays null and the result is false.
    /// </summary>
    public bool TryGetBoneInHierarchy(Transform current, string name, out Transform bone)
    {
        bone = null;
        // if we find the bone, stop searching
        if (current.name.Equals(name))
        {
            bone = current;
        }
        else
        {
            for (int i = 0; i < current.childCount; i++)
            {
                if (TryGetBoneInHierarchy(current.GetChild(i), name, out bone))
                {
                    return true;
                }
            }
        }

        return bone != null;
    }
    #endregion

    /// <summary>
    /// Unequips and destroys the current wardrobe and records the new one in the manager even when
    /// it is null. The prefab is instantiated and parented only when a prefab name is set.
    /// </summary>
    public void SetWardrobe(WardrobeDataModel wardrobe)
    {
        Debug.LogFormat("[Player] Settings wardrobe to {0}", wardrobe == null ? "nothing" : wardrobe.ItemId);

        if (currentWardrobe != null)
        {
            currentWardrobe.UnEquip();
            Destroy(currentWardrobe);
            currentWardrobe= null;
        }

        MonoBehaviourSingleton<WardrobeItemsManager>.Instance.CurrentWardrobe = wardrobe;

        if (wardrobe != null && !string.IsNullOrEmpty(wardrobe.PrefabName))
        {
            currentWardrobe = Instantiate<PlayerWardrobe>(wardrobe.LoadedWardrobeItem);
            currentWardrobe.Equip(this);
            currentWardrobe.transform.parent = transform;
        }
    }

    public Vector3 CameraPosition()
    {
        return cameraTransform.position;
    }

    public Vector3 PlayerPosition()
    {
        return playerTransform.position;
    }

    public void ResetCameraPosition() 
    {
        MonoBehaviourSingleton<Player>.Instance.cameraTransform.localPosition = originalCameraPos;
    }

    public void RotateTowards(Vector3 rotation)
    {
        // Started by method name, so repeated calls run side by side.
        StartCoroutine("UpdateRotation", rotation);
    }

    /// <summary>
    /// Each fixed step lerps from the current rotation toward the target with a growing factor.
    /// Time gains half a fixed step per iteration, so the loop lasts about two seconds of fixed
    /// updates.
    /// </summary>
    IEnumerator UpdateRotation(Vector3 rotation) 
    {
        float time = 0f;
        Quaternion orientation = Quaternion.Euler(rotation);
        while(time < 1f) {
            transform.rotation = Quaternion.Lerp(transform.rotation, orientation, time);
            time += Time.fixedDeltaTime * 0.5f;

            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }

    /// <summary>
    /// Stops at once: clears the spline and progress, snaps rotation to identity and sets state
    /// None.
    /// </summary>
    public void CancelPatrol()
    {
        CurrentPatrol = null;
        patrolProgress = 0f;
        animator.SetBool(AnimationConstants.Parameters.Walk, false);
        transform.rotation = Quaternion.identity;
        playerState = PlayerState.None;
    }

    /// <summary>
    /// Unlike CancelPatrol, this walks back: the character faces (4, 0, -3), UpdatePatrol moves it
    /// there and then turns it to yaw 0. Does nothing without an active patrol.
    /// </summary>
    public void ResetPatrol()
    {
        if (CurrentPatrol == null)
        {
            return;
        }

        patrolProgress = 0f;
        transform.LookAt(new Vector3(4f, 0f, -3f));
        CurrentPatrol = null;
        playerState = PlayerState.RecoverIdlePosition;
    }

    /// <summary>
    /// Moves by at most speed × deltaTime. MoveTowards returns the target exactly once it is within
    /// reach, so the comparison turns true on arrival.
    /// </summary>
    private bool RestorePosition(Vector3 from, Vector3 to, float speed) 
    {
        Vector3 pos = transform.position;
        pos = Vector3.MoveTowards(from, to, speed * Time.deltaTime);
        transform.position = pos;

        return (transform.position == to);
    }

    /// <summary>
    /// LerpAngle takes the shorter way round; the factor speed × deltaTime gives an easing
    /// approach, and the new yaw is returned.
    /// </summary>
    private float Rotate(float angleToBeRotated, float speed)
    {
        Vector3 rot = transform.localEulerAngles;
        rot.y = Mathf.LerpAngle(rot.y, angleToBeRotated, speed * Time.deltaTime);
        transform.localEulerAngles = rot;

        return rot.y;
    }

    public enum PlayerState
    {
        None,
        Idle,
        Walk,
        RecoverIdlePosition
    }
    /// <summary>
    /// Starts as None, so there is no patrol movement until CurrentPatrol or ResetPatrol changes
    /// it.
    /// </summary>
    PlayerState playerState;

    PowerupEffectState powerupEffectState;
}
