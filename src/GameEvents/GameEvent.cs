/*
 * Declares plain payload classes that are passed through the game's event manager. Listeners
 * subscribe by class, and the empty classes act as signals by their type alone, with no data.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace GameEvents
{
    public class GameEvent {

    }

	public class ResourcesEvent {		
        public Resource.ResourceType ResourceType;
        public uint CurrentValue;
        public float Amount;
        public bool HasAnimation;
        public bool Bought;
        public string Source;
	}
	public class ChangeNewState
	{
		public GameStateManager.GameState newState;
	}

	public class ShopItemBougth {
		public string ItemId;
		public string DisplayName;
		public string Type;
		public string Currency;
		public double Price;
	}

	/// <summary>
	/// Holds every item id of one cart purchase with a single Price field for the whole list,
	/// unlike ShopItemBougth, which describes one item.
	/// </summary>
	public class ShopCartPurchase {
		public List<string> ItemIds;
		public double Price;
	}

	public class BedBought {
	}

	public class ShopTabWardrobeChanged {
	}

	public class ResetHUDTimes {
	}

	public class ResetGameStateHUDTimes {
	}

	public class GiftGlowing {
		public bool IsShow;
	}

	public class LevelUpEvent {
		public uint Level;
		public PlayerLevelDataModel LevelInfo;
	}

	public class XPUpdateEvent {
		public float Delay;
	}

	/// <summary>
	/// FitnessManager raises this with Weight in the player's display unit and Delay set to 0.
	/// </summary>
	public class WeightUpdateEvent {
		public float Weight;
		/// <summary>
		/// Pounds lost since the previous update; negative when weight was gained.
		/// </summary>
		public float LbsLost;
		public float Delay;
	}

	public class SceneLoadedEvent {

	}

	public class FoodEaten {
		public Transform MouthTransform;
		public List<GameObject> FoodItems;
	}
}
