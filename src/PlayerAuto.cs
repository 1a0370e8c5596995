using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays for the user while PlayerController.playauto is set: it buys cards at each Waiting state,
/// marks numbers through RoomController, calls prizes, and collects the reward at EndGame.
/// </summary>
public class PlayerAuto : MonoBehaviour, IRoomReceiver {

    /// <summary>
    /// These delays, in seconds, space out each action. Buying waits them times buyCardsMultiplyer,
    /// for example 6 to 12 seconds with the defaults.
    /// </summary>
    public static float minT2Action = 2.0f;
    public static float maxT2Action = 4.0f;
    public int numcards = 1;
    public float buyCardsMultiplyer = 3.0f;

    GameState gameState;
    /// <summary>
    /// Count of balls already handled, so each call-out only processes the newly added tail of the
    /// list.
    /// </summary>
    int ballscalled = 0;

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

        if(Singleton<PlayerController>.Instance.playauto)
        { 
            // Esperando comienzo de partida
            if(gameState == GameState.Waiting) { 
                // Resets the count so the new game's ball list is read from its start.
                ballscalled = 0;
                Invoke("BuyCards", Random.Range(minT2Action * buyCardsMultiplyer, maxT2Action * buyCardsMultiplyer));
            }

            // recoger premio y leave
            if(gameState == GameState.EndGame) {
                Singleton<PlayerController>.Instance.CollectGameReward();
                Singleton<RoomController>.Instance.ResetGameResult();
            }
        }
    }

	/// <summary>
    /// Evento cuando salen nuevas bolas
    /// </summary>
    public void OnBallCallOut(IList<int> numbers) {
        if(Singleton<PlayerController>.Instance.playauto)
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
        Singleton<RoomController>.Instance.BuyCards(numcards);
    }

	/// <summary>
    /// Esperar para dar al botón
    /// </summary>
    IEnumerator OnBallCallOutWait(IList<int> numbers) {
        int first = ballscalled;
        ballscalled = numbers.Count;
      
        // myCards is read after the delay, so it holds the cards current at that moment; with
        // none bought there is nothing to daub.
        yield return new WaitForSeconds(Random.Range(minT2Action, maxT2Action));
        Card[] myCards = Singleton<RoomController>.Instance.GetCards();
        if (myCards == null) yield break;

        for(int i = first; i < numbers.Count; ++i)
        {
            int number = numbers[i];

            for(int j = 0; j < myCards.Length; ++j)
            {
                Card card = myCards[j];

                if(card.hasNumber(number)) 
                {
                    // The cell is found from the number's position in the card, so duplicate
                    // numbers would only mark the first match.
                    int cell = card.numbers.IndexOf(number);
                    
                    Singleton<RoomController>.Instance.RewardDaub(j, cell);

                    yield return new WaitForSeconds(Random.Range(minT2Action, maxT2Action));

                    // gameState may have changed during the waits; it is read again after each
                    // daub.
                    if(gameState == GameState.ToLine && card.Cells2Call(GameCallType.Line) == 0) 
                    {
                        Singleton<RoomController>.Instance.CallLine(j);
                    }
                    else if(gameState == GameState.ToDoubleLine && card.Cells2Call(GameCallType.DoubleLine) == 0)
                    {
                        Singleton<RoomController>.Instance.CallDoubleLine(j);
                    }
                    else if(gameState == GameState.ToBingo && card.Cells2Call(GameCallType.Bingo) == 0) 
                    {
                        Singleton<RoomController>.Instance.CallBingo(j);
                    }
                }
            }
        }
    }
}
