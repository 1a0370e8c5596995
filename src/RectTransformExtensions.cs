global using MyExtensions;

using UnityEngine;

namespace MyExtensions
{
	/// <summary>
	/// Layout helpers for the scrolled lists, whose rows are placed by hand. Imported by every file
	/// through the global using above.
	/// </summary>
	public static class RectTransformExtensions
	{
		public static void SetSize(this RectTransform trans, Vector2 newSize)
		{
			trans.sizeDelta = newSize;
		}

		/// <summary>
		/// Places the pivot at newPos in the parent's space, keeping the depth.
		/// </summary>
		public static void SetPositionOfPivot(this RectTransform trans, Vector2 newPos)
		{
			trans.localPosition = new Vector3(newPos.x, newPos.y, trans.localPosition.z);
		}

		public static void SetDefaultScale(this RectTransform trans)
		{
			trans.localScale = new Vector3(1, 1, 1);
		}
	}
}
