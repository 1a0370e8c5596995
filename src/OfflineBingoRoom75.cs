/*
 * Offline room for 75-ball bingo, with cards from Card75 or its no-repeat factory.
 */
using UnityEngine;

public class OfflineBingoRoom75 : OfflineBingoRoom<OfflineBingoRoom75>
{
    private const int N_BALLS = 75;

    protected OfflineBingoRoom75()
    {
    }

    protected override int GetNumBalls()
    {
        return N_BALLS;
    }

    protected override Card[] NewCards(int ncards, bool noRepitNumbers, bool IsTutorial)
    {
        // Without the no-repeat option, each card draws its numbers independently, so cards may
        // share numbers.
        if (!noRepitNumbers)
        {
            Card[] cards = new Card[ncards];
            for (int i = 0; i < ncards; ++i)
                cards[i] = new Card75(IsTutorial);
            return cards;
        }
        return Card75Factory.GenerateCardsNOrepitedNumbers(ncards);

    }
}
