/*
 * Data holders for cheat rows and detail presets, plus the panel component whose methods
 * UICheatItem calls by cheat key.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheatItem
{
    public string cheatKey;         // 치트 키
    public string cheatArgs;        // 치트 연산 인자들
    public string cheatContent;     // 치트 설명
}

public class CheatDetailValue
{
    public int itemID;
    public int itemLv;
}

public class CheatDetailItem
{
    public int detailID;
    public int charLv;
    public int stageID;
    public List<CheatDetailValue> items;
}

public class UICheatPanel : MonoBehaviour
{


}
