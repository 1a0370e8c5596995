/*
 * Keeps one in-memory player record, loads it lazily from a binary file under the app's persistent
 * data path, and runs the game's economy, progression, reward and social operations on it. The
 * Player getter is the entry point: under a lock it loads the file once, or builds and saves a
 * fresh record when none can be read. Some methods reach the record through that getter, while
 * others read _Player directly and need it already set. Most changes follow the same order: change
 * the record, call SavePlayer to stamp the update time and write the file, then report the same
 * change to BackendController and sometimes to analytics or InfoController. SanePlayer normalizes
 * a loaded record against the current config and clock, and SelectLocalOrRemotePlayer can swap in
 * a record from the backend.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.Collections.Generic;

public class PlayerController : Singleton<PlayerController>
{
    /// <summary>
    /// Appended to Application.persistentDataPath to form the save file path, so it must keep its
    /// leading slash.
    /// </summary>
    const string PlayerFilePath = "/player.gd";
    /// <summary>
    /// Static, so every instance shares it; it guards only the lazy load in the Player getter, not
    /// later reads or writes of the record.
    /// </summary>
    static object _lockPlayer = new object();

    /// <summary>
    /// Static flag cleared by SetOfflineOnly; while it is false, ResetRequestedFriendsIfIsTime
    /// returns before touching the friend reset state.
    /// </summary>
    public static bool online = true;
    /// <summary>
    /// Set by SetAdmin; once it is true, SelectLocalOrRemotePlayer never replaces the record with a
    /// backend copy.
    /// </summary>
    public static bool IAmAnAdmin = false;

    public bool debug;
    public bool playauto;

    /// <summary>
    /// The one player record, null until the Player getter, SetAdmin or ResetPlayer assigns it.
    /// Methods that use this field instead of the Player property assume one of those has already
    /// run.
    /// </summary>
    private Player _Player;

    /// <summary>
    /// Protected, so code outside the class hierarchy cannot create extra controllers with new.
    /// </summary>
    protected PlayerController()
    {
    }

    /// <summary>
    /// The first read tries LoadPlayer. If that leaves the record null (no file, an unreadable file
    /// or a failed deserialize), a NewPlayer record is made and written at once, so the next start
    /// finds a file. The lock stops two concurrent first reads from both loading or both creating.
    /// </summary>
    public Player Player
    {
        get
        {
            lock (_lockPlayer)
            {
                if (_Player == null)
                {
                    LoadPlayer();
                    if (_Player == null)
                    {
                        Debug.Log("New Player");
                        _Player = NewPlayer();
                        SavePlayer();
                    }
                }
            }
            return _Player;
        }
    }


    public void SelectLocalOrRemotePlayer(Player backendPlayer)
    {
        if (IAmAnAdmin)
            return;

        // Takes the remote record when it has played at least as many games, or when its updated
        // stamp is the same or later. E.g. local 40 games updated today against remote 38 games
        // updated yesterday keeps the local one, while a remote with 40 games wins on the count
        // alone.
        if (backendPlayer != null && (backendPlayer.totalGames >= this.Player.totalGames || backendPlayer.updated.CompareTo(this.Player.updated) >= 0))
        {
            Debug.Log("[BACKEND PLAYER] Choose remote player");

            // Profile fields present locally overwrite the remote ones, so this device's identity
            // and birthday data survive the swap; empty strings and zero values are not copied.
            if (!String.IsNullOrEmpty(this.Player.fbId))
            {
                backendPlayer.fbId = this.Player.fbId;
            }
            if (!String.IsNullOrEmpty(this.Player.fbName))
            {
                backendPlayer.fbName = this.Player.fbName;
            }
            if (!String.IsNullOrEmpty(this.Player.playerName))
            {
                // The name is the exception: a remote name is kept when it has one, and the local
                // name only fills a blank.
                if (String.IsNullOrEmpty(backendPlayer.playerName))
                {
                    backendPlayer.playerName = this.Player.playerName;
                }
            }
            if (!String.IsNullOrEmpty(this.Player.fullName))
            {
                backendPlayer.fullName = this.Player.fullName;
            }
            if (!String.IsNullOrEmpty(this.Player.fbLocale))
            {
                backendPlayer.fbLocale = this.Player.fbLocale;
            }
            if (!String.IsNullOrEmpty(this.Player.fbPicture))
            {
                backendPlayer.fbPicture = this.Player.fbPicture;
            }
            if (this.Player.birthDay != 0)
            {
                backendPlayer.birthDay = this.Player.birthDay;
            }
            if (this.Player.birthMonth != 0)
            {
                backendPlayer.birthMonth = this.Player.birthMonth;
            }
            if (this.Player.birthYear != 0)
            {
                backendPlayer.birthYear = this.Player.birthYear;
            }
            // From here on the backend object is the live record; it is not written to disk here,
            // so it persists only with the next SavePlayer.
            _Player = backendPlayer;
        }
        else
        {
            Debug.Log("[BACKEND PLAYER] Choose local player");
        }
    }

    public bool HasPlayerName()
    {
        if (String.IsNullOrEmpty(GetPlayerName()))
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    public string GetPlayerName()
    {
        // A name made only of spaces counts as missing, and then fbName is the fallback; with
        // neither, the result is the empty string, which HasPlayerName reports as false.
        if (this.Player.playerName == null || this.Player.playerName.Trim().Length == 0)
        {
            //Get from Facebook
            if (this.Player.fbName != null && this.Player.fbName.Length > 0)
            {
                return this.Player.fbName;
            }
            return "";
        }
        else
        {
            return this.Player.playerName;
        }
    }
    public void SetNewPlayerName(string newName)
    {
        // Repeating the current name does nothing, so no file write or InfoController call
        // happens; a null current name always takes the new one.
        if (this.Player.playerName != null && this.Player.playerName.Equals(newName))
        {
            return;
        }
        this.Player.playerName = newName;
        SavePlayer();
        InfoController.Instance.ChangePlayerName(this.Player.playerId, newName);
    }
    public void SetBirthday(int day, int month)
    {
        // Day and month are compared together, so a change to either one is saved.
        if (this.Player.birthDay == day && this.Player.birthMonth == month)
        {
            return;
        }
        this.Player.birthDay = day;
        this.Player.birthMonth = month;
        SavePlayer();
    }
    public void SetBirthdayYear(int option)
    {
        if (this.Player.birthYear == option)
        {
            return;
        }
        this.Player.birthYear = option;
        SavePlayer();
        // A year of 0 is stored and saved but not passed to Unity Analytics;
        // SetUserInfoFromFacebook and SelectLocalOrRemotePlayer likewise treat 0 as no value.
        if (this.Player.birthYear != 0)
        {
            UnityEngine.Analytics.Analytics.SetUserBirthYear(this.Player.birthYear);
        }
    }
    public void SetAvatar(int option)
    {
        if (this.Player.avatar == option)
        {
            return;
        }
        this.Player.avatar = option;
        SavePlayer();
        // InfoController receives the avatar together with fbPicture, which may be empty.
        InfoController.Instance.ChangePlayerAvatar(this.Player.playerId, this.Player.avatar, this.Player.fbPicture);
    }
    public string GetTotalGames()
    {
        return this.Player.totalGames.ToString();
    }
    public string GetTotalBingos()
    {
        return this.Player.totalBingos.ToString();
    }
    public string GetTotalDoubleLines()
    {
        return this.Player.totalDoubleLines.ToString();
    }
    public string GetTotalLines()
    {
        return this.Player.totalLines.ToString();
    }
    public int GetPeriodBingos()
    {
        return this.Player.periodBingos;
    }
    public int GetPeriodDoubleLines()
    {
        return this.Player.periodDoubleLines;
    }
    public int GetPeriodLines()
    {
        return this.Player.periodLines;
    }
    public string GetPlayerId()
    {
        return this.Player.playerId.ToString();
    }
    public int GetSelectedRoom()
    {
        return this.Player.selectedRoom;
    }
    public void SetSelectedRoom(int selectedRoom)
    {
        // No equality check here, so each call writes the save file even when the room is
        // unchanged.
        this.Player.selectedRoom = selectedRoom;
        SavePlayer();
    }

    /// <summary>
    /// Merges profile data from the fb login into the record. Only non-empty strings and non-zero
    /// numbers overwrite, so a partial response never blanks a field. Nothing is saved here; the
    /// values reach disk with the next SavePlayer.
    /// </summary>
    public void SetUserInfoFromFacebook(string id, string first_name, string name, string fbLocale, string fbPicture, int birthDay, int birthMonth, int birthYear)
    {
        if (!string.IsNullOrEmpty(id))
        {
            this.Player.fbId = id;
        }
        if (!string.IsNullOrEmpty(first_name))
        {
            this.Player.fbName = first_name;
        }
        if (!string.IsNullOrEmpty(first_name))
        {
            //If has not set name set a default value from fb name
            if (string.IsNullOrEmpty(this.Player.playerName))
            {
                this.Player.playerName = first_name;
            }
        }
        if (!string.IsNullOrEmpty(name))
        {
            this.Player.fullName = name;
        }
        if (!string.IsNullOrEmpty(fbLocale))
        {
            this.Player.fbLocale = fbLocale;
        }
        if (!string.IsNullOrEmpty(fbPicture))
        {
            this.Player.fbPicture = fbPicture;
        }
        if (birthDay != 0)
        {
            this.Player.birthDay = birthDay;
        }
        if (birthMonth != 0)
        {
            this.Player.birthMonth = birthMonth;
        }
        if (birthYear != 0)
        {
            this.Player.birthYear = birthYear;
        }
    }
    public int GetXP()
    {
        return this.Player.xp;
    }
    public void AddXP(int xp, bool savePlayer)
    {
        this.Player.xp += xp;
        // The bar is the xp for the next level from GetLevelXP, and only going strictly above it
        // levels up; any surplus is dropped because xp restarts at 0. E.g. with a bar of 100, 90 +
        // 30 = 120 gives level+1 with 0 xp, while 90 + 10 = 100 stays at this level. At most one
        // level is gained per call.
        if (this.Player.xp > GetLevelXP())
        {
            this.Player.xp = 0;
            this.Player.level++;
            NotificationsController.Instance.NotifiqueNewLevel(this.Player.level);
            InfoController.Instance.ChangePlayerLevel(this.Player.playerId, this.Player.level);
            BingoAnalytics.TrackEventAchievedLevel(this.Player.level);
            SocialController.AchieveLevel(this.Player.level);
        }
        // Callers that batch several changes pass false and save once themselves, as
        // CollectGameReward does.
        if (savePlayer)
        {
            SavePlayer();
        }
    }
    public int GetLevelXP()
    {
        // Levels is indexed by level, and the threshold to leave a level is the xp of the next
        // entry; past the end of the table the last entry is reused. E.g. with 10 entries, level 3
        // reads Levels[4], while level 9 and above read Levels[9].
        if (this.Player.level + 1 < InfoController.Instance.GameInfo.Levels.Length)
        {
            Debug.Log("GetLevelXP " + this.Player.level + " " + InfoController.Instance.GameInfo.Levels[this.Player.level + 1].xp);
            return InfoController.Instance.GameInfo.Levels[this.Player.level + 1].xp;
        }
        else
        {
            Debug.Log("GetLevelXP " + this.Player.level + " " + InfoController.Instance.GameInfo.Levels[InfoController.Instance.GameInfo.Levels.Length - 1].xp);
            return InfoController.Instance.GameInfo.Levels[InfoController.Instance.GameInfo.Levels.Length - 1].xp;
        }
    }
    public int GetLevel()
    {
        return this.Player.level;
    }
    public bool HasCoins()
    {
        return this.Player.coins > 0;
    }
    public int GetCoins()
    {
        return this.Player.coins;
    }
    public int GetPeriodCoins()
    {
        // Rolls the period counters over first if the period has ended, so a finished period's
        // total is not shown.
        ResetPeriodStatisticsIfIsTime(_Player);
        return this.Player.periodCoins;
    }
    public int GetPeriodCoinsRoom(int room)
    {
        // Out-of-range rooms give 0 instead of throwing; after SanePlayer the array length matches
        // the configured room count.
        if (room < 0 || room >= this.Player.roomLeaderboards.Length)
        {
            return 0;
        }
        return this.Player.roomLeaderboards[room];
    }
    public bool SpendCoins(int coins)
    {
        // All-or-nothing: with too few coins nothing changes and false is returned, so callers
        // must check the result.
        if (this.Player.coins >= coins)
        {
            this.Player.coins -= coins;
            SavePlayer();
            BackendController.SubtractCoins(coins);
            return true;
        }
        return false;
    }
    public bool BuyCoins(string productId, String isoCurrencyCode, decimal localizedPrice)
    {
        // Uses the first coin deal whose productid equals productId; an unknown product changes
        // nothing and returns false.
        foreach (Deal d in InfoController.Instance.EconomyInfo.coinDeals)
        {
            if (d.productid.Equals(productId))
            {
                this.Player.coins += d.total;
                var currency = isoCurrencyCode;
                // An empty store currency falls back to USD, and a non-positive store price falls
                // back to the deal's configured amount, so a missing store price still adds the
                // configured price to the spend total.
                if (string.IsNullOrEmpty(currency))
                {
                    currency = "USD";
                }
                var localAmount = (float)localizedPrice;
                if (localAmount <= 0)
                {
                    localAmount = d.amount;
                }
                // amount is a running total of everything spent, while currency holds only the
                // latest purchase's code.
                this.Player.currency = currency;
                this.Player.amount += localAmount;
                this.Player.isPayer = true;
                SavePlayer();
                BackendController.AddCoins(d.total);
                // UtilsBingo.ToLowestDenomination receives the cumulative total with the latest
                // currency code, not this purchase alone.
                BackendController.UpdateUserStatisticsPagadors(UtilsBingo.ToLowestDenomination(currency, (decimal)this.Player.amount));
                BingoAnalytics.TrackEventCoinsPurchase(productId, d.total, currency, (decimal)localAmount);
                return true;
            }
        }
        return false;
    }
    public bool HasTickets()
    {
        return this.Player.tickets > 0;
    }
    public int GetTickets()
    {
        return this.Player.tickets;
    }
    public bool SpendTickets(int tickets)
    {
        // Same all-or-nothing rule as SpendCoins.
        if (this.Player.tickets >= tickets)
        {
            this.Player.tickets -= tickets;
            SavePlayer();
            BackendController.SubtractTickets(tickets);
            return true;
        }
        return false;
    }
    public bool BuyTickets(string productId, String isoCurrencyCode, decimal localizedPrice, bool onetime)
    {
        foreach (Deal d in InfoController.Instance.EconomyInfo.ticketDeals)
        {
            if (d.productid.Equals(productId))
            {
                this.Player.tickets += d.total;
                var currency = isoCurrencyCode;
                if (string.IsNullOrEmpty(currency))
                {
                    currency = "USD";
                }
                var localAmount = (float)localizedPrice;
                if (localAmount <= 0)
                {
                    // onetime selects which configured fallback price is used when the store gives
                    // none. It also sets oneTimeDeal, which nothing in this class clears.
                    if (onetime)
                    {
                        localAmount = d.onetimeamount;
                    }
                    else
                    {
                        localAmount = d.amount;
                    }
                }
                this.Player.currency = currency;
                this.Player.amount += localAmount;
                this.Player.isPayer = true;
                if (onetime)
                {
                    this.Player.oneTimeDeal = true;
                }
                SavePlayer();
                BackendController.AddTickets(d.total);
                BackendController.UpdateUserStatisticsPagadors(UtilsBingo.ToLowestDenomination(currency, (decimal)this.Player.amount));
                BingoAnalytics.TrackEventTicketsPurchase(productId, d.total, currency, (decimal)localAmount);
                return true;
            }
        }
        return false;
    }
    public void PayRewardedVideo(bool isRewardOnTicketsPopup)
    {
        int rewardTickets;
        // The reward size depends on where the video was offered: rewardTickets for the tickets
        // popup, reward elsewhere. rewardedVideos counts every payout.
        if (isRewardOnTicketsPopup)
        {
            rewardTickets = InfoController.Instance.EconomyInfo.ShowAds.rewardTickets;
        }
        else
        {
            rewardTickets = InfoController.Instance.EconomyInfo.ShowAds.reward;
        }
        this.Player.tickets += rewardTickets;
        this.Player.rewardedVideos++;
        SavePlayer();
        BackendController.AddTickets(rewardTickets);
    }
    public void ReturnSpendedForError(int tickets, int energy)
    {
        // Gives back tickets and energy already spent, both locally and on the backend; either
        // amount may be 0.
        this.Player.tickets += tickets;
        this.Player.energy += energy;
        SavePlayer();
        BackendController.AddTickets(tickets);
        BackendController.AddEnergy(energy);
    }
    public bool HasEnergy()
    {
        return this.Player.energy > 0;
    }
    public int GetEnergy()
    {
        return this.Player.energy;
    }
    public int SpendEnergy(int energy)
    {
        // Spends as much as is available: asking for 5 with 3 left sets energy to 0 and returns 3.
        // Only the amount actually spent goes to the backend, so callers should use the return
        // value.
        int spended = energy;
        if (this.Player.energy >= energy)
        {
            this.Player.energy -= energy;
        }
        else
        {
            spended = this.Player.energy;
            this.Player.energy = 0;
        }
        SavePlayer();
        BackendController.SubtractEnergy(spended);
        return spended;
    }
    public bool BuyEnergy(int deal)
    {
        // deal indexes energyDeals directly, so it must be a valid index. The price is in coins,
        // and on success coins go down by the deal's coins and energy goes up by its number.
        if (this.Player.coins >= InfoController.Instance.EconomyInfo.energyDeals[deal].coins)
        {
            this.Player.coins -= InfoController.Instance.EconomyInfo.energyDeals[deal].coins;
            this.Player.energy += InfoController.Instance.EconomyInfo.energyDeals[deal].number;
            SavePlayer();
            BackendController.SubtractCoins(InfoController.Instance.EconomyInfo.energyDeals[deal].coins);
            BackendController.AddEnergy(InfoController.Instance.EconomyInfo.energyDeals[deal].number);
            BingoAnalytics.TrackEventEnergyPurchase(InfoController.Instance.EconomyInfo.energyDeals[deal].productid, InfoController.Instance.EconomyInfo.energyDeals[deal].coins, InfoController.Instance.EconomyInfo.energyDeals[deal].number);
            return true;
        }
        return false;
    }
    public bool HasKeys()
    {
        return this.Player.keys > 0;
    }
    public int GetKeys()
    {
        return this.Player.keys;
    }
    public bool SpendKey()
    {
        return SpendKeys(1);
    }
    public bool SpendKeys(int keys)
    {
        // Changes only the in-memory record; it reaches disk with the next SavePlayer, and no
        // backend call is made here.
        if (this.Player.keys >= keys)
        {
            this.Player.keys -= keys;
            return true;
        }
        return false;
    }
    public bool BuyKeys(int deal)
    {
        if (this.Player.coins >= InfoController.Instance.EconomyInfo.keyDeals[deal].coins)
        {
            this.Player.coins -= InfoController.Instance.EconomyInfo.keyDeals[deal].coins;
            this.Player.keys += InfoController.Instance.EconomyInfo.keyDeals[deal].number;
            SavePlayer();
            BackendController.SubtractCoins(InfoController.Instance.EconomyInfo.keyDeals[deal].coins);
            BackendController.AddKeys(InfoController.Instance.EconomyInfo.keyDeals[deal].number);
            BingoAnalytics.TrackEventKeysPurchase(InfoController.Instance.EconomyInfo.keyDeals[deal].productid, InfoController.Instance.EconomyInfo.keyDeals[deal].coins, InfoController.Instance.EconomyInfo.keyDeals[deal].number);
            return true;
        }
        return false;
    }
    public string GetRewardTimeLeft()
    {
        DateTime leftTime = this.Player.rewardLeftTime;
        // Returns the remaining wait as text while rewardLeftTime is still ahead of server time,
        // and null once the daily reward can be collected.
        if (leftTime.CompareTo(BackendController.GetServerTime()) > 0)
        {
            return FormatTime(leftTime.Subtract(BackendController.GetServerTime()));
        }
        return null;
    }
    public void GetDailyReward()
    {
        int coins = 0;
        // rewardDaysCollected picks today's entry in DailyRewards. On top of it come the
        // completed-collection bonuses and, for tickets, a reward for
        // BackendController.leaderboardPosition.
        coins += InfoController.Instance.EconomyInfo.DailyRewards[this.Player.rewardDaysCollected].coins;
        coins += GetCoinsCollectionsBonus();
        this.Player.coins += coins;
        int tickets = 0;
        tickets += InfoController.Instance.EconomyInfo.DailyRewards[this.Player.rewardDaysCollected].tickets;
        tickets += GetTicketsCollectionsBonus();
        tickets += InfoController.Instance.GetLeaderboardReward(BackendController.leaderboardPosition);
        this.Player.tickets += tickets;
        // The streak index stops at the last entry, so that entry then repeats: with 7 entries,
        // collecting at index 6 moves to 7, which is clamped back to 6.
        this.Player.rewardDaysCollected++;
        if (this.Player.rewardDaysCollected >= InfoController.Instance.EconomyInfo.DailyRewards.Length)
        {
            this.Player.rewardDaysCollected = InfoController.Instance.EconomyInfo.DailyRewards.Length - 1;
        }
        // The wait before the next collection comes from the entry just advanced to, not the one
        // paid out; the same seconds schedule the local notification.
        double time = InfoController.Instance.EconomyInfo.DailyRewards[this.Player.rewardDaysCollected].time;
        this.Player.rewardLeftTime = BackendController.GetServerTime().AddSeconds(time);
        this.Player.rewardLastCollectedTime = BackendController.GetServerTime();
        SavePlayer();
        BackendController.AddCoins(coins);
        BackendController.AddTickets(tickets);
        BingoNotifications.SendDaylyRewardNotification(time);
    }
    public string GetResetTimeLeft()
    {
        // The streak holds until one day after rewardLeftTime, and SanePlayer resets
        // rewardDaysCollected to 0 past that point. This returns the time left until then, or 0s
        // once it has passed.
        DateTime reset = this.Player.rewardLeftTime.AddDays(1);
        if (reset.CompareTo(BackendController.GetServerTime()) > 0)
        {
            return FormatTime(reset.Subtract(BackendController.GetServerTime()));
        }
        return "0s";
    }
    public void CheckForNewTimeDeal()
    {
        // Only when no deal is running: the first TimeDeals entry whose day and month equal the
        // server date becomes the current deal, expiring at now plus that entry's time in seconds,
        // and the search stops there.
        if (this.GetCurrentTimeDeal() == null)
        {
            int day = BackendController.GetServerTime().Day;
            int month = BackendController.GetServerTime().Month;
            for (int iTimeDeal = 0; iTimeDeal < InfoController.Instance.EconomyInfo.TimeDeals.Length; iTimeDeal++)
            {
                TimeDeal td = InfoController.Instance.EconomyInfo.TimeDeals[iTimeDeal];
                if (td.day == day && td.month == month)
                {
                    this.Player.limitedDeal = iTimeDeal;
                    this.Player.limitedDealExpireTime = BackendController.GetServerTime().AddSeconds(InfoController.Instance.EconomyInfo.TimeDeals[this.Player.limitedDeal].time);
                    SavePlayer();
                    return;
                }
            }
        }
        // Fallback when no dated deal matched and autoWeekendDeals is on: on a Friday or Saturday
        // by server time, the entry at index 1 starts. This branch only writes _Player, which
        // reaches disk with the next SavePlayer.
        if (this.GetCurrentTimeDeal() == null && InfoController.Instance.EconomyInfo.autoWeekendDeals)
        {
            DayOfWeek day = BackendController.GetServerTime().DayOfWeek;
            if (day.Equals(DayOfWeek.Friday) || day.Equals(DayOfWeek.Saturday))
            {
                _Player.limitedDeal = 1;
                _Player.limitedDealExpireTime = BackendController.GetServerTime().AddSeconds(InfoController.Instance.EconomyInfo.TimeDeals[_Player.limitedDeal].time);
            }
        }
    }
    public TimeDeal GetCurrentTimeDeal()
    {
        DateTime limitedDealExpireTime = this.Player.limitedDealExpireTime;
        // A deal is current only while its expiry is in the future and its saved index is still
        // inside TimeDeals; a TimeDeals array shorter than the saved index gives null.
        if (limitedDealExpireTime.CompareTo(BackendController.GetServerTime()) > 0)
        {
            if (InfoController.Instance.EconomyInfo.TimeDeals.Length <= this.Player.limitedDeal)
            {
                return null;
            }
            return InfoController.Instance.EconomyInfo.TimeDeals[this.Player.limitedDeal];
        }
        return null;
    }
    public string GetLimitedDealTimeLeft()
    {
        DateTime limitedDealTime = this.Player.limitedDealExpireTime;
        if (limitedDealTime.CompareTo(BackendController.GetServerTime()) > 0)
        {
            return FormatTime(limitedDealTime.Subtract(BackendController.GetServerTime()));
        }
        return null;
    }
    public bool BuyLimitedTimeDeal(string productId, String isoCurrencyCode, decimal localizedPrice)
    {
        TimeDeal currentTimeDeal = null;
        // The loop does not stop at a match, so if several entries share the productId, the last
        // one wins. Buying does not require that deal to be the current one.
        for (int iTimeDeal = 0; iTimeDeal < InfoController.Instance.EconomyInfo.TimeDeals.Length; iTimeDeal++)
        {
            TimeDeal td = InfoController.Instance.EconomyInfo.TimeDeals[iTimeDeal];
            if (td.productid.Equals(productId))
            {
                currentTimeDeal = td;
            }
        }
        if (currentTimeDeal != null)
        {
            this.Player.coins += currentTimeDeal.coins;
            this.Player.tickets += currentTimeDeal.tickets;
            this.Player.energy += currentTimeDeal.energy;
            this.Player.keys += currentTimeDeal.keys;
            // Setting the expiry to now ends the running deal, so GetCurrentTimeDeal returns null
            // until CheckForNewTimeDeal starts another.
            this.Player.limitedDealExpireTime = BackendController.GetServerTime(); ;
            var currency = isoCurrencyCode;
            if (string.IsNullOrEmpty(currency))
            {
                currency = "USD";
            }
            var localAmount = (float)localizedPrice;
            if (localAmount <= 0)
            {
                localAmount = currentTimeDeal.amount;
            }
            this.Player.currency = currency;
            this.Player.amount += localAmount;
            this.Player.isPayer = true;
            SavePlayer();
            BackendController.AddCoins(currentTimeDeal.coins);
            BackendController.AddTickets(currentTimeDeal.tickets);
            BackendController.AddEnergy(currentTimeDeal.energy);
            BackendController.AddKeys(currentTimeDeal.keys);
            BackendController.UpdateUserStatisticsPagadors(UtilsBingo.ToLowestDenomination(currency, (decimal)this.Player.amount));
            BingoAnalytics.TrackEventLimitedTimeDealPurchase(productId, currentTimeDeal.coins, currentTimeDeal.tickets, currentTimeDeal.energy, currentTimeDeal.keys, currency, (decimal)localAmount);
            return true;
        }
        return false;
    }
    public bool IsCollectedItem(int room, int i)
    {
        // collectedItems is laid out as rooms by items; out-of-range indices throw.
        return this.Player.collectedItems[room, i];
    }
    public bool IsCollectionCompleted(int room)
    {
        // A room is complete only when every item slot in its row is true; wherever this class
        // creates the grid, each row holds 8 items.
        for (int item = 0; item < this.Player.collectedItems.GetLength(1); item++)
        {
            if (!this.Player.collectedItems[room, item])
            {
                return false;
            }
        }
        return true;
    }
    public int GetNumCollectionsCompleted()
    {
        int completedCollections = 0;
        for (int room = 0; room < this.Player.collectedItems.GetLength(0); room++)
        {
            if (IsCollectionCompleted(room))
            {
                completedCollections++;
            }
        }
        return completedCollections;
    }
    public int GetCoinsCollectionsBonus()
    {
        int bonus = 0;
        // Adds each completed room's dailyRewardCoins, so Rooms must have at least as many entries
        // as collectedItems has rows.
        for (int room = 0; room < this.Player.collectedItems.GetLength(0); room++)
        {
            if (IsCollectionCompleted(room))
            {
                bonus += InfoController.Instance.GameInfo.Rooms[room].dailyRewardCoins;
            }
        }
        return bonus;
    }
    public int GetTicketsCollectionsBonus()
    {
        int bonus = 0;
        for (int room = 0; room < this.Player.collectedItems.GetLength(0); room++)
        {
            if (IsCollectionCompleted(room))
            {
                bonus += InfoController.Instance.GameInfo.Rooms[room].dailyRewardTickets;
            }
        }
        return bonus;
    }
    public ChestReward OpenChest()
    {
        // Two random sources are mixed: UnityEngine.Random.value for the probability rolls and
        // this System.Random for picking items and amounts.
        System.Random random = new System.Random();
        ChestReward chestReward = new ChestReward();
        int room = this.Player.selectedRoom;
        // First roll: with probability pFindItem for the selected room, a random item not yet
        // collected is granted. If the room's collection is already full, the roll grants nothing.
        if (UnityEngine.Random.value <= InfoController.Instance.GameInfo.Rooms[room].pFindItem)
        {
            List<int> missingItems = new List<int>();
            for (int item = 0; item < this.Player.collectedItems.GetLength(1); item++)
            {
                if (!this.Player.collectedItems[room, item])
                {
                    missingItems.Add(item);
                }
            }
            if (missingItems.Count > 0)
            {
                int newItem = missingItems[random.Next(missingItems.Count)];
                missingItems.Remove(newItem);
                this.Player.collectedItems[room, newItem] = true;
                chestReward.item = newItem;
            }
        }
        // Currency is paid only when no item was granted above (item still -1); an item index is
        // never negative, so finding an item skips all currency.
        if (chestReward.item == -1)
        {
            //Coins
            chestReward.coins += random.Next(1, InfoController.Instance.GameInfo.Rooms[room].maxChestCoinsReward + 1);
            // Coins are always paid, uniformly from 1 to maxChestCoinsReward, since the upper
            // bound of Next is exclusive. Tickets, energy and keys each need a positive maximum
            // and their own roll; e.g. maxChestTicketsReward 3 with probChestTicketsReward 0.25
            // gives 1 to 3 tickets about a quarter of the time.
            if (InfoController.Instance.GameInfo.Rooms[room].maxChestTicketsReward > 0 && UnityEngine.Random.value <= InfoController.Instance.GameInfo.Rooms[room].probChestTicketsReward)
            {
                //Tickets
                chestReward.tickets += random.Next(1, InfoController.Instance.GameInfo.Rooms[room].maxChestTicketsReward + 1);
            }
            if (InfoController.Instance.GameInfo.Rooms[room].maxChestEnergyReward > 0 && UnityEngine.Random.value <= InfoController.Instance.GameInfo.Rooms[room].probChestEnergyReward)
            {
                //Energy
                chestReward.energy += random.Next(1, InfoController.Instance.GameInfo.Rooms[room].maxChestEnergyReward + 1);
            }
            if (InfoController.Instance.GameInfo.Rooms[room].maxChestKeysReward > 0 && UnityEngine.Random.value <= InfoController.Instance.GameInfo.Rooms[room].probChestKeysReward)
            {
                //Keys
                chestReward.keys += random.Next(1, InfoController.Instance.GameInfo.Rooms[room].maxChestKeysReward + 1);
            }
            // Chest coins also feed the period total and the selected room's leaderboard. Nothing
            // is saved and no backend call is made here; OpenChestEnd writes the file.
            this.Player.coins += chestReward.coins;
            this.Player.periodCoins += chestReward.coins;
            this.Player.roomLeaderboards[this.Player.selectedRoom] += chestReward.coins;
            this.Player.tickets += chestReward.tickets;
            this.Player.energy += chestReward.energy;
            this.Player.keys += chestReward.keys;
        }
        return chestReward;
    }
    public void OpenChestEnd()
    {
        // Call after OpenChest so that its changes reach disk.
        SavePlayer();
    }
    public ActionState GetRewardedAction(String code)
    {
        return this.Player.rewardedActions[code];
    }
    public void SetActionDone(String code)
    {
        this.Player.rewardedActions[code] = ActionState.Done;
        SavePlayer();
    }
    public void CollectActionReward(String code, int coins, int tickets)
    {
        // The state moves to Collected and the record is saved before the backend calls, which are
        // skipped for zero amounts.
        this.Player.rewardedActions[code] = ActionState.Collected;
        this.Player.coins += coins;
        this.Player.tickets += tickets;
        SavePlayer();
        if (coins > 0)
        {
            BackendController.AddCoins(coins);
        }
        if (tickets > 0)
        {
            BackendController.AddTickets(tickets);
        }
    }
    public bool AnyActionDone()
    {
        // True as soon as one action is Done, the state SetActionDone leaves until
        // CollectActionReward moves it to Collected.
        foreach (String code in this.Player.rewardedActions.Keys)
        {
            if (this.Player.rewardedActions[code] == ActionState.Done)
            {
                return true;
            }
        }
        return false;
    }
    public void CollectGameReward()
    {
        GameResult gameResult = RoomController.Instance.GetGameResult();
        // Applies the finished game in one pass: XP through AddXP with its save deferred, then
        // currencies, period and room leaderboard coins, and line, double line and bingo counters,
        // followed by a single save.
        AddXP(gameResult.xp, false);
        this.Player.coins += gameResult.coins;
        this.Player.periodCoins += gameResult.coins;
        this.Player.roomLeaderboards[this.Player.selectedRoom] += gameResult.coins;
        this.Player.tickets += gameResult.tickets;
        this.Player.keys += gameResult.keys;
        this.Player.energy += gameResult.energy;
        if (gameResult.line)
        {
            this.Player.totalLines++;
            this.Player.periodLines++;
        }
        if (gameResult.doubleline)
        {
            this.Player.totalDoubleLines++;
            this.Player.periodDoubleLines++;
        }
        if (gameResult.bingo)
        {
            this.Player.totalBingos++;
            this.Player.periodBingos++;
        }
        // totalGames grows with every collected game; SelectLocalOrRemotePlayer, AskForRateApp and
        // both ad checks compare against it.
        this.Player.totalGames++;
        SavePlayer();
        // Coins are reported together with the selected room index, tickets without one.
        BackendController.AddCoins(gameResult.coins, this.Player.selectedRoom);
        BackendController.AddTickets(gameResult.tickets);
    }
    public void CollectNewLevelReward()
    {
        // The ticket reward is looked up for the current level, so call this after AddXP has
        // raised it.
        int tickets = InfoController.Instance.GetLevelReward(this.Player.level);
        this.Player.tickets += tickets;
        SavePlayer();
        BackendController.AddTickets(tickets);
    }
    public void ResetPlayer()
    {
        // Starts over from a NewPlayer record, which also brings a new guest id. Level, xp,
        // currencies and line counters are then overwritten with the GameInfo.ResetPlayer values
        // before saving and registering the new id.
        _Player = NewPlayer();
        _Player.level = InfoController.Instance.GameInfo.ResetPlayer.level;
        _Player.xp = InfoController.Instance.GameInfo.ResetPlayer.xp;
        _Player.coins = InfoController.Instance.GameInfo.ResetPlayer.coins;
        _Player.periodCoins = 0;
        _Player.roomLeaderboards = new int[InfoController.Instance.GameInfo.Rooms.Length];
        _Player.tickets = InfoController.Instance.GameInfo.ResetPlayer.tickets;
        _Player.energy = InfoController.Instance.GameInfo.ResetPlayer.energy;
        _Player.keys = InfoController.Instance.GameInfo.ResetPlayer.keys;
        _Player.totalBingos = InfoController.Instance.GameInfo.ResetPlayer.bingos;
        _Player.totalDoubleLines = InfoController.Instance.GameInfo.ResetPlayer.doubles;
        _Player.totalLines = InfoController.Instance.GameInfo.ResetPlayer.lines;
        SavePlayer();
        InfoController.Instance.RegisterPlayer(_Player.playerId, GetPlayerName(), _Player.level, _Player.avatar);
    }
    public bool AskForRateApp()
    {
        // Seconds since the last prompt, truncated to int.
        int time = (int)BackendController.GetServerTime().Subtract(this.Player.appRateLastAskedTime).TotalSeconds;
        // Asks only while appRated is NO and totalGames, timesPlayed and the time since the last
        // prompt all reach the RateApp thresholds. A true result stamps the prompt time in memory,
        // which restarts the wait.
        if (this.Player.appRated == AppRated.NO && this.Player.totalGames >= InfoController.Instance.GameInfo.RateApp.games
                && this.Player.timesPlayed >= InfoController.Instance.GameInfo.RateApp.timesPlayed && time >= InfoController.Instance.GameInfo.RateApp.time2AskAgain)
        {
            this.Player.appRateLastAskedTime = BackendController.GetServerTime();
            Debug.Log("AskForRateApp true");
            return true;
        }
        Debug.Log("AskForRateApp false");
        return false;
    }
    public bool ShowAds()
    {
        int time = (int)BackendController.GetServerTime().Subtract(this.Player.adsLastShowTime).TotalSeconds;
        // With payers true, every player can see ads; otherwise only players who never bought
        // anything can. E.g. payers false with isPayer true always gives false.
        if (InfoController.Instance.EconomyInfo.ShowAds.payers || (!InfoController.Instance.EconomyInfo.ShowAds.payers && !this.Player.isPayer))
        {
            // Also needs enough games, enough app starts, and time2ShowAgain seconds since
            // adsLastShowTime, which UpdateLastShowAdTime sets.
            if (this.Player.totalGames >= InfoController.Instance.EconomyInfo.ShowAds.games && this.Player.timesPlayed >= InfoController.Instance.EconomyInfo.ShowAds.timesPlayed && time >= InfoController.Instance.EconomyInfo.ShowAds.time2ShowAgain)
            {
                return true;
            }
        }
        return false;
    }
    public bool ShowAdsOnTicketsPopup()
    {
        // Same audience and play thresholds as ShowAds, but gated by the popup flag and without
        // the cooldown.
        if (InfoController.Instance.EconomyInfo.ShowAds.popup)
        {
            if (InfoController.Instance.EconomyInfo.ShowAds.payers || (!InfoController.Instance.EconomyInfo.ShowAds.payers && !this.Player.isPayer))
            {
                if (this.Player.totalGames >= InfoController.Instance.EconomyInfo.ShowAds.games && this.Player.timesPlayed >= InfoController.Instance.EconomyInfo.ShowAds.timesPlayed)
                {
                    return true;
                }
            }
        }
        return false;
    }
    public void UpdateLastShowAdTime()
    {
        // Stamps memory only; the value is written with the next SavePlayer.
        this.Player.adsLastShowTime = BackendController.GetServerTime();
    }
    public void FollowFriend(String friendId)
    {
        // Works on a copy and stores a new array, so a null list counts as empty, and a friend
        // already followed causes no save or backend call.
        List<String> friendsFollowing = new List<String>();
        if (_Player.friendsFollowing != null)
        {
            friendsFollowing = new List<String>(_Player.friendsFollowing);
        }
        if (!friendsFollowing.Contains(friendId))
        {
            friendsFollowing.Add(friendId);
            _Player.friendsFollowing = friendsFollowing.ToArray();
            SavePlayer();
            BackendController.FollowFriend(friendId);
        }
    }
    public void UnfollowFriend(String friendId)
    {
        // Nothing to remove from a null list; List.Remove drops only the first equal entry.
        if (_Player.friendsFollowing == null)
        {
            return;
        }
        List<String> friendsFollowing = new List<String>(_Player.friendsFollowing);
        if (friendsFollowing.Contains(friendId))
        {
            friendsFollowing.Remove(friendId);
            _Player.friendsFollowing = friendsFollowing.ToArray();
            SavePlayer();
            BackendController.UnfollowFriend(friendId);
        }
    }
    public Boolean IsFriendFollowing(String friendId)
    {
        if (_Player.friendsFollowing == null)
        {
            return false;
        }
        // Compares each entry with String.Equals, so friendId must not be null.
        for (int iFriend = 0; iFriend < _Player.friendsFollowing.Length; iFriend++)
        {
            if (friendId.Equals(_Player.friendsFollowing[iFriend]))
            {
                return true;
            }
        }
        return false;
    }
    public string GetLeaderboardResetTimeLeft()
    {
        // Time left until the period statistics reset. Once that moment has passed, the span is
        // negative, every part of it is zero or less, and FormatTime falls through to its seconds
        // branch.
        return FormatTime(_Player.periodNextResetTime.Subtract(BackendController.GetServerTime()));
    }
    public string GetFriendsResetTimeLeft()
    {
        return FormatTime(_Player.friendsNextResetTime.Subtract(BackendController.GetServerTime()));
    }
    public void CheckResetFriendsIfTime()
    {
        // Public entry to the friend reset check that SanePlayer also runs.
        ResetRequestedFriendsIfIsTime(_Player);
    }
    private void SavePlayer()
    {
        Debug.Log("SavePlayer");
        // Every save restamps updated with server time, which SelectLocalOrRemotePlayer later
        // compares with the backend copy.
        _Player.updated = BackendController.GetServerTime();
        string filePath = Application.persistentDataPath + PlayerFilePath;
        Debug.Log("SavePlayerState to " + filePath);
        try
        {
            // The whole record is serialized with BinaryFormatter, and File.Create replaces any
            // earlier file. A write failure is only logged, and the backend sync below still runs.
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Create(filePath))
            {
                bf.Serialize(file, _Player);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        BackendController.UpdatePlayerIfNedeed();
    }

    private void LoadPlayer()
    {
        // Leaves _Player null when the file is missing or cannot be read or deserialized, which
        // makes the Player getter create a new record.
        Player player = null;
        string filePath = Application.persistentDataPath + PlayerFilePath;
        Debug.Log("LoadPlayer from " + filePath);
        try
        {
            if (File.Exists(filePath))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Open(filePath, FileMode.Open);
                // The inner finally closes the stream even when deserializing throws; the outer
                // catch handles errors opening the file and a failed cast to Player.
                try
                {
                    player = (Player)bf.Deserialize(file);
                }
                catch (SerializationException e)
                {
                    Debug.LogError(e.Message);
                    player = null;
                }
                finally
                {
                    file.Close();
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            player = null;
        }
        _Player = player;
    }

    public void RegisterPlayerInfo()
    {
        Debug.Log("[**** RegisterPlayerInfo ****] " + _Player.playerId + " " + GetPlayerName());
        // Picks the URL variant when an fbPicture exists, so the picture is registered along with
        // name, level and avatar.
        if (_Player.fbPicture != null && _Player.fbPicture.Length > 0)
        {
            InfoController.Instance.RegisterPlayerURL(_Player.playerId, GetPlayerName(), _Player.level, _Player.avatar, _Player.fbPicture);
        }
        else
        {
            InfoController.Instance.RegisterPlayer(_Player.playerId, GetPlayerName(), _Player.level, _Player.avatar);
        }
    }

    /// <summary>
    /// Normalizes the record against the current config and clock and counts this app start in
    /// timesPlayed; _Player must already be set. Its changes reach disk with the next SavePlayer.
    /// </summary>
    public void SanePlayer()
    {
        Debug.Log("Sane Player");
        if (_Player.playerId == null || _Player.playerId.Length == 0)
        {
            _Player.playerId = GetGuestPlayerId();
        }
        if (_Player.collectedItems == null)
        {
            // Saves without item data get an all-false grid of 8 items for each configured room.
            _Player.collectedItems = new bool[InfoController.Instance.GameInfo.Rooms.Length, 8];
            for (int r = 0; r < _Player.collectedItems.GetLength(0); r++)
            {
                for (int i = 0; i < _Player.collectedItems.GetLength(1); i++)
                {
                    _Player.collectedItems[r, i] = false;
                }
            }
        }
        // When the config has more rooms than the grid, the grid grows and the old rows are
        // copied; it never shrinks, so rows beyond the room count are kept.
        if (_Player.collectedItems.GetLength(0) < InfoController.Instance.GameInfo.Rooms.Length)
        {
            bool[,] before = _Player.collectedItems;
            _Player.collectedItems = new bool[InfoController.Instance.GameInfo.Rooms.Length, 8];
            for (int r = 0; r < before.GetLength(0); r++)
            {
                for (int i = 0; i < 8; i++)
                {
                    _Player.collectedItems[r, i] = before[r, i];
                }
            }
        }
        // A default DateTime means the reward clock never started, so the first wait comes from
        // DailyRewards[0] and its notification is scheduled.
        if (_Player.rewardLeftTime.Equals(new DateTime()))
        {
            double time = InfoController.Instance.EconomyInfo.DailyRewards[0].time;
            _Player.rewardLeftTime = BackendController.GetServerTime().AddSeconds(time);
            _Player.rewardLastCollectedTime = BackendController.GetServerTime();
            BingoNotifications.SendDaylyRewardNotification(time);
        }
        if (_Player != null)
        {
            DateTime leftTime = _Player.rewardLeftTime;
            DateTime reset = _Player.rewardLeftTime.AddDays(1);
            // Missing the collection by more than a day breaks the streak: e.g. rewardLeftTime
            // Monday 10:00 gives a limit of Tuesday 10:00, and loading on Wednesday resets
            // rewardDaysCollected to 0.
            if (reset.CompareTo(BackendController.GetServerTime()) < 0)
            {
                _Player.rewardDaysCollected = 0;
                Debug.Log("[Reward left time] check Reset 2 0 " + reset.ToString());
            }
            else
            {
                Debug.Log("[Reward left time] check OK " + reset.ToString());
            }
            // A rewardLeftTime more than two days ahead of server time is pulled back to now,
            // making the reward collectable at once; e.g. a stored time five days ahead is
            // replaced.
            if (_Player.rewardLeftTime.AddDays(-2).CompareTo(BackendController.GetServerTime()) > 0)
            {
                _Player.rewardLeftTime = BackendController.GetServerTime();
                _Player.rewardLastCollectedTime = BackendController.GetServerTime();
            }
        }
        if (_Player.rewardedActions == null)
        {
            Debug.LogWarning("Sane rewardedActions=null");
            _Player.rewardedActions = new Dictionary<String, ActionState>();
        }
        for (int rewardAction = 0; rewardAction < InfoController.Instance.GameInfo.RewardedActions.Length; rewardAction++)
        {
            if (!_Player.rewardedActions.ContainsKey(InfoController.Instance.GameInfo.RewardedActions[rewardAction].code))
            {
                _Player.rewardedActions.Add(InfoController.Instance.GameInfo.RewardedActions[rewardAction].code, ActionState.Todo);
            }
        }
        if (_Player.currency == null)
        {
            _Player.currency = "";
        }
        // Counts app starts; AskForRateApp and both ad checks compare this count with their
        // thresholds.
        _Player.timesPlayed++;
        // The first start of the deal clock begins deal 0 for its configured time; later loads
        // look for a dated or weekend deal instead.
        if (_Player.limitedDealExpireTime.Equals(new DateTime()))
        {
            _Player.limitedDeal = 0;
            _Player.limitedDealExpireTime = BackendController.GetServerTime().AddSeconds(InfoController.Instance.EconomyInfo.TimeDeals[_Player.limitedDeal].time);
        }
        else
        {
            this.CheckForNewTimeDeal();
        }
        // Unset prompt and ad stamps start at now, so the rate prompt and ads each wait a full
        // interval from the first load.
        if (_Player.appRateLastAskedTime.Equals(new DateTime()))
        {
            _Player.appRateLastAskedTime = BackendController.GetServerTime();
        }

        if (_Player.adsLastShowTime.Equals(new DateTime()))
        {
            _Player.adsLastShowTime = BackendController.GetServerTime();
        }
        if (_Player.roomLeaderboards == null)
        {
            _Player.roomLeaderboards = new int[InfoController.Instance.GameInfo.Rooms.Length];
        }
        // roomLeaderboards is resized to the room count in either direction, keeping the entries
        // that still fit; e.g. 5 stored entries and 4 rooms keeps the first 4.
        if (_Player.roomLeaderboards.Length != InfoController.Instance.GameInfo.Rooms.Length)
        {
            int[] temp = _Player.roomLeaderboards;
            _Player.roomLeaderboards = new int[InfoController.Instance.GameInfo.Rooms.Length];
            for (int r = 0; r < temp.Length && r < InfoController.Instance.GameInfo.Rooms.Length; r++)
            {
                _Player.roomLeaderboards[r] = temp[r];
            }
        }
        if (_Player.created.Equals(new DateTime()))
        {
            _Player.created = BackendController.GetServerTime();
        }
        if (_Player.updated.Equals(new DateTime()))
        {
            _Player.updated = BackendController.GetServerTime();
        }
        // Registration happens before the resets below, and the locale is refreshed from the
        // device on every call.
        RegisterPlayerInfo();
        ResetPeriodStatisticsIfIsTime(_Player);
        ResetRequestedFriendsIfIsTime(_Player);
        _Player.locale = UtilsBingo.GetLocaleInt().ToString();
    }
    public void SetLocale(int locale)
    {
        _Player.locale = locale.ToString();
        SavePlayer();
    }

    public bool IsNewPlayer()
    {
        // True while level and xp both equal the InitialPlayer values.
        if (_Player.level == InfoController.Instance.GameInfo.InitialPlayer.level && _Player.xp == InfoController.Instance.GameInfo.InitialPlayer.xp)
        {
            return true;
        }
        return false;
    }

    public void SetOfflineOnly(bool isOfflineOnly)
    {
        _Player.offlineOnly = isOfflineOnly;
        // The static online flag follows the saved offlineOnly choice for the rest of the session.
        online = !isOfflineOnly;
        SavePlayer();
    }

    public void ChangeAppRated(AppRated _AppRated)
    {
        _Player.appRated = _AppRated;
        SavePlayer();
    }

    public Boolean AskForGDPRConsents()
    {
        // DateTime.MinValue marks a consent that was never recorded; if either one is missing, the
        // player is asked again.
        if (_Player.gdprAdsConsentUpdated.Equals(DateTime.MinValue)
            || _Player.gdprAnalyticsConsentUpdated.Equals(DateTime.MinValue))
        {
            return true;
        }
        return false;
    }

    public void SetGDPRConsents(Boolean adsConsent, Boolean analyticsConsent)
    {
        bool changed = false;
        // Each consent is stored and restamped only when first recorded or changed, and the file
        // is written only if at least one of them changed.
        if (_Player.gdprAdsConsentUpdated.Equals(DateTime.MinValue)
            || _Player.gdprAdsConsent != adsConsent)
        {
            _Player.gdprAdsConsent = adsConsent;
            _Player.gdprAdsConsentUpdated = BackendController.GetServerTime();
            changed = true;
        }

        if (_Player.gdprAnalyticsConsentUpdated.Equals(DateTime.MinValue)
            || _Player.gdprAnalyticsConsent != analyticsConsent)
        {
            _Player.gdprAnalyticsConsent = analyticsConsent;
            _Player.gdprAnalyticsConsentUpdated = BackendController.GetServerTime();
            changed = true;
        }

        if (changed)
        {
            SavePlayer();
        }
    }
    public void SetNoRepeatNumbers(bool noRepeatNumbers)
    {
        _Player.noRepeatNumbers = noRepeatNumbers;
        SavePlayer();
    }

    private Player NewPlayer()
    {
        Debug.Log("NewPlayer");
        Player player = new Player();
        player.playerId = GetGuestPlayerId();
        player.playerName = "";
        player.level = InfoController.Instance.GameInfo.InitialPlayer.level;
        player.xp = InfoController.Instance.GameInfo.InitialPlayer.xp;
        player.coins = InfoController.Instance.GameInfo.InitialPlayer.coins;
        player.periodCoins = 0;
        player.roomLeaderboards = new int[InfoController.Instance.GameInfo.Rooms.Length];
        player.tickets = InfoController.Instance.GameInfo.InitialPlayer.tickets;
        player.energy = InfoController.Instance.GameInfo.InitialPlayer.energy;
        player.keys = InfoController.Instance.GameInfo.InitialPlayer.keys;
        player.collectedItems = new bool[InfoController.Instance.GameInfo.Rooms.Length, 8];
        for (int r = 0; r < player.collectedItems.GetLength(0); r++)
        {
            for (int i = 0; i < player.collectedItems.GetLength(1); i++)
            {
                player.collectedItems[r, i] = false;
            }
        }

        for (int rewardAction = 0; rewardAction < InfoController.Instance.GameInfo.RewardedActions.Length; rewardAction++)
        {
            player.rewardedActions.Add(InfoController.Instance.GameInfo.RewardedActions[rewardAction].code, ActionState.Todo);
        }

        return player;

    }

    private String GetGuestPlayerId()
    {
        System.Random random = new System.Random();
        // The upper bound of Next is exclusive, so the id is Id followed by a nine-digit number
        // from 100000000 to 999999998; the number is random and not checked against other ids.
        return "Id" + random.Next(100000000, 999999999);
    }
    private static string FormatTime(TimeSpan time)
    {
        String text = "";
        // Shows the two or three largest units: 1 day 2 h 3 m 4 s gives 1d 2h 3m, 2 h 5 m 9 s
        // gives 2h 5m 9s, and 45 s gives 45s.
        if (time.Days > 0)
        {
            text += time.Days + "d " + time.Hours + "h " + time.Minutes + "m";
        }
        else if (time.Hours > 0)
        {
            text += time.Hours + "h " + time.Minutes + "m " + time.Seconds + "s";
        }
        else if (time.Minutes > 0)
        {
            text += time.Minutes + "m " + time.Seconds + "s";
        }
        else
        {
            text += time.Seconds + "s";
        }
        return text;
    }
    private void ResetPeriodStatisticsIfIsTime(Player player)
    {
        // Without server time nothing is reset or restamped, and the stored reset time stays as it
        // is.
        if (!BackendController.IsServerTimeInit())
        {
            Debug.Log("[STATISTICS RESET] No server time init");
            return;
        }
        DateTime nextResetTime = CalcNextResetTime();
        DateTime periodNextResetTime = player.periodNextResetTime;
        Debug.Log("[STATISTICS RESET] Next Reset: " + player.periodNextResetTime + " Next reset time:" + nextResetTime);
        Debug.Log("[STATISTICS RESET] ServerTime: " + BackendController.GetServerTime());
        // A stored reset time later than the one computed from now also clears the period counters
        // at once; e.g. with a weekly period, a stored Monday two weeks out against a computed
        // next Monday triggers it.
        if (player.periodNextResetTime.CompareTo(nextResetTime) > 0)
        {
            Debug.Log("[STATISTICS RESET] Cheater reset " + player.periodNextResetTime + ">" + nextResetTime);
            player.periodBingos = 0;
            player.periodDoubleLines = 0;
            player.periodLines = 0;
            player.periodCoins = 0;
            player.roomLeaderboards = new int[InfoController.Instance.GameInfo.Rooms.Length];
        }
        // Normal rollover: once server time passes the stored reset moment, all period counters
        // and room leaderboards are cleared.
        if (BackendController.GetServerTime().CompareTo(player.periodNextResetTime) > 0)
        {
            Debug.Log("[STATISTICS RESET] Normal reset " + BackendController.GetServerTime() + ">" + player.periodNextResetTime);
            player.periodBingos = 0;
            player.periodDoubleLines = 0;
            player.periodLines = 0;
            player.periodCoins = 0;
            player.roomLeaderboards = new int[InfoController.Instance.GameInfo.Rooms.Length];
        }
        // Always restamped, so the next check compares against the end of the current period. E.g.
        // weekly, a stored Monday the 8th checked on Tuesday the 9th clears the counters and
        // stores Monday the 15th.
        player.periodNextResetTime = nextResetTime;
        Debug.Log("[STATISTICS RESET] periodNextResetTime: " + player.periodNextResetTime + " Day: " + (int)BackendController.GetServerTime().DayOfWeek);
    }
    private void ResetRequestedFriendsIfIsTime(Player player)
    {
        DateTime nextResetTime = CalcNextFriendsResetTime();
        DateTime friendsNextResetTime = player.friendsNextResetTime;
        Debug.Log("ResetRequestedFriendsIfIsTime: " + player.friendsNextResetTime + " " + nextResetTime);
        Debug.Log("ServerTime: " + BackendController.GetServerTime());
        // Offline sessions skip both the clear and the restamp, so an overdue reset waits until
        // the next online check.
        if (!online)
        {
            return;
        }
        if (BackendController.GetServerTime().CompareTo(player.friendsNextResetTime) > 0)
        {
            Debug.Log("ResetRequestedFriendsIfIsTime Normal reset " + BackendController.GetServerTime() + ">" + player.friendsNextResetTime);
            // Splitting an empty string yields a one-element array holding an empty string, not an
            // empty array.
            player.friendsRequested = "".Split(','); ;
        }
        player.friendsNextResetTime = nextResetTime;
    }

    private DateTime CalcNextResetTime()
    {
        DateTime serverTime = BackendController.GetServerTime();
        DateTime today = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day);
        // D resets at the next midnight, W on the next Monday, and any other value one calendar
        // month after today's midnight.
        if (InfoController.Instance.GameInfo.periodStatisticsReset.Equals("D"))
        {
            return today.AddDays(1);
        }
        else if (InfoController.Instance.GameInfo.periodStatisticsReset.Equals("W"))
        {
            if (today.DayOfWeek == DayOfWeek.Sunday)
            {
                return today.AddDays(1);
            }
            // DayOfWeek counts Sunday as 0, so Sunday is handled on its own. Otherwise 8 minus the
            // day reaches the next Monday: Wednesday (3) adds 5, and Monday (1) adds 7, giving the
            // following Monday.
            return today.AddDays(8 - (int)today.DayOfWeek);
        }
        // AddMonths keeps the day number and clamps it to the month's length, so January 31 gives
        // the last day of February.
        return today.AddMonths(1);
    }
    private DateTime CalcNextFriendsResetTime()
    {
        DateTime serverTime = BackendController.GetServerTime();
        DateTime today = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day);
        // Counts whole days from today's midnight; e.g. friendsResetDays 7 on a Tuesday gives the
        // next Tuesday at 00:00.
        return today.AddDays(InfoController.Instance.GameInfo.friendsResetDays);
    }
    public void SetAdmin()
    {
        // Replaces the record with an unsaved fresh one under an admin id; the static flag also
        // stops SelectLocalOrRemotePlayer from swapping it out.
        IAmAnAdmin = true;
        _Player = NewPlayer();
        _Player.playerId = GetAdminPlayerId();
        _Player.playerName = "Admin";
    }
    private String GetAdminPlayerId()
    {
        System.Random random = new System.Random();
        // Same nine-digit random range as guest ids, but with the IdAdmin prefix.
        return "IdAdmin" + random.Next(100000000, 999999999);
    }
}
