using System;
using System.Collections.Generic;
using UnityEngine;

public class Hex : MonoBehaviour
{
	public HexCellMesh cellMesh;
	public UISprite slimeSprite;
	public UISprite trappedSprite;
	public GameObject conveyerPivot;

	public bool dontSpawnDrops;
	public bool dontSpawnBombs;
	public bool dontSpawn;
	public Direction direction;
	public Piece piece;
	public HitState hitState = new HitState();
	public List<Direction> markedDirections = new List<Direction>();

	public bool Masked { get; set; }
	public int Slimed { get; set; }
	public bool Trapped { get; set; }
	public bool Disabled { get; set; }
	public bool NoJarCollect { get; set; }

	public bool Highlighted
	{
		set { throw new NotImplementedException(); }
	}

	public bool ShowArrow
	{
		set { throw new NotImplementedException(); }
	}

	public bool Selected
	{
		set { throw new NotImplementedException(); }
	}

	public bool ShowBusyBeeForming
	{
		set { throw new NotImplementedException(); }
	}

	public bool IsConveyerBelt
	{
		get { throw new NotImplementedException(); }
	}

	public void SetNeighboor(Direction dir, Hex neighbour)
	{
		throw new NotImplementedException();
	}

	public Hex GetNeighboor(Direction dir)
	{
		throw new NotImplementedException();
	}

	public Hex GetActiveNeighboor(Direction dir)
	{
		throw new NotImplementedException();
	}

	public List<Hex> GetNeighboors()
	{
		throw new NotImplementedException();
	}

	public List<Hex> GetActiveNeighboors()
	{
		throw new NotImplementedException();
	}

	public List<Hex> GetRowOfNeighboors(Direction dir)
	{
		throw new NotImplementedException();
	}

	public Direction GetDirectionFromNeighboor(Hex neighbour)
	{
		throw new NotImplementedException();
	}

	public void UpdateCellMesh()
	{
		throw new NotImplementedException();
	}

	public void ShowSlime()
	{
		throw new NotImplementedException();
	}

	public void PreviewHitState()
	{
		throw new NotImplementedException();
	}

	public void ResetHitState()
	{
		throw new NotImplementedException();
	}

	public void CalculateHitState(HitInfo info)
	{
		throw new NotImplementedException();
	}
}
