/*
 * Serializable screen width and height pair, with an empty constructor and one that sets both
 * values.
 */
using UnityEngine;


[System.Serializable]
public class SavedResolution
{
    public int width;
    public int height;

    public SavedResolution()
    {
    }

    public SavedResolution(int thatWidth, int thatHeight)
    {
        this.width = thatWidth;
        this.height = thatHeight;
    }
}
