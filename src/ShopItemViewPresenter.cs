/*
 * Presents one shop entry: SetButtons records the item's type and price, builds its 3D preview
 * under PropDummy, fills the labels and sets the preview's oscillation range, and the lock setters
 * then pick button sprites, label text and gray or normal shaders. SetButtons has to run before
 * the lock setters and event handlers, because they read the _type, _coins and model references it
 * stores. Show subscribes to shop, resource and unlock events and Hide unsubscribes from them.
 * While subscribed, the handlers reapply the lock state from the stored IsLocked, _coins,
 * _playerLevel and data model, so SetDataModel must also be called before any unlock or wardrobe
 * event arrives.
 */
using UI;
using UI.Presenters;
using UnityEngine;

/// <summary>
/// Shop item view presenter.
/// </summary>
public class ShopItemViewPresenter : BaseViewPresenter
{
    /// <summary>
    /// Hidden from the Inspector so that it is only set from code.
    /// </summary>
    [HideInInspector]
    public string Name;

    public UILabel ItemNameLabel;
    public UILabel OfferTagLabel;
    public UILabel CoinsLabel;
    public UISprite CoinsSprite;
    public ButtonViewPresenter ItemCoinsButton;
    public ButtonViewPresenter InfoButton;
    public UILabel LockLevelLabel;
    public GameObject PropDummy;
    /// <summary>
    /// Captured from PropDummy at the start of SetButtons, before the preview model is parented
    /// under it.
    /// </summary>
    public Vector3 OriginalScale;
    /// <summary>
    /// Used for locked items, together with a "_ColorFactor" of 0.025. shaderNormal restores the
    /// unlocked look.
    /// </summary>
    public Shader shaderGray;
    public Shader shaderNormal;

    protected PlayerHUD _playerHUD;
    protected PlayerWardrobe _playerWardrobe;
    private Animator _animator;
    /// <summary>
    /// Item price as passed to SetButtons. Zero or less marks a free item, and the handlers compare
    /// it with the player's coins to work out hasCoins.
    /// </summary>
    private float _coins;
    private string _type;
    private ShopItemDataModel _dataModel;

    /// <summary>
    /// Stored only to be passed back into SetFoodProgressLevel by the event handlers.
    /// </summary>
    private int _progressLevel;
    /// <summary>
    /// Set only by SetFoodLocked. Otherwise it stays 0 when the handlers pass it on to SetLocked.
    /// </summary>
    private uint _playerLevel;

    private MeshRenderer _meshRenderObject;
    private SkinnedMeshRenderer _skinnedMeshRenderObject;

    private TweenRotation _propDummyRotation;

    public GameObject ModelObject
    {
        get;
        set;
    }
    public bool IsLocked
    {
        get;
        set;
    }

    /// <summary>
    /// Becomes true only through SetCurrency. When true, the cannot-afford branch of SetLocked
    /// leaves the button sprite and label as they are.
    /// </summary>
    private bool _hasPrice;

    /// <summary>
    /// Must not change between Show and Hide, or Hide will skip removing the listeners that Show
    /// added, or try to remove ones that were never added.
    /// </summary>
    private bool _isInventoryItem;

    public void SetDataModel(ShopItemDataModel dataModel)
    {
        _dataModel = dataModel;
    }

    public void SetCoinsSprite(bool active)
    {
        if (CoinsSprite != null)
        {
            CoinsSprite.gameObject.SetActive(active);
        }
    }

    public void SetCurrency(string currency)
    {
        // Marks the label as holding a currency price, so later unaffordable refreshes in
        // SetLocked do not restyle the button.
        _hasPrice = true;

        CoinsLabel.text = currency;
    }

    public void SetWardrobeLocked(bool isLocked, bool isNewEquipped, bool isEquipped)
    {
        // With no preview model there is no animator or shader to update, so neither the button
        // nor IsLocked changes.
        if (ModelObject == null)
        {
            return;
        }
        _animator = ModelObject.GetComponentInChildren<Animator>();

        if (_animator)
        {
            // Blends the fat pose layer by the player's current FatBlend, so the wardrobe preview
            // matches the player's body shape.
            _animator.SetLayerWeight(_animator.GetLayerIndex(AnimationConstants.Layers.FatPose), Player.Instance.FatBlend);
        }

        if (_playerHUD != null)
        {
            if (isLocked)
            {
                // Locked previews are tinted gray through the gray shader with a colour factor of
                // 0.025. Unlocked ones get the normal shader and no property.
                _playerHUD.SetShader(shaderGray, "_ColorFactor", 0.025f);
            }
            else
            {
                _playerHUD.SetShader(shaderNormal, string.Empty, 0.00f);
            }
        }

        if (_playerWardrobe != null)
        {
            if (isLocked)
            {
                _playerWardrobe.SetShader(shaderGray, "_ColorFactor", 0.025f);
            }
            else
            {
                _playerWardrobe.SetShader(shaderNormal, string.Empty, 0.00f);
            }
        }

        // Equipped takes priority over locked: an equipped item shows the yellow "equipped" button
        // even if isLocked is true.
        if (isEquipped)
        {
            ItemCoinsButton.Button.normalSprite = "ic-button_yellow";
            CoinsLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$shop.wardrobe.equipped");
            CoinsLabel.alignment = NGUIText.Alignment.Center;
            CoinsLabel.pivot = UIWidget.Pivot.Center;
            CoinsLabel.transform.localPosition = Vector3.zero;
            CoinsSprite.enabled = false;

            // A freshly equipped item plays the change animation. Refreshes triggered by a tab
            // change pass false and play the buy animation instead.
            if (isNewEquipped)
            {
                _animator.SetTrigger(AnimationConstants.ShopWardrobe.ChangeWardrobe);
            }
            else
            {
                _animator.SetTrigger(AnimationConstants.ShopWardrobe.BuyWardrobe);
            }
        }
        else if (isLocked)
        {
            ItemCoinsButton.Button.normalSprite = "ic-button_gray";

            if (LockLevelLabel != null) 
            {
                LockLevelLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            if (LockLevelLabel != null) 
            {
                LockLevelLabel.gameObject.SetActive(false);
            }

            ItemCoinsButton.Button.normalSprite = "ic-button_orange";
            CoinsLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$shop.wardrobe.equip");
            CoinsLabel.alignment = NGUIText.Alignment.Center;
            CoinsLabel.pivot = UIWidget.Pivot.Center;
            CoinsLabel.transform.localPosition = Vector3.zero;
            CoinsSprite.enabled = false;
        }

        // Recorded last, so the event handlers reapply the same lock state later.
        IsLocked = isLocked;
    }

    public void SetSpecialPackPurchased(bool purchased)
    {
        // Green is the default, and it is replaced by yellow with the "purchased" text when the
        // pack is owned.
        ItemCoinsButton.Button.normalSprite = "ic-button_green+";

        if (purchased)
        {
            ItemCoinsButton.Button.normalSprite = "ic-button_yellow";
            CoinsLabel.text = (LocalizationManager.Instance.GetLocalizedEntry("$shop.specialpack.purchased"));
        }
    }

    public void SetFoodLocked(bool isLocked, bool hasCoins, uint playerLevel)
    {
        _playerLevel = playerLevel;

        if (_meshRenderObject != null)
        {
            // Each material of the first MeshRenderer under the model is switched. The shader is
            // reassigned only when it differs, but the colour factor is always set again for
            // locked items.
            for (int i = 0; i < _meshRenderObject.materials.Length; i++)
            {
                if (isLocked)
                {
                    if (shaderGray != _meshRenderObject.materials[i].shader)
                    {
                        _meshRenderObject.materials[i].shader = shaderGray;
                    }
                    _meshRenderObject.materials[i].SetFloat("_ColorFactor", 0.025f);
                }
                else
                {
                    if (shaderNormal != _meshRenderObject.materials[i].shader)
                    {
                        _meshRenderObject.materials[i].shader = shaderNormal;
                    }
                }
            }
        }

        SetLocked(isLocked, hasCoins, playerLevel);
    }

    public void SetFoodProgressLevel(int level, int maxXp)
    {
        _progressLevel = level;
    }

    /// <summary>
    /// Button choice, for example: locked gives gray and shows the level; unlocked and affordable
    /// with price 0 gives yellow "free"; unlocked and affordable with price 50 gives green+ for
    /// Food or SpecialPack and bt-buy_coins otherwise; unlocked and unaffordable without a currency
    /// price gives red for Food and bt-buy_no_coins otherwise.
    /// </summary>
    public void SetLocked(bool isLocked, bool hasCoins, uint playerLevel = 1)
    {
        if (isLocked)
        {
            ItemCoinsButton.Button.normalSprite = "ic-button_gray";

            if (LockLevelLabel != null) 
            {
                LockLevelLabel.gameObject.SetActive(true);
                // The level label shows playerLevel, which defaults to 1 when the caller omits it.
                LockLevelLabel.text = playerLevel.ToString();
            }
        }
        else
        {
            if (hasCoins)
            {
                if (_coins <= 0)
                {
                    ItemCoinsButton.Button.normalSprite = "ic-button_yellow";
                    if (CoinsLabel != null) 
                    {
                        CoinsLabel.text = (LocalizationManager.Instance.GetLocalizedEntry("$shop.coins.free"));
                        CoinsLabel.alignment = NGUIText.Alignment.Center;
                        CoinsLabel.pivot = UIWidget.Pivot.Center;
                        // Resetting the pivot and position centres the text on the button once the
                        // price icon's space is no longer used.
                        CoinsLabel.transform.localPosition = Vector3.zero;
                    }
                    if (LockLevelLabel != null) 
                    {
                        LockLevelLabel.gameObject.SetActive(false);
                    }
                }
                else
                {
                    ItemCoinsButton.Button.normalSprite = (_type == "Food" || _type == "SpecialPack") ? ("ic-button_green+") : ("bt-buy_coins");

                    if (LockLevelLabel != null) 
                    {
                        LockLevelLabel.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (!_hasPrice)
                {
                    ItemCoinsButton.Button.normalSprite = (_type == "Food") ? ("ic-button_red") : ("bt-buy_no_coins");
                    if (LockLevelLabel != null) 
                    {
                        LockLevelLabel.gameObject.SetActive(false);
                    }
                }
            }
        }

        IsLocked = isLocked;
    }

    public void SetFood(bool hidePlate)
    {
        // Hide food plate
        if (hidePlate && ModelObject != null)
        {
            // FindChild is expected to find a child named "plate" on the food model whenever
            // hidePlate is true.
            ModelObject.FindChild("plate").gameObject.SetActive(false);
        }
    }

    public void SetContainer(ShopContainerViewPresenter containerViewPresenter)
    {
        UIDragScrollView dragScrollView = InfoButton.GetComponent<UIDragScrollView>();
        // Points the info button's drag handler at the container's scroll view, so dragging that
        // button scrolls the item list instead of being swallowed by the button.
        dragScrollView.scrollView = containerViewPresenter.ScrollListView.ScrollView;
    }

    public virtual void SetButtons(string type, string displayName, string propName, float amount, string OfferTag)
    {
        OriginalScale = PropDummy.transform.localScale;
        _coins = amount;
        _type = type;

        if (type == "Wardrobe")
        {
            // Wardrobe items preview a player HUD model dressed in propName. An empty propName
            // leaves the model undressed and _playerHUD null, which turns off both the HUD shader
            // swaps and the position pinning in Update.
            ModelObject = Create3dModel("Player_HUD", PropDummy, false, true);
            if (string.IsNullOrEmpty(propName) == false)
            {
                _playerHUD = ModelObject.GetComponent<PlayerHUD>();
                _playerHUD.SetWardrobe(propName);
            }

            // Moves the whole HUD hierarchy onto the ShopHUD layer so that layer's camera renders
            // it.
            ModelObject.SetLayerRecursively(LayerMask.NameToLayer("ShopHUD"));
        }
        else
        {
            // Other items load a prefab by type and prop name, for example "Shop/Food/apple" for
            // type Food and prop apple.
            ModelObject = CreateClip3dModel(string.Format("Shop/{0}/{1}", type, propName), PropDummy);
        }
        ShowObject(ModelObject);

        ItemNameLabel.text = displayName;
        CoinsLabel.text = amount.ToString();
        if (string.IsNullOrEmpty(OfferTag) == false)
        {
            // The offer tag is treated as a localization key by prefixing "$". Without a tag the
            // tag label is left unchanged.
            OfferTagLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$" + OfferTag);
            OfferTagLabel.gameObject.SetActive(true);
        }

        _meshRenderObject = ModelObject.GetComponentInChildren<MeshRenderer>();
        _propDummyRotation = PropDummy.GetComponent<TweenRotation>();

        // Equip item view rotation
        SettingsGlobalsDataModel propRotation = SettingsGlobalsManager.Instance.GetSettings("ShopOscilationAngle");

        if (type == "Wardrobe")
        {
            if (_coins <= 0)
            {
                ItemCoinsButton.Button.normalSprite = "ic-button_yellow";
                CoinsLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$shop.wardrobe.equip");
            }

            float wearableOscilationAngle = propRotation.GetProperty<float>("Wearable");
            // The Y rotation oscillates around 180 so the model faces the camera. An angle of 30
            // gives a sweep from 150 to 210. Both ends reuse from.x and from.z.
            _propDummyRotation.from = new Vector3(_propDummyRotation.from.x, (180 - wearableOscilationAngle), _propDummyRotation.from.z);
            _propDummyRotation.to = new Vector3(_propDummyRotation.from.x, (180 + wearableOscilationAngle), _propDummyRotation.from.z);
        }
        else
        {
            // Free coin offers move the display name onto the centred button label and blank the
            // item name, so the final button text is displayName rather than the "free" entry.
            if (type == "Coins" && _coins <= 0)
            {
                ItemCoinsButton.Button.normalSprite = "ic-button_yellow";
                CoinsLabel.text = (LocalizationManager.Instance.GetLocalizedEntry("$shop.coins.free"));
                CoinsLabel.alignment = NGUIText.Alignment.Center;
                CoinsLabel.pivot = UIWidget.Pivot.Center;
                CoinsLabel.transform.localPosition = Vector3.zero;
                CoinsLabel.text = displayName;
                ItemNameLabel.text = string.Empty;
            }

            float foodOscilationAngle = propRotation.GetProperty<float>("Food");
            // Non-wardrobe props sweep symmetrically around 0. An angle of 30 gives a sweep from
            // -30 to 30.
            _propDummyRotation.from = new Vector3(_propDummyRotation.from.x, -foodOscilationAngle, _propDummyRotation.from.z);
            _propDummyRotation.to = new Vector3(_propDummyRotation.from.x, foodOscilationAngle, _propDummyRotation.from.z);
        }
    }

    public void IsInventoryItem(bool isInventoryItem)
    {
        _isInventoryItem = isInventoryItem;
    }

    public override void Show(System.Action endAnimationCallback)
    {
        base.Show(endAnimationCallback);

        ItemCoinsButton.Show(null);
        if (InfoButton != null)
        {
            InfoButton.Show(null);
        }
        // Inventory entries show static state and get no live updates from these events.
        if (!_isInventoryItem)
        {
            GameEngine.Instance.EventManager.AddListener<GameEvents.ShopItemBougth>(OnShopItemBought);
            GameEngine.Instance.EventManager.AddListener<GameEvents.ShopTabWardrobeChanged>(OnShopTabWardrobeChanged);
            GameEngine.Instance.EventManager.AddListener<GameEvents.ResourcesEvent>(OnCoinsUpdated);
            GameEngine.Instance.EventManager.AddListener<GameEvents.ItemsUnlocked>(OnItemsUnlocked);
        }
    }

    public override void Hide(System.Action endAnimationCallback)
    {
        base.Hide(endAnimationCallback);

        ItemCoinsButton.Hide(null);
        if (InfoButton != null)
        {
            InfoButton.Hide(null);
        }
        if (!_isInventoryItem)
        {
            GameEngine.Instance.EventManager.RemoveListener<GameEvents.ShopItemBougth>(OnShopItemBought);
            GameEngine.Instance.EventManager.RemoveListener<GameEvents.ShopTabWardrobeChanged>(OnShopTabWardrobeChanged);
            GameEngine.Instance.EventManager.RemoveListener<GameEvents.ResourcesEvent>(OnCoinsUpdated);
            GameEngine.Instance.EventManager.RemoveListener<GameEvents.ItemsUnlocked>(OnItemsUnlocked);
		}
    }

    private void OnShopItemBought(GameEvents.ShopItemBougth e)
    {
        if (_type != "Wardrobe")
        {
            // hasCoins is recomputed from the live balance. For example, a price of 100 with 80
            // coins gives false.
            SetLocked(IsLocked, (_coins <= InventoryManager.Instance.Coins), _playerLevel);
            if (_type == "Food")
            {
                SetFoodProgressLevel(_progressLevel, (int)StatsManager.Instance.GetMaxResourceStorage(StatDataModel.EnumStatsType.FOOD));
            }
        }

    }

    private void OnItemsUnlocked(GameEvents.ItemsUnlocked e)
    {
        // Ignores unlock events for other items.
        if (e.ItemIds.Contains(_dataModel.ItemId))
        {
            var unlockableShopItemDataModel = _dataModel as UnlockableShopItemDataModel;
            if (unlockableShopItemDataModel != null )
            {
                // Only unlockable data models recompute the lock. Any other model keeps its
                // current IsLocked and just refreshes the button for the current balance.
                IsLocked = !unlockableShopItemDataModel.Unlocked();
            }
            if (_type == "Food")
            {
                SetFoodLocked(IsLocked, (_coins <= InventoryManager.Instance.Coins), _playerLevel);
            }
            else
            {
                SetLocked(IsLocked, (_coins <= InventoryManager.Instance.Coins), _playerLevel);
            }
            Debug.LogFormat("[ShopItemViewPresenter] item {0} unlocked by event", _dataModel.ItemId);
        }
    }

    private void OnShopTabWardrobeChanged(GameEvents.ShopTabWardrobeChanged e)
    {
        if (_type == "Wardrobe")
        {
            // Equipped means the current wardrobe's ItemId matches this item's ItemId, so at most
            // the one matching entry shows as equipped after a tab change.
            var isEquipped = WardrobeItemsManager.Instance.CurrentWardrobe.ItemId.Equals(_dataModel.ItemId);
            SetWardrobeLocked(IsLocked, false, isEquipped);
        }
    }

    private void OnCoinsUpdated(GameEvents.ResourcesEvent e)
    {
        if (e.ResourceType == Resource.ResourceType.COINS)
        {
            // Only non-wardrobe items react to balance changes, because wardrobe buttons show
            // equip state rather than price.
            if (_type != "Wardrobe")
            {
                SetLocked(IsLocked, (_coins <= InventoryManager.Instance.Coins), _playerLevel);
            }
            else if (_type == "Food")
            {
                SetFoodProgressLevel(_progressLevel, (int)StatsManager.Instance.GetMaxResourceStorage(StatDataModel.EnumStatsType.FOOD));
            }
        }
    }

    private void Update()
    {
        if (!IsShown)
        {
            return;
        }

        if (_playerHUD != null)
        {
            // While shown, snaps the HUD animator back to the local origin whenever its Y drifts
            // from 0, so the preview stays inside its slot. The X and Z axes are reset only when Y
            // has moved.
            if (_playerHUD.animator.transform.localPosition.y != 0)
            {
                _playerHUD.animator.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            } 
        }
    }
}
