/// <summary>
/// Pointer overlay of the GCluster build; it has nothing of its own beyond GUI_Base.
/// </summary>
public class GUI_Cursor : GUI_Base
{
}
