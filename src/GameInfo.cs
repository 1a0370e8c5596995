/*
 * Game configuration loaded from JSON through Info<GameInfo>.LoadFromJson, whose public fields map
 * by name onto the nested serializable records below for levels, rooms, boosters, bots, rate-app
 * prompts and localized audio. After loading, CompleteGameInfo must run once on the result. It
 * fills image paths and web addresses the JSON leaves empty and prefixes bot image names. It
 * changes the loaded arrays in place, so every later reader of Levels, Rooms and Bots sees the
 * completed values.
 */
using System;
using UnityEngine;
using Facebook.Unity;

[ Serializable ]
public class ShowAds
{
    public bool payers = false;
    public int games = 1;
    public int timesPlayed = 1;
    public int time2ShowAgain = 1;
    public int reward = 2;
    public int rewardTickets = 1;
    public bool popup = true;
}

[ Serializable ]
public class LeaderboardReward
{
    public int position = 1;
    public int tickets = 1;
}

public class GameInfo : Info< GameInfo >
{
    public float version; // Used to update server files
    public string onlineVersion; // To store the received version
    public string periodStatisticsReset; // Type of period to reset statistics: none, month, week, day

    public int friendsResetDays;

    public InitialPlayer InitialPlayer;
    public InitialPlayer ResetPlayer;
    public Level[] Levels;
    public NumCards[] NumCards;
    public RoomGroup[] RoomGroups;
    public RoomProperties[] Rooms;
    public Booster[] Boosters;
    public RewardedAction[] RewardedActions;
    public Bot[] Bots;
    public RateApp RateApp;
    public AudioLocalization[] AudioLocalizations;

    /// <summary>
    /// Unlike Rooms, these entries get no defaults from CompleteGameInfo.
    /// </summary>
    public RoomProperties[] PrivateRooms;

    /// <summary>
    /// Fills defaults in place. Levels, Rooms and Bots must each be non-null, since a foreach over
    /// a null array throws NullReferenceException. Values already present in the JSON are kept,
    /// except bot images.
    /// </summary>
    public static void CompleteGameInfo( GameInfo _GameInfo )
    {
        // k is the entry's position in Levels, not its level field, so the default image follows
        // array order.
        int k = 0;
        foreach( Level l in _GameInfo.Levels )
        {
            if( string.IsNullOrEmpty( l.imageWeb ) )
            {
                // Zero-pads the position to two digits: position 3 gives level03.png, 12 gives
                // level12.png, and 100 or more gives three digits.
                if( k < 10 )
                    l.imageWeb = "https://cdn.example/luabingo/img/levels/level0" + k + ".png";
                else
                    l.imageWeb = "https://cdn.example/luabingo/img/levels/level" + k + ".png";
            }
            k++;
        }
        foreach( RoomProperties rp in _GameInfo.Rooms )
        {
            if( string.IsNullOrEmpty( rp.imagePath ) )
                rp.imagePath = rp.pathDir + "/" + rp.pathName;
            if( string.IsNullOrEmpty( rp.skylinePath ) )
                rp.skylinePath = rp.pathDir + "/skyline";
            if( string.IsNullOrEmpty( rp.imageWeb ) )
                rp.imageWeb = "https://cdn.example/luabingo/img/room/" + rp.pathName + ".png";
            // A room with no collection gets eight items whose paths are pathDir/pathName plus 01
            // to 08; with pathDir a and pathName b, the first is a/b01. Their itemName stays the
            // default.
            if( rp.collection == null || rp.collection.Length == 0 )
            {
                rp.collection = new RoomItem[ 8 ];
                for( int i = 0; i < 8; i++ )
                {
                    RoomItem nri = new RoomItem();
                    nri.path = rp.pathDir + "/" + rp.pathName + "0" + ( i + 1 );
                    rp.collection[ i ] = nri;
                }
            }
        }
        // Unlike the defaults above, this runs even when imageWeb is already set, so the JSON must
        // hold only the file name and the method must not run twice on the same object.
        foreach( Bot b in _GameInfo.Bots )
            b.imageWeb = "https://cdn.example/luabingo/img/img/bots/" + b.imageWeb;
    }
}

[ Serializable ]
public class InitialPlayer
{
    public int level;
    public int xp;
    public int coins;
    public int tickets;
    public int energy;
    public int keys;
    public int avatar;
    public int lines;
    public int doubles;
    public int bingos;
}

[ Serializable ]
public class Level
{
    public int level;
    public int xp;
    public int ticketsReward;
    public string imageWeb = "";
}

[ Serializable ]
public class NumCards
{
    public int level;
    public int cards;
}

/// <summary>
/// imagePath, skylinePath, imageWeb and collection may be left empty in the JSON; CompleteGameInfo
/// then derives them from pathDir and pathName.
/// </summary>
[ Serializable ]
public class RoomProperties
{
    public int level;
    public BingoType type;
    public bool online; // Is online or not
    public int maxPlayers = 50; // Max players able to connect to the room
    public RoomItem[] collection;
    public int tickets = 1;
    public int xpRewardCell = 1;
    public string roomName = "???";
    public string imagePath = "";
    public int callouts = 60;
    public int calloutsjackpot = 45;
    public float timeCallouts = 4f;

    public int dailyRewardCoins = 10;
    public int dailyRewardTickets = 1;

    public float linepreward = 1;
    public float doublelinepreward = 2;
    public float bingopreward = 4;
    public float jackpotreward = 1;

    public float pchests = 0.05f;
    public float pFindItem = 0.05f;
    public int maxChestCoinsReward = 20;
    public float probChestTicketsReward = 0.01f;
    public int maxChestTicketsReward = 1;
    public float probChestEnergyReward = 0.2f;
    public int maxChestEnergyReward = 1;
    public float probChestKeysReward = 0.05f;
    public int maxChestKeysReward = 1;
    public int boosterSteps = 7;
    public string bgcolor = "white";

    public string skylinePath = "";
    public string imageWeb = "";
    public string pathDir = "";
    public string pathName = "";

    public int maxBots = 50;
}

[ Serializable ]
public class RoomItem
{
    public string itemName = "???";
    public string path = "???";
}

[ Serializable ]
public class RoomGroup
{
    public bool selfHosted = false;
    public string sufix = "";
    public string locales = "*";
    public string countries = "*";
    public string region = "us";
    public string serverAddress = "203.0.113.10";
    public int serverPort = 5055;
}

[Serializable]
public class Booster
{
    public int min;
    public BoosterType type = BoosterType.CoinsBoost;
    public string description = "???";
    public float prob = 1.0f;
    public int max = 1;
    public int num = 1;
    public int sprite = 1;
}
    
[Serializable]
public class RewardedAction
{
    public int coins;
    public int tickets;
    public string code = "???";
    public ActionType type = ActionType.PlayGames;
    public string loc = "???";
    public int level = 1;
    public int number = 1;
}
    
[Serializable]
public class Bot
{
    public int level = 1;
    public string botId = "???";
    public string botName = "???";
    public string texture = "???";
    public int mincards = 1;
    public int maxcards = 1;
    public float minT2Action = 0.1f;
    public float maxT2Action = 0.5f;

    /// <summary>
    /// Holds just an image file name in the JSON; CompleteGameInfo turns it into a full web
    /// address.
    /// </summary>
    public string imageWeb = "";
}

[Serializable]
public class RateApp
{
    public int games = 1;
    public int timesPlayed = 1;
    public int time2AskAgain = 1;
}

/// <summary>
/// One entry per locale, picked by SoundController.CheckLocalization with
/// UtilsBingo.GetLocaleInt(). The url and version locate the asset bundle, and assetName names the
/// GameObject instantiated from it.
/// </summary>
[Serializable]
public class AudioLocalization
{
    public int version;
    public string locale = "???";
    public string assetName = "???";
    public string url = "???";
}
