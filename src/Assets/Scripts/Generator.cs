/*
 * Builds a wire puzzle board and decides which tiles are lit. Init lays out a ring of static lit
 * border tiles around MaxWidth by MaxHeight playable tiles. Walk carves random wire paths, the
 * Trim passes chosen by Tuning open some small closed loops, and RotateStuff scrambles the tiles.
 * LitCells then lights every tile connected to an arm that faces the border. newGame runs these
 * steps in order, and cellRotated reruns only the lighting after each click.
 */
using UnityEngine;
using System.Collections.Generic;

public class Generator : MonoBehaviour {
	
	public const int NORTH = 0;
	public const int SOUTH = 2;
	public const int WEST = 3;
	public const int EAST = 1;
	
	public GameObject Cell;
	public Transform Boundaries;
	public Transform Cells;
	public Camera Camera;
	/// <summary>
	/// Grid size in playable tiles. Init adds a one-tile border on each side, so the layout spans
	/// MaxWidth + 2 units across.
	/// </summary>
	public int MaxWidth = 14;
	public int MaxHeight = 20;
	public int Tuning = 2;
	
	/// <summary>
	/// These two lists split the playable tiles between them, and border tiles are in neither list.
	/// Before LitCells runs, litObjects holds the tiles Walk has not reached and unlitObjects holds
	/// those it has reached. After LitCells, the lists hold the lit and unlit tiles.
	/// </summary>
	List<GameObject> litObjects = new List<GameObject>();
	List<GameObject> unlitObjects = new List<GameObject>();
	
	public void Init () {
		
		var pixelWidth = Camera.pixelWidth;
		var pixelHeight = Camera.pixelHeight;
		var bl = Camera.ScreenToWorldPoint(new Vector2(0,0));
		var tr = Camera.ScreenToWorldPoint(new Vector2(pixelWidth, pixelHeight));
		
		var blX = bl.x;
		var blY = bl.y;
		var trX = tr.x;
		var trBlX = trX - blX;
		// The view width is split into MaxWidth + 2 equal units. Example: a view 16 world units
		// wide with MaxWidth 14 gives unit 1, scale 0.2 and offset 0.5, so the first bottom border
		// tile is centred at blX + 1.5.
		var unit = trBlX / (MaxWidth + 2);
		var scale = unit / 5;
		var offset = unit / 2;
		var x = blX + offset + unit;
		var y = blY + offset;
		
		GameObject obj;
		
		// Bottom border row, with each tile static, lit and carrying only a NORTH arm that faces
		// the grid. The next three loops do the same for the left side (EAST), top (SOUTH) and
		// right side (WEST).
		for (int i = 0; i < MaxWidth; i++) {
			obj = (GameObject)Instantiate(Cell);
			obj.transform.localScale *= scale;
			obj.transform.position = new Vector3(x + (i * unit), y, 5);
			obj.GetComponent<CellControl>().SetDirections(new bool[]{true,false,false,false});
			obj.GetComponent<CellControl>().SetLit();
			obj.transform.SetParent(Boundaries);
			obj.GetComponent<CellControl>().IsStatic = true;
		}
		x = blX + offset;
		y = blY + offset + unit;
		for (int i = 0; i < MaxHeight; i++) {
			obj = (GameObject)Instantiate(Cell);
			obj.transform.localScale *= scale;
			obj.transform.position = new Vector3(x, y + (i * unit), 5);
			obj.GetComponent<CellControl>().SetDirections(new bool[]{false,true,false,false});
			obj.GetComponent<CellControl>().SetLit();
			obj.transform.SetParent(Boundaries);
			obj.GetComponent<CellControl>().IsStatic = true;
		}
		x = blX + offset + unit;
		y = blY + offset + (MaxHeight * unit) + unit;
		for (int i = 0; i < MaxWidth; i++) {
			obj = (GameObject)Instantiate(Cell);
			obj.transform.localScale *= scale;
			obj.transform.position = new Vector3(x + (i * unit), y, 5);
			obj.GetComponent<CellControl>().SetDirections(new bool[]{false,false,true,false});
			obj.GetComponent<CellControl>().SetLit();
			obj.transform.SetParent(Boundaries);
			obj.GetComponent<CellControl>().IsStatic = true;
		}
		x = blX + (MaxWidth * unit) + offset + unit;
		y = blY + offset + unit;
		for (int i = 0; i < MaxHeight; i++) {
			obj = (GameObject)Instantiate(Cell);
			obj.transform.localScale *= scale;
			obj.transform.position = new Vector3(x, y + (i * unit), 5);
			obj.GetComponent<CellControl>().SetDirections(new bool[]{false,false,false,true});
			obj.GetComponent<CellControl>().SetLit();
			obj.transform.SetParent(Boundaries);
			obj.GetComponent<CellControl>().IsStatic = true;
		}
		
		x = blX + offset + unit;
		y = blY + offset + unit;

		// Playable tiles get grid coordinates with (0,0) at the bottom left and y growing upward,
		// which matches NORTH being +1 in y elsewhere. They start in litObjects so that Walk
		// treats them as unvisited.
		for (int w = 0; w < MaxWidth; w++) {
			for (int h = 0; h < MaxHeight; h++) {
				obj = (GameObject)Instantiate(Cell);
				obj.transform.localScale *= scale;
				obj.transform.position = new Vector3(x + (w * unit), y + (h * unit), 5);
				CellControl c = obj.GetComponent<CellControl>();
				c.x = w;
				c.y = h;
				c.IsStatic = false;
				litObjects.Add(obj);
				obj.transform.SetParent(Cells);
				c.LevelGenerator = this;
				c.SetUnlit();
				obj.transform.SetParent(Cells);
			}
		}
	}
	
	/// <summary>
	/// Carves paths until every tile has been visited. Each round starts at a random unvisited tile
	/// with one random arm and follows that arm. The next tile is taken from the unvisited list if
	/// possible, otherwise from the visited one, and it gets an arm back toward the previous tile
	/// plus a new random arm. A round ends when the arm points off the grid or no tile is found
	/// there.
	/// </summary>
	void Walk() {
		
		GameObject obj;
		List<GameObject> currentDepth = new List<GameObject>();
		
		while(litObjects.Count != 0) {
			obj = getRandomCell();
			CellControl control = obj.GetComponent<CellControl>();
			var control_x = control.x;
			var control_y = control.y;
			var side = getRandomSide();
			control.SetDirection(side);
			currentDepth.Add(obj);
			while(true) {
				obj = getNextLitCell(control_x, control_y, side);
				if(obj == null) {
					if(isNextBoundary(control_x, control_y, side)) {
						break;
					} else {
						obj = getNextUnlitCell(control_x, control_y, side);
						if(obj == null) {
							break;
						}
					}
				}
				control = obj.GetComponent<CellControl>();
				control_x = control.x;
				control_y = control.y;
				
				side = invertSide(side);
				control.SetDirection(side);
				// The new random arm may equal the incoming one, leaving a one-armed tile; the
				// next step then heads back the way it came.
				side = getRandomSide();
				control.SetDirection(side);
				
				currentDepth.Add(obj);
			}
			// currentDepth is not cleared between rounds, so earlier tiles are removed again,
			// which List.Remove ignores, and the Contains check keeps unlitObjects free of
			// repeats.
			foreach(var o in currentDepth) {
				litObjects.Remove(o);
				if(!unlitObjects.Contains(o)) {
					unlitObjects.Add (o);
				}
			}
		}
	}
	
	/// <summary>
	/// Checks every 2x2 block: 1 is bottom left, 2 top left, 3 bottom right and 4 top right. When
	/// the four tiles are linked in a closed loop, it opens the loop by cutting either the left
	/// link (1-2) or the top link (2-4), each half the time. This runs before RotateStuff, so
	/// HasDirection still reads the same raw flags that ResetDirection clears.
	/// </summary>
	void TrimSquares() {
		GameObject obj1;
		GameObject obj2;
		GameObject obj3;
		GameObject obj4;
		CellControl control1;
		CellControl control2;
		CellControl control3;
		CellControl control4;
		for(var w=0; w < MaxWidth-1; w++) {
			for(var h=0; h < MaxHeight-1; h++) {
				obj1 = getUnlitObject(w,h);
				obj2 = getUnlitObject(w,h+1);
				obj3 = getUnlitObject(w+1,h);
				obj4 = getUnlitObject(w+1,h+1);
				
				control1 = obj1.GetComponent<CellControl>();
				control2 = obj2.GetComponent<CellControl>();
				control3 = obj3.GetComponent<CellControl>();
				control4 = obj4.GetComponent<CellControl>();
				
				if(control1.HasDirection(CellControl.EAST) && control1.HasDirection(CellControl.NORTH)
				   && control2.HasDirection(CellControl.SOUTH) && control2.HasDirection(CellControl.EAST)
				   && control3.HasDirection(CellControl.WEST) && control3.HasDirection(CellControl.NORTH)
				   && control4.HasDirection(CellControl.SOUTH) && control4.HasDirection(CellControl.WEST)) {
					if(Random.Range(0,2) == 1) {
						control1.ResetDirection(CellControl.NORTH);
						control2.ResetDirection(CellControl.SOUTH);
					} else {
						control2.ResetDirection(CellControl.EAST);
						control4.ResetDirection(CellControl.WEST);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Blocks two tiles wide and three tall: 1 to 3 form the left column and 4 to 6 the right
	/// column, bottom to top. A closed loop round the block loses one link at random: bottom (1-4),
	/// lower right (4-5), upper left (2-3) or top (3-6).
	/// </summary>
	void TrimTallRectangles() {
		GameObject obj1;
		GameObject obj2;
		GameObject obj3;
		GameObject obj4;
		GameObject obj5;
		GameObject obj6;
		
		CellControl control1;
		CellControl control2;
		CellControl control3;
		CellControl control4;
		CellControl control5;
		CellControl control6;
		
		for(var w=0; w < MaxWidth-2; w++) {
			for(var h=0; h < MaxHeight-2; h++) {
				obj1 = getUnlitObject(w,h);
				obj2 = getUnlitObject(w,h+1);
				obj3 = getUnlitObject(w,h+2);
				obj4 = getUnlitObject(w+1,h);
				obj5 = getUnlitObject(w+1,h+1);
				obj6 = getUnlitObject(w+1,h+2);
				
				control1 = obj1.GetComponent<CellControl>();
				control2 = obj2.GetComponent<CellControl>();
				control3 = obj3.GetComponent<CellControl>();
				control4 = obj4.GetComponent<CellControl>();
				control5 = obj5.GetComponent<CellControl>();
				control6 = obj6.GetComponent<CellControl>();
				
				if(control1.HasDirection(CellControl.NORTH) && control1.HasDirection(CellControl.EAST)
				   && control2.HasDirection(CellControl.SOUTH) && control2.HasDirection(CellControl.NORTH)
				   && control3.HasDirection(CellControl.SOUTH) && control3.HasDirection(CellControl.EAST)
				   && control4.HasDirection(CellControl.WEST) && control4.HasDirection(CellControl.NORTH)
				   && control5.HasDirection(CellControl.SOUTH) && control5.HasDirection(CellControl.NORTH)
				   && control6.HasDirection(CellControl.WEST) && control6.HasDirection(CellControl.SOUTH)) {
					switch(Random.Range(0,4)) {
					case 0:
						control1.ResetDirection(CellControl.EAST);
						control4.ResetDirection(CellControl.WEST);
						break;
					case 1:
						control4.ResetDirection(CellControl.NORTH);
						control5.ResetDirection(CellControl.SOUTH);
						break;
					case 2:
						control3.ResetDirection(CellControl.SOUTH);
						control2.ResetDirection(CellControl.NORTH);
						break;
					case 3:
						control3.ResetDirection(CellControl.EAST);
						control6.ResetDirection(CellControl.WEST);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Blocks three tiles wide and two tall: 1 to 3 form the bottom row and 4 to 6 the top row,
	/// left to right. A closed loop loses one link at random: upper left (4-5), right side (3-6),
	/// lower right (2-3) or left side (1-4).
	/// </summary>
	void TrimWideRectangles() {
		GameObject obj1;
		GameObject obj2;
		GameObject obj3;
		GameObject obj4;
		GameObject obj5;
		GameObject obj6;
		
		CellControl control1;
		CellControl control2;
		CellControl control3;
		CellControl control4;
		CellControl control5;
		CellControl control6;
		for(var w=0; w < MaxWidth-2; w++) {
			for(var h=0; h < MaxHeight-2; h++) {
				obj1 = getUnlitObject(w,h);
				obj2 = getUnlitObject(w+1,h);
				obj3 = getUnlitObject(w+2,h);
				obj4 = getUnlitObject(w,h+1);
				obj5 = getUnlitObject(w+1,h+1);
				obj6 = getUnlitObject(w+2,h+1);
				
				control1 = obj1.GetComponent<CellControl>();
				control2 = obj2.GetComponent<CellControl>();
				control3 = obj3.GetComponent<CellControl>();
				control4 = obj4.GetComponent<CellControl>();
				control5 = obj5.GetComponent<CellControl>();
				control6 = obj6.GetComponent<CellControl>();
				
				if(control1.HasDirection(CellControl.EAST) && control2.HasDirection(CellControl.WEST)
				   && control2.HasDirection(CellControl.EAST) && control3.HasDirection(CellControl.WEST)
				   && control4.HasDirection(CellControl.EAST) && control5.HasDirection(CellControl.WEST)
				   && control5.HasDirection(CellControl.EAST) && control6.HasDirection(CellControl.WEST)
				   && control1.HasDirection(CellControl.NORTH) && control4.HasDirection(CellControl.SOUTH)
				   && control3.HasDirection(CellControl.NORTH) && control6.HasDirection(CellControl.SOUTH)) {
					switch (Random.Range(0,4)) {
					case 0:
						control4.ResetDirection(CellControl.EAST);
						control5.ResetDirection(CellControl.WEST);
						break;
					case 1:
						control6.ResetDirection(CellControl.SOUTH);
						control3.ResetDirection(CellControl.NORTH);
						break;
					case 2:
						control3.ResetDirection(CellControl.WEST);
						control2.ResetDirection(CellControl.EAST);
						break;
					case 3:
						control1.ResetDirection(CellControl.NORTH);
						control4.ResetDirection(CellControl.SOUTH);
						break;
					default:
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Every tile turns at least once, then keeps turning while a coin flip comes up 1, so k turns
	/// happen with chance 1/2^k; only k mod 4 changes the result.
	/// </summary>
	void RotateStuff() {
		GameObject obj1;
		CellControl control;
		for(var w=0; w < MaxWidth; w++) {
			for(var h=0; h < MaxHeight; h++) {
				obj1 = getCell(w, h);
				control = obj1.GetComponent<CellControl>();
				bool rotate = true;
				while(rotate) {
					control.Rotate();
					rotate = Random.Range(0,2) == 1;
				}
			}
		}
	}
	
	/// <summary>
	/// Recomputes lighting from scratch. Every lit tile is first moved back to the unlit list and
	/// shown unlit. Then the outer ring of the grid is scanned for tiles with an arm facing a
	/// border tile, and each such tile is lit together with everything connected to it.
	/// </summary>
	void LitCells() {
		
		GameObject obj;
		CellControl control;
		List<GameObject> currentDepth = new List<GameObject>();
		List<GameObject> litList = new List<GameObject>();
		unlitObjects.AddRange(litObjects);
		while(litObjects.Count > 0) {
			litObjects[0].GetComponent<CellControl>().SetUnlit();
			litObjects.RemoveAt(0);
		}
		int x = 0;
		int y = 0;
		int nextX;
		int nextY;
	
		for(var i=0; i < 1; i++) {
			x = i;
			y = i;
			// The step count covers one trip round the ring: on a 14 by 20 grid, 65 visits cover
			// the 64 ring tiles, and the last visit lands back on (0,0).
			for(var j=0; j < (((MaxWidth+MaxHeight)-(i*4))*2)-3; j++) {
				obj = getCell(x, y);
				if(!litList.Contains(obj)) {
					control = obj.GetComponent<CellControl>();
					// All border tiles point inward, so a ring tile touches one when it has an arm
					// facing out of the grid on its own edge.
					if((control.x == 0 && control.HasDirection(CellControl.WEST)) || (control.y == MaxHeight-1 && control.HasDirection(CellControl.NORTH)) || (control.x == MaxWidth-1 && control.HasDirection(CellControl.EAST)) || (control.y == 0 && control.HasDirection(CellControl.SOUTH))) {
						currentDepth = getPath(obj);
						litList.Add(obj);
						litList.AddRange(currentDepth);
					}
				}
				nextX = getNextX(x,y,i);
				nextY = getNextY(x,y,i);
				x = nextX;
				y = nextY;
			}
		}
		

		foreach(var o in litList) {
			control = o.GetComponent<CellControl>();
			control.SetLit();
			litObjects.Add(o);
			unlitObjects.Remove(o);
		}
	}
	
	
	
	public GameObject getLitObject(int x, int y) {
		
		foreach(GameObject obj in litObjects) {
			CellControl control = obj.GetComponent<CellControl>();
			if(control.x == x && control.y == y) {
				return obj;
			}
		}
		return null;
	}
	
	public GameObject getUnlitObject(int x, int y) {
		
		foreach(GameObject obj in unlitObjects) {
			CellControl control = obj.GetComponent<CellControl>();
			if(control.x == x && control.y == y) {
				return obj;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Looks in both lists, so any playable tile is found; positions off the grid give null, which
	/// getAdjacentCell relies on at the edges.
	/// </summary>
	public GameObject getCell(int x, int y) {
		GameObject obj = getLitObject(x,y);
		if(obj == null) {
			obj = getUnlitObject(x,y);
		}
		return obj;
	}
	
	public GameObject getCell(int x, int y, List<GameObject> list) {
		foreach(GameObject obj in list) {
			CellControl control = obj.GetComponent<CellControl>();
			if(control.x == x && control.y == y) {
				return obj;
			}
		}
		return null;
	}
	
	/// <summary>
	/// getNextX and getNextY step clockwise round the ring that sits d tiles in from the edge: up
	/// the left column, right along the top, down the right side and left along the bottom. With d
	/// 0 on 14 by 20, (0,19) moves to (1,19) and (13,19) moves to (13,18).
	/// </summary>
	public int getNextX(int x, int y, int d) {
		if(y == d && x > d) {
			return (x-1);
		} else if(y == MaxHeight-1-d && x < MaxWidth-1-d) {
			return (x+1);
		}
		return x;
	}
	
	public int getNextY(int x, int y, int d) {
		if(x == d && y < MaxHeight-1-d) {
			return (y+1);
		} else if(x == MaxWidth-1-d && y > d) {
			return (y-1);
		}
		return y;
	}
	
	public List<GameObject> getConnectedCells(GameObject cell) {
		List<GameObject> list = new List<GameObject>();
		CellControl control = cell.GetComponent<CellControl>();
		GameObject adj;
		CellControl adjCon;
		var x = control.x;
		var y = control.y;
		
		for(var i=0; i < 4; i++) {
			adj = getAdjacentCell(x,y,i);
			if(adj != null) {
				adjCon = adj.GetComponent<CellControl>();
				if(isConnectedTo(control, adjCon)) {
					list.Add(adj);
				}
			}
		}
		return list;
	}
	
	/// <summary>
	/// Flood fill: each round adds the connected tiles not yet in path, then gathers the neighbours
	/// of all path tiles, and the fill stops once a round adds nothing. The start tile joins path
	/// through any neighbour that links back to it.
	/// </summary>
	public List<GameObject> getPath(GameObject cell) {
		List<GameObject> path = new List<GameObject>();
		List<GameObject> adjList = new List<GameObject>();
		int litAdded = 0;
		adjList = getConnectedCells(cell);
		litAdded = adjList.Count;
		while(litAdded > 0) {
			litAdded = 0;
			while(adjList.Count > 0) {
				GameObject adj = adjList[0];
				if(!path.Contains(adj)) {
					path.Add(adj);
					litAdded++;
				}
				adjList.Remove(adj);
			}
			foreach(GameObject o in path) {
				adjList.AddRange(getConnectedCells(o));
			}
		}
		return path;
	}
	
	public GameObject getRandomCell() {
		if(litObjects.Count == 0) {
			return null;
		}
		return litObjects[Random.Range(0,litObjects.Count)];
	}
	
	public int getRandomSide() {
		return Random.Range(0,4);
	}
	
	/// <summary>
	/// NORTH steps +1 in y and SOUTH -1, matching Init's layout; stepping past the low edges
	/// returns null before any lookup.
	/// </summary>
	public GameObject getNextLitCell(int x, int y, int side) {
		if((x == 0 && side == WEST) || (x == MaxWidth && side == EAST) || (y == 0 && side == SOUTH) || (y == MaxHeight && side == NORTH)) {
			return null;
		}
		x += side == WEST ? -1 : side == EAST ? 1 : 0;
		y += side == NORTH ? 1 : side == SOUTH ? -1 : 0;
		return getLitObject(x,y);
	}
	
	public GameObject getNextUnlitCell(int x, int y, int side) {
		if((x == 0 && side == WEST) || (x == MaxWidth && side == EAST) || (y == 0 && side == SOUTH) || (y == MaxHeight && side == NORTH)) {
			return null;
		}
		x += side == WEST ? -1 : side == EAST ? 1 : 0;
		y += side == NORTH ? 1 : side == SOUTH ? -1 : 0;
		return getUnlitObject(x,y);
	}
	
	/// <summary>
	/// True when the tiles are orthogonal neighbours and each has an arm facing the other, checked
	/// in all four relative positions.
	/// </summary>
	public bool isConnectedTo(CellControl control1, CellControl control2) {
		if(   ((control1.x == control2.x-1) && (control1.y == control2.y) && control1.HasDirection(CellControl.EAST) && control2.HasDirection(CellControl.WEST))
			||((control2.x == control1.x-1) && (control1.y == control2.y) && control2.HasDirection(CellControl.EAST) && control1.HasDirection(CellControl.WEST))
			||((control1.y == control2.y-1) && (control1.x == control2.x) && control1.HasDirection(CellControl.NORTH) && control2.HasDirection(CellControl.SOUTH))
			||((control2.y == control1.y-1) && (control1.x == control2.x) && control2.HasDirection(CellControl.NORTH) && control1.HasDirection(CellControl.SOUTH))) {
			return true;
		}
		return false;
	}
	
	public GameObject getAdjacentCell(int x, int y, int side) {
		x += side == WEST ? -1 : side == EAST ? 1 : 0;
		y += side == SOUTH ? -1 : side == NORTH ?  1 : 0;
		return getCell(x,y);
	}
	
	public bool isNextBoundary(int x, int y, int side) {
		if((x == 0 && side == WEST) || (x == MaxWidth && side == EAST) || (y == 0 && side == SOUTH) || (y == MaxHeight && side == NORTH)) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Any value other than WEST, EAST or NORTH maps to NORTH, so SOUTH becomes NORTH.
	/// </summary>
	public int invertSide(int side) {
		return side == WEST ? EAST : side == EAST ? WEST : side == NORTH ? SOUTH : NORTH;
	}
	
	/// <summary>
	/// Tiles must exist before Walk runs. The trims compare and clear raw flags, so they come
	/// before RotateStuff, and LitCells needs the final angles. Each Tuning level also runs the
	/// trims of every lower level.
	/// </summary>
	public void newGame() {
		Init();
		Walk();
		if(Tuning >= 1) {
			TrimSquares();
			Debug.Log("t1");
		}
		if(Tuning >= 2) {
			TrimTallRectangles();
			Debug.Log("t2");
		}
		if(Tuning >= 3) {
			TrimWideRectangles();
			Debug.Log("t3");
		}
		RotateStuff();
		LitCells();
	}
	
	/// <summary>
	/// The argument is unused, because lighting is recomputed for the whole board.
	/// </summary>
	public void cellRotated(GameObject cell) {
		LitCells();
	}
	
}
