/*
 * Unit checks on level data that need no booted game: how a cell's colour follows its type,
 * counting pieces by type, which start booster unlocks at a level, and merging saved level
 * progress.
 */
using System.Collections.Generic;
using Xunit;

public class LevelDataTests
{
	[Fact]
	public void CellInfoKeepsAColourForColourlessTypesExceptSlug()
	{
		var cell = new Level.CellInfo();
		cell.PieceType = PieceType.Rock;
		Assert.Equal(PieceType.Rock, cell.PieceType);
		// A Rock keeps the default Red colour; only Slug, among the types shown here, resets it to
		// Unknown.
		Assert.Equal(PieceColor.Red, cell.PieceColor);

		var slug = new Level.CellInfo();
		slug.PieceType = PieceType.Slug;
		Assert.Equal(PieceColor.Unknown, slug.PieceColor);

		var powerBee = new Level.CellInfo();
		powerBee.PieceColor = PieceColor.Blue;
		powerBee.PieceType = PieceType.PowerBee;
		Assert.Equal(PieceColor.Blue, powerBee.PieceColor);
		Assert.Equal(PieceType.PowerBee, powerBee.PieceType);
	}

	[Fact]
	public void PieceCountSkipsDisabledCells()
	{
		var level = new Level();
		for (int i = 0; i < 3; i++)
			level.cells.Add(new Level.CellInfo { PieceType = PieceType.Rock });
		level.cells[1].cellType = CellType.Disabled;
		level.cells.Add(new Level.CellInfo());
		// Three rocks minus the disabled one give 2. A default cell counts as Normal.
		Assert.Equal(2, level.GetNumberOfPieceType(PieceType.Rock));
		Assert.Equal(1, level.GetNumberOfPieceType(PieceType.Normal));
	}

	[Fact]
	public void BoosterUnlockingAtFindsTheBoosterOrNone()
	{
		var db = new LevelDatabase { boosterUnlocksAtLevel = new List<int> { 0, 5, 9 } };
		// The list index picks the booster: 5 is at index 1 (PowerBee) and 9 at index 2
		// (PainterBee), while 0 at index 0 gives None.
		Assert.Equal(StartBoosterType.PowerBee, db.GetBoosterUnlockingAt(5));
		Assert.Equal(StartBoosterType.PainterBee, db.GetBoosterUnlockingAt(9));
		Assert.Equal(StartBoosterType.None, db.GetBoosterUnlockingAt(0));
	}

	static LevelDatabase.PersistableState State(params (string id, int points, int stars)[] levels)
	{
		var s = new LevelDatabase.PersistableState();
		foreach (var l in levels)
			s.Levels[l.id] = new LevelDatabase.PersistedLevelData { points = l.points, numStars = l.stars };
		return s;
	}

	[Fact]
	public void MergeKeepsHigherPointsAndStarsAndAddsNewLevels()
	{
		var mine = State(("1", 500, 3), ("2", 100, 1));
		var cloud = State(("1", 900, 2), ("3", 50, 1));
		Assert.False(mine.DataEqual(cloud));

		// Points and stars are each kept at their maximum, so level 1 becomes 900 points with 3
		// stars. Level 2 stays as it was and level 3 is added.
		mine.MergeOtherIntoThis(cloud);
		Assert.Equal(900, mine.Levels["1"].points);
		Assert.Equal(3, mine.Levels["1"].numStars);
		Assert.Equal(100, mine.Levels["2"].points);
		Assert.Equal(50, mine.Levels["3"].points);
		Assert.True(mine.DataEqual(State(("1", 900, 3), ("2", 100, 1), ("3", 50, 1))));
		// DataEqual compares stars too, so level 2 with 2 stars makes the states differ.
		Assert.False(mine.DataEqual(State(("1", 900, 3), ("2", 100, 2), ("3", 50, 1))));
	}
}
