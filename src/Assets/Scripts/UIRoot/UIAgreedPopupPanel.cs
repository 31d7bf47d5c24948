/// <summary>
/// Quit popup that first fills a title and a content label, then opens.
/// </summary>
public class UIAgreedPopupPanel : UIQuitPopupPanel
{
    public UILabel labelTitle;
    public UILabel labelContent;

    public void Open(string title, string content)
    {
        labelTitle.text = title;
        labelContent.text = content;
        Open();
    }
}
