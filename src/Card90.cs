/*
 * Models a 27-cell card of nine columns by three rows, addressed as cell col*3+row. A 0 in a
 * source array, or a random blank, marks a disabled cell. On a random card column 0 holds numbers
 * 1 to 9, a middle column i holds 10*i to 10*i+9, and column 8 holds 80 to 90. CheckFor tests
 * complete rows against called balls. Cells2Call counts undaubed cells from the base class daub
 * flags, with disabled cells always counted as covered.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Card90 : Card {

    /// <summary>
    /// Tutorial layout in col*3+row order; zeros become disabled cells.
    /// </summary>
    private int[] CardTutorial = new int[27] { 0, 5, 7, 11, 16,
												0, 21, 0, 23, 0,
												0, 36, 0, 41, 48,
												55, 51, 50, 0, 65,
												0, 72, 0, 0, 83,
												0, 0
												};

    /// <summary>
    /// Reads 27 entries; a 0 disables the cell and leaves its number unset, and any other value is
    /// stored.
    /// </summary>
    public Card90(int[] CardTest) : base(27) {
        for (int i = 0; i < 27; i++) {
            if (CardTest[i] == 0)
                disableCell(i);
            else
                numbers[i] = CardTest[i];
        }
    }

    public Card90(bool IsTutorial) : base(27) {
        IList<int> usedNumbers = new List<int>();
        IList<int> disabledCells = new List<int>();

	    if (IsTutorial)
        {
			for (int i = 0; i < 27; i++)
			{
				if (CardTutorial[i] == 0)
				{
					disabledCells.Add(i);
					disableCell(i);
				}
				else
				{
					usedNumbers.Add(CardTutorial[i]);
					numbers[i] = CardTutorial[i];
				}
			}

			return;
			
		} else {

			// Each column starts with 3 enabled cells, and a column is never picked once it has
			// only 1 left, so every column keeps at least one number.
			int[] column_non_disabled_cells = {3, 3, 3, 3, 3, 3, 3, 3, 3};
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 4; j++) {
					int col = UnityEngine.Random.Range(0, 9);
					int cell = col * 3 + i;
					// Redraws when the cell in this row is already blank or the column is down to
					// one enabled cell; each row ends with 4 blanks and 5 numbers.
					while (disabledCells.Contains(cell) || column_non_disabled_cells[col] <= 1) {
						col = UnityEngine.Random.Range(0, 9);
						cell = col * 3 + i;
					}
					column_non_disabled_cells[col]--;
					disabledCells.Add(cell);
					disableCell(cell);
				}
			}

			for (int i = 0; i < 9; i++) {
				int first_offset = 0;
				if (i == 0) {
					first_offset = 1;
				}
				int second_offset = 0;
				if (i == 8) {
					second_offset = 1;
				}

				for (int j = 0; j < 3; j++) {

					int cell = i * 3 + j;
					if (!isDisabled[cell]) {
						// Range excludes its upper bound, so the offsets widen the first and last
						// columns: 1 to 9 and 80 to 90.
						int new_number = UnityEngine.Random.Range(10 * i + first_offset, 10 * (i + 1) + second_offset);
						while (usedNumbers.Contains(new_number)) {
							new_number = UnityEngine.Random.Range(10 * i + first_offset, 10 * (i + 1) + second_offset);
						}
						usedNumbers.Add(new_number);
						numbers[cell] = new_number;
					}
				}
			}
		}
    }

	/// <summary>
	/// InstantBingo shares the full-card test with Bingo; other call types return false.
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
	/// Row i is cells j*3+i for j from 0 to 8; the first row whose enabled numbers were all called
	/// returns true.
	/// </summary>
	private bool CheckForLine(IList<int> BallsCalled) {
		bool check = false;
		for (int i=0; i<3; i++) {
			check = true;
			for (int j=0; j<9; j++) {
				int cell_num = numbers[j*3+i];
				if (!isDisabled[j*3+i] && !BallsCalled.Contains(cell_num)) {
					check = false;
				}
			}
			if (check) {
				return check;
			}
		}
		return false;
	}

	/// <summary>
	/// Needs at least two of the three rows complete.
	/// </summary>
	private bool CheckForDoubleLine(IList<int> BallsCalled) {
		int completedLines = 0;
		
		for (int i=0; i<3; i++) {
			bool cur_check = true;
			for (int j=0; j<9; j++) {
				int cell_num = numbers[j*3+i];
				if (!isDisabled[j*3+i] && !BallsCalled.Contains(cell_num)) {
					cur_check = false;
				}
			}
			
			if (cur_check) {
				completedLines++;
			}
		}

		return completedLines >= 2;
	}

	private bool CheckForBingo(IList<int> BallsCalled) {
		bool check = true;
		for (int i=0; i<3; i++) {
			for (int j=0; j<9; j++) {
				int cell_num = numbers[j*3+i];
				if (!isDisabled[j*3+i] && !BallsCalled.Contains(cell_num)) {
					return false;
				}
			}
		}
		return check;
	}

	private int Cells2CallLine() {
		// A random card row has 5 enabled cells, so 5 is the starting value, and the smallest row
		// count wins.
		int cells2call = 5;
		for (int i=0; i<3; i++) {
			int cur_cells2call = 0;
			for (int j=0; j<9; j++) {
				bool daubed = isDaub[j*3+i];
				if (!isDisabled[j*3+i] && !daubed) {
					cur_cells2call++;
				}
			}
			if (cur_cells2call < cells2call) {
				cells2call = cur_cells2call;
			}
		}
		return cells2call;
	}

	private int Cells2CallDoubleLine() {
		int[] undaubedPerRow = {0, 0, 0};
		for (int i=0; i<3; i++) {
			for (int j=0; j<9; j++) {
				bool daubed = isDaub[j*3+i];
				if (!isDisabled[j*3+i] && !daubed) {
					undaubedPerRow[i]++;
				}
			}
		}
		// The two cheapest rows are found by taking the smallest of the three pair sums; counts 3,
		// 1 and 4 give sums 4, 7 and 5, so the result is 4.
		int cells2call = undaubedPerRow[0]+undaubedPerRow[1];
		if (undaubedPerRow[0]+undaubedPerRow[2] < cells2call) {
			cells2call = undaubedPerRow[0]+undaubedPerRow[2];
		}
		if (undaubedPerRow[1]+undaubedPerRow[2] < cells2call) {
			cells2call = undaubedPerRow[1]+undaubedPerRow[2];
		}

		return cells2call;
	}

	/// <summary>
	/// Counts every enabled undaubed cell.
	/// </summary>
	private int Cells2CallBingo() {
		int missing = 0;
		for (int i=0; i<3; i++) {
			for (int j=0; j<9; j++) {
				bool daubed = isDaub[j*3+i];
				if (!isDisabled[j*3+i] && !daubed) {
					missing++;
				}
			}
		}
		return missing;
	}
}
