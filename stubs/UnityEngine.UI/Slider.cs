// Stand-in for UnityEngine.UI's Slider, Scrollbar and ScrollRect: state only, nothing is drawn (the engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public float minValue = 0f;
		public float maxValue = 1f;

		[SerializeField] float m_Value;

		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, minValue, maxValue); } }
	}

	// value is the scroll position, from 0 to 1.
	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;

		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	// The game only keeps a reference to it.
	public class ScrollRect : UIBehaviour
	{
	}
}
