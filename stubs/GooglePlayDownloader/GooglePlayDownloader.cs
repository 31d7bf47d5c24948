// Stand-in for the GooglePlayDownloader OBB plugin: not running on Android, so no expansion file paths.
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return false;
    }

    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static string GetMainObbPathByObbVersion(int obbVersion)
    {
        return null;
    }

    public static void FetchOBB()
    {
        Debug.Log("GooglePlayDownloader: not on Android, nothing to fetch");
    }
}
