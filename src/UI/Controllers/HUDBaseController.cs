/*
 * Common base for HUD controllers: it loads a view prefab into the GUI hierarchy and shows or
 * hides it, keeping the controller registered with GUIManager while the view is visible.
 * Subclasses call InstantiateHud in their constructor before touching HudView, and override Show,
 * Hide, Uninitialize and GetButtonElement as they need.
 */
using UI.Popups.Controllers;
using UI.Presenters;
using Utils;


namespace UI.Controllers
{
	public class HUDBaseController
    {
        #region Properties
        public BaseViewPresenter HudView { get; set; }
        #endregion

        #region Public Abstract Methods
        public HUDBaseController()
		{
		}

        /// <summary>
        /// Loads the prefab from Resources, instantiates it under the given camera, and stores its
        /// BaseViewPresenter; BreakIfNull is applied to both the load and the component lookup.
        /// </summary>
        protected virtual void InstantiateHud( string path, GUIManager.CameraType cameraType = GUIManager.CameraType.HUDCamera )
        {
            UnityEngine.GameObject go = UnityEngine.Resources.Load<UnityEngine.GameObject>( path ).BreakIfNull( path );
            go = MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(go, cameraType, true);
            HudView = go.GetComponent<BaseViewPresenter>().BreakIfNull();
        }

        /// <summary>
        /// Show and ShowWithoutTransition differ only in the view call at the end.
        /// </summary>
        public virtual void Show()
        {
            MonoBehaviourSingleton<GUIManager>.Instance.RegisterViewController( this );
            if (!HudView.gameObject.activeSelf) HudView.gameObject.SetActive(true);
            HudView.Show();
        }

        /// <summary>
        /// The object is deactivated only inside the callback passed to the view's Hide, whereas
        /// the controller is unregistered straight away.
        /// </summary>
        public virtual void Hide()
        {
            HudView.Hide( () => {
                HudView.gameObject.SetActive(false);
            });
            MonoBehaviourSingleton<GUIManager>.Instance.UnregisterViewController( this );
        }

        public virtual void ShowWithoutTransition()
        {
            MonoBehaviourSingleton<GUIManager>.Instance.RegisterViewController( this );
            if (!HudView.gameObject.activeSelf) HudView.gameObject.SetActive(true);
            HudView.ShowWithoutTransition();
        }

        public virtual void HideWithoutTransition()
        {
            // As Hide, this keeps the subclasses' event hookups, so showing again finds them.
            HudView.HideWithoutTransition();
            HudView.gameObject.SetActive(false);
            MonoBehaviourSingleton<GUIManager>.Instance.UnregisterViewController( this );
        }

        public virtual void Uninitialize()
        {
        }

        /// <summary>
        /// Default for controllers that expose no addressable buttons.
        /// </summary>
        public virtual UnityEngine.GameObject GetButtonElement(UIButtonType type)
        {
            return null;
        }
        #endregion

    }
}
