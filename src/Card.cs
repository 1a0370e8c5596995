using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One bingo card. Every per-cell array is indexed like numbers. A disabled cell (a blank, the
/// free centre, or one marked by a booster) counts as covered; a daubed cell was marked by its
/// player. A boosted cell pays boostNumbers[cell] of its kind when daubed.
/// </summary>
public abstract class Card
{
	public List<int> numbers;
	public bool[] isDisabled;
	public bool[] isDaub;

	public bool[] isXpstars;
	public bool[] isCoins;
	public bool[] isTickets;
	public bool[] isChests;
	public bool[] isEnergy;
	public bool[] isKey;
	public bool[] isInstantBingo;
	public int[] boostNumbers;

	// Prizes this card has won in the current game.
	public bool isLine;
	public bool isDoubleLine;
	public bool isBingo;

	protected Card(int cells)
	{
		numbers = new List<int>(new int[cells]);
		isDisabled = new bool[cells];
		isDaub = new bool[cells];
		isXpstars = new bool[cells];
		isCoins = new bool[cells];
		isTickets = new bool[cells];
		isChests = new bool[cells];
		isEnergy = new bool[cells];
		isKey = new bool[cells];
		isInstantBingo = new bool[cells];
		boostNumbers = new int[cells];
	}

	public abstract bool CheckFor(GameCallType callType, IList<int> BallsCalled);

	/// <summary>
	/// Cells still to daub for the prize, counted from the daubs, not from the called balls.
	/// </summary>
	public abstract int Cells2Call(GameCallType callType);

	public void disableCell(int cell)
	{
		isDisabled[cell] = true;
	}

	public void daubCell(int cell)
	{
		isDaub[cell] = true;
	}

	public void daubNumber(int number)
	{
		if (hasNumber(number))
		{
			daubCell(numbers.IndexOf(number));
		}
	}

	/// <summary>
	/// True when a cell that still counts holds the number; a disabled cell's number does not.
	/// </summary>
	public bool hasNumber(int number)
	{
		int cell = numbers.IndexOf(number);
		return cell >= 0 && !isDisabled[cell];
	}

	public bool hasFreeCell()
	{
		for (int cell = 0; cell < numbers.Count; cell++)
		{
			if (IsFreeCell(cell))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A random cell that is neither disabled, daubed nor boosted yet, or -1 when there is none.
	/// </summary>
	public int getFreeCell()
	{
		List<int> free = new List<int>();
		for (int cell = 0; cell < numbers.Count; cell++)
		{
			if (IsFreeCell(cell))
			{
				free.Add(cell);
			}
		}
		if (free.Count == 0)
		{
			return -1;
		}
		return free[Random.Range(0, free.Count)];
	}

	/// <summary>
	/// A card plays until it wins the bingo.
	/// </summary>
	public bool isPlaying()
	{
		return !isBingo;
	}

	/// <summary>
	/// Each free cell gets a chest with probability pchests, e.g. 0.05 puts one on about one cell in
	/// twenty.
	/// </summary>
	public void putInitialChests(float pchests)
	{
		for (int cell = 0; cell < numbers.Count; cell++)
		{
			if (IsFreeCell(cell) && Random.value < pchests)
			{
				isChests[cell] = true;
				boostNumbers[cell] = 1;
			}
		}
	}

	private bool IsFreeCell(int cell)
	{
		return !isDisabled[cell] && !isDaub[cell] && !isXpstars[cell] && !isCoins[cell] && !isTickets[cell]
			&& !isChests[cell] && !isEnergy[cell] && !isKey[cell] && !isInstantBingo[cell];
	}
}
