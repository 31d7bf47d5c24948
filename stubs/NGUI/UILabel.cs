// Stand-in for NGUI's UILabel: holds its text.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField]
    string _text = "";

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }
}
