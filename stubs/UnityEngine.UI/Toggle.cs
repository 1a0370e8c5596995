// Stand-in for UnityEngine.UI's Toggle and ToggleGroup: state only, nothing is drawn (the engine is not available here).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;

		// An active toggle in a group that is switched on switches the others off; the last one on
		// stays on unless the group allows switching off. A change raises onValueChanged.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(m_IsOn);
			}
		}

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				Join(null);
				m_Group = value;
				if (IsActive()) Join(value);
			}
		}

		void Join(ToggleGroup newGroup)
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (newGroup == null) return;
			newGroup.RegisterToggle(this);
			if (m_IsOn) newGroup.NotifyToggleOn(this);
		}

		protected void OnEnable() { Join(m_Group); }

		protected void OnDisable() { Join(null); }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;

		readonly List<Toggle> toggles = new List<Toggle>();

		public void RegisterToggle(Toggle toggle)
		{
			if (!toggles.Contains(toggle)) toggles.Add(toggle);
		}

		public void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }

		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in toggles.ToArray())
				if (other != toggle) other.isOn = false;
		}

		public bool AnyTogglesOn() { return toggles.Exists(t => t.isOn); }
	}
}
