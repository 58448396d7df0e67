using System.Collections;

public static class CameraShaker
{
	public static bool isShaking;

	public static IEnumerator ShakeDecreasing(float duration, float magnitude, float frequency, float x = 0f)
	{
		throw new System.NotImplementedException();
	}
}
