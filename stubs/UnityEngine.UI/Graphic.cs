// Stand-in for UnityEngine.UI's Graphic, Text, Image and RawImage: state only, nothing is drawn (the engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class RawImage : Graphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
	}
}
