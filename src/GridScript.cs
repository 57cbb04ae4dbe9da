/*
 * Sets up a grid of cells centred on this object's local origin, places and sizes the floor,
 * ceiling and four wall objects around it, and turns cell coordinates into local positions. Awake
 * must run before GetCellPosition is used, because both GetCellPosition and DrawGrid build on
 * cellZeroPosition, which Awake computes. Each frame DrawGrid traces the cell borders with debug
 * lines.
 */
using UnityEngine;

public class GridScript : MonoBehaviour {

	#region Data

	public Vector2 cellSize;
	public IntVector2 numCells;
	public float gridHeight = 1;
	public float touchLineOffset = 0.5f;
	public GameObject floor;
	public GameObject ceiling;
	public GameObject leftWall;
	public GameObject rightWall;
	public GameObject topWall;
	public GameObject bottomWall;
	public GameObject floorModel;

	#endregion

	#region Properties
	public Bounds gridOuterBounds {	get; private set; }
	#endregion

	#region Public
	#endregion
	
	#region Private
	private Vector2 cellZeroPosition;
	#endregion
	
	#region Helper

	/// Called once - Calculates grid cell alignment programatically
	private void Awake () {
		// Centre of cell (0,0), shifted so the whole grid is centred on the origin; for example,
		// with numCells.x = 7 and cellSize.x = 1 it gives x = -3, so cell centres run from -3 to
		// 3.
		cellZeroPosition = new Vector2(-(numCells.x-1) * cellSize.x * 0.5f, -(numCells.y-1) * cellSize.y * 0.5f);
		SetupCollisionWalls();
	}

	///Called once - Sets up gameplay
	private void Start () {}

	///Called every frame
	private void Update () {
		DrawGrid();
	}

	//Creating physical objects - placed out of sight at runtime
	private void SetupCollisionWalls() {
		//Floor
		floor.transform.localScale = new Vector3(cellSize.x * numCells.x + 2, 1, cellSize.y * numCells.y + 2 + touchLineOffset);
		// Floor and ceiling are lengthened by touchLineOffset and moved back by half of it, so
		// they also cover the strip below row 0.
		floor.transform.localPosition = new Vector3(0, -0.5f, -touchLineOffset * 0.5f);
		floorModel.transform.localScale = new Vector3(cellSize.x * numCells.x, 1, cellSize.y * numCells.y);


		//Ceiling
		ceiling.transform.localScale = new Vector3(cellSize.x * numCells.x + 2, 1, cellSize.y * numCells.y + 2 + touchLineOffset);
		ceiling.transform.localPosition = new Vector3(0, 0.5f + gridHeight, -touchLineOffset * 0.5f);

		//Walls
		leftWall.transform.localScale = new Vector3(1, gridHeight, cellSize.y * numCells.y + 2 + touchLineOffset);
		// Walls are one unit thick, so each one sits half a unit outside the grid edge.
		leftWall.transform.localPosition = new Vector3(-cellSize.x * numCells.x * 0.5f - 0.5f, gridHeight * 0.5f, -touchLineOffset * 0.5f);

		rightWall.transform.localScale = new Vector3(1, gridHeight, cellSize.y * numCells.y + 2 + touchLineOffset);
		rightWall.transform.localPosition = new Vector3(cellSize.x * numCells.x * 0.5f + 0.5f, gridHeight * 0.5f, -touchLineOffset * 0.5f);

		//Top end
		topWall.transform.localScale = new Vector3(cellSize.x * numCells.x, gridHeight, 1);
		topWall.transform.localPosition = new Vector3(0, gridHeight * 0.5f, cellSize.y * numCells.y * 0.5f + 0.5f);

		//Bottom end
		bottomWall.transform.localScale = new Vector3(cellSize.x * numCells.x, gridHeight, 1);
		// Moved back by touchLineOffset as well, leaving that gap between row 0 and the bottom
		// wall.
		bottomWall.transform.localPosition = new Vector3(0, gridHeight * 0.5f, -cellSize.y * numCells.y * 0.5f - 0.5f - touchLineOffset);

		// gridOuterBounds is the union of the six BoxCollider bounds, taken after they have been
		// scaled and placed above.
		Bounds bounds = new Bounds(floor.GetComponent<BoxCollider>().bounds.center, floor.GetComponent<BoxCollider>().bounds.size);
		bounds.Encapsulate(ceiling.GetComponent<BoxCollider>().bounds);
		bounds.Encapsulate(leftWall.GetComponent<BoxCollider>().bounds);
		bounds.Encapsulate(rightWall.GetComponent<BoxCollider>().bounds);
		bounds.Encapsulate(topWall.GetComponent<BoxCollider>().bounds);
		bounds.Encapsulate(bottomWall.GetComponent<BoxCollider>().bounds);
		gridOuterBounds = bounds;
	}

	/// Transforming from grid space to game space
	public Vector3 GetCellPosition(IntVector2 cell) {
		// Height is always 0, and cell.y maps to z; with numCells.y = 9 and cellSize.y = 1, cell
		// (0,0) sits at z = -4.
		return new Vector3(cellZeroPosition.x + cell.x * cellSize.x, 0, cellZeroPosition.y + cell.y * cellSize.y);
	}

	/// Visualization of grid space
	private void DrawGrid() {
		// Corner of cell (0,0), half a cell back from its centre on both axes.
		Vector3 start = new Vector3(cellZeroPosition.x - cellSize.x * 0.5f, 0, cellZeroPosition.y - cellSize.y * 0.5f);
		Vector3 end = start + new Vector3(cellSize.x * numCells.x, 0, 0);
		Vector3 offset = new Vector3(0, 0, cellSize.y);
		// numCells.y + 1 lines are drawn so that both outer edges are included.
		for (int i = 0; i < numCells.y + 1; i++) {
			Debug.DrawLine(start + offset * i, end + offset * i);
		}

		end = start + new Vector3(0, 0, cellSize.y * numCells.y);
		offset = new Vector3(cellSize.x, 0, 0);
		for (int i = 0; i < numCells.x + 1; i++) {
			Debug.DrawLine(start + offset * i, end + offset * i);
		}
	}
	#endregion
}
