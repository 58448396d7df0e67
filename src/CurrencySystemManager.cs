/// <summary>
/// Reports that the currency system is in use; the value is always true.
/// </summary>
public class CurrencySystemManager
{
	public bool UseCurrencySystem { get; } = true;
}
