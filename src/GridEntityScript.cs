using UnityEngine;
using System;

/// <summary>
/// Holds an entity's logical grid cell and places it in the grid's local space. Reset must be
/// called before SetGridCell, Dropping or Release can use the grid and pool.
/// </summary>
public class GridEntityScript : MonoBehaviour {
	#region Data
	
	#endregion

	///Enum for types of grid object
	public enum EType {
		Ball,
		Token,
		NormalTile,
		SpinnerTile,
		PyramidTile,
		CylinderTile,
		MagnetTile,
		FanTile,
	}
	public EType type;
	public bool enableDropping = true;
	public Vector3 gridCellPositionOffset;		//Movement locally

	#region Properties

	///Position on the battle field
	public IntVector2 gridCell { get; private set; }

	#endregion

	#region Public
	#endregion
	
	#region Private

	//Reference to manager objects
	private ObjectPoolScript pool;
	private GridScript grid;

	#endregion

	///Setup
	private void Start () {}

	///Per-frame updating
	private void Update () {}

	///Returns object to pool
	public void Release() {
		pool.ReleaseObject(gameObject);
	}

	///Logically puts object into a place on the grid
	public void SetGridCell(IntVector2 cellPos) {
		gridCell = cellPos;
		transform.localPosition = grid.GetCellPosition(gridCell) + gridCellPositionOffset;
	}

	///Animates tile moving down the grid
	public void Dropping(float t) {
		if (enableDropping) {
			IntVector2 finalCell = gridCell;
			// Moves toward one row lower, since lower y is closer to the bottom wall.
			finalCell.y--;
			transform.localPosition = Vector3.Lerp(grid.GetCellPosition(gridCell), grid.GetCellPosition(finalCell), t) + gridCellPositionOffset;
			if (t >= 1) {
				// The logical cell changes only when t reaches 1; until then gridCell still holds
				// the row it started from.
				SetGridCell(finalCell);
			}
		}
	}
	
	#region Factory Stuff

	///Call once after pool constructing entity
	public void Reset(GridScript fromGrid, ObjectPoolScript fromPool) {
		grid = fromGrid;
		pool = fromPool;
	}

	#endregion
}
