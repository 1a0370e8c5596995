// Stand-in for UnityEngine.EventSystems' EventSystem: keeps the selected object; no input is read (the engine is not available here).
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		internal static EventSystem s_Current;

		GameObject selected;

		public GameObject firstSelectedGameObject { get; set; }
		public GameObject currentSelectedGameObject { get { return selected; } }

		// The first enabled one; a scene without one gets one on first use.
		public static EventSystem current
		{
			get
			{
				if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
				return s_Current;
			}
		}

		protected void OnEnable()
		{
			if (s_Current == null) s_Current = this;
		}

		protected void OnDisable()
		{
			if (s_Current == this) s_Current = null;
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			this.selected = selected;
		}
	}
}
