using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Computer player driving an IBingoRoom directly by botId, with timings and card counts taken from
/// its Bot data.
/// </summary>
public class PlayerBot : MonoBehaviour, IRoomReceiver {
    
    public string botId;
    Bot botProperties;
    IBingoRoom room;
    GameState gameState;
    int ballscalled = 0;

    /// <summary>
    /// Creates a new GameObject for each bot; the caller must still call InitBot to join a room.
    /// </summary>
    public static PlayerBot NewBot(Bot _bot) {
        GameObject gobot = new GameObject();
        PlayerBot script = gobot.AddComponent<PlayerBot>();
        gobot.name = "(BOT) " + _bot.botName;
        script.botId = _bot.botId;
        script.botProperties = _bot;
        return script;
    }

    /// <summary>
	/// Se une a la sala y el bot actua
    /// </summary>
    public void InitBot(IBingoRoom _room) {
        room = _room;
        // Joins at level 1 with no previous bingos, doubles or lines.
        room.JoinRoom(botId, 1, 0, 0, 0);
    }

    // to train bots only
    public void InitBotAndBuy(IBingoRoom _room) {
        room = _room;
        room.JoinRoom(botId, 1, 0, 0, 0);
        Invoke("BuyCards", Random.Range(botProperties.minT2Action, botProperties.maxT2Action));
    }

	/// <summary>
    /// Carga las propeidades de la sala
    /// </summary>
    /// <param name="_RoomProperties">Room properties.</param>
    public void OnRoomProperties(RoomProperties _RoomProperties) { }


	/// <summary>
    /// Actualiza el estado del juego
    /// </summary>
    public void OnGameState(GameState _gameState, string playerId) { 
        gameState = _gameState;
        // Esperando comienzo de partida
        if(gameState == GameState.Waiting) { 
            ballscalled = 0;
            // Unlike PlayerAuto, bots act on every Waiting state without checking playauto.
            Invoke("BuyCards", Random.Range(botProperties.minT2Action, botProperties.maxT2Action));
        }

    }

	/// <summary>
    /// Evento cuando salen nuevas bolas
    /// </summary>
    public void OnBallCallOut(IList<int> numbers) {
        StartCoroutine(OnBallCallOutWait(numbers));
	}


	/// <summary>
    /// Actualiza todos los cartones
    /// </summary>
    public void OnUpdateAllCards() { }

	/// <summary>
    /// Actualiza un cartón en concreto
    /// </summary>
    public void OnUpdateCard(int numcard) { }

	/// <summary>
    /// Actualiza la información de la partida
    /// </summary>
    public void OnGameInfo(CurrentGameInfo m_CurrentGameInfo) { }

	/// <summary>
    /// Recibe un mensaje del chat
    /// </summary>
    public void OnGameChatMessage(ChatMessage message, string senderId) { }

	/// <summary>
    /// Recibe el ranking
    /// </summary>
    public void OnRanking(Dictionary<string,int> ranking) { }

	/// <summary>
    /// Comprando cartones
    /// </summary>
    void BuyCards() {
        // From mincards to maxcards: the int overload of Random.Range excludes its upper bound.
        // The last argument, true, is passed on as noRepitNumbers.
        room.BuyCards(botId, Random.Range(botProperties.mincards, botProperties.maxcards + 1), true);
    }

	/// <summary>
    /// Esperar para dar al botón
    /// </summary>
    IEnumerator OnBallCallOutWait(IList<int> numbers) {
        // Same rule as PlayerAuto: the count moves on before the waits, so a later call-out or a
        // new game's reset is not undone when this one ends.
        int first = ballscalled;
        ballscalled = numbers.Count;
       
        yield return new WaitForSeconds(Random.Range(botProperties.minT2Action, botProperties.maxT2Action));
        Card[] myCards = room.GetCards(botId);
        if (myCards == null) yield break;

        for(int i = first; i < numbers.Count; ++i)
        {
            int number = numbers[i];

            for(int j = 0; j < myCards.Length; ++j)
            {
                Card card = myCards[j];

                if(card.hasNumber(number)) 
                {
                    // Marks the number itself rather than using a cell index.
                    room.DaubNumber(botId, j, number);

                    yield return new WaitForSeconds(Random.Range(botProperties.minT2Action, botProperties.maxT2Action));

                    if(gameState == GameState.ToLine && card.Cells2Call(GameCallType.Line) == 0) 
                    {
                        room.Call(GameCallType.Line, botId, j);
                    }
                    else if(gameState == GameState.ToDoubleLine && card.Cells2Call(GameCallType.DoubleLine) == 0)
                    {
                        room.Call(GameCallType.DoubleLine, botId, j);
                    }
                    else if(gameState == GameState.ToBingo && card.Cells2Call(GameCallType.Bingo) == 0) 
                    {
                        room.Call(GameCallType.Bingo, botId, j);
                    }
                }
            }
        }
    }
}
