using System.Collections.Generic;

// A TutorialStep defines a step in the tutorial which will
// be shown the first time a level is played.  The tutorial
// displays messages and waits for user input during each step
// and can highlight certain cells to help the player learn.

[System.Serializable]
public class TutorialStep
{
	public TutorialStepDismissType dismissType;

	/// <summary>
	/// Cells list positions use the same 0 to 80 indexing as Level.cells.
	/// </summary>
	public List<int> activeCells = new List<int>();

	/// <summary>
	/// If this is not -1, it will position and activate the tutorial
	/// fingers to point up at the cell it's on.
	/// </summary>
	public int fingerStartIndex = -1;

	/// <summary>
	/// If this is not -1, it will spawn an power bee at the specified cell.
	/// </summary>
	public int spawnBeeAtIndex = -1;

	public string message = "<Tutorial Message>";

	public TutorialStep()
	{
	}
}
