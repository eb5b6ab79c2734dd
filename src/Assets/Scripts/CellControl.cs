/*
 * A tile of the wire puzzle, either playable or border. It keeps four side flags, shows one of two
 * child visuals for lit and unlit, and turns a quarter turn when clicked unless it is static. The
 * flags are held in the tile's unrotated frame, and HasDirection maps them through the current z
 * rotation to the side each arm now faces. Every flag change passes the array to the WireControl
 * on both visuals so they draw the same arms. A click hands control to the Generator, which
 * recomputes lighting for the board.
 */
using UnityEngine;

public class CellControl : MonoBehaviour {

	/// <summary>
	/// Indices into the flag array; Generator and WireControl use the same numbering.
	/// </summary>
	public const int NORTH = 0;
	public const int EAST = 1;
	public const int SOUTH = 2;
	public const int WEST = 3;
	
	/// <summary>
	/// Flags are in the tile's own frame. After a rotation the world-facing sides differ, so
	/// neighbours are compared through HasDirection.
	/// </summary>
	private bool[] directions = new bool[4];
	public bool IsStatic;
	public bool IsLit;
	
	public GameObject Unlit;
	public GameObject Lit;
	
	public int x;
	public int y;
	
	public Generator LevelGenerator;
	
	public bool North { get { return directions[NORTH]; } set { directions[NORTH]=value; } }
	public bool East { get { return directions[EAST]; } set { directions[EAST]=value; } }
	public bool South { get { return directions[SOUTH]; } set { directions[SOUTH]=value; } }
	public bool West { get { return directions[WEST]; } set { directions[WEST]=value; } }

	/// <summary>
	/// The array is kept by reference and handed on to both WireControls, so later SetDirection or
	/// ResetDirection calls change the one array all three hold.
	/// </summary>
	public void SetDirections(bool[] directions) {
		this.directions = directions;
		init();
	}
	
	public void SetDirection(int direction) {
		directions[direction] = true;
		init();
	}
	
	public void ResetDirection(int direction) {
		directions[direction] = false;
		init();
	}
	
	public bool GetDirection(int direction) {
		return directions[direction];
	}
	
	public bool[] GetDirections() {
		return directions;
	}
	
	public void SetLit() {
		Lit.gameObject.SetActive(true);
		Unlit.gameObject.SetActive(false);
		IsLit = true;
	}
	
	public void SetUnlit() {
		Lit.gameObject.SetActive(false);
		Unlit.gameObject.SetActive(true);
		IsLit = false;
	}
	
	/// <summary>
	/// Turns -90 degrees about z; four calls bring the tile back to its starting angle.
	/// </summary>
	public void Rotate() {
		if(!IsStatic) {
			transform.Rotate(0,0,-90);
		}
	}
	
	void init() {
		Unlit.GetComponent<WireControl>().SetDirections(directions);
		Lit.GetComponent<WireControl>().SetDirections(directions);
	}
	
	void OnMouseDown() {
		if(IsStatic) {
			return;
		}
		Rotate();
		LevelGenerator.cellRotated(this.gameObject);
	}
	
	public bool HasDirection(int direction) {
		// eulerAngles.z is rounded to remove float drift before the exact matches below. Example:
		// after one Rotate, z reads 270, so the stored WEST arm answers NORTH, stored NORTH
		// answers EAST and stored EAST answers SOUTH.
		float angle = Mathf.Round(transform.rotation.eulerAngles.z) % 360;
		if(direction == NORTH && (
			(angle == 0 && directions[NORTH])
			|| (angle == 90 && directions[EAST])
			|| (angle == -270 && directions[EAST])
			|| (Mathf.Abs(angle) == 180 && directions[SOUTH])
			|| (Mathf.Abs(angle) == -180 && directions[SOUTH])
			|| (angle == -90 && directions[WEST])
			|| (angle == 270 && directions[WEST])
		)) {
			return true;
		}
		if(direction == EAST && (
			(angle == 0 && directions[EAST])
			|| (angle == 90 && directions[SOUTH])
			|| (angle == -270 && directions[SOUTH])
			|| (Mathf.Abs(angle) == 180 && directions[WEST])
			|| (Mathf.Abs(angle) == -180 && directions[WEST])
			|| (angle == -90 && directions[NORTH])
			|| (angle == 270 && directions[NORTH])
		)) {
			return true;
		}
		if(direction == SOUTH && (
			(angle == 0 && directions[SOUTH])
			|| (angle == -90 && directions[EAST])
			|| (angle == 270 && directions[EAST])
			|| (Mathf.Abs(angle) == 180 && directions[NORTH])
			|| (Mathf.Abs(angle) == -180 && directions[NORTH])
			|| (angle == 90 && directions[WEST])
			|| (angle == -270 && directions[WEST])
		)) {
			return true;
		}
		if(direction == WEST && (
			(angle == 0 && directions[WEST])
			|| (angle == 90 && directions[NORTH])
			|| (angle == -270 && directions[NORTH])
			|| (Mathf.Abs(angle) == 180 && directions[EAST])
			|| (Mathf.Abs(angle) == -180 && directions[EAST])
			|| (angle == -90 && directions[SOUTH])
			|| (angle == 270 && directions[SOUTH])
		)) {
			return true;
		}
		return false;
	}
}
