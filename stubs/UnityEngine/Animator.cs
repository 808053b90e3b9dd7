// Stand-in for UnityEngine.Animator, AnimatorClipInfo, AnimationClip and HumanBodyBones: parameters, triggers and layer weights are kept; no clip plays.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// No controller is rebuilt: a parameter exists once set, and a layer once asked for by name
	/// (index 0 is the base layer, weight 1; a new layer starts at weight 0). A placeholder declares its
	/// layers in order by the children of its child "Layers" (prefab lines such as "Model/Layers/Facial: Transform").
	/// </summary>
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
		private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		private readonly List<string> _layers = new List<string> { "Base Layer" };
		private readonly List<float> _layerWeights = new List<float> { 1f };

		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) { return _floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetInteger(string name, int value) { _ints[name] = value; }
		public void SetBool(string name, bool value) { _bools[name] = value; }
		public void SetTrigger(string name) { _bools[name] = true; }

		public int GetLayerIndex(string layerName)
		{
			if (_layers.Count == 1)
			{
				Transform declared = transform.Find("Layers");
				if (declared != null) foreach (Transform layer in declared) { _layers.Add(layer.name); _layerWeights.Add(0f); }
			}
			int i = _layers.IndexOf(layerName);
			if (i >= 0) return i;
			_layers.Add(layerName);
			_layerWeights.Add(0f);
			return _layers.Count - 1;
		}
		public float GetLayerWeight(int layerIndex)
		{
			return layerIndex >= 0 && layerIndex < _layerWeights.Count ? _layerWeights[layerIndex] : 0f;
		}
		public void SetLayerWeight(int layerIndex, float weight)
		{
			if (layerIndex <= 0 || layerIndex >= _layerWeights.Count) return;
			_layerWeights[layerIndex] = weight;
		}

		/// <summary>No clip plays on any layer.</summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public class AnimationClip : Object { }

	/// <summary>The humanoid body bones, without the fingers.</summary>
	public enum HumanBodyBones
	{
		Hips = 0, LeftUpperLeg = 1, RightUpperLeg = 2, LeftLowerLeg = 3, RightLowerLeg = 4, LeftFoot = 5, RightFoot = 6,
		Spine = 7, Chest = 8, Neck = 9, Head = 10, LeftShoulder = 11, RightShoulder = 12, LeftUpperArm = 13, RightUpperArm = 14,
		LeftLowerArm = 15, RightLowerArm = 16, LeftHand = 17, RightHand = 18, LeftToes = 19, RightToes = 20, LeftEye = 21,
		RightEye = 22, Jaw = 23
	}
}
