/*
 * Serializable records: an achievement entry with ID, type and argument string, and a session ID
 * with its creation time.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using UnityEngine;

[Serializable]
public class AchieverItem
{
    public string achieverID;
    public GameEnums achieverType;
    public string args;
}



[Serializable]
public class SessionData
{
    public string sessionID;
    public long createdTime;
}
