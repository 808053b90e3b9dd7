using System;
using UnityEngine;

/// <summary>
/// One entry of a body's bone list: which humanoid bone the transform is.
/// </summary>
[Serializable]
public class BoneObject
{
	public HumanBodyBones name;
	public Transform transform;
}
