/// <summary>
/// Holds a user's id and name, filled from API JSON.
/// </summary>
public class FacebookUser
{
	public string Id { get; set; }
	public string Name { get; set; }
}
