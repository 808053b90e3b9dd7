/*
 * Mirrors the main player's body shape onto a second skinned mesh, reading fat, muscle and thin
 * from the Player singleton every frame. It implements the same skeleton interface as Player, so
 * wardrobe prefabs, chosen by item id through the wardrobe manager, can be equipped on it. It can
 * also swap shaders on its own materials and the wardrobe's. Start disables every child box
 * collider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerHUD : MonoBehaviour, PlayerSkeletonInterface 
{
    public SkinnedMeshRenderer skinnedMesh;
    public Animator animator;

    private int fatBlendShapeIndex;
    private int muscleBlendShapeIndex;
    private int thinBlendShapeIndex;

    /// <summary>
    /// Built lazily from the serialized Bones list; duplicate bone names make Dictionary.Add throw.
    /// </summary>
    public Dictionary<HumanBodyBones, Transform> BonesDictionary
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
    private List<BoneObject> Bones;
    private Dictionary<HumanBodyBones, Transform> mBonesDictionary;

    PlayerWardrobe currentWardrobe;

    // Use this for initialization
    public void Start () 
    {
        // Indices are looked up only when the mesh has at least three blend shapes; otherwise they
        // stay 0.
        if (skinnedMesh.sharedMesh && skinnedMesh.sharedMesh.blendShapeCount >= 3)
        {       
            fatBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex ("Fat");
            muscleBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Strong");
            thinBlendShapeIndex = skinnedMesh.sharedMesh.GetBlendShapeIndex("Thin");
        }

        // GetComponentsInChildren includes this object's own colliders as well as its children's.
        colliders = GetComponentsInChildren<BoxCollider>();
        for (int curCol = 0; curCol < colliders.Length; ++curCol)
        {
            colliders[curCol].enabled = false;
        }
    }

    BoxCollider[] colliders;

    // Update is called once per frame
    public void Update () 
    {
        // Uses the Player's live stat getters, so this mesh tracks the player without its own
        // stats lookup.
        skinnedMesh.SetBlendShapeWeight (fatBlendShapeIndex, MonoBehaviourSingleton<Player>.Instance.Fat);
        skinnedMesh.SetBlendShapeWeight(muscleBlendShapeIndex, MonoBehaviourSingleton<Player>.Instance.Muscle);
        skinnedMesh.SetBlendShapeWeight(thinBlendShapeIndex, MonoBehaviourSingleton<Player>.Instance.Thin);
    }

    /// <summary>
    /// Delegates to Player, so the value is the player's blend on a 0–100 scale.
    /// </summary>
    public float GetFatBlendAmount()
    {
        return MonoBehaviourSingleton<Player>.Instance.GetFatBlendAmount();
    }

    public Renderer GetMesh()
    {
        return skinnedMesh;
    }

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
    /// Checks the node before its children and returns the first match; on failure, bone is null.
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

    /// <summary>
    /// Resolves the id through the wardrobe manager but, unlike Player.SetWardrobe, does not change
    /// the manager's current wardrobe. A missing entry or an empty prefab name leaves nothing
    /// equipped.
    /// </summary>
    public void SetWardrobe(string wardrobe)
    {
        if (currentWardrobe != null)
        {
            currentWardrobe.UnEquip();
            Destroy(currentWardrobe);
            currentWardrobe= null;
        }

        WardrobeDataModel wardrobeDetails = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.GetWardrobeDetails(wardrobe);

        if (wardrobeDetails != null && !string.IsNullOrEmpty(wardrobeDetails.PrefabName))
        {
            currentWardrobe = Instantiate<PlayerWardrobe>(wardrobeDetails.LoadedWardrobeItem);
            currentWardrobe.Equip(this);
            currentWardrobe.transform.parent = transform;
        }
    }

    /// <summary>
    /// Reading materials gives this renderer its own instances, so shared material assets keep
    /// their shader. The float is set only when a name is given and the material has that property;
    /// the same change is forwarded to the wardrobe.
    /// </summary>
    public void SetShader(Shader shader, string propertyName="", float value = 0f)
    {
        if (skinnedMesh != null)
        {
            for (int i = 0; i < skinnedMesh.sharedMaterials.Length; i ++)
            {
                Material m = skinnedMesh.materials[i];
                m.shader = shader;
                if (!string.IsNullOrEmpty(propertyName) && m.HasProperty(propertyName))
                {
                    m.SetFloat(propertyName, value);
                }
            }
        }

        if (currentWardrobe != null)
        {
            currentWardrobe.SetShader(shader, propertyName, value);
        }
    }
}
