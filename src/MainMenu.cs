using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The room list: a ScrollRoom per room of the config, the popup of a locked room, the private
/// games and the rate prompt.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public GameObject scrollRoomPrefab;
	public GameObject roomsContent;

	public PhotonManager _PhotonManager;

	public GameObject m_LockedRoomPopup;
	public Text m_LockedRoomLevelText;

	[System.Serializable]
	public class PrivateGameGUI {
		public GameObject panel;
		public InputField passwordInputField;
	}
	public PrivateGameGUI m_PrivateGameGUI;

	public RateFeedbackGUI m_RateFeedbackGUI;

	private ScrollRoom[] scrollRooms;

	void Start()
	{
		if (_PhotonManager == null) {
			_PhotonManager = FindObjectOfType<PhotonManager> ();
		}
		// Connected at the menu so the rooms can show their online players.
		if (_PhotonManager != null) {
			_PhotonManager.Connect ();
		}

		int selectedRoom = Singleton<PlayerController>.Instance.GetSelectedRoom ();
		scrollRooms = new ScrollRoom[Singleton<InfoController>.Instance.GameInfo.Rooms.Length];
		for (int i = 0; i < scrollRooms.Length; i++) {
			GameObject scrollRoom = Instantiate (scrollRoomPrefab);
			scrollRoom.name = "Room" + i;
			scrollRoom.transform.SetParent (roomsContent.transform, false);
			scrollRooms[i] = scrollRoom.GetComponent<ScrollRoom> ();
			scrollRooms[i].Init (i);
			scrollRooms[i].HighlightRoom (i == selectedRoom);
		}

		m_LockedRoomPopup.SetActive (false);
		m_PrivateGameGUI.panel.SetActive (false);

		// The prompt decides by itself, when it starts, whether to ask for a rating.
		m_RateFeedbackGUI.gameObject.SetActive (true);

		SoundController.Instance.Play_Music (0);
	}

	public void onGame(int room)
	{
		Singleton<PlayerController>.Instance.SetSelectedRoom (room);
		Singleton<RoomController>.Instance.PublicGame = true;

		SoundController.Instance.Play_SoundClick ();
		Application.LoadLevel ("Game");
	}

	public void OnLockedOpen(int room)
	{
		m_LockedRoomLevelText.text = Singleton<InfoController>.Instance.GameInfo.Rooms[room].level.ToString ();
		m_LockedRoomPopup.SetActive (true);
		SoundController.Instance.Play_SoundClick ();
	}

	public void OnLockedClose()
	{
		m_LockedRoomPopup.SetActive (false);
		SoundController.Instance.Play_SoundClick ();
	}

	public void OpenPrivateGame()
	{
		m_PrivateGameGUI.passwordInputField.text = "";
		m_PrivateGameGUI.panel.SetActive (true);
		SoundController.Instance.Play_SoundClick ();
	}

	public void ClosePrivateGame()
	{
		m_PrivateGameGUI.panel.SetActive (false);
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// Plays one of GameInfo.PrivateRooms with the typed password, which names the room together
	/// with the private room's name. The selected room is kept for the music and the chests.
	/// </summary>
	public void OnPrivateGame(int privateRoom)
	{
		string password = m_PrivateGameGUI.passwordInputField.text.Trim ();
		RoomProperties[] privateRooms = Singleton<InfoController>.Instance.GameInfo.PrivateRooms;
		if (password.Length == 0 || privateRooms == null || privateRoom < 0 || privateRoom >= privateRooms.Length) {
			return;
		}

		if (Singleton<PlayerController>.Instance.GetSelectedRoom () < 0) {
			Singleton<PlayerController>.Instance.SetSelectedRoom (0);
		}

		Singleton<RoomController>.Instance.PublicGame = false;
		Singleton<RoomController>.Instance.PrivateRoomNum = privateRoom;
		Singleton<RoomController>.Instance.PrivateRoomPassword = password;

		SoundController.Instance.Play_SoundClick ();
		Application.LoadLevel ("Game");
	}
}
