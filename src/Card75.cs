/*
 * Models a 25-cell card stored as five groups of five. Row i is entries i*5 to i*5+4, and on a
 * random card it holds numbers from 15*i+1 to 15*i+15. Column j is entries j, j+5, ..., j+20.
 * Entry 12, the centre, is always disabled. A card is filled from a given array, from random
 * draws, or from the fixed tutorial set. CheckFor tests a list of called balls against rows,
 * columns, the four corners and two corner-to-corner diagonals. Cells2Call counts how many cells
 * are still undaubed for the nearest pattern, reading the daub flags kept by the base class, and
 * disabled cells count as covered in every check and count.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Card75 : Card {

    /// <summary>
    /// Fixed layout for the tutorial card in the same i*5+j order; entry 12 holds 0 and is disabled
    /// by the constructor.
    /// </summary>
    private int[] CardTutorial = new int[25] { 11, 5, 7, 6, 3,
												21, 16, 23, 17, 20,
												42, 41, 0, 36, 31,
												55, 51, 50, 57, 48,
												70, 65, 66, 67, 72
												};

	/// <summary>
	/// Copies the first 25 entries of cardNumbers in order, so the array must hold at least 25
	/// numbers in row order; entry 12 is disabled afterwards whatever value it held.
	/// </summary>
	public Card75(int[] cardNumbers) : base(25){
        for (int i = 0; i < 25; i++) {
			numbers[i] = cardNumbers[i];
		}

		disableCell(12);
    }

	/// <summary>
	/// Builds either the tutorial card or a random one; both paths end by disabling entry 12.
	/// </summary>
	public Card75(bool IsTurorial) : base(25) {
        IList<int> check = new List<int>();
        
		if (IsTurorial)
        {

            for (int i = 0; i < 25; i++)
            {
                check.Add(CardTutorial[i]);
                numbers[i] = CardTutorial[i];
            }

        } else {

			for (int row = 0; row < 5; row++) {
				for (int col = 0; col < 5; col++) {
					// UnityEngine.Random.Range with integers excludes its upper bound, so row
					// draws from 1+15*row to 15*(row+1); for row 2 that is 31 to 45.
					int poss_num = UnityEngine.Random.Range(1+15*row, 1+15*(row+1));
					// Redraws until the number is new. The row ranges do not overlap, so only the
					// five draws of the same row can collide, and 15 values leave room for all
					// five.
					while(check.Contains(poss_num)) {
						poss_num = UnityEngine.Random.Range(1+15*row, 1+15*(row+1));
					}
					check.Add(poss_num);
					numbers[row*5+col] = poss_num;
				}
			}	
		}

		disableCell(12);
    }

	/// <summary>
	/// Maps the call type to its pattern test; InstantBingo uses the same full-card test as Bingo,
	/// and any other value returns false.
	/// </summary>
	public override bool CheckFor(GameCallType callType, IList<int> BallsCalled) {
		switch(callType) {
		case GameCallType.Line:
			return CheckForLine(BallsCalled);
		case GameCallType.DoubleLine:
			return CheckForDoubleLine(BallsCalled);
		case GameCallType.Bingo:
			return CheckForBingo(BallsCalled);
		case GameCallType.InstantBingo:
			return CheckForBingo(BallsCalled);
		}
		return false;
	}

	/// <summary>
	/// Same dispatch for the remaining-cell count; an unknown call type yields 99, above any real
	/// count on a 25-cell card.
	/// </summary>
	public override int Cells2Call(GameCallType callType) {
		switch(callType) {
		case GameCallType.Line:
			return Cells2CallLine();
		case GameCallType.DoubleLine:
			return Cells2CallDoubleLine();
		case GameCallType.Bingo:
			return Cells2CallBingo();
		case GameCallType.InstantBingo:
			return Cells2CallBingo();
		}
		return 99;
	}

	/// <summary>
	/// Returns true as soon as any row, then any column, is complete; otherwise it tests the three
	/// four-cell patterns. A cell counts as covered when it is disabled or its number is in
	/// BallsCalled.
	/// </summary>
	private bool CheckForLine(IList<int> BallsCalled) {
		bool check = false;
		for (int i=0; i<5; i++) {
			check = true;
			for (int j=0; j<5 && check; j++) {
				// Skips position (2,2), entry 12, which is disabled anyway.
				if (i != 2 || j != 2) {
					int cell_num = numbers[i*5+j];
					if (!isDisabled[i*5+j] && !BallsCalled.Contains(cell_num)) {
						check = false;
					}
				}
			}
			if (check) {
				return check;
			}
		}
		
		// When the row loop ends without returning, check is false from the last failed row, so
		// this column loop runs; index i+j*5 walks column i.
		for (int i=0; i<5 && !check; i++) {
			check = true;
			for (int j=0; j<5 && check; j++) {
				if (i != 2 || j != 2) {
					int cell_num = numbers[i+j*5];
					if (!isDisabled[i+j*5] && !BallsCalled.Contains(cell_num)) {
						check = false;
					}
				}
			}
			if (check) {
				return check;
			}
		}

		// The four corners, entries 0, 4, 20 and 24.
		if (isDisabled[0] || BallsCalled.Contains(numbers[0])) {
			if (isDisabled[4] || BallsCalled.Contains(numbers[4])) {
				if (isDisabled[20] || BallsCalled.Contains(numbers[20])) {
					if (isDisabled[24] || BallsCalled.Contains(numbers[24])) {
						check = true;
					}
				}
			}
		}

		// Diagonal from entry 0 to 24 without the centre: 0, 6, 18, 24.
		if (isDisabled[0] || BallsCalled.Contains(numbers[0])) {
			if (isDisabled[6] || BallsCalled.Contains(numbers[6])) {
				if (isDisabled[18] || BallsCalled.Contains(numbers[18])) {
					if (isDisabled[24] || BallsCalled.Contains(numbers[24])) {
						check = true;
					}
				}
			}
		}

		// Other diagonal without the centre: 4, 8, 16, 20.
		if (isDisabled[4] || BallsCalled.Contains(numbers[4])) {
			if (isDisabled[8] || BallsCalled.Contains(numbers[8])) {
				if (isDisabled[16] || BallsCalled.Contains(numbers[16])) {
					if (isDisabled[20] || BallsCalled.Contains(numbers[20])) {
						check = true;
					}
				}
			}
		}
		return check;
	}

	/// <summary>
	/// Counts every completed pattern on its own, so patterns that share cells both count. For
	/// example, a full row 0 and a full column 0 give 2 and return true.
	/// </summary>
	private bool CheckForDoubleLine(IList<int> BallsCalled) {
		int check = 0;

		for (int i=0; i<5; i++) {
			bool cur_check = true;
			for (int j=0; j<5 && cur_check; j++) {
				if (i != 2 || j != 2) {
					int cell_num = numbers[i*5+j];
					if (!isDisabled[i*5+j] && !BallsCalled.Contains(cell_num)) {
						cur_check = false;
					}
				}
			}
			if (cur_check) {
				check++;
			}
		}
		
		for (int i=0; i<5; i++) {
			bool cur_check = true;
			for (int j=0; j<5 && cur_check; j++) {
				if (i != 2 || j != 2) {
					int cell_num = numbers[i+j*5];
					if (!isDisabled[i+j*5] && !BallsCalled.Contains(cell_num)) {
						cur_check = false;
					}
				}
			}
			if (cur_check) {
				check++;
			}
		}
		
		if (isDisabled[0] || BallsCalled.Contains(numbers[0])) {
			if (isDisabled[4] || BallsCalled.Contains(numbers[4])) {
				if (isDisabled[20] || BallsCalled.Contains(numbers[20])) {
					if (isDisabled[24] || BallsCalled.Contains(numbers[24])) {
						check += 1;
					}
				}
			}
		}

		if (isDisabled[0] || BallsCalled.Contains(numbers[0])) {
			if (isDisabled[6] || BallsCalled.Contains(numbers[6])) {
				if (isDisabled[18] || BallsCalled.Contains(numbers[18])) {
					if (isDisabled[24] || BallsCalled.Contains(numbers[24])) {
						check += 1;
					}
				}
			}
		}
		
		if (isDisabled[4] || BallsCalled.Contains(numbers[4])) {
			if (isDisabled[8] || BallsCalled.Contains(numbers[8])) {
				if (isDisabled[16] || BallsCalled.Contains(numbers[16])) {
					if (isDisabled[20] || BallsCalled.Contains(numbers[20])) {
						check += 1;
					}
				}
			}
		}

		return check >= 2;
	}

	/// <summary>
	/// Full-card test: false at the first enabled cell whose number was not called, true otherwise.
	/// </summary>
	private bool CheckForBingo(IList<int> BallsCalled) {
		for (int i=0; i<5; i++) {
			for (int j=0; j<5; j++) {
				if (i != 2 || j != 2) {
					int cell_num = numbers[i*5+j];
					if (!isDisabled[i*5+j] && !BallsCalled.Contains(cell_num)) {
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Works from the daub flags rather than called balls. It takes the smallest count of enabled
	/// undaubed cells over all rows, columns, the corners and both diagonals, so 0 means a pattern
	/// is already fully daubed.
	/// </summary>
	private int Cells2CallLine() {
		// A row or column has at most 5 cells, so 5 is the starting upper bound.
		int cells2call = 5;
		for (int i=0; i<5; i++) {
			int cur_check = 0;
			for (int j=0; j<5; j++) {
				if (i != 2 || j != 2) {
					bool daubed = isDaub[i*5+j];
					if (!isDisabled[i*5+j] && !daubed) {
						cur_check++;
					}
				}
			}
			if (cur_check < cells2call) {
				cells2call = cur_check;
			}
		}
		
		for (int i=0; i<5; i++) {
			int cur_check = 0;
			for (int j=0; j<5; j++) {
				if (i != 2 || j != 2) {
					bool daubed = isDaub[i+j*5];
					if (!isDisabled[i+j*5] && !daubed) {
						cur_check++;
					}
				}
			}
			if (cur_check < cells2call) {
				cells2call = cur_check;
			}
		}

		// Cell2Daub adds 1 for each of the four pattern cells still to daub.
		int diago_check = 0;

		diago_check += Cell2Daub(0);
		diago_check += Cell2Daub(4);
		diago_check += Cell2Daub(20);
		diago_check += Cell2Daub(24);
		if (diago_check < cells2call) {
			cells2call = diago_check;
		}

		diago_check = 0;
		
		diago_check += Cell2Daub(0);
		diago_check += Cell2Daub(6);
		diago_check += Cell2Daub(18);
		diago_check += Cell2Daub(24);
		if (diago_check < cells2call) {
			cells2call = diago_check;
		}
		
		diago_check = 0;
		
		diago_check += Cell2Daub(4);
		diago_check += Cell2Daub(8);
		diago_check += Cell2Daub(16);
		diago_check += Cell2Daub(20);
		if (diago_check < cells2call) {
			cells2call = diago_check;
		}

		return cells2call;
	}

	/// <summary>
	/// Finds the fewest undaubed cells that would complete any two patterns. It pairs each row with
	/// later rows, with every column and with the three four-cell patterns, then each column with
	/// later columns and the patterns, then the patterns with each other. A cell shared by both
	/// patterns of a pair is counted once.
	/// </summary>
	private int Cells2CallDoubleLine() {
		// Starting cap; only a pair needing fewer than 8 cells lowers it.
		int max_cells2call = 8;
		int diago_check;
		for (int i=0; i<5; i++) {
			int cur_cells2call = 0;
			for (int j=0; j<5; j++) {
				if (i != 2 || j != 2) {
					bool daubed = isDaub[i*5+j];
					if (!isDisabled[i*5+j] && !daubed) {
						cur_cells2call++;
					}
				}
			}
			// Every pair including row i costs at least row i's own count, because counts are
			// never negative. A row already at or above the best total is therefore skipped
			// without losing a smaller pair.
			if (cur_cells2call < max_cells2call) {
				// check with other lines
				for (int i2=i+1; i2<5; i2++) {
					int cur_cells2call2 = 0;
					for (int j=0; j<5; j++) {
						if (i2 != 2 || j != 2) {
							bool daubed = isDaub[i2*5+j];
							if (!isDisabled[i2*5+j] && !daubed) {
								cur_cells2call2++;
							}
						}
					}
					if (cur_cells2call+cur_cells2call2 < max_cells2call) {
						max_cells2call = cur_cells2call+cur_cells2call2;
					}
				}
		        // Column j is counted without its cell in row i, which the row count already
		        // holds. For example, row 1 needing 1 cell and column 3 needing cell 8 plus one
		        // more gives a total of 2.
		        for (int j=0; j<5; j++) {
		            int cur_cells2call2 = 0;
		            for (int i2=0; i2<5; i2++) {
		                if (i2 != 2 || j != 2) {
		                    if (i != i2) {
		                        bool daubed = isDaub[i2*5+j];
		                        if (!isDisabled[i2*5+j] && !daubed) {
		                            cur_cells2call2++;
		                        }
		                    }
		                }
		            }
		            if (cur_cells2call+cur_cells2call2 < max_cells2call) {
		                max_cells2call = cur_cells2call+cur_cells2call2;
		            }
		        }
		        
		        // check with diagonals
				diago_check = 0;

				// Each pattern cell that lies in row i is left out, as row i already counts it:
				// corners 0 and 4 sit in row 0, and 20 and 24 in row 4.
				if (i != 0) {
					diago_check += Cell2Daub(0);
				}
				if (i != 0) {
					diago_check += Cell2Daub(4);
				}
				if (i != 4) {
					diago_check += Cell2Daub(20);
				}
				if (i != 4) {
					diago_check += Cell2Daub(24);
				}
				if (cur_cells2call+diago_check < max_cells2call) {
					max_cells2call = cur_cells2call+diago_check;
				}

				diago_check = 0;

				// Cells 0, 6, 18 and 24 lie in rows 0, 1, 3 and 4, so each is skipped only for its
				// own row.
				if (i != 0) {
					diago_check += Cell2Daub(0);
				}
				if (i != 1) {
					diago_check += Cell2Daub(6);
				}
				if (i != 3) {
					diago_check += Cell2Daub(18);
				}
				if (i != 4) {
					diago_check += Cell2Daub(24);
				}
				if (cur_cells2call+diago_check < max_cells2call) {
					max_cells2call = cur_cells2call+diago_check;
				}
				
				diago_check = 0;
				
				if (i != 0) {
					diago_check += Cell2Daub(4);
				}
				if (i != 1) {
					diago_check += Cell2Daub(8);
				}
				if (i != 3) {
					diago_check += Cell2Daub(16);
				}
				if (i != 4) {
					diago_check += Cell2Daub(20);
				}

				if (cur_cells2call+diago_check < max_cells2call) {
					max_cells2call = cur_cells2call+diago_check;
				}
			}

		}

		// No pair can need fewer than 0 cells, so the column pass is skipped.
		if (max_cells2call == 0) {
			return max_cells2call;
		}

		// Column pass; each pairing of a column with a row was already tried in the row pass.
		for (int j=0; j<5; j++) {
			int cur_cells2call = 0;
			for (int i=0; i<5; i++) {
				if (i != 2 || j != 2) {
					bool daubed = isDaub[i*5+j];
					if (!isDisabled[i*5+j] && !daubed) {
						cur_cells2call++;
					}
				}
			}

			if (cur_cells2call < max_cells2call) {
				// check with other columns
				for (int j2=j+1; j2<5; j2++) {
					int cur_cells2call2 = 0;
					for (int i=0; i<5; i++) {
						if (i != 2 || j != 2) {
							if (j != j2) {
								bool daubed = isDaub[i*5+j2];
								if (!isDisabled[i*5+j2] && !daubed) {
									cur_cells2call2++;
								}
							}
						}
					}
					if (cur_cells2call+cur_cells2call2 < max_cells2call) {
						max_cells2call = cur_cells2call+cur_cells2call2;
					}
				}
		        
		        // check with diagonals
				diago_check = 0;
				// Here the pattern cells in column j are left out: 0 and 20 sit in column 0, and 4
				// and 24 in column 4.
				if (j != 0) {
					diago_check += Cell2Daub(0);
				}
				if (j != 4) {
					diago_check += Cell2Daub(4);
				}
				if (j != 0) {
					diago_check += Cell2Daub(20);
				}
				if (j != 4) {
					diago_check += Cell2Daub(24);
				}
		        if (cur_cells2call+diago_check < max_cells2call) {
		            max_cells2call = cur_cells2call+diago_check;
		        }

				diago_check = 0;

				if (j != 0) {
					diago_check += Cell2Daub(0);
				}
				if (j != 1) {
					diago_check += Cell2Daub(6);
				}
				if (j != 3) {
					diago_check += Cell2Daub(18);
				}
				if (j != 4) {
					diago_check += Cell2Daub(24);
				}
		        if (cur_cells2call+diago_check < max_cells2call) {
		            max_cells2call = cur_cells2call+diago_check;
		        }
				diago_check = 0;
				if (j != 4) {
					diago_check += Cell2Daub(4);
				}
				if (j != 3) {
					diago_check += Cell2Daub(8);
				}
				if (j != 1) {
					diago_check += Cell2Daub(16);
				}
				if (j != 0) {
					diago_check += Cell2Daub(20);
				}
		        if (cur_cells2call+diago_check < max_cells2call) {
		            max_cells2call = cur_cells2call+diago_check;
		        }
			}

		}
			
		// check for diagonal lines
		diago_check = 0;

		// Pairs among the three patterns. The corners and a diagonal share two cells, counted
		// once, so six cells are summed, while the two diagonals share none and sum eight.
		diago_check += Cell2Daub(0);
		diago_check += Cell2Daub(4);
		diago_check += Cell2Daub(20);
		diago_check += Cell2Daub(24);
		diago_check += Cell2Daub(6);
		diago_check += Cell2Daub(18);
		if (diago_check < max_cells2call) {
			max_cells2call = diago_check;
		}
		
		diago_check = 0;
		
		diago_check += Cell2Daub(0);
		diago_check += Cell2Daub(4);
		diago_check += Cell2Daub(20);
		diago_check += Cell2Daub(24);
		diago_check += Cell2Daub(8);
		diago_check += Cell2Daub(16);
		if (diago_check < max_cells2call) {
			max_cells2call = diago_check;
		}
		
		diago_check = 0;
		
		diago_check += Cell2Daub(0);
		diago_check += Cell2Daub(6);
		diago_check += Cell2Daub(18);
		diago_check += Cell2Daub(24);
		diago_check += Cell2Daub(4);
		diago_check += Cell2Daub(8);
		diago_check += Cell2Daub(16);
		diago_check += Cell2Daub(20);
		if (diago_check < max_cells2call) {
			max_cells2call = diago_check;
		}

		return max_cells2call;
	}

	/// <summary>
	/// Counts every enabled undaubed cell outside the centre.
	/// </summary>
	private int Cells2CallBingo() {
		int missing = 0;
		for (int i=0; i<5; i++) {
			for (int j=0; j<5; j++) {
				if (i != 2 || j != 2) {
					bool daubed = isDaub[i*5+j];
					if (!isDisabled[i*5+j] && !daubed) {
						missing++;
					}
				}
			}
		}

		return missing;
	}

	// returns 1 if cell is not screen-disabled nor daubed
	private int Cell2Daub(int cell) {
		// Disabled cells cost nothing to complete.
		if (!isDisabled[cell] && !isDaub[cell]) {
			return 1;
		}
		return 0;
	}
}
