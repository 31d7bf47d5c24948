// Stand-in for GooglePlayGames.BasicApi.PlayGamesClientConfiguration and DataSource: the client options the game builds.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        /// <summary>
        /// Value 0 here; in the plugin it follows ReadCacheOrNetwork.
        /// </summary>
        ReadNetworkOnly
    }

    public class PlayGamesClientConfiguration
    {
        internal bool savedGamesEnabled;

        public class Builder
        {
            bool _savedGames;

            public Builder EnableSavedGames()
            {
                _savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { savedGamesEnabled = _savedGames };
            }
        }
    }
}
