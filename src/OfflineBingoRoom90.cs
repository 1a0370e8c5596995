/*
 * Offline room for 90-ball bingo, with cards from Card90 or its no-repeat factory.
 */
using UnityEngine;

public class OfflineBingoRoom90 : OfflineBingoRoom<OfflineBingoRoom90> {

    private const int N_BALLS = 90;

    protected OfflineBingoRoom90()
    {
    }

    protected override int GetNumBalls()
    {
        return N_BALLS;
    }

    protected override Card[] NewCards(int ncards, bool noRepitNumbers,bool IsTutorial)
    {
        // Without the no-repeat option, each card draws its numbers independently, so cards may
        // share numbers.
        if (!noRepitNumbers)
        {
            Card[] cards = new Card[ncards];
            for (int i = 0; i < ncards; ++i)
                cards[i] = new Card90(IsTutorial);
            return cards;
        }
        return Card90Factory.GenerateCardsNOrepitedNumbers(ncards);
    }
}
