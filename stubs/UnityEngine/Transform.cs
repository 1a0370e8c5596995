// Stand-in for UnityEngine's Transform and RectTransform: the object hierarchy and plain positions (the engine is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }

		internal Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}

		// Offsets only: nothing here rotates or scales.
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		// Moving under an active or an inactive parent wakes or disables the moved objects as the engine does.
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform) return;
			for (Transform t = newParent; t != null; t = t.parentTransform) if (t == this) return;
			GameObject go = gameObject;
			bool was = go.Live && go.activeInHierarchy;
			Vector3 world = position;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays) position = world;
			bool now = go.Live && go.activeInHierarchy;
			if (!was && now) EngineHost.Activate(go);
			else if (was && !now) EngineHost.Deactivate(go);
		}

		internal void Detach()
		{
			parentTransform?.children.Remove(this);
			parentTransform = null;
		}
	}

	// Every GameObject's transform is one of these, so GetComponent<RectTransform>() always finds it.
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
	}
}
