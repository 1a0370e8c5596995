using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for networked rooms: game state, called balls, winners and card totals come from the
/// scene's PhotonManager, while cards stay in the local dictionary keyed by game number plus player
/// id.
/// </summary>
public abstract class OnlineBingoRoom<T> : BingoRoom<T> where T : MonoBehaviour {

    /// <summary>
    /// Gestor de conexión con PUN
    /// </summary>
    PhotonManager _PhotonManager = null;

    /// <summary>
    /// Inicia la partida una vez conectados
    /// </summary>
    public override void InitRoom (RoomBroadcaster _RoomBroadcaster, RoomProperties _RoomProperties) {
        Debug.Log("Connected to Online Room");

        roomBroadcaster = _RoomBroadcaster;
        roomProperties = _RoomProperties;

        /// > Update GUI
        roomBroadcaster.BroadcastGameState(GameState.JoiningRoom, null);
        roomBroadcaster.BroadcastRoomProperties(_RoomProperties);
    
        /// Capturamos el primer PhotonManager de la escena
        _PhotonManager = FindObjectOfType<PhotonManager>();
        // Only the first PhotonManager found is used; if the scene has none, the field stays null
        // and later calls that use it throw.
        if (_PhotonManager != null) {
            _PhotonManager.InitRoom(_RoomBroadcaster, _RoomProperties, GetNumBalls());
        }
    }

    /// <summary>
    /// Obliga a reconectar con photon,
    /// Reasigna un nuevo nivel al cliente
    /// </summary>
    public override void JoinRoom(string _playerId, int _level, int bingos, int doubles, int lines) {
        // The level, bingo, double and line arguments are ignored here; only a reconnect is
        // requested.
        _PhotonManager.Connect();
    }

    /// <summary>
    /// Cambia de nivel
    /// </summary>
    public override void NewLevel(int level) {
        _PhotonManager.ChangePlayerLevel(level);
    }

    /// <summary>
    ///  Permite comprar cartones y al comprarlos los envia a la sala photon
    /// </summary>
    public override void BuyCards(string playerId, int ncards, bool noRepitNumbers) {
        // The tutorial flag comes from the local player even when a bot is the buyer.
        Card[] _cards = NewCards(ncards, noRepitNumbers, Singleton<PlayerController>.Instance.Player.tutorial);

        /// Marcamos si tiene casillas especiales
        for(int i = 0; i < _cards.Length; ++i)
            _cards[i].putInitialChests(roomProperties.pchests);
        // Cards are stored before the network buy and the ranking check, since both read them back
        // through the current game key.
        SetCards(playerId, _cards);

        /// > Enviamos los nuevos cartones por la red
        _PhotonManager.BuyCards(_cards.Length);

        // Sends the best ranking of the new cards straight away, so the server does not wait for
        // the first daub.
        CheckAllCardsPlayerRanking(playerId);
    }

    /// <summary>
    /// Comprueba si existe el cartón
    /// </summary>
    /// <returns><c>true</c>, if the player has cards, <c>false</c> otherwise.</returns>
    public override bool HasCards(string playerId) {
        // Keys join the game number and the player id, so cards bought for an earlier game do not
        // match once the number changes.
        return cards.ContainsKey(_PhotonManager.GetGameNum() + playerId);
    }
    
    /// <summary>
    /// Devuelve los cartones que ha comprado el jugador
    /// </summary>
    public override Card[] GetCards(string playerId) {
        if(!HasCards(playerId)) return null;
        return cards[_PhotonManager.GetGameNum() + playerId];
    }

    /// <summary>
    /// Asigna el conjunto de cartones al usuario
    /// </summary>
    public override void SetCards(string playerId, Card[] _cards) {
        cards[_PhotonManager.GetGameNum() + playerId] = _cards;
    }

    /// <summary>
    /// Devuelve un cartón en concreto del usuario
    /// </summary>
    public override Card GetCard(string playerId, int numcard) {
        if(!HasCards(playerId)) return null;
        // An index past the end returns null; callers that dereference the result, such as
        // DaubCell, then throw.
        if(numcard >= cards[_PhotonManager.GetGameNum() + playerId].Length) return null;
        return cards[_PhotonManager.GetGameNum() + playerId][numcard];
    }

    /// <summary>
    /// Devuelvelos numeros (bolas) ya cantadas
    /// </summary>
    /// <returns>The balls called.</returns>
    public override IList<int> GetBallsCalled(){
        return _PhotonManager.BallsCalled;
    }

    /// <summary>
    /// Comprueba si el numero fue cantado
    /// </summary>
    public override bool IsBallCalled(int ball) {
        return _PhotonManager.BallsCalled.Contains(ball);
    }

    /// <summary>
    /// Marca una casilla en un carton del usuario
    /// </summary>
    public override void DaubCell(string playerId, int numcard, int cell) {
        GetCard(playerId, numcard).daubCell(cell);
        CheckAllCardsPlayerRanking(playerId);
    }

    /// <summary>
    /// Marca un numero de un carton del usuario
    /// </summary>
    public override void DaubNumber(string playerId, int numcard, int number) {
        GetCard(playerId, numcard).daubNumber(number);
        CheckAllCardsPlayerRanking(playerId);
    }

    /// <summary>
    /// Canta linea
    /// </summary>
    protected override bool CallLine(string playerId, int numcard) {
        // A line is accepted only while the shared state is ToLine and the card checks against the
        // networked called balls; the card is flagged before the state is sent.
        if(_PhotonManager._GameState == GameState.ToLine && 
            GetCard(playerId, numcard).CheckFor(GameCallType.Line, _PhotonManager.BallsCalled)
        ) {
            GetCard(playerId, numcard).isLine = true;
            roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildLineChatMessage(playerId), null);
            _PhotonManager.SendGameStateCall(GameState.Line);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Canta dos lineas
    /// </summary>
    protected override bool CallDoubleLine(string playerId, int numcard) {
        if(_PhotonManager._GameState == GameState.ToDoubleLine && 
            GetCard(playerId, numcard).CheckFor(GameCallType.DoubleLine, _PhotonManager.BallsCalled)
        ) {
            GetCard(playerId, numcard).isDoubleLine = true;
            roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildDoubleLineChatMessage(playerId), null);
            _PhotonManager.SendGameStateCall(GameState.DoubleLine);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Canta bingo
    /// </summary>
    protected override bool CallBingo(string playerId, int numcard) {
        // No chat message is broadcast here, unlike line and double line.
        if(_PhotonManager._GameState == GameState.ToBingo && 
            GetCard(playerId, numcard).CheckFor(GameCallType.Bingo, _PhotonManager.BallsCalled)
        ) {
            GetCard(playerId, numcard).isBingo = true;
            _PhotonManager.SendGameStateCall(GameState.Bingo);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Valida un Instant Bingo
    /// </summary>
    protected override bool CallInstantBingo(string playerId, int numcard) {
        // Only the game state is checked; the card is not validated against the called balls.
        if(_PhotonManager._GameState == GameState.ToBingo) {
            _PhotonManager.SendGameStateCall(GameState.Bingo);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calcula la recompensa por completar un objetivo
    /// </summary>
    /// <returns>The coins reward.</returns>
    public override int GetCoinsReward(GameCallType callType) {
        // Each prize is the per-card reward times the cards in play. For example, a line reward of
        // 5 with 40 cards gives 200 coins. The jackpot uses the jackpot card count instead.
        switch(callType) {
            case GameCallType.Line:
                return (int)roomProperties.linepreward * _PhotonManager.gameTotalCards;
            case GameCallType.DoubleLine: 
                return (int)roomProperties.doublelinepreward * _PhotonManager.gameTotalCards;
            case GameCallType.Bingo:
                return (int)roomProperties.bingopreward * _PhotonManager.gameTotalCards;
            case GameCallType.InstantBingo:
                // An instant bingo pays the same as a normal bingo.
                return (int)roomProperties.bingopreward * _PhotonManager.gameTotalCards;
            case GameCallType.Jackpot:
                return (int)roomProperties.jackpotreward * _PhotonManager.jackpotTotalCards;
        }
        // Any other call type pays nothing.
        return 0;
    }

    /// <summary>
    /// Devuelve los últimos ganadores
    /// </summary>
    public override GameWinners GetLastWinners() {
        return _PhotonManager._GameWinners;
    }

    /// <summary>
    /// Devuelve el estado del juego
    /// </summary>
    public override GameState GetGameState() {
        return _PhotonManager._GameState;
    }

    /// <summary>
    /// Envia un mensaje a todos los jugadores que estan apostando
    /// </summary>
    public override void SendChatMessage(string playerId, string reciverId, string msg) {

        // The moderated text is both shown locally and sent over the network.
        msg = UtilsBingo.ModerateString(msg);

        roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildUserChatMessage(msg), reciverId);
        // An empty receiver means the whole room; otherwise the message is sent privately.
        if(string.IsNullOrEmpty(reciverId)) _PhotonManager.SendChatMessage(msg);
        else _PhotonManager.SendPrivateChatMessage(msg, reciverId);

        BingoAnalytics.TrackMessageSent();
    }

   public override void SendChatSticker(string playerId, string reciverId, int sticker) {
        roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildUserChatSticker(sticker), reciverId);
        if(string.IsNullOrEmpty(reciverId)) _PhotonManager.SendChatSticker(sticker);
        else _PhotonManager.SendPrivateChatSticker(sticker, reciverId);

        BingoAnalytics.TrackMessageSent();
    }
    /// <summary>
    /// Peticion Chat Privado
    /// </summary>
    public override void RequestPrivateChat(string playerId, string reciverId) {
        // Without a receiver there is no one to ask, so nothing is sent.
        if(string.IsNullOrEmpty(reciverId)) return;
        _PhotonManager.RequestPrivateChat(reciverId);
    }

    /// <summary>
    /// Respuesta del jugador a la petición de chat privado
    /// </summary>
    public override void ResponsePrivateChat(string playerId, string reciverId, bool wannachat) {
        if(string.IsNullOrEmpty(reciverId)) return;
        _PhotonManager.ResponsePrivateChat(reciverId, wannachat);
    }

    /// <summary>
    /// Abandona el chat privado
    /// </summary>
    public override void LeavePrivateChat(string playerId, string reciverId) {
        if(string.IsNullOrEmpty(reciverId)) return;
        _PhotonManager.LeavePrivateChat(reciverId);
    }

    /// <summary>
    /// Abandonar la sala
    /// </summary>
    public override void LeaveRoom(string playerId) {
        // The network room is left first, then the base cleanup runs and the pending loops are
        // cancelled before the UI is told.
        _PhotonManager.LeaveRoom();
        base.LeaveRoom(playerId);
        _PhotonManager.CancelInvoke("WaitToStartLoop");
        _PhotonManager.CancelInvoke("BallsCallOutLoop");

        roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPlayerLeaveRoomChatMessage(playerId), null);
        roomBroadcaster.BroadcastGameState(GameState.ExitRoom, playerId);
    }

    /// <summary>
    /// Comprueba cual de tus cartones esta más cerca (para informar al servidor)
    /// </summary>
    protected override void CheckAllCardsPlayerRanking(string playerId) {
        
        Card[] cards = GetCards(playerId);
        bool newranking = false;
        // NO_RANKING is a starting value above any real ranking; it is sent only if some card
        // scored lower.
        int ranking = NO_RANKING;

        // Throws if the player has no cards in the current game, because GetCards then returns
        // null.
        for(int i = 0; i < cards.Length; ++i)
        {
            Card card = cards[i];
            int cell2call = CheckCardRanking(card);
            if(cell2call < ranking)
            { 
                ranking = cell2call;
                newranking = true;
            }
        }

        // Only the lowest number of cells still to call across the player's cards is sent.
        if(newranking) _PhotonManager.SendMyRanking(ranking);
    }

    /// <summary>
    /// Comprueba un carton (del jugador) está mas cerca (para informar al servidor)
    /// </summary>
    public override void CheckCardPlayerRanking(string playerId, int numcard) {
        // The card index is ignored; every card of the player is rechecked.
        CheckAllCardsPlayerRanking(playerId);
    }

    /// <summary>
    /// Devuelve los jugadores en la sala
    /// </summary>
    public override IList<PlayerInRoom> GetPlayersInRoom() {
        // Returns an empty list before InitRoom has found a PhotonManager.
        if(_PhotonManager == null) return new List<PlayerInRoom>();
        return _PhotonManager.GetPlayersInRoom();
    }

    /// <summary>
    /// Devuelve el nombre de la ronda actual (partida), equivalente al lobbyName + roomName
    /// </summary>
    public override string GetMatchId() {
        // The game number changes per game, so each game in the same room gets its own id.
        return roomProperties.roomName + _PhotonManager.GetGameNum();
    }

    /// <summary>
    /// Incremente el bote del jackpot
    /// </summary>
    public override void AddJackpot(int numcards) {
        _PhotonManager.AddJackpot(numcards);
    }
}

/// <summary>
/// 75-ball variant; only the ball count and the card type differ between the variants.
/// </summary>
public class OnlineBingoRoom75 : OnlineBingoRoom<OnlineBingoRoom75>
{
    const int N_BALLS = 75;

    protected OnlineBingoRoom75() {}

    protected override int GetNumBalls() {
        return N_BALLS;
    }
    
    protected override Card[] NewCards(int ncards, bool noRepitNumbers, bool IsTutorial) {

        Card[] _cards;

        // When noRepitNumbers is true, the factory builds the whole set together; when false, each
        // card is built on its own.
        if(!noRepitNumbers)
        {
            _cards = new Card[ncards];
            for(int i = 0; i < ncards; ++i)
                _cards[i] = new Card75(IsTutorial);
            return _cards;
        }
        else
        {
            return Card75Factory.GenerateCardsNOrepitedNumbers(ncards);
        }
    }
}

/// <summary>
/// 90-ball variant, using Card90.
/// </summary>
public class OnlineBingoRoom90 : OnlineBingoRoom<OnlineBingoRoom90>
{
    const int N_BALLS = 90;

    protected OnlineBingoRoom90() {}

    protected override int GetNumBalls() {
        return N_BALLS;
    }
    
    protected override Card[] NewCards(int ncards, bool noRepitNumbers, bool IsTutorial) {

        Card[] _cards;

        if(!noRepitNumbers)
        {
            _cards = new Card[ncards];
            for(int i = 0; i < ncards; ++i)
                _cards[i] = new Card90(IsTutorial);
            return _cards;
        }
        else
        {
            return Card90Factory.GenerateCardsNOrepitedNumbers(ncards);
        }
    }
}

/// <summary>
/// 60-ball variant, using CardFast60.
/// </summary>
public class OnlineBingoRoomFast60 : OnlineBingoRoom<OnlineBingoRoomFast60>
{
    const int N_BALLS = 60;

    protected OnlineBingoRoomFast60() {}

    protected override int GetNumBalls() {
        return N_BALLS;
    }
    
    protected override Card[] NewCards(int ncards, bool noRepitNumbers, bool IsTutorial) {

        Card[]  _cards;

        if(!noRepitNumbers)
        {
            _cards = new Card[ncards];
            for(int i = 0; i < ncards; ++i)
                _cards[i] = new CardFast60(IsTutorial);
            return _cards;
        }
        else
        {
            return CardFast60Factory.GenerateCardsNOrepitedNumbers(ncards);
        }
    }
}
