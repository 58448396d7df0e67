/// <summary>
/// Plain settings holder: a popup interval, an on switch and a required level nr.
/// </summary>
public class DiscoDucksConfig
{
	public float PopupInterval { get; set; }
	public bool Enabled { get; set; }
	public int LevelNrRequiredForDDAd { get; set; }
}
