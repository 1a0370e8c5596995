/// <summary>
/// Shop and reward settings loaded from JSON like GameInfo: the deals of each currency, the limited
/// time deals, the leaderboard and daily rewards and the ads settings.
/// </summary>
public class EconomyInfo : Info< EconomyInfo >
{
    public Deal[] coinDeals;
    public Deal[] ticketDeals;
    public Deal[] energyDeals;
    public Deal[] keyDeals;

    public TimeDeal[] TimeDeals;
    public bool autoWeekendDeals; // Offers TimeDeals[1] on Fridays and Saturdays when no dated deal runs

    public LeaderboardReward[] LeaderboardRewards; // Sorted by ascending position
    public DailyReward[] DailyRewards;
    public ShowAds ShowAds;
}
