using System;

public class CurrencySystemManager
{
	public bool UseCurrencySystem { get { throw new NotImplementedException(); } }
}
