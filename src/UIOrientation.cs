/// <summary>
/// Screen orientations; the view manager reports Portrait only when the height exceeds the width.
/// </summary>
public enum UIOrientation
{
	Portrait,
	Landscape
}
