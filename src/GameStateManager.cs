using UnityEngine;

/// <summary>
/// Holds the current game state: ends the old one, begins the new one and updates it every frame.
/// </summary>
public class GameStateManager : MonoBehaviourSingleton<GameStateManager>
{
	public abstract class GameState
	{
		public GameState()
		{
		}

		public virtual void Begin()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void End()
		{
		}

		public virtual void OnAnimationEvent(GameObject sender, string eventName)
		{
		}

		public override string ToString()
		{
			return GetType().Name;
		}
	}

	public GameState currentGameState;

	public bool PlayerIsInGymActivity
	{
		get { return currentGameState is GameStateActivity; }
	}

	void Start()
	{
		ChangeGameState(new GameStateInit());
	}

	void Update()
	{
		if (currentGameState != null)
		{
			currentGameState.Update();
		}
	}

	public void ChangeGameState(GameState newState)
	{
		if (currentGameState != null)
		{
			currentGameState.End();
		}
		currentGameState = newState;
		Debug.LogFormat("[GameStateManager] {0}", newState);
		newState.Begin();
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ChangeNewState { newState = newState });
	}

	public bool IsInState<T>() where T : GameState
	{
		return currentGameState is T;
	}

	private GameObject _room;

	/// <summary>
	/// Loads the room (Resources/Rooms/&lt;name&gt;) in place of the one before, as loading its scene did,
	/// and raises SceneLoadedEvent. A room already loaded stays as it is.
	/// </summary>
	public GameObject LoadRoom(string roomName)
	{
		if (_room != null && _room.name == roomName)
		{
			return _room;
		}
		if (_room != null)
		{
			Destroy(_room);
		}
		_room = Instantiate(Resources.Load<GameObject>("Rooms/" + roomName));
		_room.name = roomName;
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.SceneLoadedEvent());
		return _room;
	}
}
