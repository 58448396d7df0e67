// Stand-in for Spine's SkeletonAnimation: records the current animation instead of drawing.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public string initialSkinName;

	public string AnimationName { get; set; }

	public void Reset()
	{
		AnimationName = null;
	}
}
