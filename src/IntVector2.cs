using System;

/// <summary>
/// A cell on the grid: x is the column, y the row (row 0 is next to the bottom wall).
/// </summary>
[Serializable]
public struct IntVector2 {
	public int x;
	public int y;

	public IntVector2(int x, int y) {
		this.x = x;
		this.y = y;
	}
}
