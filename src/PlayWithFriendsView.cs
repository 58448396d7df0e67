using System.Collections;

/// <summary>Asks the player to log in with Facebook; connecting logs in, registers the cloud user and closes with 1, closing gives 0.</summary>
public class PlayWithFriendsView : UIView
{
	private void ConnectClicked(UIEvent e)
	{
		FiberCtrl.Pool.Run(ConnectCr(), true);
	}

	private void CloseClicked(UIEvent e)
	{
		Close(0);
	}

	private IEnumerator ConnectCr()
	{
		Director.FacebookClient.Login();
		yield return Director.FacebookClient.Update();
		yield return Director.CloudClient.UpdateRegistrationCr();
		Close(1);
	}
}
