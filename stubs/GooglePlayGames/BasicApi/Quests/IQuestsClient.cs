// Stand-in for the GooglePlayGames.BasicApi.Quests namespace (imported by the game, nothing in it called).
namespace GooglePlayGames.BasicApi.Quests
{
    public interface IQuestsClient
    {
    }
}
