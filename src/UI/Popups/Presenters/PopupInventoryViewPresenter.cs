/*
 * Runs the inventory popup. Two tabs switch between food and power-up states, and per-frame touch
 * handling either drags a picked object under the finger or classifies a swipe. Each container's
 * arrows are greyed near the scroll ends, and an idle countdown closes the popup. Show wires the
 * tab buttons through stored delegates, forces the Food tab and listens for ResetHUDTimes, and
 * Hide undoes each of these. SetInput and CheckMovementFinger set the two flags that decide what
 * Update does with the first touch, and the countdown runs only while both are off.
 */
using System.Collections.Generic;
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
	public class PopupInventoryViewPresenter : PopupViewPresenter 
	{
        #region Buttons

        public ButtonViewPresenter PowerupsButton;
        public ButtonViewPresenter FoodButton;

        /// <summary>
        /// The tab last passed to ActivateInventoryState; a click on the tab that is already
        /// current is ignored.
        /// </summary>
        EInventoryState _currentState;

        public event System.EventHandler OnPowerupsButtonClickedEvent;
        public event System.EventHandler OnFoodButtonClickedEvent;
        /// <summary>
        /// The handlers are kept so Hide can remove the same delegate instances that Show added.
        /// </summary>
        System.EventHandler<UI.Presenters.ButtonPresenterEventArgs> _powerupsClicked, _foodClicked;

        bool _objectActive;
        bool _checkMovementFinger;
        GameObject _moveObject;

        Vector2 _initFingerPosition = Vector2.zero;

        public event System.EventHandler DragPropButtonClicked;
        public event System.EventHandler DiscardPropButtonClicked;

        float _outputAngleRad;

        public List<ShopSubContainerViewPresenter> InventoryContainerViewList;

        /// <summary>
        /// Idle limit in seconds before the popup closes itself; it is 10 until InitButtons loads
        /// the configured value.
        /// </summary>
        float _hiddenTime = 10;
        /// <summary>
        /// Counts down in Update while no drag or swipe check is active, and is refilled on timeout
        /// and on each ResetHUDTimes event.
        /// </summary>
        float _currentHiddenTime;

        bool _inventoryActive = true;
        public bool InventoryActive
        {
            get { return _inventoryActive; }
            set { _inventoryActive = value; }
        }

        public Color buttonDisableColor;

        /// <summary>
        /// Does nothing while the inventory is inactive, a tutorial is running or Food is already
        /// selected; otherwise the tab switches before the event is raised.
        /// </summary>
        void OnFoodButtonClicked()
        {
            if (!InventoryActive) return;
            if (HasTutorialActive) return;
            if (_currentState == EInventoryState.Food) return;

            ActivateInventoryState(EInventoryState.Food);

            if (OnFoodButtonClickedEvent != null)
            {
                OnFoodButtonClickedEvent(this, System.EventArgs.Empty);
            }
        }

        void OnPowerupsButtonClicked()
        {
            if (!InventoryActive) return;
            if (HasTutorialActive) return;
            if (_currentState == EInventoryState.Powerups) return;

            ActivateInventoryState(EInventoryState.Powerups);

			if (OnPowerupsButtonClickedEvent != null)
			{
				OnPowerupsButtonClickedEvent(this, System.EventArgs.Empty);
			}
        }

        public void InitButtons()
        {
            // Loads the configured idle limit and fills the countdown with it.
            _hiddenTime = SettingsGlobalsManager.Instance.GetSettings("InventoryHideTime").GetProperty<float>("Time");
            _currentHiddenTime = _hiddenTime;
        }

        public override void Show(System.Action endAnimationCallback)
        {
            base.Show(endAnimationCallback);

			AnalyticsManager.Instance.TrackView("Inventory", "Screen", null);

            for (int i = 0; i < InventoryContainerViewList.Count; i++)
            {
                if (InventoryContainerViewList[i].gameObject.activeSelf)
                {
                    InventoryContainerViewList[i].ArrowLeftButton.Show();
                    InventoryContainerViewList[i].ArrowRightButton.Show();
                }
            }

            PowerupsButton.Show();
            FoodButton.Show();

            PowerupsButton.ButtonClicked += _powerupsClicked = (sender, e) =>
				{
                    OnPowerupsButtonClicked();
				};

            FoodButton.ButtonClicked += _foodClicked = (sender, e) =>
				{
                    OnFoodButtonClicked();
				};

            // Each Show starts on the Food tab, whatever tab was selected when the popup was last
            // hidden.
            ActivateInventoryState(EInventoryState.Food);

            GameEngine.Instance.EventManager.AddListener<GameEvents.ResetHUDTimes>(OnResetHUDTimes);
		}

		public override void Hide(System.Action endAnimationCallback)
		{
            base.Hide(endAnimationCallback);

            for (int i = 0; i < InventoryContainerViewList.Count; i++)
            {

                if (InventoryContainerViewList[i].gameObject.activeSelf)
                {
                    InventoryContainerViewList[i].ArrowLeftButton.Hide();
                    InventoryContainerViewList[i].ArrowRightButton.Hide();
                }

                 // Items are hidden in every container, including inactive ones, while arrows are
                 // hidden only where Show could have shown them.
                 InventoryContainerViewList[i].HideItemsView();
            }

            PowerupsButton.Hide();
            FoodButton.Hide();

            PowerupsButton.ButtonClicked -= _powerupsClicked;
            FoodButton.ButtonClicked -= _foodClicked;

            GameEngine.Instance.EventManager.RemoveListener<GameEvents.ResetHUDTimes>(OnResetHUDTimes);
        }

        /// <summary>
        /// The selected tab's button is disabled with a white label, and the other tab's button is
        /// enabled with buttonDisableColor on its label.
        /// </summary>
        public void ActivateInventoryState(EInventoryState state)
        {
            _currentState = state;

            switch (state)
            {
                case EInventoryState.Food:
                    PowerupsButton.Enable();
                    FoodButton.Disable();

                    PowerupsButton.ButtonLabel.color = buttonDisableColor;
                    FoodButton.ButtonLabel.color = Color.white;

                    break;
                case EInventoryState.Powerups:
                    FoodButton.Enable();
                    PowerupsButton.Disable();

                    FoodButton.ButtonLabel.color = buttonDisableColor;
                    PowerupsButton.ButtonLabel.color = Color.white;

                    break;
            }
        }

        public void HideTabs()
        {
            PowerupsButton.gameObject.SetActive(false);
            FoodButton.gameObject.SetActive(false);
        }

        public void OnDragOverPlate()
        {
            if (_moveObject == null) return;
        }

        public void OnDragEndPlate()
        {
            if (_moveObject == null) return;
        }

        /// <summary>
        /// Only active containers are changed; inactive ones keep their scroll state.
        /// </summary>
        public void ActiveScroll(bool active)
        {
            for (int i = 0; i < InventoryContainerViewList.Count; i++)
            {

                if (InventoryContainerViewList[i].gameObject.activeSelf)
                {
                    InventoryContainerViewList[i].UIScrollView.enabled = active;
                }
            }
        }

		public void SetInput(bool active, GameObject moveObject)
		{
			_objectActive = active;
			_moveObject = moveObject;
		}

		public void CheckMovementFinger(bool active)
		{
			_checkMovementFinger = active;
		}

		/// <summary>
		/// Finger pixels become viewport fractions and then world coordinates through the 2D
		/// camera, with Z fixed at -1. On a 1080 by 1920 screen, a finger at (540, 960) maps to
		/// viewport (0.5, 0.5).
		/// </summary>
		void TouchedObjectMoved(Vector3 fingerPosition)
		{
			if (_moveObject == null) return;

			Vector3 viewportPosition = GetViewPortCoordinates(new Vector2(fingerPosition.x, fingerPosition.y));
			Vector3 position = GUIManager.Instance.Camera2D.ViewportToWorldPoint(viewportPosition);

            _moveObject.transform.position = new Vector3(position.x, position.y, -1f);
		}

		Vector3 GetViewPortCoordinates(Vector2 screenCoordinates)
		{
			return new Vector3(screenCoordinates.x / Screen.width, screenCoordinates.y / Screen.height, 0);
		}

		void Update()
		{
			// Only the first touch is read. When both flags are on, dragging the object takes
			// precedence over the swipe check.
			if (_objectActive || _checkMovementFinger)
			{
                MultiTouchInput.Update();
                Touch[] touches = MultiTouchInput.touches;
				if (touches.Length > 0)
				{
					Touch finger = touches[0];

					{
						if (_objectActive)
						{
                            // Stationary frames also reposition the object, so it stays under a
                            // finger that has stopped.
                            if (finger.phase == TouchPhase.Moved || finger.phase == TouchPhase.Stationary)
                            {
                                TouchedObjectMoved(finger.position);
                            }
						}
						else if (_checkMovementFinger)
						{
                            if (finger.phase == TouchPhase.Began)
                            {
                                TouchedBegan(finger);
                            }
                            else if (finger.phase == TouchPhase.Moved)
                            {
                                TouchedFingerMove(finger);
                            }
						}
					}
				}
			}

            // A container being dragged keeps its arrow colors. Otherwise the left arrow turns
            // grey when the scroll view is near the limit tested with true, and the right arrow
            // when it is near the limit tested with false.
            for (int i = 0; i < InventoryContainerViewList.Count; i++)
            {

                if (InventoryContainerViewList[i].gameObject.activeSelf)
                {
                    if (InventoryContainerViewList[i].UIScrollView.isDragging) continue;


                    bool isNearToLimit = InventoryContainerViewList[i].ItemsScrollView.isNearToMaxHorizontalScroll(true);
                    Color color = isNearToLimit ? Color.gray : Color.white;

                    InventoryContainerViewList[i].ArrowLeftButton.Button.defaultColor = color;

                    isNearToLimit = InventoryContainerViewList[i].ItemsScrollView.isNearToMaxHorizontalScroll(false);
                    color = isNearToLimit ? Color.gray : Color.white;

                    InventoryContainerViewList[i].ArrowRightButton.Button.defaultColor = color;
                }
            }

            // While a tutorial is active, Update returns here before subtracting frame time, so
            // the countdown pauses.
            if (!_objectActive && !_checkMovementFinger && this.IsShown)
            {
                if (HasTutorialActive) return;

                _currentHiddenTime -= Time.deltaTime;

                // On timeout the countdown is refilled before OnExitButtonClicked, so a later Show
                // starts with a full idle limit.
                if (_currentHiddenTime <= 0)
                {
                    _currentHiddenTime = _hiddenTime;

                    OnExitButtonClicked();
                }

            }
		}

        void TouchedBegan(Touch finger)
        {
            _initFingerPosition = finger.position;
        }

        /// <summary>
        /// The swipe is measured from the position stored on TouchPhase.Began, and nothing happens
        /// until it covers 50 pixels.
        /// </summary>
        void TouchedFingerMove(Touch finger)
        {
            Vector2 dirVector = new Vector2(finger.position.x - _initFingerPosition.x, finger.position.y - _initFingerPosition.y);

            

			if (dirVector.magnitude >= 50)
			{
                // Atan2 with x first gives the angle clockwise from straight up, so a swipe within
                // 45 degrees of up counts as a drag. A swipe of (10, 60) gives about 9.5 degrees,
                // so scrolling is turned off and the drag event fires. A swipe of (-60, 10) gives
                // about -80.5, which becomes 279.5, and the discard event fires.
                _outputAngleRad = Mathf.Atan2(dirVector.x, dirVector.y);
                float angleDeg = _outputAngleRad * Mathf.Rad2Deg;
                while (angleDeg < 0) angleDeg += 360;

                if ((angleDeg >= 0 && angleDeg < 45) || (angleDeg > 315 && angleDeg <= 360))
                {

                    ActiveScroll(false);

                    if (DragPropButtonClicked != null)
                    {
                        DragPropButtonClicked(this, System.EventArgs.Empty);
                    }
                }
                else
                {
                    if (DiscardPropButtonClicked != null)
                    {
                        DiscardPropButtonClicked(this, System.EventArgs.Empty);
                    }
                }


                // Checking stops after the first classified swipe, so one gesture raises at most
                // one event until CheckMovementFinger(true) is called again.
                CheckMovementFinger(false);
            }
        }

        void OnResetHUDTimes(GameEvents.ResetHUDTimes e)
        {
            _currentHiddenTime = _hiddenTime;
        }
        #endregion
    }
}
