/// <summary>
/// Declares no members; it carries no state or behaviour.
/// </summary>
public class ShopManager
{
}
