using System;

public class ChallengeConfig
{
	public int PeriodId { get; set; }

	public DateTime GetExpirationDateForVersion(int version)
	{
		throw new NotImplementedException();
	}
}
