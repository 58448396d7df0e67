using System;

public class MapViewManager
{
	public void UpdateData()
	{
		throw new NotImplementedException();
	}
}
