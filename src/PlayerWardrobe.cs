using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An outfit. Equip moves each child named after a body bone (HumanBodyBones) onto that bone of the body
/// wearing it; the outfit's skinned meshes follow the body's fat blend through their "Fat" blend shape.
/// </summary>
public class PlayerWardrobe : MonoBehaviour
{
	private PlayerSkeletonInterface _skeleton;
	private Renderer[] _renderers;
	private readonly List<Transform> _pieces = new List<Transform>();

	void Awake()
	{
		// Taken before Equip moves pieces away, so colour and shader still reach them.
		_renderers = GetComponentsInChildren<Renderer>(true);
	}

	void Update()
	{
		if (_skeleton != null)
		{
			UpdateFatBlend();
		}
	}

	public void Equip(PlayerSkeletonInterface skeleton)
	{
		_skeleton = skeleton;

		foreach (Transform piece in transform)
		{
			HumanBodyBones boneName;
			Transform bone;
			if (Enum.TryParse(piece.name, out boneName) && skeleton.TryGetBone(boneName, out bone))
			{
				piece.SetParent(bone, false);
				_pieces.Add(piece);
			}
		}

		UpdateFatBlend();
	}

	/// <summary>
	/// Takes the outfit off the body: its pieces on the bones and the outfit itself are destroyed.
	/// </summary>
	public void UnEquip()
	{
		foreach (Transform piece in _pieces)
		{
			if (piece != null)
			{
				Destroy(piece.gameObject);
			}
		}
		_pieces.Clear();
		_skeleton = null;
		Destroy(gameObject);
	}

	public void SetColor(Color color)
	{
		foreach (Renderer meshRenderer in _renderers)
		{
			foreach (Material material in meshRenderer.materials)
			{
				material.color = color;
			}
		}
	}

	public void SetShader(Shader shader, string propertyName, float value)
	{
		foreach (Renderer meshRenderer in _renderers)
		{
			foreach (Material material in meshRenderer.materials)
			{
				material.shader = shader;
				if (!string.IsNullOrEmpty(propertyName) && material.HasProperty(propertyName))
				{
					material.SetFloat(propertyName, value);
				}
			}
		}
	}

	void UpdateFatBlend()
	{
		float fat = _skeleton.GetFatBlendAmount();
		foreach (Renderer meshRenderer in _renderers)
		{
			SkinnedMeshRenderer skinnedMesh = meshRenderer as SkinnedMeshRenderer;
			if (skinnedMesh != null && skinnedMesh.sharedMesh != null)
			{
				int index = skinnedMesh.sharedMesh.GetBlendShapeIndex("Fat");
				if (index >= 0)
				{
					skinnedMesh.SetBlendShapeWeight(index, fat);
				}
			}
		}
	}
}
