public class CurrencySystemManager
{
	public bool UseCurrencySystem { get; private set; } = true;
}
