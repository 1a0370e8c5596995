/*
 * Drives an admin screen that walks through loading game data, choosing a room group, choosing a
 * room, logging in and joining that room. Start hides all three panels and requests the game info;
 * Update then polls until both static load flags are true and shows the group buttons once.
 * Picking a group sets it on InfoController and lists its rooms; picking a room stores its index,
 * switches the player to admin and logs in. A successful login joins the room and opens the room
 * panel with the jackpot button, and leaving returns to the room list.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdminGUI : MonoBehaviour
{
    //Panel1: group of rooms
    public GameObject m_GroupPanel;
    public Button[] m_GroupButtons;
    public Text[] m_GroupNames;

    //Panel 2: select of rooms
    public GameObject m_SelectRoomPanel;
    public Button[] m_RoomButtons;
    public Text[] m_RoomNames;
    
    //Panel 3 info about current room
    public GameObject m_RoomPanel;
    public Text m_RoomName;
    public Button m_AddJackpotButton;

    /// <summary>
    /// Index picked in SelectRoom, -1 until then; OnLogin and OpenRoomPanel index GameInfo.Rooms
    /// with it, so they rely on SelectRoom having run first.
    /// </summary>
    int selectedRoom = -1;

    void Awake()
    {
        // Caps rendering at 5 frames per second, so Update's polling of the load flags runs about
        // five times a second.
        Application.targetFrameRate = 5;
        BackendController.Init();
    }

    void Start()
    {
        PlayerController.online = true;

        m_GroupPanel.SetActive(false);
        m_SelectRoomPanel.SetActive(false);
        m_RoomPanel.SetActive(false);
        m_AddJackpotButton.gameObject.SetActive(false);

        OnLoadRooms();
    }

    /// <summary>
    /// Both flags are public static and only read here; Update waits until both are true.
    /// </summary>
    static public bool gameInfoLoaded = false;
    static public bool economyInfoLoaded = false;
    bool wait2loadXML = false;
    void Update()
    {
        // All three must hold; clearing wait2loadXML means the group selector is built once per
        // OnLoadRooms call, not every frame.
        if (wait2loadXML && gameInfoLoaded && economyInfoLoaded)
        {
            wait2loadXML = false;
            ShowGroupSelector();
        }
    }

    public void OnLoadRooms()
    {
        Debug.Log("[Admin 1] Load Game Info");
        // The return value of LoadFromWeb is only logged; completion is detected later through the
        // static flags.
        Debug.Log("Load Game Info v" + InfoController.Instance.LoadFromWeb());
        wait2loadXML = true;
    }

    void ShowGroupSelector()
    {
        Debug.Log("[Admin 2] Show group selector");
        // Buttons past the number of room groups are hidden, e.g. 5 buttons and 3 groups hide
        // buttons 3 and 4; m_GroupNames needs an entry for each shown button.
        for (int i = 0; i < m_GroupButtons.Length; ++i)
        {
            if (i < InfoController.Instance.GameInfo.RoomGroups.Length)
            {
                m_GroupNames[i].text = InfoController.Instance.GameInfo.RoomGroups[i].locales;
            }
            else
            {
                m_GroupButtons[i].gameObject.SetActive(false);
            }
        }
        m_GroupPanel.SetActive(true);
    }

    public void SelectGroup(int group)
    {
        Debug.Log("[Admin 3] Select group " + group);
        m_GroupPanel.SetActive(false);
        // Set before ShowRoomSelector, which reads GameInfo.Rooms right after.
        InfoController.Instance.SetRoomGroup(group);
        ShowRoomSelector();
    }


    void ShowRoomSelector()
    {
        Debug.Log("[Admin 4] Show room selector");
        for (int i = 0; i < m_RoomButtons.Length; ++i)
        {
            // Offline rooms get a "-offline" label and are made non-interactable; nothing here
            // sets interactable back to true.
            if (i < InfoController.Instance.GameInfo.Rooms.Length)
            {
                if (InfoController.Instance.GameInfo.Rooms[i].online)
                    m_RoomNames[i].text = InfoController.Instance.GameInfo.Rooms[i].roomName + "-"+InfoController.Instance.GameInfo.Rooms[i].type + "-online";
                else
                {
                    m_RoomNames[i].text = InfoController.Instance.GameInfo.Rooms[i].roomName + "-" + InfoController.Instance.GameInfo.Rooms[i].type + "-offline";
                    m_RoomButtons[i].interactable = false;
                }
            }
            else
            {
                m_RoomButtons[i].gameObject.SetActive(false);
            }
        }
        m_SelectRoomPanel.SetActive(true);
    }
    
    public void SelectRoom(int room)
    {
        Debug.Log("[Admin 5] Select room " + room);
        m_SelectRoomPanel.SetActive(false);
        selectedRoom = room;
        // Room and admin mode are set on PlayerController before the login starts, so they are in
        // place when OnLogin runs.
        PlayerController.Instance.SetSelectedRoom(room);
        PlayerController.Instance.SetAdmin();
        BackendController.LoginWithCustomID(OnLogin,OnLoginError);
    }

    public void OnLogin()
    {
        Debug.Log("[Admin 6] Logedin ");
        RoomController.Instance.JoinRoom(InfoController.Instance.GetRoomProperties(selectedRoom,true) );
        OpenRoomPanel();
    }

    public void OnLoginError(int error)
    {
        // Only logged; the room list was hidden in SelectRoom, so no panel is left showing.
        Debug.Log("[Admin 6] Error Login " + error);
    }
    void OpenRoomPanel()
    {
        m_RoomPanel.SetActive(true);
        m_RoomName.text = InfoController.Instance.GameInfo.Rooms[selectedRoom].roomName + "-" + InfoController.Instance.GameInfo.Rooms[selectedRoom].type;
        m_AddJackpotButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns to the room list as last built, without rebuilding it.
    /// </summary>
    public void OnLeaveRoom()
    {
        RoomController.Instance.LeaveRoom();
        m_RoomPanel.SetActive(false);
        m_SelectRoomPanel.SetActive(true);
    }

    public void AddJackpot()
    {
        // Each click adds a fixed 250.
        RoomController.Instance.AddJackpot(250);
    }
}
