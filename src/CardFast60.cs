/*
 * Models a 16-cell bingo card for a 60-ball game: cells hold numbers, while the isDisabled and
 * isDaub arrays from Card hold per-cell flags. A card gets its numbers from a caller-supplied
 * array, a fixed tutorial table, or random draws in which each row has its own band of 15 values.
 * CheckFor decides whether a claim of a given type is met, using a list of called balls.
 * Cells2Call measures how close the card is to a claim, using the daub marks instead. Both treat a
 * disabled cell as already covered and test the same eleven patterns: four rows, four columns, the
 * four corners and the two diagonals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardFast60 : Card
{
    /// <summary>
    /// Fixed tutorial layout, copied in index order, so entry k lands in cell k (row k/4, column
    /// k%4).
    /// </summary>
    private int[] CardTutorial= new int[]{11,5,7,6,21,16,23,17,42,41,0,36,55,51,50,57};

    /// <summary>
    /// Used by the no-repeat factory; the array needs at least 16 entries, and only the first 16
    /// are copied.
    /// </summary>
    public CardFast60(int[] cardNumbers) : base(16)
    {
        for (int i = 0; i < 16; i++)
        {
            numbers[i]=cardNumbers[i];
        }
    }

    /// <summary>
    /// The tutorial branch copies the fixed table, so every tutorial card is the same; otherwise
    /// each cell is drawn at random.
    /// </summary>
    public CardFast60(bool IsTutorial) : base(16)
    {
        IList<int> alreadyUsedNumbers = new List<int>();
        

        if (IsTutorial)
        {
            for (int i = 0; i < 16; ++i)
            {
                alreadyUsedNumbers.Add (CardTutorial [i]);
                numbers [i] = CardTutorial [i];
            }
        }
        else
        {
            int p;
            // Row j draws from its own band. Random.Range with ints excludes the upper bound, so j
            // = 2 calls Range(31, 46) and yields 31..45, and the four rows together span 1..60.
            for (int j = 0; j < 4; ++j)
            {
                for (int i = 0; i < 4; ++i)
                {
                    p = Random.Range (1 + 15 * j, 1 + 15 * (j + 1));
                    // Redraw until the value is new to this card; a band holds 15 values and a row
                    // takes only 4, so an unused value always remains.
                    while (alreadyUsedNumbers.Contains (p)) 
                    { 
                        p = Random.Range (1 + 15 * j, 1 + 15 * (j + 1)); 
                    }
                    alreadyUsedNumbers.Add (p);
                    numbers [j * 4 + i] = p;
                }
            }
        }
    }

    /// <summary>
    /// Claims are judged against the called balls, not daub marks. InstantBingo uses the same
    /// full-card test as Bingo, and any other type never wins.
    /// </summary>
    public override bool CheckFor(GameCallType callType, IList<int> BallsCalled)
    {
        switch (callType)
        {
            case GameCallType.Line:
                return CheckForLine(BallsCalled);
            case GameCallType.DoubleLine:
                return CheckForDoubleLine(BallsCalled);
            case GameCallType.Bingo:
                return CheckForBingo(BallsCalled);
            case GameCallType.InstantBingo:
                return CheckForBingo(BallsCalled);
            default:
                return false;
        }
    }

    /// <summary>
    /// Counts still-open cells from the daub marks; any other type returns 99, which reads as out
    /// of reach.
    /// </summary>
    public override int Cells2Call(GameCallType callType)
    {
        switch (callType)
        {
            case GameCallType.Line:
                return Cells2CallLine();
            case GameCallType.DoubleLine:
                return Cells2CallDoubleLine();
            case GameCallType.Bingo:
                return Cells2CallBingo();
            case GameCallType.InstantBingo:
                return Cells2CallBingo();
            default:
                return 99;
        }
    }

    /// <summary>
    /// Returns true at the first pattern whose cells are each disabled or called: first each run
    /// y*4..y*4+3, then each set x, x+4, x+8, x+12, then the three fixed patterns below.
    /// </summary>
    private bool CheckForLine(IList<int> BallsCalled)
    {
        bool res = false;

        for (int y = 0; y < 4; y++)
        {
            res = true;
            for (int x = 0; x < 4 && res; x++)
            {
                int val = numbers[y * 4 + x];
                if (!isDisabled[y * 4 + x] && !BallsCalled.Contains(val))
                {
                    res = false;
                }
            }
            if (res) { return res; }
        }

        // Reached only when no row completed, so res is false on entry and the loop runs.
        for (int x = 0; x < 4 && !res; x++)
        {
            res = true;
            for (int y = 0; y < 4 && res; y++)
            {
                int val = numbers[x + y * 4];
                if (!isDisabled[x + y * 4] && !BallsCalled.Contains(val))
                {
                    res = false;
                }
            }
            if (res) { return res; }
        }

        // Diagonals
        if (isDisabled[0] || BallsCalled.Contains(numbers[0]))
        {
            // Together with cell 0 above, this tests the four corners 0, 3, 12 and 15 as one
            // pattern.
            if (isDisabled[3] || BallsCalled.Contains(numbers[3]))
            {
                if (isDisabled[12] || BallsCalled.Contains(numbers[12]))
                {
                    if (isDisabled[15] || BallsCalled.Contains(numbers[15])) { res = true; }
                }
            }
        }

        // Main diagonal: cells 0, 5, 10, 15.
        if (isDisabled[0] || BallsCalled.Contains(numbers[0]))
        {
            if (isDisabled[5] || BallsCalled.Contains(numbers[5]))
            {
                if (isDisabled[10] || BallsCalled.Contains(numbers[10]))
                {
                    if (isDisabled[15] || BallsCalled.Contains(numbers[15])) { res = true; }
                }
            }
        }

        // Anti-diagonal: cells 3, 6, 9, 12.
        if (isDisabled[3] || BallsCalled.Contains(numbers[3]))
        {
            if (isDisabled[6] || BallsCalled.Contains(numbers[6]))
            {
                if (isDisabled[9] || BallsCalled.Contains(numbers[9]))
                {
                    if (isDisabled[12] || BallsCalled.Contains(numbers[12])) { res = true; }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Counts every complete pattern among the same eleven and needs two. Patterns may share cells,
    /// so filling cells 0–3 plus 4, 8 and 12 completes both the first row and the first column and
    /// counts as two.
    /// </summary>
    private bool CheckForDoubleLine(IList<int> BallsCalled)
    {
        int _lines = 0;

        // lines verticales
        for (int y = 0; y < 4; y++)
        {
            bool res = true;
            for (int x = 0; x < 4 && res; x++)
            {
                int val = numbers[y * 4 + x];
                if (!isDisabled[y * 4 + x] && !BallsCalled.Contains(val))
                {
                    res = false;
                }
            }
            if (res) { _lines += 1; }
        }

        //lines horitzontals
        for (int x = 0; x < 4; x++)
        {
            bool res = true;
            for (int y = 0; y < 4 && res; y++)
            {
                int val = numbers[x + y * 4];
                if (!isDisabled[x + y * 4] && !BallsCalled.Contains(val))
                {
                    res = false;
                }
            }
            if (res) { _lines += 1; }
        }

        // Diagonals
        if (isDisabled[0] || BallsCalled.Contains(numbers[0]))
        {
            if (isDisabled[3] || BallsCalled.Contains(numbers[3]))
            {
                if (isDisabled[12] || BallsCalled.Contains(numbers[12]))
                {
                    if (isDisabled[15] || BallsCalled.Contains(numbers[15])) { _lines += 1; }
                }
            }
        }

        if (isDisabled[0] || BallsCalled.Contains(numbers[0]))
        {
            if (isDisabled[5] || BallsCalled.Contains(numbers[5]))
            {
                if (isDisabled[10] || BallsCalled.Contains(numbers[10]))
                {
                    if (isDisabled[15] || BallsCalled.Contains(numbers[15])) { _lines += 1; }
                }
            }
        }

        if (isDisabled[3] || BallsCalled.Contains(numbers[3]))
        {
            if (isDisabled[6] || BallsCalled.Contains(numbers[6]))
            {
                if (isDisabled[9] || BallsCalled.Contains(numbers[9]))
                {
                    if (isDisabled[12] || BallsCalled.Contains(numbers[12])) { _lines += 1; }
                }
            }
        }

        return _lines >= 2;
    }

    /// <summary>
    /// Stops at the first cell that is neither disabled nor called; a card whose cells are all
    /// disabled passes.
    /// </summary>
    private bool CheckForBingo(IList<int> BallsCalled)
    {
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 4; x++)
            {
                int val = numbers[y * 4 + x];
                if (!isDisabled[y * 4 + x] && !BallsCalled.Contains(val))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Finds the fewest cells still to daub to finish any one of the eleven patterns. It starts at
    /// 4, the size of a pattern, so the result is 0..4.
    /// </summary>
    private int Cells2CallLine()
    {
        int _min = 4;
        int _c;
        // lines verticales
        for (int y = 0; y < 4; y++)
        {
            int _val = 0;
            for (int x = 0; x < 4; x++)
            {
                bool daub = isDaub[y * 4 + x];
                if (!isDisabled[y * 4 + x] && !daub)
                {
                    _val += 1;
                }
            }
            if (_val < _min) { _min = _val; }
        }

        //lines horitzontals
        for (int x = 0; x < 4; x++)
        {
            int _val = 0;
            for (int y = 0; y < 4; y++)
            {
                bool daub = isDaub[x + y * 4];
                if (!isDisabled[x + y * 4] && !daub)
                {
                    _val += 1;
                }
            }
            if (_val < _min) { _min = _val; }
        }
        // Diagonals
        _c = 0;
        // Corners pattern; Cell2Daub adds one for each cell still open.
        _c += Cell2Daub(0);
        _c += Cell2Daub(3);
        _c += Cell2Daub(12);
        _c += Cell2Daub(15);
        if (_c < _min) { _min = _c; }

        _c = 0;
        _c += Cell2Daub(0);
        _c += Cell2Daub(5);
        _c += Cell2Daub(10);
        _c += Cell2Daub(15);
        if (_c < _min) { _min = _c; }

        _c = 0;
        _c += Cell2Daub(3);
        _c += Cell2Daub(6);
        _c += Cell2Daub(9);
        _c += Cell2Daub(12);
        if (_c < _min) { _min = _c; }

        return _min;
    }

    /// <summary>
    /// Finds the fewest cells to daub to complete two patterns. It tries row–row, row–column,
    /// row–corners and row–diagonal pairs, then column–column and column–corners/diagonal pairs,
    /// then pairs of fixed patterns. Cells shared by both patterns are counted once. The starting
    /// value of 8 is the cost of two disjoint patterns.
    /// </summary>
    private int Cells2CallDoubleLine()
    {
        int _min = 8;
        int _c;

        // lines verticales
        for (int y = 0; y < 4; y++)
        {
            int _val = 0;
            for (int x = 0; x < 4; x++)
            {
                bool daub = isDaub[y * 4 + x];
                if (!isDisabled[y * 4 + x] && !daub)
                {
                    _val += 1;
                }
            }
            // Only a row already cheaper than the best total can lead to a better pair, since a
            // partner adds zero or more.
            if (_val < _min)
            {
                // Each later row is paired once; earlier rows were paired when they were the outer
                // row.
                for (int y2 = y + 1; y2 < 4; y2++)
                {
                    int _val2 = 0;
                    for (int x = 0; x < 4; x++)
                    {
                        bool daub = isDaub[y2 * 4 + x];
                        if (!isDisabled[y2 * 4 + x] && !daub)
                        {
                            _val2 += 1;
                        }
                    }
                    if (_val + _val2 < _min) { _min = _val + _val2; }
                }
                // A row and a column share cell (y, x); skipping row y in the column counts that
                // cell once. Example: row 0 has 1 open cell and column 2 has 2 other open cells,
                // giving 3.
                for (int x = 0; x < 4; x++)
                {
                    int _val2 = 0;
                    for (int y2 = 0; y2 < 4; y2++)
                    {
                        if (y != y2)
                        {
                            bool daub = isDaub[y2 * 4 + x];
                            if (!isDisabled[y2 * 4 + x] && !daub)
                            {
                                _val2 += 1;
                            }
                        }
                    }
                    if (_val + _val2 < _min) { _min = _val + _val2; }
                }
                // Corners minus those in row y: 0 and 3 lie in row 0, and 12 and 15 lie in row 3.
                _c = 0;
                if (y != 0) { _c += Cell2Daub(0); }
                if (y != 0) { _c += Cell2Daub(3); }
                if (y != 3) { _c += Cell2Daub(12); }
                if (y != 3) { _c += Cell2Daub(15); }
                if (_val + _c < _min) { _min = _val + _c; }

                // Main diagonal without its cell in row y, index y*5.
                _c = 0;
                if (y != 0) { _c += Cell2Daub(0); }
                if (y != 1) { _c += Cell2Daub(5); }
                if (y != 2) { _c += Cell2Daub(10); }
                if (y != 3) { _c += Cell2Daub(15); }
                if (_val + _c < _min) { _min = _val + _c; }

                // Anti-diagonal without its cell in row y, index 3+3y.
                _c = 0;
                if (y != 0) { _c += Cell2Daub(3); }
                if (y != 1) { _c += Cell2Daub(6); }
                if (y != 2) { _c += Cell2Daub(9); }
                if (y != 3) { _c += Cell2Daub(12); }
                if (_val + _c < _min) { _min = _val + _c; }
            }
        }

        // Nothing beats zero, so the column pass and the fixed-pattern pairs are skipped.
        if (_min == 0) { return _min; }

        //lines horitzontals
        for (int x = 0; x < 4; x++)
        {
            int _val = 0;
            for (int y = 0; y < 4; y++)
            {
                bool daub = isDaub[y * 4 + x];
                if (!isDisabled[y * 4 + x] && !daub)
                {
                    _val += 1;
                }
            }
            // Row–column pairs were already counted in the row pass, so a column pairs only with
            // later columns, the corners and the diagonals.
            if (_val < _min)
            {
                for (int x2 = x + 1; x2 < 4; x2++)
                {
                    int _val2 = 0;
                    for (int y = 0; y < 4; y++)
                    {
                        if (x != x2)
                        {
                            bool daub = isDaub[y * 4 + x2];
                            if (!isDisabled[y * 4 + x2] && !daub)
                            {
                                _val2 += 1;
                            }
                        }
                    }
                    if (_val + _val2 < _min) { _min = _val + _val2; }
                }
                // Corners minus those in column x: 0 and 12 lie in column 0, and 3 and 15 in
                // column 3.
                _c = 0;
                if (x != 0) { _c += Cell2Daub(0); }
                if (x != 3) { _c += Cell2Daub(3); }
                if (x != 0) { _c += Cell2Daub(12); }
                if (x != 3) { _c += Cell2Daub(15); }
                if (_val + _c < _min) { _min = _val + _c; }

                _c = 0;
                if (x != 0) { _c += Cell2Daub(0); }
                if (x != 1) { _c += Cell2Daub(5); }
                if (x != 2) { _c += Cell2Daub(10); }
                if (x != 3) { _c += Cell2Daub(15); }
                if (_val + _c < _min) { _min = _val + _c; }

                _c = 0;
                if (x != 3) { _c += Cell2Daub(3); }
                if (x != 2) { _c += Cell2Daub(6); }
                if (x != 1) { _c += Cell2Daub(9); }
                if (x != 0) { _c += Cell2Daub(12); }
                if (_val + _c < _min) { _min = _val + _c; }
            }
        }

        // Diagonals
        _c = 0;
        // Corners and main diagonal share cells 0 and 15, so six distinct cells; the next block
        // pairs the corners with the anti-diagonal, which share 3 and 12.
        _c += Cell2Daub(0);
        _c += Cell2Daub(3);
        _c += Cell2Daub(12);
        _c += Cell2Daub(15);
        _c += Cell2Daub(5);
        _c += Cell2Daub(10);
        if (_c < _min) { _min = _c; }

        _c = 0;
        _c += Cell2Daub(0);
        _c += Cell2Daub(3);
        _c += Cell2Daub(12);
        _c += Cell2Daub(15);
        _c += Cell2Daub(6);
        _c += Cell2Daub(9);
        if (_c < _min) { _min = _c; }

        _c = 0;
        // The two diagonals share no cell on a 4×4 grid, so all eight cells count.
        _c += Cell2Daub(0);
        _c += Cell2Daub(5);
        _c += Cell2Daub(10);
        _c += Cell2Daub(15);
        _c += Cell2Daub(3);
        _c += Cell2Daub(6);
        _c += Cell2Daub(9);
        _c += Cell2Daub(12);
        if (_c < _min) { _min = _c; }

        return _min;
    }

    /// <summary>
    /// Open cells across the whole card, 0..16.
    /// </summary>
    private int Cells2CallBingo()
    {
        int _ncells = 0;
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 4; x++)
            {
                bool daub = isDaub[y * 4 + x];
                if (!isDisabled[y * 4 + x] && !daub)
                {
                    _ncells++;
                }
            }
        }
        return _ncells;
    }
    /// <summary>
    /// 1 when the cell still needs a daub, 0 when it is disabled or already daubed.
    /// </summary>
    private int Cell2Daub(int cell)
    {
        if (!isDisabled[cell] && !isDaub[cell]) { return 1; }
        return 0;
    }
}
