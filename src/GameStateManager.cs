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
}
