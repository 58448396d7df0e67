/// <summary>
/// One serializable tutorial step: the text MapTutorialMessage shows.
/// </summary>
[System.Serializable]
public class MapTutorialStep
{
	public string message;
}
