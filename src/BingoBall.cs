/*
 * Shows a drawn bingo number on a ball: clears the letter, picks the letter and background by game
 * type, then writes the number and stores the position passed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class BingoBall : MonoBehaviour
{
	public GameObject[] BgColours;
	public Text LetterText;
	public Text NumberText;
	public int position;

	public void SetNumber(int number, BingoType bingoType, int _position)
	{
		LetterText.text = "";

		if (bingoType == BingoType.Bingo75 || bingoType == BingoType.BingoFast60)
		{
			for (int i=0; i<BgColours.Length; i++)
			{
				BgColours [i].SetActive (false);
			}

			// Each letter spans 15 numbers, so (number-1)/15 gives 0 to 4 for 1 to 75; e.g. 47
			// gives 3, letter G, background 9. Numbers above 75 reach default and leave every
			// background off.
			switch (((number-1)/15))
			{
		    case 0:
				LetterText.text = "B";
				BgColours [1].SetActive (true);
				break;
			case 1:
				LetterText.text = "I";
				BgColours [6].SetActive (true);
				break;
			case 2:
				LetterText.text = "N";
				BgColours [4].SetActive (true);
				break;
			case 3:
				LetterText.text = "G";
				BgColours [9].SetActive (true);
				break;
			case 4:
				LetterText.text = "O";
				BgColours [2].SetActive (true);
				break;

			default:
				break;
			}
		} 
		else if (bingoType == BingoType.Bingo90)
		{
			LetterText.text = "";
			for (int i=0; i<BgColours.Length; i++)
			{
				// Lights only the background whose index equals the tens digit, e.g. 47 lights
				// index 4.
				BgColours [i].SetActive ((number/10) == i);
			}
		}
			
		NumberText.text = number.ToString();
		this.position = _position;
	}
}
