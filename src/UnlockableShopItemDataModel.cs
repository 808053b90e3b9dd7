/*
 * Shop item bought or unlocked through the PlayFab manager, keyed by its item id. Plain purchases
 * forward the manager's result unchanged; discounted purchases and unlocks also sync user data to
 * the server after the caller's callback runs. Unlocked state is read from read-only user data,
 * while eligibility compares coins, player level or current weight against this item's catalog
 * values.
 */
using UnityEngine;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

public class UnlockableShopItemDataModel : ShopItemDataModel, PurchaseInterface, UnlockInterface
{
    public UnlockableShopItemDataModel() : base()
    {
    }

    /// <summary>
    /// e.g. item id "hat01" gives the key "Unlocked_hat01", which Unlocked looks for.
    /// </summary>
    private string UnlockKey { get { return string.Format("Unlocked_{0}", ItemId); } }

    // PurchaseInterface
    public void Purchase(ItemPurchaseCallback callback)
    {
        // The coin price is narrowed to int for the call; a missing coin price sends 0.
        PlayFabManager.Instance.PurchaseItem(ItemId, (int)Coins, (success, errorMessage) =>
        {
            callback(success, errorMessage);
        });
    }

    public void PurchaseDiscounted(uint price, string reason, ItemPurchaseCallback callback)
    {
        PlayFabManager.Instance.PurchaseDiscountedItems(new[]{ItemId}, price, reason, (success, errorMessage) =>
        {
            callback(success, errorMessage);
            // Runs after the caller's callback returns.
            UserDataManager.Instance.SyncToServer();
        });
    }


    //UnlockInterface

    public bool Unlocked()
    {
        bool unlocked = PlayFabManager.Instance.HasReadOnlyData(UnlockKey);

        return unlocked;
    }

    public bool CanUnlock(UnlockType type)
    {
        bool can_unlock = false;

        // An unknown type leaves the result false.
        switch (type)
        {
            case UnlockType.Coins:
                can_unlock = InventoryManager.Instance.Coins >= Coins;
                break;
            case UnlockType.Level:
                can_unlock = PlayerManager.Instance.Level >= PlayerLevel;
                break;
            case UnlockType.Weight:
                // weight lower than Weight value  means its unlocked
                can_unlock = FitnessManager.Instance.CurrentWeight <= Weight;
                break;
        }

        return can_unlock;
    }

    public void Unlock(UnlockType type, ItemUnlockCallback callback = null)
    {
        // Each case repeats its CanUnlock check; if it fails, nothing is sent and callback is
        // never invoked.
        switch (type)
        {
            case UnlockType.Coins:
                // Only this case passes true to UnlockItems; the level and weight cases still send
                // the coin price, with false.
                if (InventoryManager.Instance.Coins >= Coins)
                    PlayFabManager.Instance.UnlockItems(new[]{ItemId}, Coins, true, (success, errorMessage) =>
                    {
                        if (callback != null)
                            callback(success, errorMessage);
                        UserDataManager.Instance.SyncToServer();
                    });
                break;
            case UnlockType.Level:
                if (PlayerManager.Instance.Level >= PlayerLevel)
                    PlayFabManager.Instance.UnlockItems(new[]{ItemId}, Coins, false, (success, errorMessage) =>
                    {
                        if (callback != null)
                            callback(success, errorMessage);
                        UserDataManager.Instance.SyncToServer();
                    });
                break;
            case UnlockType.Weight:
                // weight lower than Weight value  means its unlocked
                if (FitnessManager.Instance.CurrentWeight <= Weight)
                    PlayFabManager.Instance.UnlockItems(new[]{ItemId}, Coins, false, (success, errorMessage) =>
                    {
                        if (callback != null)
                            callback(success, errorMessage);
                        UserDataManager.Instance.SyncToServer();
                    });
                break;
        }
    }
}
