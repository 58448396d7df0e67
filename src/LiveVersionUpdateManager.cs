/// <summary>
/// A class with no fields, methods or behaviour of its own.
/// </summary>
public class LiveVersionUpdateManager
{
}
