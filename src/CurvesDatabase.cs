/*
 * Asset holding animation curves for view slide-out, button press and conveyor moves.
 */
using UnityEngine;

public class CurvesDatabase : ScriptableObject
{
	public AnimationCurve viewSlideOut;
	public AnimationCurve wobblyButtonPress;
	public AnimationCurve conveyerBeltMove;
}
