/// <summary>
/// Explains presents the first time one is collected (parameters[0] the title); closes on its button.
/// </summary>
public class GotPresentsView : UIView
{
	public UILabel title;

	protected override void ViewLoad(object[] parameters)
	{
		title.text = (string)parameters[0];
	}

	private void OkClicked(UIEvent e)
	{
		Close(0);
	}
}
