/*
 * Switches individual player colliders on or off by name, using an inspector-filled list of named
 * colliders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCollision : MonoBehaviour
{
    [Serializable]
    public class PlayerColliderInfo
    {
        public string name;
        public Collider collider;
    }
 
    public List<PlayerColliderInfo> colliderList;

    /// <summary>
    /// Enables only the first entry whose name matches exactly; an unknown name does nothing.
    /// </summary>
    public void EnableCollider(string colliderName)
    {
        foreach (var col in colliderList)
        {
            if (col.name == colliderName)
            {
                Debug.LogFormat("[PlayerCollision] Enabling Collider {0}", col.name);
                col.collider.enabled = true;
                break;
            }
        }
    }

    /// <summary>
    /// Disables the first exact match and leaves every other entry alone.
    /// </summary>
    public void DisableCollider(string colliderName)
    {
        foreach (var col in colliderList)
        {
            if (col.name == colliderName)
            {
                Debug.LogFormat("[PlayerCollision] Disabling Collider {0}", col.name);
                col.collider.enabled = false;
                break;
            }
        }
    }
}
