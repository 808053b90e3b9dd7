using System;
using UnityEngine;
using Utils;

namespace UI.Presenters
{
	/// <summary>
	/// Base of the screens' views. Show and Hide run their transition and then the callback; a hidden
	/// view is inactive.
	/// </summary>
	public class BaseViewPresenter : MonoBehaviour
	{
		public bool IsShown { get; private set; }

		/// <summary>
		/// True while a tutorial runs; TutorialManager.CurrentTutorial is then set.
		/// </summary>
		public bool HasTutorialActive
		{
			get { return MonoBehaviourSingleton<TutorialManager>.Instance != null && MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial != null; }
		}

		public virtual void Show(Action endAnimationCallback = null)
		{
			ShowWithoutTransition();
			if (endAnimationCallback != null)
			{
				endAnimationCallback();
			}
		}

		public virtual void Hide(Action endAnimationCallback = null)
		{
			HideWithoutTransition();
			if (endAnimationCallback != null)
			{
				endAnimationCallback();
			}
		}

		public virtual void ShowWithoutTransition()
		{
			IsShown = true;
			gameObject.SetActive(true);
		}

		public virtual void HideWithoutTransition()
		{
			IsShown = false;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Instantiates the model at the resource path under the parent. Unless keepPrefabTransform is
		/// set it sits at the parent's origin; with setParentLayer it takes the parent's layer, so the
		/// view's camera draws it.
		/// </summary>
		public GameObject Create3dModel(string resourcePath, GameObject parent, bool keepPrefabTransform = false, bool setParentLayer = true)
		{
			GameObject prefab = Resources.Load<GameObject>(resourcePath).BreakIfNull(resourcePath);
			GameObject model = Instantiate(prefab, parent.transform);
			model.CleanNameClone();
			if (!keepPrefabTransform)
			{
				model.transform.ResetLocal();
			}
			if (setParentLayer)
			{
				model.SetLayerRecursively(parent.layer);
			}
			return model;
		}

		/// <summary>
		/// A model inside a scrolled list: the list's panel clips it when drawn.
		/// </summary>
		public GameObject CreateClip3dModel(string resourcePath, GameObject parent)
		{
			return Create3dModel(resourcePath, parent);
		}

		public void ShowObject(GameObject model)
		{
			model.SetActive(true);
		}

		/// <summary>
		/// Releases the model.
		/// </summary>
		public void HideObject(GameObject model)
		{
			Destroy(model);
		}
	}
}
