/// <summary>
/// Empty type; it declares no fields, properties or methods.
/// </summary>
public class FacebookOpenGraphManager
{
}
