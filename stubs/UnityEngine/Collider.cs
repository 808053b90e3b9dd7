// Stand-in for UnityEngine.Collider and BoxCollider: only their enabled flag; no physics runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component, IEngineState
	{
		public bool enabled { get; set; } = true;

		public void CopyStateFrom(Component source, Dictionary<Object, Object> map) { enabled = ((Collider)source).enabled; }
	}

	public class BoxCollider : Collider { }
}
