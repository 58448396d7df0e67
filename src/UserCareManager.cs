/// <summary>
/// An empty class; it declares no members at all.
/// </summary>
public class UserCareManager
{
}
