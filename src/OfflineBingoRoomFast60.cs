/*
 * Offline room for 60-ball bingo, using CardFast60 cards.
 */
using UnityEngine;

public class OfflineBingoRoomFast60 : OfflineBingoRoom<OfflineBingoRoomFast60>
{
    private const int N_BALLS = 60;

    protected OfflineBingoRoomFast60()
    {
    }

    protected override int GetNumBalls()
    {
        return N_BALLS;
    }

    protected override Card[] NewCards(int ncards, bool noRepitNumbers, bool IsTutorial)
    {
        // Independent cards may share numbers. The no-repeat path returns at most three cards,
        // because CardFast60Factory caps the count.
        if (!noRepitNumbers)
        {
            Card[] cards = new Card[ncards];
            for (int i = 0; i < ncards; ++i)
                cards[i] = new CardFast60(IsTutorial);
            return cards;
        }
        return CardFast60Factory.GenerateCardsNOrepitedNumbers(ncards);
    }
}
