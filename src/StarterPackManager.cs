/// <summary>
/// Declares no members and therefore does nothing by itself.
/// </summary>
public class StarterPackManager
{
}
