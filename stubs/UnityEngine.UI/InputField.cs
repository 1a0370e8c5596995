// Stand-in for UnityEngine.UI's InputField: holds the typed text, nothing is drawn (the engine is not available here).
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
}
