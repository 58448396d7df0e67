using System.Collections;
using System.Collections.Generic;

public partial class GameBoard
{
	const int POINTS_PER_JAR = 500;

	/// <summary>
	/// Jars resting on a pickup cell (no enabled cell below) are collected: counted as cleared and
	/// scored, leaving their cells free for the next drop pass.
	/// </summary>
	IEnumerator CollectFlowers()
	{
		var collected = new List<IEnumerator>();
		foreach (Hex cell in boardCells)
		{
			if (!cell.Disabled && !cell.Trapped && cell.piece != null && cell.piece.Type == PieceType.Jar && IsJarPickupTarget(cell))
			{
				Director.GameEvents.Emit(GameEventType.ClearedPiece, cell.piece);
				turnState.AddRemovedPiece(PieceType.Jar);
				collected.Add(RemoveAndDespawn(cell.piece, 0f, POINTS_PER_JAR, 0f));
				cell.piece = null;
			}
		}
		yield return FiberHelper.RunParallel(collected.ToArray());
	}
}
