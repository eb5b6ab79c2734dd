// What the Unity scene and its prefabs hold, built by hand, and the host's part: UI events, clicks and a text renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each new Scene adds fresh objects to the engine's scene list. The level and cell built here are
/// templates that keep their plain names, so a lookup by the clone's name never returns them.
/// </summary>
public class Scene {
	public readonly Menu Menu;
	public readonly Loader Loader;

	public Scene() {
		var cell = new GameObject("Cell");
		var cellControl = cell.AddComponent<CellControl>();
		cellControl.Unlit = Wire("Unlit", cell);
		cellControl.Lit = Wire("Lit", cell);

		var level = new GameObject("Level");
		var generator = level.AddComponent<Generator>();
		generator.Cell = cell;
		generator.Boundaries = Child("Boundaries", level).transform;
		generator.Cells = Child("Cells", level).transform;

		var canvas = new GameObject("BGCanvas");
		var mainMenu = Child("MainMenu", canvas);
		Loader = canvas.AddComponent<Loader>();
		Loader.Level = level;
		Loader.MainMenu = mainMenu;
		Loader.Camera = new GameObject("Main Camera").AddComponent<Camera>();

		Menu = mainMenu.AddComponent<Menu>();
		Menu.BGCanvas = canvas;
		// Width runs 2 to 20 from 14, height 2 to 32 from 20, and tuning 0 to 3 from 2. The texts
		// start at 14 and 20, so the first menu screen agrees with the sliders.
		Menu.WidthSlider = Slider("WidthSlider", mainMenu, 2, 20, 14);
		Menu.HeightSlider = Slider("HeightSlider", mainMenu, 2, 32, 20);
		Menu.TuningSlider = Slider("TuningSlider", mainMenu, 0, 3, 2);
		Menu.WidthText = Text("WidthText", mainMenu, "14");
		Menu.HeightText = Text("HeightText", mainMenu, "20");
	}

	static GameObject Child(string name, GameObject parent) {
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	static GameObject Wire(string name, GameObject cell) {
		var wire = Child(name, cell);
		var control = wire.AddComponent<WireControl>();
		control.Centre = Child("Centre", wire);
		control.North = Child("North", wire);
		control.East = Child("East", wire);
		control.South = Child("South", wire);
		control.West = Child("West", wire);
		return wire;
	}

	static GameObject Slider(string name, GameObject menu, float min, float max, float value) {
		var slider = Child(name, menu);
		var control = slider.AddComponent<Slider>();
		control.minValue = min;
		control.maxValue = max;
		control.value = value;
		return slider;
	}

	static GameObject Text(string name, GameObject menu, string text) {
		var label = Child(name, menu);
		label.AddComponent<Text>().text = text;
		return label;
	}

	/// <summary>
	/// Null until a level is instantiated, and null again once it is taken away, as after the menu
	/// command.
	/// </summary>
	public Generator Level {
		get { return GameObject.Find("Level(Clone)")?.GetComponent<Generator>(); }
	}

	// Every cell of the board, the frame's too, at its place: x and y from 0 at the grid's bottom-left cell, the frame at -1 and at width / height.
	public IEnumerable<(CellControl cell, int x, int y)> Board() {
		var level = Level;
		if (level == null) {
			yield break;
		}
		var cells = level.Boundaries.Cast<Transform>().Concat(level.Cells.Cast<Transform>()).ToList();
		float left = cells.Min(t => t.position.x);
		float bottom = cells.Min(t => t.position.y);
		// The frame spans columns -1 to MaxWidth, so the outermost centres are MaxWidth + 1 units
		// apart. With width 5, leftmost x -3 and rightmost x 3, unit is 6 / 6 = 1, and a cell at x
		// 0 gets round(3 / 1) - 1 = 2. The same unit serves y, and rounding absorbs float error.
		float unit = (cells.Max(t => t.position.x) - left) / (level.MaxWidth + 1);
		foreach (var t in cells) {
			yield return (t.GetComponent<CellControl>(), (int)MathF.Round((t.position.x - left) / unit) - 1, (int)MathF.Round((t.position.y - bottom) / unit) - 1);
		}
	}

	public void Command(string line) {
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var numbers = new int[words.Length];
		// numbers[i] holds the i-th word after the command, so numbers[0] is the first argument.
		// An empty line or any non-integer argument drops the line, and a wrong count of arguments
		// matches no case.
		if (words.Length == 0 || !words.Skip(1).Select((word, i) => int.TryParse(word, out numbers[i])).All(read => read)) {
			return;
		}
		switch (words[0]) {
		case "width" when words.Length == 2:
			// Setting the value and then calling the handler stands in for the slider's
			// value-changed event. The value is clamped to the range first, so width 50 arrives as
			// 20.
			Menu.WidthSlider.GetComponent<Slider>().value = numbers[0];
			Menu.WidthChanged();
			break;
		case "height" when words.Length == 2:
			Menu.HeightSlider.GetComponent<Slider>().value = numbers[0];
			Menu.HeightChanged();
			break;
		case "tuning" when words.Length == 2:
			Menu.TuningSlider.GetComponent<Slider>().value = numbers[0];
			Menu.TuningChanged();
			break;
		case "start" when words.Length == 1:
			Menu.StartGame();
			break;
		case "click" when words.Length == 3:
			// Off the board, or with no level, FirstOrDefault yields a default tuple with a null
			// cell, so the click does nothing.
			Board().FirstOrDefault(c => c.x == numbers[0] && c.y == numbers[1]).cell?.gameObject.SendMessage("OnMouseDown");
			break;
		case "menu" when words.Length == 1:
			Loader.ShowMenu();
			break;
		case "exit" when words.Length == 1:
			Menu.Exit();
			break;
		}
	}

	/// <summary>
	/// Indexed by a four-bit arm mask: 1 north, 2 east, 4 south, 8 west. For example, 5 is a
	/// vertical bar.
	/// </summary>
	const string Light = " ╵╶└╷│┌├╴┘─┴┐┤┬┼";
	const string Heavy = " ╹╺┗╻┃┏┣╸┛━┻┓┫┳╋";

	// What the screen shows: the menu's texts, or the board top row first, each cell's shown wire with its active arms turned by the cell's rotation.
	public string Screen() {
		if (Menu.gameObject.activeSelf) {
			return $"MENU  width {Menu.WidthText.GetComponent<Text>().text}  height {Menu.HeightText.GetComponent<Text>().text}  tuning {Menu.TuningSlider.GetComponent<Slider>().value}";
		}
		var level = Level;
		// The extra two rows and columns hold the frame. Rows are flipped so that y = MaxHeight
		// prints first, and x shifts by one so the left frame lands in column 0.
		var rows = Enumerable.Range(0, level.MaxHeight + 2).Select(_ => new string(' ', level.MaxWidth + 2).ToCharArray()).ToArray();
		foreach (var (cell, x, y) in Board()) {
			var wire = (cell.Lit.activeSelf ? cell.Lit : cell.Unlit).GetComponent<WireControl>();
			var arms = new[] { wire.North, wire.East, wire.South, wire.West };
			int turns = (int)MathF.Round(cell.transform.rotation.eulerAngles.z / 90);
			int shape = 0;
			for (int side = 0; side < 4; side++) {
				if (arms[side].activeSelf) {
					// Positive z turns counter-clockwise, so an arm built on side s faces side s -
					// turns: after one turn the north arm (0) faces west (3). Adding 8 keeps this
					// non-negative up to 4 turns, which an angle just under 360 rounds to.
					shape |= 1 << ((side - turns + 8) % 4);
				}
			}
			rows[level.MaxHeight - y][x + 1] = (cell.Lit.activeSelf ? Heavy : Light)[shape];
		}
		return string.Join("\n", rows.Select(row => new string(row)));
	}
}
