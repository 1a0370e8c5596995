/*
 * Shows the local player's own standing. LoadLeaderboardPosition hides the position, coins and
 * bonus panels behind the loading indicator and asks the backend for the entry matching the
 * isFriends/isRoom mode; BuildLeaderboardPosition then fills and reveals them.
 */
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPositionGUI : MonoBehaviour
{
	public Text positionText;
	public Text coinsText;
	public Text ticketsText;
	public GameObject positionGameObject;
	public GameObject coinsGameObject;
	public GameObject bonusGameObject;
	public GameObject loadingGameObject;
	public bool isFriends;
	public bool isRoom;

	public void LoadLeaderboardPosition(int room)
	{
		loadingGameObject.SetActive(true);

		positionGameObject.SetActive(false);
		coinsGameObject.SetActive(false);
		bonusGameObject.SetActive(false);

		if (!isRoom && !isFriends)
		{
			BackendController.GetLeaderboardPosition(BuildLeaderboardPosition);
		}

		if (isFriends)
		{
			BackendController.GetFriendLeaderboardPosition(BuildLeaderboardPosition);
		}

		if (isRoom)
		{
			BackendController.GetRoomLeaderboardPosition(room, BuildLeaderboardPosition);
		}
	}
	
	private void BuildLeaderboardPosition(PlayerLeaderboardEntry player)
	{
		loadingGameObject.SetActive(false);

		// Position is zero-based: entry 0 shows "#1".
		positionText.text = "#" + (player.Position + 1);
		coinsText.text = player.StatValue.ToString();

		if (!isRoom && !isFriends)
		{
			ticketsText.text = "+" + Singleton<InfoController>.Instance.GetLeaderboardReward(player.Position + 1).ToString();
		}    
		
		positionGameObject.SetActive(true);
		coinsGameObject.SetActive(true);
		// The bonus panel and its ticket reward appear only on the global board; in other modes
		// the ticket text is left unchanged but hidden.
		bonusGameObject.SetActive(!isRoom && !isFriends);
	
	}

}
