using System;

public class UserSettingsManager
{
	private readonly CloudClient cloudClient;

	public UserSettingsManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	public event Action<UserSettingsManager> SettingsSynced;

	public int CoinsLeftToShow { get; set; }
	public int LatestUnlockedLevel { get { throw new NotImplementedException(); } }
	public bool DisableBackgroundMusic { get { throw new NotImplementedException(); } }
	public int Lives { get { throw new NotImplementedException(); } }
	public int Coins { get { throw new NotImplementedException(); } }
	public JukeboxDatabase.PersistableState JukeboxDatabaseState { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

	public void ClearHasLoadedSettingsThisSession()
	{
		throw new NotImplementedException();
	}

	public void SyncUserSettings()
	{
		throw new NotImplementedException();
	}
}
