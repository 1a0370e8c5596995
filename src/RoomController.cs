/*
 * Connects the player to a bingo room and keeps the player's per-game results. JoinRoom picks an
 * online or offline room singleton for the room's bingo type and stores it in room. Every later
 * call, such as buying cards, daubing, calling lines and bingos, or chatting, forwards to that
 * room with the player's id, so JoinRoom must run before any of them. During a game, rewards
 * accumulate in gameResult, which BuyCards resets for each card purchase. Boosters are drawn by
 * weighted random choice without repeats until all of them have been drawn, and are applied to the
 * player's playing cards at a cost in energy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class RoomController : Singleton<RoomController>
{
    private RoomBroadcaster _RoomBroadcaster;
    /// <summary>
    /// The room chosen by JoinRoom; every method that forwards to it relies on JoinRoom having run
    /// first.
    /// </summary>
    private IBingoRoom room = null;
    /// <summary>
    /// Properties of the joined room, which supply the ticket price per card, the xp per daub, the
    /// jackpot callout limit and the bingo type.
    /// </summary>
    private RoomProperties actualRoomProperties;
    /// <summary>
    /// The booster last returned by NewBooster; BoostCards applies this type, so NewBooster must be
    /// called before BoostCards.
    /// </summary>
    private Booster selectedBooster;
    public String PrivateRoomPassword = string.Empty;
    /// <summary>
    /// Tickets and energy spent in the current game. JoinRoom resets both to zero, BuyCards sets
    /// the ticket amount, and energy rises by one for each boosted card.
    /// </summary>
    public int GameSpendedTickets;
    public int GameSpendedEnergy;
    /// <summary>
    /// When false, successful line, double line and bingo calls also increment the Private counters
    /// below.
    /// </summary>
    public Boolean PublicGame;
    public int PrivateRoomNum;
    public int PrivateLines;
    public int PrivateDoubleLines;
    public int PrivateBingos;
    /// <summary>
    /// Rewards earned in the current game; ResetGameResult replaces it with a fresh instance.
    /// </summary>
    protected GameResult gameResult = new GameResult();
    /// <summary>
    /// Indices into GameInfo.Boosters already drawn by RandomBooster; cleared once every booster
    /// has been drawn and at each BuyCards.
    /// </summary>
    private System.Collections.Generic.IList<int> firedBoosters = new System.Collections.Generic.List<int>();


    protected RoomController()
    {

    }

    public void JoinRoom(RoomProperties _actualRoomProperties)
    {
        _RoomBroadcaster = FindObjectOfType<RoomBroadcaster>();
        if (_RoomBroadcaster == null)
        {
            Debug.LogWarning("Room Broadcaster not found");
        }
        _RoomBroadcaster.Init();

        actualRoomProperties = _actualRoomProperties;

        // Online play needs both the room's online flag and the global online flag.
        bool online = actualRoomProperties.online && PlayerController.online;

        // Rookie force offline if there arent online bots
        if (Singleton<PlayerController>.Instance.Player.tutorial && !PlayerController.IAmAnAdmin)
        {
            // Admins are exempt from this; every other tutorial player plays offline even in an
            // online room.
            online = false;
        }

        if (online)
        {
            // Each bingo type maps to its own room singleton; a type with no case here leaves room
            // as it was before the call.
            switch (actualRoomProperties.type)
            {
                case BingoType.Bingo75:
                    {
                        room = Singleton<OnlineBingoRoom75>.Instance;
                    }
                    break;
                case BingoType.Bingo90:
                    {
                        room = Singleton<OnlineBingoRoom90>.Instance;
                    }
                    break;
                case BingoType.BingoFast60:
                    {
                        room = Singleton<OnlineBingoRoomFast60>.Instance;
                    }
                    break;
            }
        }
        else
        {
            switch (actualRoomProperties.type)
            {
                case BingoType.Bingo75:
                    {
                        room = Singleton<OfflineBingoRoom75>.Instance;
                    }
                    break;
                case BingoType.Bingo90:
                    {
                        room = Singleton<OfflineBingoRoom90>.Instance;
                    }
                    break;
                case BingoType.BingoFast60:
                    {
                        room = Singleton<OfflineBingoRoomFast60>.Instance;
                    }
                    break;
            }
        }

        // InitRoom receives the broadcaster and properties before JoinRoom registers the player
        // with id, level and lifetime bingo, double line and line totals.
        room.InitRoom(_RoomBroadcaster, actualRoomProperties);
        room.JoinRoom(Singleton<PlayerController>.Instance.GetPlayerId(), Singleton<PlayerController>.Instance.GetLevel(),
            Singleton<PlayerController>.Instance.Player.totalBingos, Singleton<PlayerController>.Instance.Player.totalDoubleLines,
            Singleton<PlayerController>.Instance.Player.totalLines);

        // Spending counters start at zero for the new room.
        GameSpendedTickets = 0;
        GameSpendedEnergy = 0;
    }

    public void ResetGameResult()
    {
        Debug.Log("ResetGameResult");
        gameResult = new GameResult();
    }

    public void Newlevel()
    {
        Debug.Log("Newlevel");
        room.NewLevel(Singleton<PlayerController>.Instance.GetLevel());
    }

    public void LeaveRoom()
    {
        room.LeaveRoom(Singleton<PlayerController>.Instance.GetPlayerId());
    }

    /// <summary>
    /// The cost is tickets per card times the card count; for example, 5 tickets and 3 cards spend
    /// 15. Tutorial players are not charged. When SpendTickets returns false, the method returns
    /// with gameResult already reset and no cards bought.
    /// </summary>
    public void BuyCards(int ncards)
    {
        ResetGameResult();

        int spendTikets = actualRoomProperties.tickets * ncards;

        if (!Singleton<PlayerController>.Instance.Player.tutorial && !Singleton<PlayerController>.Instance.SpendTickets(spendTikets))
        {
            Debug.LogError("No enought tickets");
            return;
        }

        GameSpendedTickets = spendTikets;
        GameSpendedEnergy = 0;

        room.BuyCards(Singleton<PlayerController>.Instance.GetPlayerId(),
                                ncards,
                                Singleton<PlayerController>.Instance.Player.noRepeatNumbers);

        // A new set of cards starts a fresh booster sequence, so earlier draws no longer exclude
        // any booster.
        firedBoosters.Clear();
    }

    public bool HasCards()
    {
        return room.HasCards(Singleton<PlayerController>.Instance.GetPlayerId());
    }

    public Card[] GetCards()
    {
        return room.GetCards(Singleton<PlayerController>.Instance.GetPlayerId());
    }

    public Card GetCard(int numcard)
    {
        return room.GetCard(Singleton<PlayerController>.Instance.GetPlayerId(), numcard);
    }

    public System.Collections.Generic.IList<int> GetBallsCalled()
    {
        return room.GetBallsCalled();
    }

    /// <summary>
    /// Returns true only when the daub triggers an instant bingo. An ordinary successful daub
    /// returns false, and so does a daub on an uncalled number, which changes nothing.
    /// </summary>
    public bool RewardDaub(int cardNumber, int cellPos)
    {
        Card card = room.GetCard(Singleton<PlayerController>.Instance.GetPlayerId(), cardNumber);

        // A cell can be daubed only if the number in it has already been called.
        if (room.IsBallCalled(card.numbers[cellPos]))
        {
            room.DaubCell(Singleton<PlayerController>.Instance.GetPlayerId(), cardNumber, cellPos);

            // Add xp for daubing
            gameResult.xp += actualRoomProperties.xpRewardCell;
            // Sumar los boost
            if (card.isXpstars[cellPos])
            {
                // A boosted cell adds its boostNumbers value to the matching reward. The flags are
                // checked independently, so a cell carrying several flags adds the value to each
                // matching reward.
                gameResult.xp += card.boostNumbers[cellPos];
            }

            if (card.isCoins[cellPos])
            {
                gameResult.coins += card.boostNumbers[cellPos];
            }

            if (card.isTickets[cellPos])
            {
                gameResult.tickets += card.boostNumbers[cellPos];
            }

            if (card.isChests[cellPos])
            {
                gameResult.chests += card.boostNumbers[cellPos];
            }

            if (card.isEnergy[cellPos])
            {
                gameResult.energy += card.boostNumbers[cellPos];
            }

            if (card.isKey[cellPos])
            {
                gameResult.keys += card.boostNumbers[cellPos];
            }

            // Instant bingo PowerUp
            if (card.isInstantBingo[cellPos])
            {
                // Instant bingo makes the bingo call on the player's behalf and adds the room's
                // instant bingo coins; the xp and boost rewards above have already been added by
                // this point.
                room.Call(GameCallType.InstantBingo, Singleton<PlayerController>.Instance.GetPlayerId(), cardNumber);
                gameResult.bingo = true;
                gameResult.coins += room.GetCoinsReward(GameCallType.InstantBingo);
                return (true);
            }
        }
        return (false);
    }

    /// <summary>
    /// Builds a new dictionary of the room's current coin reward for each call type every time it
    /// is called.
    /// </summary>
    public Dictionary<GameCallType, int> GetCoinsRewards()
    {
        return new Dictionary<GameCallType, int>()
        {
            { GameCallType.Jackpot, room.GetCoinsReward(GameCallType.Jackpot) },
            { GameCallType.Bingo, room.GetCoinsReward(GameCallType.Bingo) },
            { GameCallType.DoubleLine, room.GetCoinsReward(GameCallType.DoubleLine) },
            { GameCallType.Line, room.GetCoinsReward(GameCallType.Line) }
        };
    }

    public GameWinners GetGameWinners()
    {
        return room.GetLastWinners();
    }

    public GameResult GetGameResult()
    {
        return gameResult;
    }

    public GameState GetGameState()
    {
        return room.GetGameState();
    }

    /// <summary>
    /// The reward and the private counter change only when the room accepts the call.
    /// </summary>
    public bool CallLine(int numcard)
    {
        if (room.Call(GameCallType.Line, Singleton<PlayerController>.Instance.GetPlayerId(), numcard))
        {
            gameResult.line = true;
            gameResult.coins += room.GetCoinsReward(GameCallType.Line);
            if (!PublicGame)
            {
                PrivateLines++;
            }
            return true;
        }
        return false;
    }

    public bool CallDoubleLine(int numcard)
    {
        if (room.Call(GameCallType.DoubleLine, Singleton<PlayerController>.Instance.GetPlayerId(), numcard))
        {
            gameResult.doubleline = true;
            gameResult.coins += room.GetCoinsReward(GameCallType.DoubleLine);
            if (!PublicGame)
            {
                PrivateDoubleLines++;
            }
            return true;
        }

        return false;
    }

    public bool CallBingo(int numcard)
    {
        if (room.Call(GameCallType.Bingo, Singleton<PlayerController>.Instance.GetPlayerId(), numcard))
        {
            gameResult.bingo = true;
            gameResult.coins += room.GetCoinsReward(GameCallType.Bingo);

            // Jackpot coins are added on top when the bingo comes within the callout limit; for
            // example, with calloutsjackpot 40, a bingo after 35 balls earns both rewards, while a
            // bingo after 41 earns only the bingo reward.
            if (room.GetBallsCalled().Count <= actualRoomProperties.calloutsjackpot)
            {
                gameResult.coins += room.GetCoinsReward(GameCallType.Jackpot);
            }
            if (!PublicGame)
            {
                PrivateBingos++;
            }
            return true;
        }

        return false;
    }

    public void SendChatMessage(string msg)
    {
        // Messages shorter than two characters are still sent, but they do not count toward the
        // chat counter used by the ChatMessages rewarded action.
        if (msg.Length >= 2)
        {
            Singleton<PlayerController>.Instance.Player.totalChatMessages++;
        }
        // A null receiver sends the message to the room; the private variants pass the receiver id
        // instead.
        room.SendChatMessage(Singleton<PlayerController>.Instance.GetPlayerId(), null, msg);
    }

    public void SendChatSticker(int sticker)
    {
        // Stickers always count toward the chat counter, whatever their content.
        Singleton<PlayerController>.Instance.Player.totalChatMessages++;
        room.SendChatSticker(Singleton<PlayerController>.Instance.GetPlayerId(), null, sticker);
    }

    public void SendPrivateChatMessage(string receiverId, string msg)
    {
        if (msg.Length >= 2)
        {
            Singleton<PlayerController>.Instance.Player.totalPrivateChatMessages++;
        }
        room.SendChatMessage(Singleton<PlayerController>.Instance.GetPlayerId(), receiverId, msg);
    }

    public void SendPrivateChatSticker(string receiverId, int sticker)
    {
        Singleton<PlayerController>.Instance.Player.totalPrivateChatMessages++;
        room.SendChatSticker(Singleton<PlayerController>.Instance.GetPlayerId(), receiverId, sticker);
    }

    public void RequestPrivateChat(string receiverId)
    {
        room.RequestPrivateChat(Singleton<PlayerController>.Instance.GetPlayerId(), receiverId);
    }

    public void ResponsePrivateChat(string receiverId, bool wannachat)
    {
        room.ResponsePrivateChat(Singleton<PlayerController>.Instance.GetPlayerId(), receiverId, wannachat);
    }

    public void LeavePrivateChat(string receiverId)
    {
        room.LeavePrivateChat(Singleton<PlayerController>.Instance.GetPlayerId(), receiverId);
    }

    public RoomProperties GetRoomProperties()
    {
        return actualRoomProperties;
    }

    /// <summary>
    /// The drawn booster is remembered so that BoostCards applies it.
    /// </summary>
    public Booster NewBooster()
    {
        selectedBooster = RandomBooster();
        return selectedBooster;
    }

    /// <summary>
    /// True if any card has at least one free cell, which BoostCard needs in order to place boosts.
    /// </summary>
    public Boolean HasSpaceInCards()
    {
        Card[] cards = GetCards();
        foreach (Card c in cards)
        {
            if (c.hasFreeCell())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Energy is requested for every card, and the value SpendEnergy returns is used as the budget:
    /// each playing card boosted uses one unit. For example, 4 cards with a return of 2 boosts only
    /// the first two playing cards. Cards that are not playing are skipped without using energy.
    /// </summary>
    public void BoostCards()
    {
        Card[] cards = GetCards();
        int curEnergy = Singleton<PlayerController>.Instance.SpendEnergy(cards.Length);

        for (int i = 0; i < cards.Length && curEnergy > 0; i++)
        {
            if (cards[i].isPlaying())
            {
                BoostCard(i, cards[i], selectedBooster.type);
                curEnergy--;
                GameSpendedEnergy++;
            }
        }
        // A single broadcast after all cards are boosted refreshes every card at once.
        _RoomBroadcaster.BroadcastUpdateAllCards();
    }

    public System.Collections.Generic.IList<PlayerInRoom> GetPlayersInRoom()
    {
        return room.GetPlayersInRoom();
    }

    private void BoostCard(int numcard, Card card, BoosterType boosterType)
    {
        Booster booster = Singleton<InfoController>.Instance.getBoosterByType(boosterType);
        // Unity's integer Random.Range excludes its upper bound, so max + 1 makes the cell count
        // inclusive; min 2 and max 4 gives 2, 3 or 4 cells.
        int numcells = UnityEngine.Random.Range(booster.min, booster.max + 1);

        for (int i = 0; i < numcells; i++)
        {
            int index = card.getFreeCell();

            // A result of -1 means no free cell remains, so fewer cells than the number drawn may
            // be boosted.
            if (index == -1)
            {
                break;
            }

            switch (boosterType)
            {
                case BoosterType.XPBoost:
                    {
                        card.isXpstars[index] = true;
                        // The reward amount for the cell is drawn from 1 to the booster's num,
                        // inclusive.
                        card.boostNumbers[index] = UnityEngine.Random.Range(1, Singleton<InfoController>
                                                                                .Instance.getBoosterByType(BoosterType.XPBoost).num + 1);
                    }
                    break;
                case BoosterType.CoinsBoost:
                    {
                        card.isCoins[index] = true;
                        card.boostNumbers[index] = UnityEngine.Random.Range(1, Singleton<InfoController>
                                                                                .Instance.getBoosterByType(BoosterType.CoinsBoost).num + 1);
                    }
                    break;
                case BoosterType.TicketsBoost:
                    {
                        card.isTickets[index] = true;
                        card.boostNumbers[index] = UnityEngine.Random.Range(1, Singleton<InfoController>
                                                                                .Instance.getBoosterByType(BoosterType.TicketsBoost).num + 1);
                    }
                    break;
                case BoosterType.ChestsBoost:
                    {
                        card.isChests[index] = true;
                        card.boostNumbers[index] = UnityEngine.Random.Range(1, Singleton<InfoController>
                                                                                .Instance.getBoosterByType(BoosterType.ChestsBoost).num + 1);
                    }
                    break;
                case BoosterType.EnergyBoost:
                    {
                        card.isEnergy[index] = true;
                        card.boostNumbers[index] = UnityEngine.Random.Range(1, Singleton<InfoController>
                                                                                .Instance.getBoosterByType(BoosterType.EnergyBoost).num + 1);
                    }
                    break;
                case BoosterType.KeysBoost:
                    {
                        card.isKey[index] = true;
                        card.boostNumbers[index] = UnityEngine.Random.Range(1, Singleton<InfoController>
                                                                                .Instance.getBoosterByType(BoosterType.KeysBoost).num + 1);
                    }
                    break;
                case BoosterType.MarkCellsBoost:
                    {
                        // The mark-cells booster disables the free cell instead of attaching a
                        // reward.
                        card.disableCell(index);
                    }
                    break;
                case BoosterType.BingoBoost:
                    {
                        // Only the flag is set; boostNumbers is left as it was because RewardDaub
                        // does not read it for an instant bingo.
                        card.isInstantBingo[index] = true;
                    }
                    break;
            }
        }

        if (boosterType == BoosterType.MarkCellsBoost)
        {
            // Only the mark-cells booster asks the room to recheck this card's ranking after its
            // cells change.
            room.CheckCardPlayerRanking(Singleton<PlayerController>.Instance.GetPlayerId(), numcard);
        }
    }

    /// <summary>
    /// Weighted draw over the boosters not yet fired. The total sums prob over the remaining
    /// boosters, rnd is drawn between 0 and that total, and the loop subtracts each remaining prob
    /// until rnd goes negative; the extra increment past the chosen slot is undone after the loop.
    /// </summary>
    private Booster RandomBooster()
    {
        // Once every booster has fired, the exclusion list is emptied so that all of them become
        // eligible again.
        if (firedBoosters.Count == Singleton<InfoController>.Instance.GameInfo.Boosters.Length)
        {
            firedBoosters.Clear();
        }

        float total = 0;

        for (int i = 0; i < Singleton<InfoController>.Instance.GameInfo.Boosters.Length; i++)
        {
            if (!firedBoosters.Contains(i))
            {
                total += Singleton<InfoController>.Instance.GameInfo.Boosters[i].prob;
            }
        }

        // Pick a random number from 0 to the total prob expected
        float rnd = UnityEngine.Random.Range(0, total);
        int posSelected = 0;
        // For example, with probs 2, 3 and 5 and none fired, the total is 10. A draw of 4 leaves 2
        // after index 0 and -1 after index 1, so the loop ends with posSelected at 2, and the
        // decrement selects index 1.
        for (; posSelected < Singleton<InfoController>.Instance.GameInfo.Boosters.Length && rnd >= 0; posSelected++)
        {
            if (!firedBoosters.Contains(posSelected))
            {
                rnd -= Singleton<InfoController>.Instance.GameInfo.Boosters[posSelected].prob;
            }
        }
        --posSelected;
        // Recorded so that this booster is excluded from later draws until the list is cleared.
        firedBoosters.Add(posSelected);
        return Singleton<InfoController>.Instance.GameInfo.Boosters[posSelected];
    }

    public string GetMatchId()
    {
        return room.GetMatchId();
    }

    public void AddJackpot(int numcards)
    {
        room.AddJackpot(numcards);
    }
    /// <summary>
    /// Returns 4 for Bingo90 rooms and 3 for every other bingo type.
    /// </summary>
    public int GetMaxCarsWithDifferentNumbers()
    {
        if (actualRoomProperties.type == BingoType.Bingo90)
        {
            return 4;
        }
        else
        {
            return 3;
        }
    }
}
