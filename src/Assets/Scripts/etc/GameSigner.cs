/*
 * Wraps platform sign-in, achievements, leaderboards and cloud saves in one component, and runs a
 * session-checked sync between the local save and the cloud. Cloud steps and their callbacks are
 * not run directly: each is wrapped in a closure on taskQueue, and the coroutine started in
 * OnEnable runs them one per frame, so every step of a sync lands at least a frame later. Init has
 * to run first, because it creates the Google Play saver; until then save, load and show calls
 * report AuthenticationError. The bit flags in _syncTaskStatus mark the sync stages in flight, and
 * SyncToCloud refuses to start unless they equal eSyncNone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Quests;
using GooglePlayGames.BasicApi.SavedGame;

public class GameSigner : MonoBehaviour
{
    // Instance Member Variables
    //================================================================//
    IPlaySaver _playSaverImpl;
    /// <summary>
    /// Bit set of the sync stages now running; each stage adds its flag before queuing work and
    /// removes it at the start of its queued result handler, on failure paths too.
    /// </summary>
    SyncTaskStatus _syncTaskStatus;

    /// <summary>
    /// Raised with the final or failing body of each sync path and of each SaveLocalToCloud call;
    /// it starts with an empty handler, so raising it needs no subscriber.
    /// </summary>
    public event Action<GameDataResponseBody> onSyncResult = (GameDataResponseBody a) => { };
    //================================================================//

    // Static Member Variables
    //================================================================//
    static Action<GameDataResponseBody> blo;
    //================================================================//

    // Instance Methods
    //================================================================//
    void OnEnable()
    {
        // Starts the loop that drains taskQueue; nothing queued by the sync methods runs until
        // this coroutine is running.
        StartCoroutine(CoroutineTaskQueue());
    }

    public void Init()
    {
        // Resets the sync flags and builds the saver, whose constructor configures and activates
        // the Play Games platform.
        _syncTaskStatus = SyncTaskStatus.eSyncNone;
        _playSaverImpl = new GooglePlayGameServiceSaver();
    }

    public bool authenticated
    {
        get
        {
            return Social.localUser.authenticated;
        }
    }

    public SyncTaskStatus syncTaskStatus
    {
        get
        {
            return _syncTaskStatus;
        }
        private set
        {
            _syncTaskStatus = value;
        }
    }

    private void IncludeSyncTaskStatus(SyncTaskStatus status)
    {
        // Adds flags with OR, and RemoveSyncTaskStatus clears them with AND of the complement,
        // e.g. removing eSyncLoad from eSyncLoad|eSyncSave leaves eSyncSave.
        _syncTaskStatus |= status;
    }

    private void RemoveSyncTaskStatus(SyncTaskStatus status)
    {
        _syncTaskStatus &= (~status);
    }

    public void SignIn(Action<bool> callback)
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                // Ties the local data to the signed-in account: an id of one character or less is
                // ignored, the first real id becomes the cloud owner, and a different id resets
                // local data before it takes ownership.
                if (!string.IsNullOrEmpty(Social.localUser.id) && 1 < Social.localUser.id.Length)
                {
                    if (string.IsNullOrEmpty(Singleton<GameMgr>.Instance.savedData.cloudOwnerID))
                    {
                        Singleton<GameMgr>.Instance.savedData.SetCloudOwnerID(Social.localUser.id);
                    }
                    else if (!string.Equals(Social.localUser.id, Singleton<GameMgr>.Instance.savedData.cloudOwnerID))
                    {
                        Singleton<GameMgr>.Instance.ResetLocalData();
                        Singleton<GameMgr>.Instance.savedData.SetCloudOwnerID(Social.localUser.id);
                    }
                }

                // The manual-login flag is cleared after a successful sign-in and set after a
                // failed one; the callback then gets the raw success value.
                Singleton<GameMgr>.Instance.savedData.RemSavedStatus(SavedFlags.eSavedFlagManualLogin);
            }
            else
            {
                Singleton<GameMgr>.Instance.savedData.IncSavedStatus(SavedFlags.eSavedFlagManualLogin);
            }

            if (null != callback)
            {
                callback(success);
            }
        });
    }

    public void SignOut()
    {
        if (authenticated)
        {
            PlayGamesPlatform.Instance.SignOut();
        }
    }

    public void ShowAchievementsUI(Action<bool> callback)
    {
        // The callback only reports the signed-out case, with false; when the UI opens it is not
        // called.
        if (!authenticated)
        {
            if (null != callback)
            {
                callback(false);
            }
            return;
        }

        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboardUI(Action<bool> callback)
    {
        if (!authenticated)
        {
            if (null != callback)
            {
                callback(false);
            }
            return;
        }

        Social.ShowLeaderboardUI();
    }

    public void ReportScore( long score, string leaderboardID, Action<bool> callback )
    {
        if (!authenticated)
        {
            if (null != callback)
            {
                callback(false);
            }
            return;
        }

        // Here the callback is handed to the platform and fires with its result.
        Social.ReportScore(score, leaderboardID, callback);
    }

    public void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
        if (!authenticated)
        {
            if (null != callback)
            {
                callback(false);
            }
            return;
        }

        PlayGamesPlatform.Instance.ReportProgress(achievementID, progress, callback);
    }

    public void ShowGameData(Action<GameDataResponseBody> callback)
    {
        // Unlike save and load, no connectivity check is made before the picker is shown.
        if (null == _playSaverImpl ||
            !authenticated)
        {
            GameDataResponseBody errBody = GameDataResponseBody.Body(GameDataResponseStatus.AuthenticationError, null);
            if (null != callback)
            {
                callback.Invoke(errBody);
            }
            return;
        }
        
        _playSaverImpl.ShowGameData(callback);
    }
    
    public void SaveGameData(string thatName, byte[] savedData, long playedTime, Action<GameDataResponseBody> callback)
    {
        // Connectivity is checked first, so an offline device reports TimeoutError even when it is
        // signed out; only then are the saver and sign-in checked. The callback runs wherever
        // netMgr delivers its result.
        Singleton<GameMgr>.Instance.netMgr.IsInternetConnection((bool success) =>
        {
            if (!success)
            {
                GameDataResponseBody timeoutBody = GameDataResponseBody.Body(GameDataResponseStatus.TimeoutError, null);
                if (null != callback)
                {
                    callback.Invoke(timeoutBody);
                }
            }
            else if (null == _playSaverImpl ||
                !authenticated)
            {
                GameDataResponseBody authErrorBody = GameDataResponseBody.Body(GameDataResponseStatus.AuthenticationError, null);
                if (null != callback)
                {
                    callback.Invoke(authErrorBody);
                }
            }
            else
            {
                this._playSaverImpl.SaveGameData(thatName, savedData, playedTime, callback);
            }
        });
    }

    public void LoadGameData(string thatName, Action<GameDataResponseBody> callback)
    {
        // Same order of checks as SaveGameData; on success resData holds the bytes the saver read
        // for the named file.
        Singleton<GameMgr>.Instance.netMgr.IsInternetConnection((bool success) =>
        {
            if (!success)
            {
                GameDataResponseBody timeoutBody = GameDataResponseBody.Body(GameDataResponseStatus.TimeoutError, null);
                if (null != callback)
                {
                    callback.Invoke(timeoutBody);
                }
            }
            else if (null == _playSaverImpl ||
                !authenticated)
            {
                GameDataResponseBody authErrorBody = GameDataResponseBody.Body(GameDataResponseStatus.AuthenticationError, null);
                if (null != callback)
                {
                    callback.Invoke(authErrorBody);
                }
            }
            else
            {
                this._playSaverImpl.LoadGameData(thatName, callback);
            }
        });
    }
    
    public void SyncToCloud()
    {
        // Only one sync may run at a time; a second call is answered through onSyncResult with
        // AlreadySynchronization and changes no flags.
        if (SyncTaskStatus.eSyncNone != _syncTaskStatus)
        {
            GameDataResponseBody errBody = GameDataResponseBody.Body(GameDataResponseStatus.AlreadySynchronization, null);
            OnSyncResult(errBody);
            return;
        }

        // First step: read the cloud session file. Its result is rebound onto the task queue, so
        // CheckCloudSession runs on the queue runner a frame or more later.
        this.IncludeSyncTaskStatus(SyncTaskStatus.eSyncSessionCheck);
        this.ToTaskQueue<string, Action<GameDataResponseBody>>(
            this.LoadGameData,
            "session.eci",
            this.BindActionToTask<GameDataResponseBody>((GameDataResponseBody resBody) =>
            {
                this.CheckCloudSession(resBody);
            })
        );
    }

    private void OnSyncResult(GameDataResponseBody resBody)
    {
        if (null != onSyncResult)
        {
            onSyncResult(resBody);
        }
    }

    private void CheckCloudSession(GameDataResponseBody resBody)
    {
        // Picks the sync direction from the cloud session file. No data: write a new session and
        // restart. A matching sessionID: queue SaveLocalToCloud with a no-op callback, since that
        // method raises onSyncResult itself. A missing, unreadable or different ID: download the
        // cloud save and report it as ConflictSession.
        this.RemoveSyncTaskStatus(SyncTaskStatus.eSyncSessionCheck);

        // 오류 발생
        if (GameDataResponseStatus.SuccessLoadSave != resBody.status)
        {
            this.OnSyncResult(resBody);
            return;
        }

        // 최초 한번은 무조건 세션을 새로 생성한다.
        if (null == resBody.resData ||
            0 >= resBody.resData.Length)
        {
            // First sync on this account: a session holding the local sessionID is written, and
            // then SyncToCloud is queued again and reads back that matching session; the flag is
            // removed before the retry, so the eSyncNone check passes.
            this.IncludeSyncTaskStatus(SyncTaskStatus.eSyncNewSession);
            this.RunTaskQueueSaveNewSessionDataToCloud((GameDataResponseBody body2) =>
            {
                this.RemoveSyncTaskStatus(SyncTaskStatus.eSyncNewSession);
                if (GameDataResponseStatus.SuccessLoadSave != body2.status)
                {
                    this.OnSyncResult(body2);
                    return;
                }

                this.ToTaskQueue(SyncToCloud);
            });
            return;
        }
        
        SessionData toObject = null;
        try
        {
            // 세션 읽어들인다.
            string sessionDataJson = System.Text.Encoding.UTF8.GetString(resBody.resData);
            // The session file is plain UTF-8 JSON parsed into SessionData; only its sessionID is
            // compared below.
            toObject = fastJSON.JSON.ToObject<SessionData>(sessionDataJson);
        }
        catch (System.Exception)
        {
            // A session file that fails to decode or parse is logged with its byte length and then
            // handled like a foreign session.
            Singleton<GameMgr>.Instance.gaMgr.LogEvent("UserStats", "ExceptionSessionData", Singleton<GameMgr>.Instance.savedData.GetShortUserID(), resBody.resData.Length);
            toObject = null;
        }
        
        if (null == toObject ||
            Singleton<GameMgr>.Instance.savedData.sessionID != toObject.sessionID)
        {
            // 세션 무효화 - 양측 로드 후 동기화
            // 클라우드에서 읽어들인다.
            this.IncludeSyncTaskStatus(SyncTaskStatus.eSyncLoad);

            this.ToTaskQueue<string, Action<GameDataResponseBody>>(
                LoadGameData,
                "gundead_save.eci",
                this.BindActionToTask<GameDataResponseBody>((body3) =>
                {
                    this.RemoveSyncTaskStatus(SyncTaskStatus.eSyncLoad);

                    // A successful download is relabelled ConflictSession and carries the raw
                    // cloud bytes in resData; load errors pass through unchanged. Either way the
                    // sync ends here with the flags cleared.
                    if (body3.status == GameDataResponseStatus.SuccessLoadSave)
                    {
                        body3.SetStatus(GameDataResponseStatus.ConflictSession);
                    }

                    this.OnSyncResult(body3);
                })
            );
        }
        else
        {
            // 기존의 세션에 변화가 없음 - 로컬저장 파일을 불러와 클라우드에 보낸다.
            this.ToTaskQueue <Action<GameDataResponseBody>>(
                SaveLocalToCloud,
                this.BindActionToTask<GameDataResponseBody>(null)
            );
        }
    }

    /// <summary>
    /// Callable alone or as a sync step. It raises onSyncResult and also calls the callback, so a
    /// caller listening on both hears each result twice.
    /// </summary>
    public void SaveLocalToCloud(Action<GameDataResponseBody> callback)
    {
        // 동기화 시그널 셋팅.
        this.IncludeSyncTaskStatus(SyncTaskStatus.eSyncSave);

        // 로컬의 정보를 갱신
        Singleton<GameMgr>.Instance.savedData.SavePlayedTime();

        // 오브젝트이 json 화
        Dictionary<string, object> localToDicts = Singleton<GameMgr>.Instance.savedData.LocalToDictionary();
        // The timestamp is captured once and goes into the uploaded JSON, and after a successful
        // upload into local data, so both sides record the same LastSyncTime; a failed upload
        // leaves the local value as it was.
        long lastSyncTime = GHelper.GetUnixTimestampWithUtc();
        localToDicts["LastSyncTime"] = lastSyncTime;

        string json = fastJSON.JSON.ToJSON(localToDicts);
        if (string.IsNullOrEmpty(json))
        {
            this.RemoveSyncTaskStatus(SyncTaskStatus.eSyncSave);
            GameDataResponseBody errRes = GameDataResponseBody.Body(GameDataResponseStatus.ToJsonError, null);
            this.OnSyncResult(errRes);
            if (null != callback)
            {
                callback(errRes);
            }
            return;
        }

        // Save data is AES-encrypted before upload, while the session file stays plain UTF-8 JSON;
        // SaveCloudToLocalWithNewSession reverses this with AES256.Decrypt.
        byte[] encrypted = AES256.EncryptStringToByte(json);

        // 클라우드로 폴백 덤벙!
        this.ToTaskQueue<string, byte[], long, Action<GameDataResponseBody>>(
            SaveGameData,
            "gundead_save.eci",
            encrypted,
            Singleton<GameMgr>.Instance.savedData.playedTime,
            this.BindActionToTask<GameDataResponseBody>((GameDataResponseBody resBody) =>
            {
                this.RemoveSyncTaskStatus(SyncTaskStatus.eSyncSave);

                // 클라우드에 저장했다면 마침내 로컬의 동기화 시간을 저장한다. 
                if (GameDataResponseStatus.SuccessLoadSave == resBody.status)
                {
                    Singleton<GameMgr>.Instance.savedData.SetLastSyncTime(lastSyncTime);
                }

                // The flag is cleared before reporting, so a listener can call SyncToCloud from
                // the event without being refused for this stage.
                this.OnSyncResult(resBody);

                if (null != callback)
                {
                    callback(resBody);
                }
            })
        );
    }
    
    /// <summary>
    /// Settles a conflict in favour of this device: the cloud session is overwritten with the local
    /// sessionID first, and then the local save is uploaded as a queued task. If the session write
    /// fails, the upload is skipped and that failure is reported.
    /// </summary>
    public void SaveLocalToCloudWithNewSession(Action<GameDataResponseBody> callback)
    {
        this.IncludeSyncTaskStatus(SyncTaskStatus.eSyncNewSession);
        this.RunTaskQueueSaveNewSessionDataToCloud((GameDataResponseBody resBody) =>
        {
            this.RemoveSyncTaskStatus(SyncTaskStatus.eSyncNewSession);

            // 오류 발생
            if (GameDataResponseStatus.SuccessLoadSave != resBody.status)
            {
                this.OnSyncResult(resBody);

                if (null != callback)
                {
                    callback(resBody);
                }

                return;
            }

            this.ToTaskQueue<Action<GameDataResponseBody>>(SaveLocalToCloud, callback);
        });
    }

    /// <summary>
    /// Settles a conflict in favour of the cloud: the session file is claimed for this device
    /// first, and then the cloud save is downloaded, decrypted and written over the local data and
    /// local file.
    /// </summary>
    public void SaveCloudToLocalWithNewSession(Action<GameDataResponseBody> callback)
    {
        this.IncludeSyncTaskStatus(SyncTaskStatus.eSyncNewSession);
        this.RunTaskQueueSaveNewSessionDataToCloud((GameDataResponseBody resSessionBody) =>
        {
            this.RemoveSyncTaskStatus(SyncTaskStatus.eSyncNewSession);

            // 오류 발생
            if (GameDataResponseStatus.SuccessLoadSave != resSessionBody.status)
            {
                this.OnSyncResult(resSessionBody);

                if (null != callback)
                {
                    callback(resSessionBody);
                }

                return;
            }

            this.IncludeSyncTaskStatus(SyncTaskStatus.eSyncLoad);

            this.ToTaskQueue<string, Action<GameDataResponseBody>>(
                LoadGameData,
                "gundead_save.eci",
                this.BindActionToTask<GameDataResponseBody>((resLoadBody) =>
                {
                    this.RemoveSyncTaskStatus(SyncTaskStatus.eSyncLoad);

                    if (GameDataResponseStatus.SuccessLoadSave != resLoadBody.status)
                    {
                        this.OnSyncResult(resLoadBody);

                        if (null != callback)
                        {
                            callback(resLoadBody);
                        }
                        return;
                    }

                    // Empty cloud data is reported as success and leaves local data untouched.
                    if (null != resLoadBody.resData &&
                        0 < resLoadBody.resData.Length)
                    {
                        string toConvertJsonStr = string.Empty;
                        try
                        {
                            byte[] decrypted = AES256.Decrypt(resLoadBody.resData);

                            // 플레이 데이터 읽어들인다.
                            toConvertJsonStr = System.Text.Encoding.UTF8.GetString(decrypted);
                        }
                        catch (System.Exception)
                        {
                            Singleton<GameMgr>.Instance.gaMgr.LogEvent("UserStats", "ExceptionPlayData", Singleton<GameMgr>.Instance.savedData.GetShortUserID(), resLoadBody.resData.Length);
                            // A decrypt or decode failure leaves toConvertJsonStr empty, so local
                            // data stays unchanged and InternalError is reported.
                            resLoadBody.SetStatus(GameDataResponseStatus.InternalError);
                        }

                        if (!string.IsNullOrEmpty(toConvertJsonStr))
                        {
                            // 세이브 데이터 갱신
                            Singleton<GameMgr>.Instance.savedData.FromJson(toConvertJsonStr);
                            Singleton<GameMgr>.Instance.savedData.SaveToLocal();
                        }
                    }

                    this.OnSyncResult(resLoadBody);

                    if (null != callback)
                    {
                        callback(resLoadBody);
                    }
                })
            );
        });
    }
    
    /// <summary>
    /// Claims the cloud session for this device by writing a SessionData with the local sessionID
    /// and the current UTC timestamp as plain JSON. The same timestamp fills the played-time
    /// argument, and the callback is bound so it runs from the queue.
    /// </summary>
    public void RunTaskQueueSaveNewSessionDataToCloud(Action<GameDataResponseBody> callback)
    {
        SessionData newSessionData = new SessionData();
        newSessionData.sessionID = Singleton<GameMgr>.Instance.savedData.sessionID;
        newSessionData.createdTime = GHelper.GetUnixTimestampWithUtc();

        string sessionJsonData = fastJSON.JSON.ToJSON(newSessionData);
        byte[] encodedSession = System.Text.Encoding.UTF8.GetBytes(sessionJsonData);

        this.ToTaskQueue<string, byte[], long, Action<GameDataResponseBody>>(
            SaveGameData,
            "session.eci",
            encodedSession,
            GHelper.GetUnixTimestampWithUtc(),
            this.BindActionToTask<GameDataResponseBody>(callback)
        );
    }
    //================================================================//

    // Task Queue
    //================================================================//
    List<Action> taskQueue = new List<Action>();
    /// <summary>
    /// taskQueue collects new work, and the runner moves each batch into executeQueue, so tasks
    /// queued while a batch runs wait for the next batch instead of changing the list being walked.
    /// </summary>
    List<Action> executeQueue = new List<Action>();

    /// <summary>
    /// Each overload captures the delegate and its arguments in a closure; a null delegate is
    /// dropped without queuing anything.
    /// </summary>
    void ToTaskQueue(Action toConvert)
    {
        if (null == toConvert) return;

        taskQueue.Add(() => 
        {
            toConvert();
        });
    }

    void ToTaskQueue<T0>(Action<T0> toConvert, T0 arg0)
    {
        if (null == toConvert) return;

        taskQueue.Add(() =>
        {
            toConvert(arg0);
        });
    }

    void ToTaskQueue<T0, T1>( Action<T0, T1> toConvert, T0 arg0, T1 arg1)
    {
        if (null == toConvert) return;

        taskQueue.Add(() =>
        {
            toConvert(arg0, arg1);
        });
    }

    void ToTaskQueue<T0, T1, T2>(Action<T0, T1, T2> toConvert, T0 arg0, T1 arg1, T2 arg2)
    {
        if (null == toConvert) return;

        taskQueue.Add(() =>
        {
            toConvert(arg0, arg1, arg2);
        });
    }

    void ToTaskQueue<T0, T1, T2, T3>(Action<T0, T1, T2, T3> toConvert, T0 arg0, T1 arg1, T2 arg2, T3 arg3)
    {
        if (null == toConvert) return;

        taskQueue.Add(() =>
        {
            toConvert(arg0, arg1, arg2, arg3);
        });
    }

    // BindActionToTask
    Action<T> BindActionToTask<T>(Action<T> toConvert)
    {
        // Returns a callback that, when invoked, queues the real handler with the value it
        // received instead of running it, which moves the handler onto the queue runner. A null
        // handler yields a no-op that discards the result.
        if (null == toConvert)
        {
            return a => { };
        }

        return new Action<T>((arg0) =>
        {
            taskQueue.Add(() =>
            {
                toConvert(arg0);
            });
        });
    }

    IEnumerator CoroutineTaskQueue()
    {
        while (true)
        {
            // task queue 는 다음 프레임에 등록해서 실행한다.
            if (0 >= taskQueue.Count)
            {
                yield return null;
                continue;
            }

            executeQueue.AddRange(taskQueue);
            taskQueue.Clear();

            for (int i = 0; i < executeQueue.Count; ++i)
            {
                // One frame passes before each task, so a batch of three tasks takes at least
                // three frames, plus one more after the batch.
                yield return null;

                // Exec
                executeQueue[i]();
            }

            executeQueue.Clear();

            yield return null;
        }
    }
    //================================================================//

    // static Methods
    //================================================================//
    public static Texture2D MakeScreenShot()
    {
        // The read area keeps the texture's 1024:700 aspect using integer math, e.g. a 1920-wide
        // screen reads 1920 by 1312 (1920*700/1024 = 1312.5, truncated).
        Texture2D tex = new Texture2D(1024, 700);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.width * 700 / 1024), 0, 0);

        return tex;
    }
    //================================================================//
}
