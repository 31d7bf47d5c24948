// Stand-in for NGUI's UISprite: holds the name of the sprite it shows.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    public string spriteName = "";

}
