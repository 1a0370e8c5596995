using UnityEngine;

/// <summary>
/// Shows which prize the room is playing for: line, double line or bingo.
/// </summary>
public class BingosInfo : MonoBehaviour
{
	public GameObject lines;
	public GameObject doubleLines;
	public GameObject bingo;

	public void ShowLines()
	{
		Show (true, false, false);
	}

	public void ShowDoubleLines()
	{
		Show (false, true, false);
	}

	public void ShowBingo()
	{
		Show (false, false, true);
	}

	void Show(bool _lines, bool _doubleLines, bool _bingo)
	{
		lines.SetActive (_lines);
		doubleLines.SetActive (_doubleLines);
		bingo.SetActive (_bingo);
	}
}
