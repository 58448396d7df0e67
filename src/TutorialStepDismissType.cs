/// <summary>
/// Ways a tutorial step can be dismissed; here only by dragging a chain.
/// </summary>
public enum TutorialStepDismissType
{
	DrageChain
}
