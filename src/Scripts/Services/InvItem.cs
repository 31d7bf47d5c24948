/*
 * Serializable inventory entry: the short public fields are what XML serialization writes, while
 * the XmlIgnore properties give read-only access through IReadOnlyInvItem.
 */
using System.Xml.Serialization;

[System.Serializable]
public class InvItem : IReadOnlyInvItem
{
    [XmlIgnore] public string serialKey { get { return sk; } }
    [XmlIgnore] public int itemID { get { return id; } }
    [XmlIgnore] public int level { get { return lv; } }
    [XmlIgnore] public int number { get { return num; } }
    [XmlIgnore] public long expiration { get { return euts; } }

    public string   sk;
    public int      id;
    public int      num;
    public int      lv;
    public long     euts;
}
