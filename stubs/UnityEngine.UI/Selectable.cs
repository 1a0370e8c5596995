// Stand-in for UnityEngine.UI's Selectable, Navigation and Button: state only, nothing is drawn (the engine is not available here).
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	// The explicit neighbours that keys or a game pad move the selection to.
	[Serializable]
	public struct Navigation
	{
		public Selectable selectOnUp;
		public Selectable selectOnDown;
		public Selectable selectOnLeft;
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] Navigation m_Navigation;
		[SerializeField] bool m_Interactable = true;

		public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }

		// A selectable that stops being interactable loses the selection.
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				m_Interactable = value;
				EventSystem events = EventSystem.s_Current;
				if (!value && events != null && events.currentSelectedGameObject == gameObject)
					events.SetSelectedGameObject(null);
			}
		}

		public void Select()
		{
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}
}
