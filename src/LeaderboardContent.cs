/*
 * Fills a leaderboard list from the backend. The isFriends and isRoom flags choose which request
 * LoadLeaderboard sends, with neither meaning the global coins board; each request returns to
 * BuildLeaderboard, which replaces the rows, shows the first entry as the king with its avatar,
 * and adds one row per entry, with ticket rewards only on the global board.
 */
using PlayFab.ClientModels;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class LeaderboardContent : MonoBehaviour 
{
	public GameObject leaderboardPrefab;
	public GameObject loadingGameObject;
	public bool isFriends;
	public bool isRoom;

	public Text kingText;
	public RawImage kingAvatar;

	private float firstpos = -40;
	private float swift = 65;
	private float width = 450;
	private List<GameObject> rows = new List<GameObject>();

	private void Start()
	{
		if (leaderboardPrefab == null)
		{
			Debug.Log("Leaderboard prefab not set");
		}
	}

	private void Clear()
	{
		for (int i = 0 ; i < rows.Count() ; i++ )
		{
			Destroy(rows[i]);
		}
		rows.Clear();

		base.gameObject.GetComponent<RectTransform>().SetSize(new Vector2(width, swift * (rows.Count() + 2)));

		kingText.text = "";
	}

	public void LoadLeaderboard(int room)
	{
		// The loading indicator only appears on the first load; later reloads keep the old rows
		// visible until the callback replaces them.
		if (rows.Count == 0)
		{
			loadingGameObject.SetActive(true);
		}

		if (!isFriends && !isRoom)
		{
			BackendController.GetLeaderboardCoins(BuildLeaderboard);
		}

		if (isFriends)
		{
			BackendController.GetFriendLeaderboardCoins(BuildLeaderboard);
		}
		
		if (isRoom)
		{
			//Limpiamos el leaderboard de Coins para que no se muestre aparte luego del leaderboard de Room
			this.Clear ();
			
			loadingGameObject.SetActive (true);
			//La creacion del leaderboard se hace en el callback
			BackendController.GetLeaderboardRoom (room, BuildLeaderboard); 
		}
	}
	
	private void BuildLeaderboard(List<PlayerLeaderboardEntry> players)
	{
		loadingGameObject.SetActive(false);
		
		Clear();

		// Height is one step per entry plus one, e.g. 10 entries give 65*11 = 715.
		base.gameObject.GetComponent<RectTransform>().SetSize(new Vector2(width, swift * (players.Count() + 1)));

		int i = 0;
		foreach (var player in players)
		{
			if (i==0)
			{
				// The first entry in the returned order becomes the king.
				kingText.text = GetPlayerName(player.DisplayName);
				Singleton<InfoController>.Instance.SetPlayerTextureByURL(player.Profile.AvatarUrl, kingAvatar);
			}
			i++;

			Debug.Log("Player: "+ player.DisplayName + " " +  player.PlayFabId + " " + player.Profile.AvatarUrl);
			string tickets = "";
			
			if (!isFriends && !isRoom)
			{
				// Position is zero-based, so entry 0 shows "#1" and gets the reward for rank 1.
				tickets = "+" + Singleton<InfoController>.Instance.GetLeaderboardReward(player.Position + 1).ToString();
			}    

			AddLeaderBoardItem("#" + (player.Position + 1), GetPlayerName(player.DisplayName), player.StatValue.ToString(), tickets, player.Profile.AvatarUrl);
		}
	}

	
	private void AddLeaderBoardItem(string position, string playerName, string coins, string tickets, string AvatarUrl)
	{
		GameObject row = Instantiate(leaderboardPrefab);
		row.transform.SetParent(base.gameObject.transform, true);

		// Rows step down by 65 from -40: -40, -105, -170.
		row.GetComponent<RectTransform> ().SetPositionOfPivot (new Vector2 (0, -rows.Count () * swift + firstpos));
		row.GetComponent<RectTransform> ().SetDefaultScale (); // para que se ajuste el tamaño del objeto
		row.GetComponent<LeaderboardItemGUI>().Init(position, playerName, coins, tickets, AvatarUrl);
		
		rows.Add(row);
	}

	/// <summary>
	/// Strips everything from the last "||" when it is not at index 0; null or empty input gives an
	/// empty string.
	/// </summary>
	private string GetPlayerName(string playerName) {
		if (!string.IsNullOrEmpty(playerName))
		{
			if (playerName.LastIndexOf("||") > 0)
			{
				return playerName.Substring(0, playerName.LastIndexOf("||"));
			}
			else {
				return playerName;
			}
		}
		return "";
	}



}
