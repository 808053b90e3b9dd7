// Stand-in for SRDebugger's SRDebug entry point and SROptionsPropertyChanged delegate: no debug panel is drawn (the host sets SROptions members itself).
public delegate void SROptionsPropertyChanged(object sender, string propertyName);

public static class SRDebug
{
	public static SRDebugger.IDebugService Instance { get; } = new SRDebugger.DebugService();
}

namespace SRDebugger
{
	public interface IDebugService
	{
		void HideDebugPanel();
	}

	internal sealed class DebugService : IDebugService
	{
		public void HideDebugPanel() { UnityEngine.Debug.Log("[SRDebug] HideDebugPanel"); }
	}
}
