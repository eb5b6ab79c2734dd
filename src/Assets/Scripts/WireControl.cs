/*
 * Draws a tile's wire by showing the arm child objects whose flags are set and hiding the others.
 * Each setter calls init, so the picture follows the flags at once. CellControl passes its own
 * array in, so both classes share one array.
 */
using UnityEngine;

public class WireControl : MonoBehaviour {
	
	public const int NORTH = 0;
	public const int EAST = 1;
	public const int SOUTH = 2;
	public const int WEST = 3;
	
	public GameObject Centre;
	public GameObject North;
	public GameObject South;
	public GameObject West;
	public GameObject East;
	
	private bool[] directions = new bool[4];
	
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
	
	
	void init() {
		if(directions[NORTH]) {
			North.SetActive(true);
		} else {
			North.SetActive(false);
		}
		if(directions[EAST]) {
			East.SetActive(true);
		} else {
			East.SetActive(false);
		}
		if(directions[SOUTH]) {
			South.SetActive(true);
		} else {
			South.SetActive(false);
		}
		if(directions[WEST]) {
			West.SetActive(true);
		} else {
			West.SetActive(false);
		}
	}
}
