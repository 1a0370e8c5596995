/*
 * Room tile in the main menu for one room index. Init must run before the first poll, which Start
 * schedules 1 s later and then every second, because Init fills m_MainMenu and roomName. Init
 * reads the room entry from InfoController to set the sprites, the bingo type label, the online
 * label and whether the locked or unlocked button shows, by comparing player level to room level.
 * The poll asks the Photon manager for the room's player count and whether it is full. The two
 * buttons hand the room index to MainMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

using System;

public class ScrollRoom : MonoBehaviour
{
	#region public variables
	public int room;
	public string roomName;
	public Text roomNameText;
	public Button locked, unlocked;
	public Text bingoTypeText;
	public Text onlineText;
    public GameObject onlyOnline;
	public Text onlinePlayersText;
	public GameObject roomFull;
	public GameObject outline;
    #endregion public variables

    #region private variables
    private MainMenu m_MainMenu;
	
	private bool roomUnlocked;
    #endregion private variables


    void Start()
	{
		InvokeRepeating("CheckFullRooms", 1f, 1.0f);
	}

	/// <summary>
	/// The count text is hidden first and shown again only while connected to an unlocked online
	/// room, so it disappears as soon as any condition fails.
	/// </summary>
	private void CheckFullRooms()
	{
		onlinePlayersText.gameObject.SetActive(false);
		if( m_MainMenu._PhotonManager!=null && m_MainMenu._PhotonManager.IsConnected() && roomUnlocked && Singleton<InfoController>.Instance.GameInfo.Rooms[room].online)
		{
			onlinePlayersText.gameObject.SetActive(true);
			
			string _playersInRoom = m_MainMenu._PhotonManager.GetRoomInfo(roomName);
			if(_playersInRoom!=null && _playersInRoom.Length>0)
			{
				onlinePlayersText.text = _playersInRoom;
			}
			else
			{
				onlinePlayersText.text = "";
			}
			
			if(m_MainMenu._PhotonManager.IsRoomFull(roomName))
			{
				roomFull.SetActive(true);
				// A room that is not full sets the unlocked button interactable, which also
				// overrides the offline block set in Init. This happens only while the manager
				// reports a connection.
				unlocked.interactable = false;
			}
			else
			{
				roomFull.SetActive(false);
				unlocked.interactable = true;
			}
			
		}
	}


	public void Init(int _room)
	{
		this.m_MainMenu = FindObjectOfType<MainMenu>();
		
		room = _room;

		roomName = Singleton<InfoController>.Instance.GameInfo.Rooms [room].roomName;
		locked.gameObject.GetComponent<Image> ().sprite = Singleton<InfoController>.Instance.getRoomSprite (room, true);
		unlocked.gameObject.GetComponent<Image> ().sprite = Singleton<InfoController>.Instance.getRoomSprite (room, true);


		// Bingo types not listed here leave the label's scene text as it was.
		switch (Singleton<InfoController>.Instance.GameInfo.Rooms [room].type) {
		case BingoType.Bingo75:
			bingoTypeText.text = "Bingo 75";
			break;
		case BingoType.Bingo90:
			bingoTypeText.text = "Bingo 90";
			break;
		case BingoType.BingoFast60:
			bingoTypeText.text = "Fast 60";
			break;

		}

		onlinePlayersText.gameObject.SetActive(false);
	
		// An online room stays shown online; while the player is offline it cannot be joined.
		bool online = Singleton<InfoController>.Instance.GameInfo.Rooms [room].online;

		// The room is unlocked when the player's level reaches the room's level: a level 5 player
		// opens rooms of level 5 or lower.
		roomUnlocked = (Singleton<PlayerController>.Instance.Player.level >= Singleton<InfoController>.Instance.GameInfo.Rooms [room].level );		

		unlocked.gameObject.SetActive(roomUnlocked);
		locked.gameObject.SetActive(!roomUnlocked);
	
		
		if(!online)
		{
			onlineText.text = LocalizationManager.GetTermTranslation ("room.onffline");
		}
		else
		{
			onlineText.text = LocalizationManager.GetTermTranslation ("room.online");

			if (roomUnlocked && !PlayerController.online)
			{
                onlyOnline.SetActive(true);
				unlocked.GetComponent<Button>().interactable = false;
            }
        }
		
		
		if (BingoSkin.LuaBingo.Equals(BingoSkin.LuaBingo))
		{
			roomNameText.gameObject.SetActive(false);
        }
		
		if (BingoSkin.LuaBingo.Equals(BingoSkin.ZodiacBingo))
		{
			// Room names come from localization terms keyed by room index.
			roomNameText.text = LocalizationManager.GetTermTranslation("roomname."+_room);

		}
	}

	public void OnLockedRoom()
	{
		m_MainMenu.OnLockedOpen(room);
    }

	public void OnRoom()
	{
		m_MainMenu.onGame(room);
	}

	public void HighlightRoom(bool isHaghlighted)
	{
		outline.SetActive(isHaghlighted);
	}
}
