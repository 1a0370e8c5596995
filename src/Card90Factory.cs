using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Card90Factory {

    static public Card90[] GenerateCardsNOrepitedNumbers(int ncards) {

        // Row-major buffer with 9 columns and 3 rows per card; -1 marks a cell still to fill.
        int[] cell_numbers = new int[27 * ncards];
	
		// -1 for not yet filled
		for (int i = 0; i< 9; i++) {
            for (int j=0; j< 3*ncards; j++) {
				cell_numbers[j*9+i] = -1;
			}
		}

		// generate columns

        // list containing possible numbers for each column
		List<List<int>> keys = new List<List<int>>();
        
        // first column goes from 1 to 9
        // each next column goes 10 units up. Last column goes from 80 to 90
		for (int i = 0; i< 9; i++) {
            List<int> possibleKeys = new List<int>();
            if (i != 0) {
                possibleKeys.Add(i*10);
            }
			for(int j = i*10+1; j < (i+1)*10; j++) {
				possibleKeys.Add(j);
			}
            if (i == 8) {
                possibleKeys.Add(90);
            }
            
            keys.Add(possibleKeys);
        }
        
        // mark empty cells (0), every row gets 4 empty cells

        // auxiliar list to store number of empty cells by row
        int[] empty_in_row = new int[3 * ncards];

        // from 4 cards on, first spread over each column the empty cells that keep its numbers
        // within its pool of 9, 10 or 11
        if (ncards >= 4) {
            // 3 cells a card less the pool: { 3, 2, 2, 2, 2, 2, 2, 2, 1 } with 4 cards; with 6
            // cards they take all 4 blanks of every row.
            IList<int> num_empty_in_column = keys.ConvertAll(possibleKeys => 3 * ncards - possibleKeys.Count);
            // for each column
            for (int i = 0; i < 9; i++) {
                // set empty cells in random rows
                for (int j = 0; j < num_empty_in_column[i]; j++) {
                    // Wants a row with the fewest blanks (fewer than 4) and a cell not already
                    // blanked, so the last columns still find their rows.
                    int fewest = 4;
                    for (int r = 0; r < 3 * ncards; r++) {
                        if (cell_numbers[r * 9 + i] != 0) fewest = Math.Min(fewest, empty_in_row[r]);
                    }
                    int row = UnityEngine.Random.Range(0, 3 * ncards);
                    while (empty_in_row[row] != fewest || cell_numbers[row*9+i] == 0) {
                        row = UnityEngine.Random.Range(0, 3 * ncards);
                    };
                    cell_numbers[row * 9 + i] = 0;
                    empty_in_row[row]++;
                }
            }
        }

        // set random cells of each row to 0 until
        // the row has 4 empty cells
        for (int row = 0; row < 3*ncards; row++) {
            // Tops every row up to 4 blanks; with fewer than 4 cards this pass places every blank.
            while (empty_in_row[row] != 4) {

                int col = UnityEngine.Random.Range(0, 9);
                while (cell_numbers[row*9+col] == 0) {
                    col = UnityEngine.Random.Range(0, 9);
                }

                cell_numbers[row*9+col] = 0;
                empty_in_row[row]++; // row has one more empty cell
            }
        }


        // fill the rest of cells with random values
        // if the cell is empty, just skip it
        for(int i=0; i<9; i++) {

			List<int> possibleKeys = keys[i];

			for (int j=0; j< 3*ncards; j++) {
                if (cell_numbers[j * 9 + i] == -1) {
                    // Numbers drawn here leave the column pool, so no card repeats a number; the
                    // blanks above leave no column more cells than its pool holds.
                    int next_key = possibleKeys[UnityEngine.Random.Range(0, possibleKeys.Count)];
                    possibleKeys.Remove(next_key);
                    cell_numbers[j * 9 + i] = next_key;
                }
			}
        }

        Card90[] cards = new Card90[ncards];

		for (int i=0; i<ncards; i++) {
			int[] card_numbers = new int[27];
	
			for (int col=0; col<9; col++) {
				for (int row=0; row<3; row++) {
					// Changes the row-major buffer to the column-major layout Card90 expects,
					// index col*3+row.
					card_numbers[col*3+row] = cell_numbers[i*9*3+row*9+col];
				}
			}

			cards[i] = new Card90(card_numbers);
		}

		return cards;
    }
}
