/// <summary>
/// A manager registered with GameEngine: GameStateInit waits until every one is Ready, then calls
/// Initialize on all of them, then PostInitialize on all of them.
/// </summary>
public interface ManagerInterface
{
	bool Ready();
	void Initialize();
	void PostInitialize();
}
