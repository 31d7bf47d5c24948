/*
 * Serializable popup row of text keys for title, content and three buttons, each defaulting to
 * empty.
 */
using System;

[Serializable]
public class PopupTableData
{
    public string popupID = string.Empty;
    public string titleKey = string.Empty;
    public string contentKey = string.Empty;
    public string btnOKKey = string.Empty;
    public string btnCloseKey = string.Empty;
    public string btnConfirmKey = string.Empty;
}
