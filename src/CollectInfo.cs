/// <summary>
/// How a collected objective flies to the score bar.
/// </summary>
[System.Serializable]
public class CollectInfo
{
	public float duration = 0.5f;
}
