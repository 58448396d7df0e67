// Stand-in for Spine's SkeletonAnimation: records the skin and the current animation instead of drawing.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public string initialSkinName;

	public string Skin { get; private set; }
	public string AnimationName { get; set; }

	public void Reset()
	{
		Skin = initialSkinName;
		AnimationName = null;
	}

	void Awake()
	{
		Reset();
	}
}
