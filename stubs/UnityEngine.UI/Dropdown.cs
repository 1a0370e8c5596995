// Stand-in for UnityEngine.UI's Dropdown: options and the chosen index, nothing is drawn (the engine is not available here).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// Kept within the options (unchanged while there are none); a change raises onValueChanged.
		public int value
		{
			get { return m_Value; }
			set
			{
				if (m_Options.Count == 0) return;
				int index = Mathf.Clamp(value, 0, m_Options.Count - 1);
				if (index == m_Value) return;
				m_Value = index;
				m_OnValueChanged.Invoke(index);
			}
		}

		public void AddOptions(List<string> texts)
		{
			foreach (string text in texts) m_Options.Add(new OptionData(text));
		}
	}
}
