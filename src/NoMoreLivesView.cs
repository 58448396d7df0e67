/// <summary>
/// Tells the player that there are no lives left to play a level; closes on its button.
/// </summary>
public class NoMoreLivesView : UIView
{
	private void OkClicked(UIEvent e)
	{
		Close(0);
	}
}
