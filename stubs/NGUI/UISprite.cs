// Stand-in for NGUI's UISprite: holds the name of the sprite it shows.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField]
    string _spriteName = "";

    public string spriteName
    {
        get { return _spriteName; }
        set { _spriteName = value; }
    }
}
