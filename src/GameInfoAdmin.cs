/*
 * Shows a room's live game state on an admin screen by taking the IRoomReceiver callbacks and
 * writing their values into Text fields. It displays ball calls, the start countdown, balls left,
 * player and card counts, coin rewards and the average cards per purchase. A Waiting or
 * WaitingNextGame state calls Init, which resets the ball index and bumps a games-started counter.
 * The card, chat and ranking callbacks do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine.UI;

public class GameInfoAdmin : MonoBehaviour, IRoomReceiver
{
    public Text m_NumCardsText;
    public Text m_NumPlayersText;
    public Text m_Seconds2StartText;

    public GameObject m_Ready;
    public GameObject m_Go;

    public Text m_BallsLeftText;
    public Text m_BallsLeftJackpotText;

    public Text m_BallsCalledText;
    public Text m_LastBallCalledText;

    public Text m_GameStateText;

    public Text m_JackpotReward;
    public Text m_BingoReward;
    public Text m_DoubleReward;
    public Text m_LineReward;

    public Text m_GamesStarted;
    public Text m_AverageCards;
    public Text m_Id;

    /// <summary>
    /// Start index for the loop in OnBallCallOut; Init sets it back to 0.
    /// </summary>
    int nBallsCalled = 0;
    int lastCalled = 0;

    BingoType bingoType;

    int gamesStarted = 0;

    public void OnRoomProperties(RoomProperties _RoomProperties)
    {
        bingoType = _RoomProperties.type;
        m_Id.text = PlayerController.Instance.GetPlayerId();
    }

    public void OnGameState(GameState gameState, string userId)
    {
        m_GameStateText.text = gameState.ToString();
        // Init runs on every Waiting or WaitingNextGame notification, so gamesStarted counts those
        // notifications.
        if (gameState == GameState.Waiting || gameState == GameState.WaitingNextGame)
        {
            Init();
        }
    }

    public void OnBallCallOut(IList<int> numbers)
    {
        // Calls arriving while the object is inactive in the hierarchy change nothing.
        if (gameObject.activeInHierarchy)
        {
            // Each pass writes the same count and the current number, so the last entry wins:
            // numbers [5, 12, 40] from index 0 shows "3" and "40"; if nBallsCalled is at least
            // Count, nothing changes.
            for (int i = nBallsCalled; i < numbers.Count; i++)
            {
                int number = numbers[i];
                m_BallsCalledText.text = numbers.Count.ToString();
                m_LastBallCalledText.text = number.ToString();
            }
        }
    }

    public void OnUpdateAllCards()
    {

    }

    public void OnUpdateCard(int numcard)
    {

    }

    public void OnGameInfo(CurrentGameInfo m_CurrentGameInfo)
    {
        // Recomputed on every callback, whatever its type, from static PhotonManager totals: 30
        // cards over 10 purchases shows "3".
        m_AverageCards.text = ((float)PhotonManager.CardsBuyed / (float)PhotonManager.CardsBuys).ToString();
        switch (m_CurrentGameInfo.type)
        {
            case CurrentGameInfoType.PlayersCards:
                m_NumPlayersText.text = m_CurrentGameInfo.numPlayers.ToString();
                m_NumCardsText.text = m_CurrentGameInfo.numCards.ToString();
                // The indexer throws KeyNotFoundException if any of the four call types is missing
                // from the dictionary.
                Dictionary<GameCallType, int> coinsrewards = RoomController.Instance.GetCoinsRewards();
                m_JackpotReward.text = coinsrewards[GameCallType.Jackpot].ToString();
                m_BingoReward.text = coinsrewards[GameCallType.Bingo].ToString();
                m_DoubleReward.text = coinsrewards[GameCallType.DoubleLine].ToString();
                m_LineReward.text = coinsrewards[GameCallType.Line].ToString();
                break;
            case CurrentGameInfoType.SecondsLeft:
                // At 1 Ready appears and Go is left as is; at 0 Go appears and Ready hides; any
                // other value hides both.
                if (m_CurrentGameInfo.num == 1)
                {
                    m_Ready.SetActive(true);
                }
                else if (m_CurrentGameInfo.num == 0)
                {
                    m_Go.SetActive(true);
                    m_Ready.SetActive(false);
                }
                else
                {
                    m_Go.SetActive(false);
                    m_Ready.SetActive(false);
                }
                m_Seconds2StartText.text = m_CurrentGameInfo.num.ToString();
                break;
            case CurrentGameInfoType.BallsLeft:
                m_BallsLeftText.text = m_CurrentGameInfo.num.ToString();
                break;
            case CurrentGameInfoType.BallsLeftJackpot:
                m_BallsLeftJackpotText.text = m_CurrentGameInfo.num.ToString();
                break;
        }
    }

    public void OnGameChatMessage(ChatMessage message, string senderId) { }

    public void OnRanking(Dictionary<string, int> ranking) { }

    /// <summary>
    /// Public, so it can also be called from outside the state callback.
    /// </summary>
    public void Init()
    {
        nBallsCalled = 0;
        gamesStarted++;
        m_GamesStarted.text = gamesStarted.ToString();
    }
}
