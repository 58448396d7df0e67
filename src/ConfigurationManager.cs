using System;
using System.Collections;

public class ConfigurationManager
{
	private readonly CloudClient cloudClient;

	public ConfigurationManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	public Config Config { get; private set; } = new Config();

	public IEnumerator LoadConfigurationCr()
	{
		throw new NotImplementedException();
	}
}
