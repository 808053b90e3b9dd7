/// <summary>
/// What unlocks an item: its price in coins, the player's level or the player's weight.
/// </summary>
public enum UnlockType
{
	Coins,
	Level,
	Weight
}

/// <summary>
/// Called once an unlock is answered: success, or the server's error message.
/// </summary>
public delegate void ItemUnlockCallback(bool success, string errorMessage);

/// <summary>
/// An item that is locked until the player unlocks it by one of the UnlockType rules.
/// </summary>
public interface UnlockInterface
{
	bool Unlocked();
	bool CanUnlock(UnlockType type);
	void Unlock(UnlockType type, ItemUnlockCallback callback = null);
}
