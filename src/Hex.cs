using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cell of the board: its piece, honey (Slimed) and goo trap, its neighbours, and the hit it takes
/// while a turn is resolved.
/// </summary>
public class Hex : MonoBehaviour
{
	const int POINTS_PER_HIT = 20;

	public HexCellMesh cellMesh;
	public UISprite slimeSprite;
	public UISprite trappedSprite;
	public GameObject conveyerPivot;
	public GameObject selection;
	public GameObject highlight;
	public GameObject arrow;
	public GameObject busyBeeForming;
	public GameObject hitPreview;

	public bool dontSpawnDrops;
	public bool dontSpawnBombs;
	public bool dontSpawn;
	public Direction direction;
	public Piece piece;
	public HitState hitState = new HitState();
	public List<Direction> markedDirections = new List<Direction>();

	private Hex[] neighbours = new Hex[6];
	private int slimed;
	private bool trapped;
	private bool disabled;

	public bool Masked { get; set; }
	public bool NoJarCollect { get; set; }

	/// <summary>
	/// Honey levels left on the cell; the sprite goes when the last one does.
	/// </summary>
	public int Slimed
	{
		get { return slimed; }
		set
		{
			slimed = value;
			slimeSprite.SpriteName = "Honey" + value;
			if (value <= 0)
			{
				slimeSprite.gameObject.SetActive(false);
			}
		}
	}

	public bool Trapped
	{
		get { return trapped; }
		set
		{
			trapped = value;
			trappedSprite.gameObject.SetActive(value);
		}
	}

	public bool Disabled
	{
		get { return disabled; }
		set
		{
			disabled = value;
			gameObject.SetActive(!value);
		}
	}

	public bool Highlighted
	{
		set { highlight.SetActive(value); }
	}

	public bool ShowArrow
	{
		set { arrow.SetActive(value); }
	}

	public bool Selected
	{
		set { selection.SetActive(value); }
	}

	public bool ShowBusyBeeForming
	{
		set { busyBeeForming.SetActive(value); }
	}

	public bool IsConveyerBelt
	{
		get { return conveyerPivot.activeSelf; }
	}

	public void SetNeighboor(Direction dir, Hex neighbour)
	{
		neighbours[(int)dir] = neighbour;
	}

	public Hex GetNeighboor(Direction dir)
	{
		return neighbours[(int)dir];
	}

	public Hex GetActiveNeighboor(Direction dir)
	{
		Hex n = neighbours[(int)dir];
		return n != null && !n.Disabled ? n : null;
	}

	public List<Hex> GetNeighboors()
	{
		return new List<Hex>(Array.FindAll(neighbours, n => n != null));
	}

	public List<Hex> GetActiveNeighboors()
	{
		return new List<Hex>(Array.FindAll(neighbours, n => n != null && !n.Disabled));
	}

	/// <summary>
	/// Every cell from the next one in this direction to the edge of the grid.
	/// </summary>
	public List<Hex> GetRowOfNeighboors(Direction dir)
	{
		var row = new List<Hex>();
		for (Hex n = GetNeighboor(dir); n != null; n = n.GetNeighboor(dir))
		{
			row.Add(n);
		}
		return row;
	}

	public Direction GetDirectionFromNeighboor(Hex neighbour)
	{
		return (Direction)Array.IndexOf(neighbours, neighbour);
	}

	/// <summary>
	/// The cell draws a border on each side that has no enabled neighbour.
	/// </summary>
	public void UpdateCellMesh()
	{
		for (int d = 0; d < 6; d++)
		{
			cellMesh.borders[d] = GetActiveNeighboor((Direction)d) == null;
		}
		cellMesh.MarkAsChanged();
	}

	public void ShowSlime()
	{
		slimeSprite.gameObject.SetActive(true);
	}

	public void PreviewHitState()
	{
		hitPreview.SetActive(hitState.shouldBeCleared || hitState.removeTrap);
	}

	public void ResetHitState()
	{
		hitState = new HitState();
		markedDirections.Clear();
	}

	/// <summary>
	/// Merges a hit into hitState. A drag chain or a cascade clears the piece (a trapped piece keeps
	/// its place and loses the trap instead) and takes one honey level; splash lands only on the
	/// pieces that take it (webs, rocks, frozen babees, lava pools). The first hit sets the timing
	/// unless a drag chain or cascade follows a splash. A power bee cleared here fires, and the
	/// chain's last cell fires every bee of the chain.
	/// </summary>
	public void CalculateHitState(HitInfo info)
	{
		if (Disabled)
		{
			return;
		}
		bool pieceHit = piece != null && piece.hitBy.Contains(info.cause);
		bool cellHit = info.cause != HitCause.SplashDamage;
		if (!pieceHit && !(cellHit && (Trapped || Slimed > 0)))
		{
			return;
		}
		if (!hitState.hasBeenHit || hitState.cause == HitCause.SplashDamage)
		{
			hitState.cause = info.cause;
			hitState.timing = info.timing;
		}
		bool wasCleared = hitState.shouldBeCleared;
		hitState.hasBeenHit = true;
		hitState.removeTrap |= cellHit && Trapped;
		hitState.removeSlime |= cellHit && Slimed > 0;
		hitState.shouldBeCleared |= pieceHit && !Trapped;
		hitState.points = Mathf.Max(hitState.points, info.cause == HitCause.DragChain ? POINTS_PER_HIT * (info.dragChainIndex + 1) : POINTS_PER_HIT);

		if (info.cascadingPieces != null)
		{
			foreach (PowerBee bee in info.cascadingPieces)
			{
				bee.Fire(this, info);
			}
		}
		else if (piece is PowerBee && hitState.shouldBeCleared && !wasCleared)
		{
			((PowerBee)piece).Fire(this, info);
		}
	}
}
