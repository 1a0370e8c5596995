/*
 * Runs a bingo room locally with bots instead of other players. On init it restores the jackpot
 * card count saved in PlayerPrefs under "JP" plus the room name, and registers bots up to the
 * player's level. The local player's join starts a game, and the local player's purchase starts a
 * repeating wait loop. Leaving cancels the timed loops and broadcasts the exit state. The saved
 * jackpot value is the count minus BASE_JACKPOT_CARDS, and each store writes that offset back.
 */
using UnityEngine;

public abstract class OfflineBingoRoom<T> : BingoRoom<T> where T : MonoBehaviour {

    private int level;
    /// <summary>
    /// Prefix of the PlayerPrefs key; each room name gets its own stored jackpot count.
    /// </summary>
    private const string JACKPOT = "JP";

    public override void InitRoom(RoomBroadcaster _RoomBroadcaster, RoomProperties _RoomProperties)
    {
        base.InitRoom(_RoomBroadcaster, _RoomProperties);

        Debug.Log("Connected to Offline Room");

        LoadNumCardsFromLastJackpot(_RoomProperties.roomName);

        level = PlayerController.Instance.GetLevel();
        int _numBots = 0;
        // Takes bots in table order whose level is at most the player's, stopping at maxBots; each
        // bot receives broadcasts once registered.
        for (int i=0;i<InfoController.Instance.GameInfo.Bots.Length;i++)
			if (InfoController.Instance.GameInfo.Bots[i].level <= level && _numBots< _RoomProperties.maxBots) {
				PlayerBot bot = PlayerBot.NewBot (InfoController.Instance.GameInfo.Bots [i]);
				bot.InitBot (this);
				roomBroadcaster.RegisterReceiver (bot);
                _numBots++;
			}
    }

    public override void JoinRoom(string playerId, int level, int bingos, int doubles, int lines)
    {
        base.JoinRoom(playerId, level, bingos, doubles, lines);

        PlayerInRoom playerInRoom = new PlayerInRoom();
        playerInRoom.playerId = playerId;
        // Room counters start at zero here, whatever counts were passed in.
        playerInRoom.bingos = 0;
        playerInRoom.doubles = 0;
        playerInRoom.lines = 0;
        playersInRoom[playerId] = playerInRoom;

        numPlayers++;
        roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildPlayersCards(numPlayers, numCards));

        roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPlayerJoinRoomChatMessage(playerId), null);

        // Only the local player's join starts a game, so a bot joining does not.
        if (playerId.Equals(PlayerController.Instance.GetPlayerId()))
        {
            StartNewGame();
        }
    }

    public override void NewLevel(int newlevel)
    {
        base.NewLevel(newlevel);

        Debug.Log("NewLevel " + newlevel);

        if (newlevel != level)
        {
            level = newlevel;
            // Only bots whose level equals the new level are added, because lower ones joined
            // earlier. InitBotAndBuy lets each one buy cards.
            for (int i=0;i<InfoController.Instance.GameInfo.Bots.Length;i++)
				if (InfoController.Instance.GameInfo.Bots[i].level == level) {
					Debug.Log ("New Bot");
					PlayerBot bot = PlayerBot.NewBot (InfoController.Instance.GameInfo.Bots [i]);
					bot.InitBotAndBuy (this);
					roomBroadcaster.RegisterReceiver (bot);
				}
        }
    }

    public override void BuyCards(string playerId, int ncards, bool noRepitNumbers)
    {
        base.BuyCards(playerId, ncards, noRepitNumbers);

        if (playerId.Equals(PlayerController.Instance.GetPlayerId()))
        {
            // Unity calls WaitToStartLoop by name, first after one second and then every second,
            // until LeaveRoom cancels it.
            InvokeRepeating("WaitToStartLoop", 1f, 1f);
            StoreNumCardsFromLastJackpot(roomProperties.roomName);
        }
    }

    public override void LeaveRoom(string playerId)
    {
        base.LeaveRoom(playerId);

        CancelInvoke("WaitToStartLoop");
        CancelInvoke("BallsCallOutLoop");

        roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPlayerLeaveRoomChatMessage(playerId), null);

        _GameState = GameState.ExitRoom;
        roomBroadcaster.BroadcastGameState(_GameState, playerId);
    }

    protected override void StartNewGame()
    {
        base.StartNewGame();
        StoreNumCardsFromLastJackpot(roomProperties.roomName);
    }

    public override string GetMatchId() {
        // Appends server time formatted as yyMMddHHmm and parsed to long, so the id changes each
        // minute and any leading zero of the year is dropped.
        return roomProperties.roomName + long.Parse(BackendController.GetServerTime().ToString("yyMMddHHmm"));
    }

    public override void AddJackpot(int numcards)
    {
    }

    private void LoadNumCardsFromLastJackpot(string roomName)
    {
        if (PlayerPrefs.HasKey(JACKPOT + roomName))
        {
            // The stored value is an offset from BASE_JACKPOT_CARDS. A total of 1000 or more
            // resets the stored offset to 500 and the in-memory count to the base.
            int _jackpot= PlayerPrefs.GetInt(JACKPOT + roomName)+BASE_JACKPOT_CARDS;
            if (_jackpot>=1000) { 
                PlayerPrefs.SetInt(JACKPOT + roomName,500);
                _jackpot=BASE_JACKPOT_CARDS;
            }
            numCardsFromLastJackpot = _jackpot;
        }
        else
        {
            PlayerPrefs.SetInt (JACKPOT + roomName, 0);
            numCardsFromLastJackpot = BASE_JACKPOT_CARDS;
        }
    }

    private void StoreNumCardsFromLastJackpot(string roomName)
    {
        PlayerPrefs.SetInt (JACKPOT + roomName, numCardsFromLastJackpot-BASE_JACKPOT_CARDS);
    }

}
