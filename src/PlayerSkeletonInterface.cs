using UnityEngine;

/// <summary>
/// A body an outfit can be put on (the Player and the shop's preview body).
/// </summary>
public interface PlayerSkeletonInterface
{
	bool TryGetBone(HumanBodyBones bone, out Transform transform);
	bool TryGetBoneInHierarchy(Transform current, string name, out Transform bone);
	/// <summary>The body's fat blend, 0 to 100.</summary>
	float GetFatBlendAmount();
}
