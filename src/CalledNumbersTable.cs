using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The table of every ball of the room; calledMarks[n - 1] lights when ball n is called, so the
/// array holds one mark per ball (75, 90 or 60).
/// </summary>
public class CalledNumbersTable : MonoBehaviour
{
	public GameObject[] calledMarks;
	public Text ballsCalledText;

	private int nBallsCalled;

	public void Init()
	{
		for (int i = 0; i < calledMarks.Length; i++) {
			calledMarks[i].SetActive (false);
		}
		nBallsCalled = 0;
		ballsCalledText.text = "0";
	}

	public void NewBallCall(int number)
	{
		if (number < 1 || number > calledMarks.Length || calledMarks[number - 1].activeSelf) {
			return;
		}
		calledMarks[number - 1].SetActive (true);
		nBallsCalled++;
		ballsCalledText.text = nBallsCalled.ToString ();
	}
}
