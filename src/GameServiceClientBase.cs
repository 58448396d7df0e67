using System;

public abstract class GameServiceClientBase
{
	public static GameServiceClientBase Create(bool useCloudSave, bool autoSignIn)
	{
		throw new NotImplementedException();
	}
}
