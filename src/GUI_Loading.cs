/// <summary>
/// Loading screen shown between scenes.
/// </summary>
public class GUI_Loading : GUI_Base
{
    public UILabel lblLoading;

    void Start()
    {
        StartLoading();
    }

    public void StartLoading()
    {
        lblLoading.text = Language.Get("LOADING");
    }
}
