/// <summary>
/// Ad popup: parameters[0] picks the Play now or Install now label; accept closes with 1, dismiss
/// with 0.
/// </summary>
public class DiscoDucksAdView : UIView
{
	public UILabel acceptLabel;

	protected override void ViewLoad(object[] parameters)
	{
		acceptLabel.text = L.Get((bool)parameters[0] ? "Play now" : "Install now");
	}

	private void AcceptClicked(UIEvent e)
	{
		Close(1);
	}

	private void DismissClicked(UIEvent e)
	{
		Close(0);
	}
}
