/// <summary>
/// Builds a new BariBariFutsal.GameData whose LeagData is the initial table produced by a fresh
/// LeagueScheduler.
/// </summary>
public sealed class GameDataFactory
{
    public GameDataFactory()
    {
    }

    public BariBariFutsal.GameData CreateGameData()
    {
        BariBariFutsal.GameData data = new BariBariFutsal.GameData();
        LeagueScheduler scheduler = new LeagueScheduler();
        data.LeagData = scheduler.CreateInitialTable();

        return data;
    }
}
