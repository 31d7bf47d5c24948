/*
 * Formats a remaining time in seconds; zero or less gives an empty string.
 */
using UnityEngine;

public class UIBuffItem : MonoBehaviour
{
    public static string LeftTimeString(long seconds)
    {
        if (0 >= seconds)
        {
            return string.Empty;
        }

        // For example, 90061 gives "1d 01:01:01", and 3725 gives "01:02:05" because there are no
        // whole days.
        long days = seconds / 86400;
        long hours = seconds % 86400 / 3600;
        long minutes = seconds % 3600 / 60;
        long secs = seconds % 60;

        if (0 < days)
        {
            return GHelper.TryStringFormat("{0}d {1:00}:{2:00}:{3:00}", days, hours, minutes, secs);
        }
        return GHelper.TryStringFormat("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
    }
}
