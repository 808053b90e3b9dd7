// Stand-in for the UnityEngine.UI namespace: the tree imports it (TutorialDataModel.cs) but uses none of its types, so it only has to exist.
namespace UnityEngine.UI
{
	internal static class NamespaceMarker { }
}
