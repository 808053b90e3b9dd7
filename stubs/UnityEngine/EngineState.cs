// Stand-in plumbing (not a Unity API): engine components whose state Instantiate copies, as Unity copies a renderer's mesh or a collider's enabled flag.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Fields of the engine stand-in are not copied by reflection; a component holding state Unity would serialize copies it here.</summary>
	internal interface IEngineState
	{
		void CopyStateFrom(Component source, Dictionary<Object, Object> map);
	}
}
