/*
 * Holds the result of one save-game request: a status, which callers may relabel through
 * SetStatus, and the bytes read, which are set only when the body is built.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;


public class GameDataResponseBody
{
    public GameDataResponseStatus status
    {
        get;
        private set;
    }

    // Read -> 데이터 .
    public byte[] resData
    {
        get;
        private set;
    }

    public void SetStatus(GameDataResponseStatus thatStatus)
    {
        status = thatStatus;
    }

    public static GameDataResponseBody Body(GameDataResponseStatus thatStatus, byte[] thatResData)
    {
        GameDataResponseBody crb = new GameDataResponseBody();
        crb.SetStatus(thatStatus);
        // A null or zero-length array is stored as null, so callers need only test resData for
        // null.
        if (null == thatResData || 0 >= thatResData.Length)
        {
            crb.resData = null;
        }
        else
        {
            crb.resData = thatResData;
        }
        return crb;
    }
}
