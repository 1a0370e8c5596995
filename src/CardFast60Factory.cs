/*
 * Builds up to three 60-ball cards that share no number. Four pools of 15 consecutive values are
 * drawn without replacement, and the draws are then regrouped into per-card arrays.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardFast60Factory {
    public static CardFast60[] GenerateCardsNOrepitedNumbers(int ncards)
    {
        int _ncards = ncards;
        // Each card takes four values from every pool, so three cards use 12 of a pool's 15
        // values; a fourth card would need 16 and would run a pool dry.
        if (_ncards > 3) { _ncards = 3; }
        int[] cellNumbers = new int[16*_ncards];

        for (int x = 0; x<4;x++) {
            for (int y = 0; y<4*_ncards;y++){
                cellNumbers[y * 4 + x] = -1;
            }
        }
        
        List<List<int>> 
        columnValues = new List<List<int>>();
        // Pool x holds x*15+1..(x+1)*15, so pool 0 is 1..15 and pool 3 is 46..60.
        for (int x = 0; x<4;x++) {
            List<int> _values = new List<int>();
            for(int val= x*15+1; val<=(x+1)*15;val++) {
                _values.Add(val);
            }
            columnValues.Add(_values);
        }

        for (int y = 0; y<4;y++)
        {
            List<int> _values = columnValues[y];
            // Each drawn value is removed from its pool, so no value repeats across cards. Pool y
            // fills slot y of every group of four.
            for (int x = 0; x < 4*_ncards; x++)
            {
                int nextNumber = _values[UnityEngine.Random.Range(0,_values.Count)];
                _values.Remove(nextNumber);
                cellNumbers[x * 4 + y] = nextNumber;
            }
        }
       
        CardFast60[] res = new CardFast60[_ncards];
        for (int i=0; i<_ncards;i++)
        {
            int[] cardNumbers = new int[16];
            for (int y = 0; y < 4; y++) {
                for (int x = 0; x < 4; x++)
                {
                    // Group i*4+x, slot y becomes cell (row y, column x) of card i, so row y of
                    // each card holds values from pool y.
                    cardNumbers[y*4+x]=cellNumbers[i * 4 * 4 + x*4 +y];
                }
            }
            res[i] = new CardFast60(cardNumbers);
        }
        return res;
    }
}
