/// <summary>
/// How-to-play popup; its picture pans with a ScrollMap, and endToDo runs once the player closes it.
/// </summary>
public class TeachingInfoView : View<TeachingInfoView>
{
    public System.Action endToDo;

    public void Close()
    {
        ViewRoot.Main.RemoveCurrentView();
        if (endToDo != null)
        {
            endToDo();
        }
    }

    public override void OnCurrentViewESC()
    {
        Close();
    }
}
