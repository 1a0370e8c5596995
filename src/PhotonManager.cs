using Photon;
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;

[RequireComponent(typeof(PhotonView))]
public class PhotonManager : Photon.MonoBehaviour
{
    public GameWinners _GameWinners = new GameWinners();
    protected RoomProperties	roomProperties;
    protected RoomBroadcaster	roomBroadcaster;

    public GameState _GameState;
    protected int numPlayers;
    public int gameTotalCards;
    protected int secondsLeft;
    protected int ballsLeft;
    protected int numBalls;
    public int jackpotTotalCards = 500;
    private int gameNum = 0;
    private int masterPing = 0;
    private bool masterDidSomething = false;
    public List<int> BallsOnHype = new List<int>();
    public List<int> BallsCalled = new List<int>();

    private GameState	lockedCheckGameState;
    private int			lockedCheckCount = 0;
    private const int	LOCKEDCHECKMAX = 100;

    private static Dictionary<string, int> roomCountOfPlayersList = new Dictionary<string, int>();
    private static Dictionary<string, int> roomMaxPlayersList = new Dictionary<string, int>();

    public Dictionary<string, int> ranking = new Dictionary<string, int>();

    protected Dictionary<string, PlayerInRoom> playersInRoom = new Dictionary<string, PlayerInRoom>();
    private Dictionary<string, PhotonPlayer> idsmatching = new Dictionary<string, PhotonPlayer>();
    private int lastmasterClient = -1;

    public static readonly string playerIdConst = "pi";
    public static readonly string playerNameConst = "pn";
    public static readonly string playerAvatarConst = "pa";
    public static readonly string fbPictureConst = "fp";
    public static readonly string playerLevelConst = "ple";
    public static readonly string playerBingosConst = "pb";
    public static readonly string playerDoublesConst = "pd";
    public static readonly string playerLinesConst = "pli";
    public static readonly string playerCardsConst = "c";
    public static readonly string ballConst = "b";
    public static readonly string roomStateConst = "rs";
    public static readonly string roomStatePlayerIdConst = "rp";
    public static readonly string roomNumCardsConst = "rc";
    public static readonly string roomJackpotCardsConst = "rjp";
    public static readonly string roomGameNumConst = "gn";

    public static readonly string roomGameWinnerLineConst = "gwl";
    public static readonly string roomGameWinnerDoubleConst = "gwd";
    public static readonly string roomGameWinnerBingoConst = "gwb";
    public static readonly string roomGameWinnerJackpotConst = "gwj";

    public static readonly string masterPingConst = "mp";
    public static readonly int PING_TOLERANCE = 100;

    private static bool joinRoom = false;
    private static string GameVersion = "";
    public static int CardsBuyed = 0;
    public static int CardsBuys = 0;

    public static List<FriendInfo> friendsOnline = new List<FriendInfo> ();
    public static List<FriendInfo> friendsOffline = new List<FriendInfo>();

    private bool focusStatus = true;

    public void InitRoom(RoomBroadcaster _RoomBroadcaster, RoomProperties _RoomProperties, int _numBalls)
    {
        this.roomBroadcaster = _RoomBroadcaster;
        this.roomProperties = _RoomProperties;
        this.numBalls = _numBalls;
    }

    public void Connect()
    {
        if ( joinRoom && this._GameState == GameState.Empty)
        {
            this.roomBroadcaster.BroadcastGameState(GameState.JoiningRoom, null);
            
        }

        if (PlayerController.online)
        {
            if (!PhotonNetwork.connected)
            {
                GameVersion = Singleton<InfoController>.Instance.GameInfo.onlineVersion + Singleton<InfoController>.Instance.GetRoomGroup().sufix;
                Debug.Log("[PHOTON] ConnectUsingSettings with Custom Playfab:" + GameVersion + " " + Singleton<InfoController>.Instance.GameInfo.onlineVersion);

                // CUSTOM AUTH VALUES! (PlayFab)
                AuthenticationValues authValues = new AuthenticationValues();
                authValues.AuthType = CustomAuthenticationType.Custom;
                authValues.UserId = Singleton<PlayerController>.Instance.GetPlayerId();
                PhotonNetwork.AuthValues = authValues;
                PhotonNetwork.ConnectUsingSettings(GameVersion);

            }
            else
            {
                if (Application.loadedLevelName.Equals("Game") || Application.loadedLevelName.Equals("Admin"))
                {
                    JoinRoom();
                }
            }
        }
        else
        {
            Debug.Log("[PHOTON] Playing offline");
        }
    }

    public virtual void OnConnectedToMaster()
    {
        Debug.Log("[PHOTON] OnConnectedToMaster PING:" + PhotonNetwork.GetPing());

    }

    public virtual void OnJoinedLobby()
    {
        Debug.Log("[PHOTON] OnJoinedLobby PING:" + PhotonNetwork.GetPing());
        foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList())
        {
            if ( roomInfo != null )
            {
                Debug.Log("[PHOTON] Room List: " + roomInfo.name + " " + roomInfo.PlayerCount + "/" + roomInfo.MaxPlayers);
                roomCountOfPlayersList[roomInfo.name] = roomInfo.PlayerCount;
                roomMaxPlayersList[roomInfo.name] = roomInfo.MaxPlayers;
            }
        }
        if (Application.loadedLevelName.Equals("Game") || Application.loadedLevelName.Equals("Admin"))
        {
            if (this.roomProperties != null && this.roomProperties.online)
            {
                if (!Singleton<PlayerController>.Instance.Player.tutorial || PlayerController.IAmAnAdmin)
                {
                    JoinRoom();
                }
            }
        }

    }
    
    public bool IsConnected()
    {
        return PhotonNetwork.connected;
    }

    public int GetCountOfPlayers()
    {
        if ( ! PhotonNetwork.connected )
        {
            return 0;
        }
        return PhotonNetwork.countOfPlayers;
    }

    public virtual void OnReceivedRoomListUpdate()
    {
        Debug.Log("[PHOTON] OnReceivedRoomListUpdate PING:" + PhotonNetwork.GetPing());
        roomCountOfPlayersList.Clear();
        roomMaxPlayersList.Clear();
        foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList())
        {
            roomCountOfPlayersList[roomInfo.name] = roomInfo.PlayerCount;
            roomMaxPlayersList[roomInfo.name] = roomInfo.MaxPlayers;
            if (roomInfo.CustomProperties.ContainsKey(roomJackpotCardsConst))
            {
                int roomJackpotCards = (int) roomInfo.CustomProperties[roomJackpotCardsConst];
            }
        }
    }

    public string GetRoomInfo(string roomname)
    {
        if (!roomCountOfPlayersList.ContainsKey(roomname))
        {
            return "";
        }
        if (roomMaxPlayersList[roomname] <= 10)
        {
            return roomCountOfPlayersList[roomname].ToString();
        }
        return roomCountOfPlayersList[roomname] + "/" + roomMaxPlayersList[roomname];
    }

    public bool IsRoomFull(string roomname)
    {
        if (!roomCountOfPlayersList.ContainsKey(roomname))
        {
            return false;
        }
        if (roomMaxPlayersList[roomname] <= 10)
        {
            return false;
        }
        return roomCountOfPlayersList[roomname] >= roomMaxPlayersList[roomname];
    }
    
    public void JoinRoom()
    {
        Debug.Log("[PHOTON] JoinRoom GameState:" + this._GameState.ToString());
        
        if ( this._GameState == GameState.Empty )
        {
            this.roomBroadcaster.BroadcastGameState(GameState.JoiningRoom, null);
            this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPlayerJoinRoomChatMessage(Singleton<PlayerController>.Instance.GetPlayerId()), null);
           
        }

        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = (byte)roomProperties.maxPlayers;
        string roomName = roomProperties.roomName;
        if (!Singleton<RoomController>.Instance.PublicGame)
        { 
            roomName += Singleton<RoomController>.Instance.PrivateRoomPassword.ToUpper();
        }
        PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, TypedLobby.Default);
    }

    public virtual void OnJoinedRoom()
    {
        Debug.Log("[PHOTON] OnJoinedRoom  PING:" + PhotonNetwork.GetPing());
        if (PhotonNetwork.room.MaxPlayers < roomProperties.maxPlayers)
        {
            PhotonNetwork.room.MaxPlayers = roomProperties.maxPlayers;
        }
        
        ExitGames.Client.Photon.Hashtable playerCustomProperties = new ExitGames.Client.Photon.Hashtable();
        playerCustomProperties[playerIdConst] = Singleton<PlayerController>.Instance.GetPlayerId();
        playerCustomProperties[playerNameConst] = Singleton<PlayerController>.Instance.GetPlayerName();
        playerCustomProperties[playerAvatarConst] = Singleton<PlayerController>.Instance.Player.avatar;
        playerCustomProperties[fbPictureConst] = Singleton<PlayerController>.Instance.Player.fbPicture;
        playerCustomProperties[playerLevelConst] = Singleton<PlayerController>.Instance.Player.level;
        if ( Singleton<RoomController>.Instance.PublicGame )
        {
            playerCustomProperties[playerBingosConst] = Singleton<PlayerController>.Instance.Player.totalBingos;
            playerCustomProperties[playerDoublesConst] = Singleton<PlayerController>.Instance.Player.totalDoubleLines;
            playerCustomProperties[playerLinesConst] = Singleton<PlayerController>.Instance.Player.totalLines;
        }
        else
        {
            playerCustomProperties[playerBingosConst] = Singleton<RoomController>.Instance.PrivateBingos;
            playerCustomProperties[playerDoublesConst] = Singleton<RoomController>.Instance.PrivateDoubleLines;
            playerCustomProperties[playerLinesConst] = Singleton<RoomController>.Instance.PrivateLines;
        }

        PhotonNetwork.player.SetCustomProperties(playerCustomProperties);

        RegisterPlayer(PhotonNetwork.player);
        foreach (PhotonPlayer p in PhotonNetwork.otherPlayers)
        {
            RegisterPlayer(p);
        }
        if (PhotonNetwork.isMasterClient)
        {
            if (!PhotonNetwork.room.CustomProperties.ContainsKey(roomStateConst) && _GameState == GameState.Empty)
            {
                SendNewGameState(GameState.Waiting);
                InitGameInfo();
            }
        }
        else
        {
            CheckRoomProperties(PhotonNetwork.room.CustomProperties);
        }
        lastmasterClient = PhotonNetwork.masterClient.ID;
        CancelInvoke("RoomMasterWatcher");
        InvokeRepeating("RoomMasterWatcher", 5.0f, 5.0f);
    }

    public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        masterDidSomething = true;
        if (PhotonNetwork.isMasterClient)
        {
            ExitGames.Client.Photon.Hashtable roomCustomProperties = new ExitGames.Client.Photon.Hashtable();
            roomCustomProperties[masterPingConst] = PhotonNetwork.GetPing();
            if (PlayerController.IAmAnAdmin)
            {
                roomCustomProperties[masterPingConst] = 0;
            }
            PhotonNetwork.room.SetCustomProperties(roomCustomProperties);
        }
    }

    void RoomMasterWatcher()
    {
        if (!PhotonNetwork.connected)
        {
            Debug.Log("[RoomMasterWatcher] Not connected. Focus:" + focusStatus);
            if ( PlayerController.IAmAnAdmin || focusStatus )
            {
                Debug.Log("[RoomMasterWatcher] Reeconnect");
                this.Connect();
            }
            return;
        }
        if (PhotonNetwork.room == null)
        {
            Debug.Log("[RoomMasterWatcher] Not in room");
            return;
        }
        if (PhotonNetwork.isMasterClient)
        {

            Debug.Log("[RoomMasterWatcher] I am the master");
            if (masterDidSomething == false)
            {
                Debug.Log("[RoomMasterWatcher] I am locked " + PhotonNetwork.player.ID);
                this.masterDidSomething = true;
                Debug.Log("[RoomMasterWatcher] _GameState " + _GameState);
                if (_GameState == GameState.Empty)
                {
                    this.Invoke("WaitForWaiting", 1f);
                }
                else if (_GameState == GameState.Line)
                {
                    this.Invoke("ToDoubleLine", 1f);
                }
                else if (_GameState == GameState.DoubleLine)
                {
                    this.Invoke("ToBingo", 1f);
                }
                else if (_GameState == GameState.Bingo)
                {
                    this.Invoke("EndGame", 1f);
                }
                else if (_GameState == GameState.EndGame)
                {
                    this.Invoke("WaitForWaiting", 1f);
                }
            }
        }
        else
        {
            if (PlayerController.IAmAnAdmin)
            {
                SetMeLikeMaster();
                return;
            }
            else if (PhotonNetwork.masterClient.ID == 0)
            { // No Master
                Debug.Log("[RoomMasterWatcher] No master, I wanna be the master");
                SetMeLikeMaster();
                return;
            }
            else if (lastmasterClient != PhotonNetwork.masterClient.ID)
            {
                Debug.Log("[RoomMasterWatcher] Master Changed");
                lastmasterClient = PhotonNetwork.masterClient.ID;
                return;
            }
            else if (PhotonNetwork.isMasterClient)
            {
                Debug.Log("[RoomMasterWatcher] I am the master PING: " + PhotonNetwork.GetPing() + " <> Master PING: " + masterPing);
            }
            else if (masterPing > PhotonNetwork.GetPing() + PING_TOLERANCE)
            {
                Debug.Log("[RoomMasterWatcher] I have better PING: " + PhotonNetwork.GetPing() + " + Tolerance: " + PING_TOLERANCE + " < Master PING: " + masterPing);
                SetMeLikeMaster();
                return;
            }
            else
            {
                Debug.Log("[RoomMasterWatcher] Master have better PING: " + masterPing + " < My PING: " + PhotonNetwork.GetPing() + " + Tolerance: " + PING_TOLERANCE);
            }

            if (masterDidSomething == false)
            {
                Debug.Log("[RoomMasterWatcher] Master not working");
                SetMeLikeMaster();
                Debug.Log("[RoomMasterWatcher] _GameState " + _GameState);
                if (_GameState == GameState.Empty)
                {
                    this.Invoke("WaitForWaiting", 1f);
                }
                else if (_GameState == GameState.Line)
                {
                    this.Invoke("ToDoubleLine", 1f);
                }
                else if (_GameState == GameState.DoubleLine)
                {
                    this.Invoke("ToBingo", 1f);
                }
                else if (_GameState == GameState.Bingo)
                {
                    this.Invoke("EndGame", 1f);
                }
                else if (_GameState == GameState.EndGame)
                {
                    this.Invoke("WaitForWaiting", 1f);
                }
            }
            else
            {
                Debug.Log("[RoomMasterWatcher] Master did something");
                this.masterDidSomething = false;
            }
            
        }
        if (lockedCheckGameState != _GameState)
        {
            lockedCheckCount = 0;
            lockedCheckGameState = _GameState;
        }
        else
        {
            lockedCheckCount++;
            if (lockedCheckCount > LOCKEDCHECKMAX)
            {
                Debug.Log("[RoomMasterWatcher] Unlock room");
                Invoke("EndGame", 1f);
            }
        }

    }

    public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("[PHOTON] OnPhotonCreateRoomFailed " + codeAndMsg[0]);
        if (this.roomBroadcaster != null)
        {
            this.roomBroadcaster.BroadcastGameState(GameState.ServerError, Singleton<PlayerController>.Instance.GetPlayerId());
        }

    }

    public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
        Debug.Log("[PHOTON] OnPhotonJoinRoomFailed " + codeAndMsg[0]);
        if (this.roomBroadcaster != null)
        {
            this.roomBroadcaster.BroadcastGameState(GameState.RoomFull, Singleton<PlayerController>.Instance.GetPlayerId());
        }
    }

    public virtual void OnConnectionFail(DisconnectCause cause)
    {
        Debug.Log("[PHOTON] OnConnectionFail " + cause);
        if (this.roomBroadcaster != null)
        {
            this.roomBroadcaster.BroadcastGameState(GameState.ServerError, Singleton<PlayerController>.Instance.GetPlayerId());
        }
    }

    public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        Debug.Log("[PHOTON] OnPhotonCustomRoomPropertiesChanged " + propertiesThatChanged.Count);

        CheckRoomProperties(propertiesThatChanged);
    }

    private void CheckRoomProperties(ExitGames.Client.Photon.Hashtable roomCustomProperties)
    {
        if (roomCustomProperties == null)
        {
            return;
        }
        if (roomCustomProperties.ContainsKey(roomGameNumConst))
        {
            int _newGameNum = (int)roomCustomProperties[roomGameNumConst];
            Debug.Log("[PHOTON] GameNum:" + gameNum + " " + _newGameNum);
            if (gameNum != _newGameNum)
            {
                if (this._GameState != GameState.EndGame && this._GameState != GameState.Waiting && this._GameState != GameState.Empty)
                {
                    this.roomBroadcaster.BroadcastGameState(GameState.EndGame, null);
                    this.roomBroadcaster.BroadcastGameState(GameState.WaitingNextGame, null);
                }
                else if (this._GameState == GameState.Empty)
                {
                    this.roomBroadcaster.BroadcastGameState(GameState.WaitingNextGame, null);
                }
            }
            gameNum = _newGameNum;
        }
        if (roomCustomProperties.ContainsKey(roomStateConst))
        {
            GameState _newGameState = (GameState)roomCustomProperties[roomStateConst];
            string newGameStatePlayerId = null;
            if (roomCustomProperties.ContainsKey(roomStatePlayerIdConst))
            {
                newGameStatePlayerId = (string)roomCustomProperties[roomStatePlayerIdConst];
            }
            Debug.Log("[PHOTON] GameState " + _newGameState + " " + _GameState);
            if (this._GameState != _newGameState)
            {
                if (this._GameState == GameState.Empty && (_newGameState == GameState.ToLine || _newGameState == GameState.Line
                    || _newGameState == GameState.ToDoubleLine || _newGameState == GameState.DoubleLine
                    || _newGameState == GameState.ToBingo || _newGameState == GameState.Bingo))
                {
                    this.roomBroadcaster.BroadcastGameState(GameState.WaitingNextGame, null);
                }
                this._GameState = _newGameState;
                switch (this._GameState)
                {
                    case GameState.Waiting:
                        InitGameInfo();
                        InitBalls();
                        InvokeRepeating("WaitToStartLoop", 1, 1);
                        break;

                    case GameState.ToLine:
                        this._GameWinners = new GameWinners();
                        CancelInvoke("WaitToStartLoop");
                        InvokeRepeating("BallsCallOutLoop", roomProperties.timeCallouts, roomProperties.timeCallouts);
                        ResetRankingPlayers();
                        break;

                    case GameState.ToDoubleLine:
                        CancelInvoke("WaitToStartLoop");
                        InvokeRepeating("BallsCallOutLoop", roomProperties.timeCallouts, roomProperties.timeCallouts);
                        ResetRankingPlayers();
                        break;

                    case GameState.ToBingo:
                        CancelInvoke("WaitToStartLoop");
                        InvokeRepeating("BallsCallOutLoop", roomProperties.timeCallouts, roomProperties.timeCallouts);
                        ResetRankingPlayers();
                        break;

                    case GameState.Line:
                        if (string.IsNullOrEmpty(this._GameWinners.line))
                        {
                            this._GameWinners.line = newGameStatePlayerId;
                        }
                        if (playersInRoom.ContainsKey(this._GameWinners.line))
                        {
                            playersInRoom[this._GameWinners.line].lines++;
                        }
                        CancelInvoke("BallsCallOutLoop");
                        Invoke("PingMaster", 2.0f);
                        Invoke("ToDoubleLine", 5);
                        break;

                    case GameState.DoubleLine:
                        if (string.IsNullOrEmpty(this._GameWinners.doubleline))
                        {
                            this._GameWinners.doubleline = newGameStatePlayerId;
                        }
                        if (playersInRoom.ContainsKey(this._GameWinners.doubleline))
                        {
                            playersInRoom[this._GameWinners.doubleline].doubles++;
                        }
                        CancelInvoke("BallsCallOutLoop");
                        Invoke("PingMaster", 2.0f);
                        Invoke("ToBingo", 5);
                        break;

                    case GameState.Bingo:
                        if (string.IsNullOrEmpty(this._GameWinners.bingo))
                        {
                            if (IsJackpot())
                            {
                                this._GameWinners.jackpot = newGameStatePlayerId;
                            }
                            this._GameWinners.bingo = newGameStatePlayerId;
                        }
                        if (playersInRoom.ContainsKey(this._GameWinners.bingo))
                        {
                            playersInRoom[this._GameWinners.bingo].bingos++;
                        }
                        CancelInvoke("BallsCallOutLoop");
                        Invoke("PingMaster", 2.0f);
                        Invoke("EndGame", 5);
                        break;

                    case GameState.EndGame:
                        CancelInvoke("WaitToStartLoop");
                        CancelInvoke("BallsCallOutLoop");
                        Invoke("PingMaster", 2.0f);
                        Invoke("WaitForWaiting", 5);
                        break;
                }
                this.roomBroadcaster.BroadcastGameState(_newGameState, newGameStatePlayerId);
            }
        }
        if (roomCustomProperties.ContainsKey(roomJackpotCardsConst))
        {
            jackpotTotalCards = (int)roomCustomProperties[roomJackpotCardsConst];
            Debug.Log("[PHOTON] OnPhotonCustomRoomPropertiesChanged jackpotCards:" + jackpotTotalCards);
        }

        if (roomCustomProperties.ContainsKey(roomNumCardsConst))
        {
            gameTotalCards = (int)roomCustomProperties[roomNumCardsConst];
            this.roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildPlayersCards(PhotonNetwork.room.PlayerCount, gameTotalCards));
            Debug.Log("[PHOTON] OnPhotonCustomRoomPropertiesChanged numCards:" + gameTotalCards);

        }
        if (roomCustomProperties.ContainsKey(roomGameWinnerLineConst))
        {
            string newGameWinnerLine = (string)roomCustomProperties[roomGameWinnerLineConst];
            if (string.IsNullOrEmpty(this._GameWinners.line))
            {
                this._GameWinners.line = newGameWinnerLine;
                Debug.Log("[PHOTON] OnPhotonCustomRoomPropertiesChanged _GameWinners line:" + newGameWinnerLine);

            }
        }
        if (roomCustomProperties.ContainsKey(roomGameWinnerDoubleConst))
        {
            string newGameWinnerDouble = (string)roomCustomProperties[roomGameWinnerDoubleConst];
            if (string.IsNullOrEmpty(this._GameWinners.doubleline))
            {
                this._GameWinners.doubleline = newGameWinnerDouble;
                Debug.Log("[PHOTON] OnPhotonCustomRoomPropertiesChanged _GameWinners doubleline:" + newGameWinnerDouble);

            }
        }
        if (roomCustomProperties.ContainsKey(roomGameWinnerBingoConst))
        {
            string newGameWinnerBingo = (string)roomCustomProperties[roomGameWinnerBingoConst];
            if (string.IsNullOrEmpty(this._GameWinners.bingo))
            {
                this._GameWinners.bingo = newGameWinnerBingo;
                Debug.Log("[PHOTON] OnPhotonCustomRoomPropertiesChanged _GameWinners bingo:" + newGameWinnerBingo);

            }
        }
        if (roomCustomProperties.ContainsKey(roomGameWinnerJackpotConst))
        {
            string newGameWinnerJackpot = (string)roomCustomProperties[roomGameWinnerJackpotConst];
            if (string.IsNullOrEmpty(this._GameWinners.jackpot))
            {
                this._GameWinners.jackpot = newGameWinnerJackpot;
                Debug.Log("[PHOTON] OnPhotonCustomRoomPropertiesChanged _GameWinners jackpot:" + newGameWinnerJackpot);

            }
        }
        if (roomCustomProperties.ContainsKey(masterPingConst))
        {
            this.masterPing = (int)roomCustomProperties[masterPingConst];
        }
        this.masterDidSomething = true;
    }

    public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log("[PHOTON] OnPhotonPlayerConnected " + newPlayer.customProperties[playerIdConst] + " " + newPlayer.CustomProperties[playerNameConst]);
        Debug.Log("[PHOTON] Room " + PhotonNetwork.room.name + " " + PhotonNetwork.room.playerCount + " " + PhotonNetwork.room.MaxPlayers);
        this.RegisterPlayer(newPlayer);
        this.roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildPlayersCards(PhotonNetwork.room.PlayerCount, gameTotalCards));
        this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPlayerJoinRoomChatMessage((string)newPlayer.CustomProperties[playerIdConst]), null);
        
    }

    private void RegisterPlayer (PhotonPlayer newPlayer)
    {
        string playerId = (string)newPlayer.CustomProperties[playerIdConst];
        if (playerId == null || playerId.Length == 0)
        {
            Debug.LogWarning("RegisterPlayer with no playerId");
            return;
        }
        idsmatching[playerId] = newPlayer;
        string playerName = (string)newPlayer.CustomProperties[playerNameConst];
        string playerFB = (string)newPlayer.CustomProperties[fbPictureConst];
        int playerAvatar = -1;
        if (newPlayer.CustomProperties.ContainsKey(playerAvatarConst))
        {
            playerAvatar = (int)newPlayer.CustomProperties[playerAvatarConst];
        }
        int playerLevel = -1;
        if (newPlayer.CustomProperties.ContainsKey(playerLevelConst))
        {
            playerLevel = (int)newPlayer.CustomProperties[playerLevelConst];
        }

        int playerBingos = 0;
        if (newPlayer.CustomProperties.ContainsKey(playerBingosConst))
        {
            playerBingos = (int)newPlayer.CustomProperties[playerBingosConst];
        }
        int playerDoubles = 0;
        if (newPlayer.CustomProperties.ContainsKey(playerDoublesConst))
        {
            playerDoubles = (int)newPlayer.CustomProperties[playerDoublesConst];
        }
        int playerLines = 0;
        if (newPlayer.CustomProperties.ContainsKey(playerLinesConst))
        {
            playerLines = (int)newPlayer.CustomProperties[playerLinesConst];
        }

        PlayerInRoom playerInRoom = new PlayerInRoom();
        playerInRoom.playerId = playerId;
        playerInRoom.bingos = playerBingos;
        playerInRoom.doubles = playerDoubles;
        playerInRoom.lines = playerLines;
        playersInRoom[playerId] = playerInRoom;

        if (string.IsNullOrEmpty(playerFB))
        {
            Singleton<InfoController>.Instance.RegisterPlayer(playerId, playerName, playerLevel, playerAvatar);
        }
        else
        {
            Singleton<InfoController>.Instance.RegisterPlayerURL(playerId, playerName, playerLevel, playerAvatar, playerFB);
        }
    }
    public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (!otherPlayer.CustomProperties.ContainsKey(playerIdConst) || otherPlayer.CustomProperties[playerIdConst] == null)
        {
            return;
        }
        string playerId = (string)otherPlayer.CustomProperties[playerIdConst];

        Debug.Log("[PHOTON] OnPhotonPlayerDisconnected " + playerId);
        Debug.Log("[PHOTON] Room " + PhotonNetwork.room.name + " " + PhotonNetwork.room.PlayerCount + " " + PhotonNetwork.room.MaxPlayers);

        if (ranking.ContainsKey (playerId) )
        {
            ranking.Remove(playerId);
        }
        if (playersInRoom.ContainsKey(playerId))
        {
            playersInRoom.Remove(playerId);
        }
        this.roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildPlayersCards(PhotonNetwork.room.PlayerCount, gameTotalCards));
        this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPlayerLeaveRoomChatMessage(playerId), null);
    }

    public void ChangePlayerLevel(int level)
    {
        Singleton<InfoController>.Instance.ChangePlayerLevel(Singleton<PlayerController>.Instance.GetPlayerId(), level);
        photonView.RPC("RPCChangePlayerLevel", PhotonTargets.All, new object[]
		{
			Singleton<PlayerController>.Instance.GetPlayerId(),
			level
		});
    }

    [PunRPC]
    private void RPCChangePlayerLevel(string playerId, int level)
    {
        Debug.Log("[PHOTON] RPCChangePlayerLevel " + playerId + " " + level);
        if (!playerId.Equals(PhotonNetwork.player.ID.ToString()))
        {
            Singleton<InfoController>.Instance.ChangePlayerLevel(playerId, level);

        }
    }

    public void SendNewGameState(GameState _NewGameState)
    {
        if (PhotonNetwork.isMasterClient)
        {
            ExitGames.Client.Photon.Hashtable roomCustomProperties = new ExitGames.Client.Photon.Hashtable();
            roomCustomProperties[roomStateConst] = _NewGameState;
            if (_NewGameState == GameState.Waiting)
            {
                gameNum = (int)(long.Parse(BackendController.GetServerTime().ToString("yyMMddHHmm")) % 1000000000);
                roomCustomProperties[roomGameNumConst] = gameNum;
                roomCustomProperties[roomGameWinnerLineConst] = null;
                roomCustomProperties[roomGameWinnerDoubleConst] = null;
                roomCustomProperties[roomGameWinnerBingoConst] = null;
                roomCustomProperties[roomGameWinnerJackpotConst] = null;
            }
            roomCustomProperties[masterPingConst] = PhotonNetwork.GetPing();
            if (PlayerController.IAmAnAdmin)
            {
                roomCustomProperties[masterPingConst] = 0;
            }
            PhotonNetwork.room.SetCustomProperties(roomCustomProperties);
        }
    }

    public void SendGameStateCall(GameState _GameStateCall)
    {

        ExitGames.Client.Photon.Hashtable roomCustomProperties = new ExitGames.Client.Photon.Hashtable();
        roomCustomProperties[roomStateConst] = _GameStateCall;
        roomCustomProperties[roomStatePlayerIdConst] = Singleton<PlayerController>.Instance.GetPlayerId();
        if (_GameStateCall == GameState.Line)
        {
            roomCustomProperties[roomGameWinnerLineConst] = Singleton<PlayerController>.Instance.GetPlayerId();
        } 
        else if (_GameStateCall == GameState.DoubleLine)
        {
            roomCustomProperties[roomGameWinnerDoubleConst] = Singleton<PlayerController>.Instance.GetPlayerId();
        }
        else if ( _GameStateCall == GameState.Bingo )
        {
            roomCustomProperties[roomGameWinnerBingoConst] = Singleton<PlayerController>.Instance.GetPlayerId();

            // JACKPOT
            if ( IsJackpot() )
            {
                roomCustomProperties[roomGameWinnerJackpotConst] = Singleton<PlayerController>.Instance.GetPlayerId();
            }
        }
        PhotonNetwork.room.SetCustomProperties(roomCustomProperties);
    }

    public string GetGameNum()
    {
        return roomProperties.roomName + gameNum + "-" ;
    }

    private void PingMaster()
    {
        if (PhotonNetwork.isMasterClient)
        {
            this.photonView.RPC("RPCPingMaster", PhotonTargets.All);
        }
    }
    [PunRPC]
    private void RPCPingMaster()
    {
        Debug.Log("[PHOTON] RPCPingMaster Master is alive");
        this.masterDidSomething = true;
    }


    private void WaitToStartLoop()
    {
        if (_GameState != GameState.Waiting)
        {
            CancelInvoke("WaitToStartLoop");
        }
        else if (PhotonNetwork.isMasterClient)
        {
            secondsLeft--;

            PhotonView photonView = PhotonView.Get(this);
            if (secondsLeft >= 0)
            {

                photonView.RPC("RPCSecondsLeft", PhotonTargets.All, new object[]
                {
                    secondsLeft
                });
            }
            else
            {
                CancelInvoke("WaitToStartLoop");
                SendNewGameState(GameState.ToLine);
            }
        }
    }

    [PunRPC]
    private void RPCSecondsLeft(int seconds)
    {
        this.secondsLeft = seconds;
        this.roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildSecondsLeft(secondsLeft));
        this.masterDidSomething = true;
    }

    public void BuyCards(int ncards)
    {
        this.photonView.RPC("RPCBuyCards", PhotonTargets.All, new object[]
        {
            Singleton<PlayerController>.Instance.GetPlayerId(),
            ncards
        });
    }

    [PunRPC]
    private void RPCBuyCards(string playerId, int ncards)
    {
        Debug.Log("[PHOTON] RPCBuyCards " + playerId + " " + ncards);
        if (PhotonNetwork.isMasterClient)
        {
            this.gameTotalCards += ncards;
            this.jackpotTotalCards += ncards;
            ExitGames.Client.Photon.Hashtable roomCustomProperties = new ExitGames.Client.Photon.Hashtable();
            roomCustomProperties[roomNumCardsConst] = this.gameTotalCards;
            roomCustomProperties[roomJackpotCardsConst] = this.jackpotTotalCards;
            PhotonNetwork.room.SetCustomProperties(roomCustomProperties);
        }
        PhotonManager.CardsBuyed += ncards;
        PhotonManager.CardsBuys++;
    }

    public void AddJackpot(int ncards)
    {
        if ( PhotonNetwork.isMasterClient )
        {
            this.jackpotTotalCards += ncards;
            ExitGames.Client.Photon.Hashtable roomCustomProperties = new ExitGames.Client.Photon.Hashtable();
            roomCustomProperties[roomNumCardsConst] = this.gameTotalCards;
            roomCustomProperties[roomJackpotCardsConst] = this.jackpotTotalCards;
            PhotonNetwork.room.SetCustomProperties(roomCustomProperties);
        }
    }

    private void BallsCallOutLoop()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (ballsLeft == 0)
            {
                Invoke("EndGame", 2f);
            }
            else
            {
                ballsLeft--;
                this.NextBall();
                this.photonView.RPC("RPCNextBall", PhotonTargets.All, new object[]
                {
                    ballsLeft, BallsOnHype.ToArray(), BallsCalled.ToArray()
                });
            }
        }
    }

    private List<int> NextBall()
    {
        int index = Random.Range(0, BallsOnHype.Count);
        int ball = BallsOnHype[index];
        BallsOnHype.Remove(ball);
        BallsCalled.Add(ball);
        return BallsCalled;
    }

    [PunRPC]
    private void RPCNextBall(int _ballsLeft, int[] _BallsOnHype, int[] _BallsCalled)
    {
        this.ballsLeft = _ballsLeft;
        this.BallsOnHype = new List<int>(_BallsOnHype);
        this.BallsCalled = new List<int>(_BallsCalled);
        this.roomBroadcaster.BroadcastBallCallOut(_BallsCalled);

        if (IsJackpot() )
        {
            this.roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildBallsLeftJackpot(roomProperties.calloutsjackpot - BallsCalled.Count));
        }
        else
        {
            this.roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildBallsLeft(ballsLeft));
        }
        this.masterDidSomething = true;
    }

    private void ToLine()
    {
        SendNewGameState(GameState.ToLine);
    }

    private void ToDoubleLine()
    {
        SendNewGameState(GameState.ToDoubleLine);
    }

    private void ToBingo()
    {
        SendNewGameState(GameState.ToBingo);

    }

    private void EndGame()
    {
        CancelInvoke("ToDoubleLine");
        CancelInvoke("ToBingo");
        CancelInvoke("EndGame");

        SendNewGameState(GameState.EndGame);
    }

    private void WaitForWaiting()
    {
        SendNewGameState(GameState.Waiting);
    }

    public void RequestPrivateChat(string receiverId)
    {
        this.photonView.RPC("RPCRequestPrivateChat", idsmatching[receiverId], new object[]
        {
            Singleton<PlayerController>.Instance.GetPlayerId()
        });
    }
    
    [PunRPC]
    private void RPCRequestPrivateChat(string playerId)
    {
        Debug.Log("[PHOTON] RPCRequestPrivateChat " + playerId);
        if (!playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
        {
            RegisterPlayerIfNeeded(playerId);
            this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPrivateChatRequest(playerId), playerId);
        }
    }
    
    public void ResponsePrivateChat(string receiverId, bool wannachat)
    {
        this.photonView.RPC("RPCResponsePrivateChat", idsmatching[receiverId], new object[]
        {
            Singleton<PlayerController>.Instance.GetPlayerId(), wannachat
        });
    }

    [PunRPC]
    private void RPCResponsePrivateChat(string playerId, bool wannachat)
    {
        Debug.Log("[PHOTON] RPCRequestPrivateChat " + playerId);
        if (!playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
        {
            RegisterPlayerIfNeeded(playerId);
            this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPrivateChatResponse(playerId, wannachat), playerId);
        }
    }
    public void SendChatMessage(string msg)
    {
        this.photonView.RPC("RPCChatMessage", PhotonTargets.All, new object[]
        {
            Singleton<PlayerController>.Instance.GetPlayerId(), msg
        });
    }
        
    [PunRPC]
    private void RPCChatMessage(string playerId, string msg)
    {
        Debug.Log("[PHOTON] RPCChatMessage " + playerId + " " + msg);
        if (!playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
        {
            RegisterPlayerIfNeeded(playerId);
            this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildChatMessage(playerId, msg), null);
        }
    }
    
    public void SendPrivateChatMessage(string msg, string receiverId)
    {
        this.photonView.RPC("RPCPrivateChatMessage", idsmatching[receiverId], new object[]
        {
            Singleton<PlayerController>.Instance.GetPlayerId(), msg
        });
    }

    [PunRPC]
    private void RPCPrivateChatMessage(string playerId, string msg)
    {
        Debug.Log("[PHOTON] RPCPrivateChatMessage " + playerId + " " + msg);
        if (!playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
        {
            RegisterPlayerIfNeeded(playerId);
            this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildChatMessage(playerId, msg), playerId);
        }
    }

    public void SendChatSticker(int sticker)
    {
        this.photonView.RPC("RPCChatSticker", PhotonTargets.All, new object[]
        {
            Singleton<PlayerController>.Instance.GetPlayerId(), sticker
        });
    }

    [PunRPC]
    private void RPCChatSticker(string playerId, int sticker)
    {
        Debug.Log("[PHOTON] RPCChatSticker " + playerId + " " + sticker);
        if (!playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
        {
            RegisterPlayerIfNeeded(playerId);
            this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildChatSticker(playerId, sticker), null);
        }
    }

    public void SendPrivateChatSticker(int sticker, string receiverId)
    {
        this.photonView.RPC("RPCPrivateChatSticker", idsmatching[receiverId], new object[]
        {
            Singleton<PlayerController>.Instance.GetPlayerId(), sticker
        });
    }

    [PunRPC]
    private void RPCPrivateChatSticker(string playerId, int sticker)
    {
        Debug.Log("[PHOTON] RPCPrivateChatSticker " + playerId + " " + sticker);
        if (!playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
        {
            RegisterPlayerIfNeeded(playerId);
            this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildChatSticker(playerId, sticker), playerId);
        }
    }
    public void LeavePrivateChat(string receiverId)
    {
        this.photonView.RPC("RPCLeavePrivateChat", idsmatching[receiverId], new object[]
        {
            Singleton<PlayerController>.Instance.GetPlayerId()
        });
    }

    [PunRPC]
    private void RPCLeavePrivateChat(string playerId)
    {
        Debug.Log("[PHOTON] RPCPrivateChatSticker " + playerId);
        if (!playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
        {
            RegisterPlayerIfNeeded(playerId);
            this.roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPlayerLeavePrivateChatMessage(playerId), playerId);
        }
    }

    public void LeaveRoom()
    {
        PassMaster();
        CancelInvoke("RoomMasterWatcher");
        roomProperties = null;
        _GameState = GameState.Empty;

        PhotonNetwork.LeaveRoom(true);
    }

    public void Disconnect()
    {
        if (PhotonNetwork.connected)
        {
            PassMaster();
            PhotonNetwork.Disconnect();
        }
    }

    private bool isReconnect = false;
    private bool reconnect;
    public virtual void OnDisconnectedFromPhoton()
    {
        Debug.Log("[PHOTON] OnDisconnectedFromPhoton");
        if (isReconnect)
        {
            isReconnect = false;
            this.Connect();
        }
    }

    private void InitGameInfo()
    {
        this.gameTotalCards = 0;
        this.secondsLeft = 15;
        this.ballsLeft = roomProperties.callouts;
        if (PhotonNetwork.isMasterClient)
        {
            if (!string.IsNullOrEmpty(_GameWinners.jackpot))
            {
                this.jackpotTotalCards = 500;
            }
            if ( this.jackpotTotalCards < 500 )
            {
                jackpotTotalCards = 500; // Base Jackpot
            }
            ExitGames.Client.Photon.Hashtable roomCustomProperties = new ExitGames.Client.Photon.Hashtable();
            roomCustomProperties[roomNumCardsConst] = this.gameTotalCards;
            roomCustomProperties[roomJackpotCardsConst] = this.jackpotTotalCards;
            PhotonNetwork.room.SetCustomProperties(roomCustomProperties);
        }
    }

    private void InitBalls()
    {
        this.BallsOnHype.Clear();
        for (int i = 1; i <= numBalls; i++)
        {
            this.BallsOnHype.Add(i);
        }
        this.BallsCalled.Clear();
    }

    public void ReconnectOnGameVersionChange()
    {
#if UNITY_EDITOR
        return;
#endif
        string _GameVersion = Singleton<InfoController>.Instance.GameInfo.onlineVersion + Singleton<InfoController>.Instance.GetRoomGroup().sufix;
        isReconnect = false;
        if (PhotonNetwork.connected)
        {
            if (!_GameVersion.Equals(GameVersion))
            {
                this.Disconnect();
                isReconnect = true;
            }
        }
    }

    public int GetRankingPlayer()
    {
        if (ranking.ContainsKey(Singleton<PlayerController>.Instance.GetPlayerId()))
        {
            return ranking[Singleton<PlayerController>.Instance.GetPlayerId()];
        }
        return 99;
    }
    public void SendMyRanking(int playerRanking)
    {
        if ( ! ranking.ContainsKey(Singleton<PlayerController>.Instance.GetPlayerId() ) || ranking[Singleton<PlayerController>.Instance.GetPlayerId()] > playerRanking)
        {
            this.photonView.RPC("RPCRanking", PhotonTargets.All, new object[]
            {
                Singleton<PlayerController>.Instance.GetPlayerId(), playerRanking
            });
        }
    }

    [PunRPC]
    private void RPCRanking(string playerId, int playerRanking)
    {
        if (ranking != null && !string.IsNullOrEmpty(playerId) )
        {
            ranking[playerId] = playerRanking;
            RegisterPlayerIfNeeded(playerId);
            this.roomBroadcaster.BroadcastRanking(ranking);
        }
    }


    private void ResetRankingPlayers()
    {
        Dictionary<string, int> newRanking = new Dictionary<string, int>();
        foreach ( string key in ranking.Keys )
        {
            newRanking[key] = 99;
        }
        ranking = newRanking;
        this.roomBroadcaster.BroadcastRanking(ranking);
    }

    private void RegisterPlayerIfNeeded (string playerId)
    {
        if ( ! Singleton<InfoController>.Instance.isPlayerRegistered(playerId) )
        {
            foreach (PhotonPlayer p in PhotonNetwork.otherPlayers)
            {
                if (p.CustomProperties.ContainsKey(playerIdConst) && playerId.Equals((string)p.CustomProperties[playerIdConst]))
                {
                    RegisterPlayer(p);
                    return;
                }
            }
            Debug.LogWarning("RegisterPlayerIfNeeded Player not found");
        }
    }

    void OnApplicationFocus(bool _focusStatus)
    {
        this.focusStatus = _focusStatus;
        if (!_focusStatus)
        {
            PassMaster();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            PassMaster();
        }
    }
    
    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit Application ending after " + Time.time + " seconds");
        PassMaster();
        PhotonNetwork.Disconnect();
    }

    private void PassMaster()
    {
        if (PhotonNetwork.isMasterClient)
        {
            PhotonPlayer[] otherPlayers = PhotonNetwork.otherPlayers;
            if (otherPlayers.Length != 0)
            {
                PhotonNetwork.SetMasterClient (otherPlayers[0]);
                Debug.Log("[PHOTON] Set Master " + otherPlayers[0].ID + " " + otherPlayers[0].CustomProperties[playerNameConst]);
            }
        }
    }

    private void SetMeLikeMaster()
    {
        Debug.Log("[SetMeLikeMaster] New Master " + PhotonNetwork.player.ID);
        PhotonNetwork.SetMasterClient(PhotonNetwork.player);
        ExitGames.Client.Photon.Hashtable roomCustomProperties = new ExitGames.Client.Photon.Hashtable();
        roomCustomProperties[masterPingConst] = PhotonNetwork.GetPing();
        if (PlayerController.IAmAnAdmin )
        {
            roomCustomProperties[masterPingConst] = 0;
        }
        PhotonNetwork.room.SetCustomProperties(roomCustomProperties);
        this.masterDidSomething = true;
    }

    public IList<PlayerInRoom> GetPlayersInRoom()
    {
        List<PlayerInRoom> listPlayersInRoom = new List<PlayerInRoom>(playersInRoom.Values);
        listPlayersInRoom.Sort();
        return listPlayersInRoom;    
    }

    public delegate void FindFriendsCallBack();

    public void FindFriends(string[] friendsToFind, FindFriendsCallBack callback)
    {
        Debug.Log("[PHOTON] FindFriends " + friendsToFind.Length + " " + Player.Array2String(friendsToFind));
        if (friendsToFind.Length > 0 && PhotonNetwork.connectedAndReady && PhotonNetwork.insideLobby)
        {
            PhotonNetwork.FindFriends(friendsToFind);
            _FindFriendsCallBack = callback;
        }
        else
        {
            callback.Invoke();
        }
    }

    private static FindFriendsCallBack _FindFriendsCallBack;

    public virtual void OnUpdatedFriendList()
    {
        friendsOnline.Clear();
        friendsOffline.Clear();
        Debug.Log("[PHOTON] OnUpdatedFriendList");
        foreach (FriendInfo f in PhotonNetwork.Friends)
        {
            Debug.Log("[PHOTON] Friend:" + f.Name + " IsInRoom:" + f.IsInRoom + " IsOnline:" + f.IsOnline + " Room:" + f.Room);
            if (f.IsOnline)
            {
                friendsOnline.Add(f);
            }
            else
            {
                friendsOffline.Add(f);
            }
        }
        if (_FindFriendsCallBack != null)
        {
            _FindFriendsCallBack.Invoke();
        }
    }

    private bool IsJackpot()
    {
        return BallsCalled.Count <= roomProperties.calloutsjackpot;
    }
}
