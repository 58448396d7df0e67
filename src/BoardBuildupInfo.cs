/// <summary>
/// Serializable slow and normal animation timings for pieces and honey.
/// </summary>
[System.Serializable]
public class BoardBuildupInfo
{
	public float pieceAnimationSlow;
	public float pieceAnimationNormal;
	public float honeyAnimationSlow;
	public float honeyAnimationNormal;
}
