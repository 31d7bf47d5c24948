/*
 * Contract for showing, saving and loading named game data, each answering through a callback.
 */
using System;

public interface IPlaySaver
{
    void ShowGameData(Action<GameDataResponseBody> callback);
    void SaveGameData(string thatName, byte[] savedData, long playedTime, Action<GameDataResponseBody> callback);
    void LoadGameData(string thatName, Action<GameDataResponseBody> callback);
}
