/*
 * Fills one leaderboard row with rank, name, coin and ticket text, and loads the avatar through
 * InfoController even when the URL is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardItemGUI: MonoBehaviour
{
	public Text positionText;
	public Text playerNameText;
	public Text coinsText;
	public Text ticketsText;
	public RawImage playerAvatar;
	public GameObject ticketsGameObject;

	public void Init(string position, string playerName, string coins, string tickets, string AvatarUrl)
	{
		positionText.text = position;
		playerNameText.text = playerName;
		coinsText.text = coins;
		ticketsText.text = tickets;
		
		if (string.IsNullOrEmpty(AvatarUrl))
		{
			Debug.LogWarning(position + " " + playerName + " " + AvatarUrl);
		}
				
		Singleton<InfoController>.Instance.SetPlayerTextureByURL(AvatarUrl, playerAvatar);
		
		// The ticket badge shows only when the ticket text is non-empty, which the list sets on
		// the global board.
		ticketsGameObject.SetActive(!string.IsNullOrEmpty(tickets));

	}	

}
