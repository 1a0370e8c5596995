/*
 * Generates up to three 25-cell cards that never share a number. Each row range is drawn from its
 * own 15-number pool without replacement, then each card's numbers are copied out in the order
 * Card75 expects.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Card75Factory {

    static public Card75[] GenerateCardsNOrepitedNumbers(int ncards) {

        int number_of_cards = ncards;
        // Each pool has 15 numbers and every card takes five from it, so three cards empty the
        // pool.
        if (number_of_cards > 3) {
            number_of_cards = 3;
        }

		int[] cell_numbers = new int[25 * number_of_cards];
	
		// -1 for empty
		for (int i = 0; i< 5; i++) {
			for (int j=0; j< 5 * number_of_cards; j++) {
				cell_numbers[j*5+i] = -1;
			}
		}

		// generate columns

        // list containing possible numbers for each column
		List<List<int>> keys = new List<List<int>>();
		for (int i = 0; i< 5; i++) {
            List<int> possibleKeys = new List<int>();
			for(int j = i*15+1; j <= (i+1)*15; j++) {
				possibleKeys.Add(j);
			}
            
            keys.Add(possibleKeys);
        }

        // fill cell_numbers column by column with non-repeated values
        for(int i=0; i<5; i++) {

			List<int> possibleKeys = keys[i];

			for (int j=0; j< 5*number_of_cards; j++) {
				// Drawing and removing keeps numbers unique across all cards; Range excludes
				// Count, so every index is valid.
				int next_key = possibleKeys[UnityEngine.Random.Range(0, possibleKeys.Count)];
				possibleKeys.Remove(next_key);
				cell_numbers[j*5+i] = next_key;
			}
        }

        Card75[] cards = new Card75[number_of_cards];

		for (int i=0; i<number_of_cards; i++) {
			int[] card_numbers = new int[25];
	
			for (int r=0; r<5; r++) {
				for (int c=0; c<5; c++) {
					// cell_numbers keeps range r at position j*5+r, where j is card*5 plus slot.
					// For card 1, range 2, slot 3 this reads index 42, which is j 8, range 2.
					card_numbers[r*5+c] = cell_numbers[i*5*5+c*5+r];
				}
			}

			cards[i] = new Card75(card_numbers);
		}

		return cards;
    }
}
