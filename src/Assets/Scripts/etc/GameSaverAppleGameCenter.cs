/*
 * Implements IPlaySaver's constructor and its show, save and load methods, each method taking a
 * GameDataResponseBody callback, with empty bodies.
 */
using UnityEngine;

using System;

public class GameSaverAppleGameCenter : IPlaySaver
{
    public GameSaverAppleGameCenter()
    {
    }

    public void ShowGameData(Action<GameDataResponseBody> callback)
    {
    }

    public void SaveGameData(string thatName, byte[] savedData, long playedTime, Action<GameDataResponseBody> callback)
    {
    }

    public void LoadGameData(string thatName, Action<GameDataResponseBody> callback)
    {
    }
}
