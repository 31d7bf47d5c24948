/// <summary>
/// Serializable set of widget references plus a mission ID for one mission row.
/// </summary>
[System.Serializable]
public class UIMissionField
{
    public int              missionID;
    public UISprite         spriteStar;
    public UILabel          labelMissionName;
    public UISprite         spriteHardCurrency;
    public UISprite         spriteSoftCurrency;
    public UILabel          labelQty;
}
