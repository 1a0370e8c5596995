/*
 * Carries one piece of in-game status, tagged by type. Each factory sets only the fields that its
 * type uses.
 */
using UnityEngine;

public class CurrentGameInfo {
    public CurrentGameInfoType type;
    /// <summary>
    /// Shared by SecondsLeft, BallsLeft and BallsLeftJackpot; its meaning depends on type.
    /// </summary>
    public int num;
    public int numPlayers;
    public int numCards;


    public static CurrentGameInfo BuildPlayersCards(int _numPlayers, int _numCards)
    {
        return new CurrentGameInfo { type = CurrentGameInfoType.PlayersCards, numPlayers = _numPlayers, numCards = _numCards };
    }

    public static CurrentGameInfo BuildSecondsLeft(int _secondsLeft)
    {
        return new CurrentGameInfo { type = CurrentGameInfoType.SecondsLeft, num = _secondsLeft };
    }

    public static CurrentGameInfo BuildBallsLeft(int _ballsLeft)
    {
        return new CurrentGameInfo { type = CurrentGameInfoType.BallsLeft, num = _ballsLeft };
    }

    public static CurrentGameInfo BuildBallsLeftJackpot(int _ballsLeftJackpot)
    {
        return new CurrentGameInfo { type = CurrentGameInfoType.BallsLeftJackpot, num = _ballsLeftJackpot };
    }
}
