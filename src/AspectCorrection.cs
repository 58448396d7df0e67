/// <summary>
/// Aspect correction modes; Fit is the only value.
/// </summary>
public enum AspectCorrection
{
	Fit
}
