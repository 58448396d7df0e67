/// <summary>
/// Kinds of board cell: normal, disabled or conveyor.
/// </summary>
public enum CellType
{
	Normal,
	Disabled,
	Conveyor
}
