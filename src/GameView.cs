using UnityEngine;

public class GameView : UIView
{
	public BoardBuildupInfo boardBuildupInfo;
	public Transform busyBeeFlyoutPivotPortrait;
	public Transform busyBeeFlyoutPivotLandscape;
	public GameObject ActiveScoreBarAnimationPivot;
	public CollectInfo honeyCellCollectInfo;
}
