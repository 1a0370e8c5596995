using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the player has won so far in this game, read from RoomController's game result.
/// </summary>
public class PrizesGUI : MonoBehaviour
{
	public Text xpText;
	public Text coinsText;
	public Text ticketsText;
	public Text chestsText;
	public Text energyText;
	public Text keysText;

	public void Init()
	{
		gameObject.SetActive (true);
		OnDaub ();
	}

	public void OnDaub()
	{
		GameResult gameResult = Singleton<RoomController>.Instance.GetGameResult ();
		xpText.text = gameResult.xp.ToString ();
		coinsText.text = gameResult.coins.ToString ();
		ticketsText.text = gameResult.tickets.ToString ();
		chestsText.text = gameResult.chests.ToString ();
		energyText.text = gameResult.energy.ToString ();
		keysText.text = gameResult.keys.ToString ();
	}

	public void Remove()
	{
		gameObject.SetActive (false);
	}
}
