/*
 * Each test gets a new Scene and drives it only through Scene.Command, as the host does, then
 * checks menu texts, level sizes, rotations, arms, lighting and the rendered screen. Objects
 * accumulate in one static scene list, but each Scene's templates never match the clone name that
 * Level looks up. Application.isPlaying stays false after the exit test, yet Command never reads
 * it, so later tests still play. Sides are numbered 0 north, 1 east, 2 south, 3 west throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game's jobs and the rules that they rest on, played through the example's Scene as the host plays them.
public class GameTests : IDisposable {
	readonly Scene scene = new Scene();

	// The engine's scene is one for the whole run: each test takes its level away at its end.
	public void Dispose() {
		scene.Loader.ShowMenu();
	}

	Generator Play(params string[] commands) {
		foreach (var command in commands) {
			scene.Command(command);
		}
		// This returns the level as it stands after the commands, which is null if the last
		// command was menu.
		return scene.Level;
	}

	static string Shown(GameObject text) {
		return text.GetComponent<Text>().text;
	}

	static List<CellControl> Grid(Generator level) {
		return level.Cells.Cast<Transform>().Select(t => t.GetComponent<CellControl>()).ToList();
	}

	// Clicks every grid cell back to its unrotated position.
	List<CellControl> Unrotate(Generator level) {
		var cells = Grid(level);
		foreach (var cell in cells) {
			while (cell.transform.rotation.eulerAngles.z != 0) {
				scene.Command($"click {cell.x} {cell.y}");
			}
		}
		return cells;
	}

	[Fact]
	public void SlidersKeepTheRatioAndSizeTheBoard() {
		scene.Command("width 5");
		// Moving one slider moves the other to keep the ratio, so these pairs pin the rounding:
		// width 5 gives height 8, and height 9 gives width 6.
		Assert.Equal(("5", "8"), (Shown(scene.Menu.WidthText), Shown(scene.Menu.HeightText)));
		scene.Command("height 9");
		Assert.Equal(("6", "9"), (Shown(scene.Menu.WidthText), Shown(scene.Menu.HeightText)));
		var level = Play("tuning 1", "start");
		Assert.Equal((6, 9, 1), (level.MaxWidth, level.MaxHeight, level.Tuning));
	}

	[Fact]
	public void StartBuildsABoardInALitFrameAndHidesTheMenu() {
		var first = Play("width 5", "height 7", "start");
		Assert.False(scene.Menu.gameObject.activeSelf);
		Assert.Equal(35, Grid(first).Count);
		Assert.All(first.Boundaries.Cast<Transform>(), t => Assert.True(t.GetComponent<CellControl>().IsStatic && t.GetComponent<CellControl>().IsLit));
		var rows = scene.Screen().Split('\n');
		Assert.Equal(9, rows.Length);
		// Nine rows fit the 7 rows plus the frame. The top frame points lit arms down and the
		// bottom frame points them up, with blank corners, and the side frames point inward.
		Assert.Equal((" ╻╻╻╻╻ ", " ╹╹╹╹╹ "), (rows[0], rows[8]));
		Assert.All(rows[1..8], row => Assert.Equal("╺╸", $"{row[0]}{row[6]}"));
		var second = Play("start");
		Assert.NotSame(first, second);
		Assert.Equal(35, Grid(second).Count);
	}

	[Fact]
	public void ClickTurnsAGridCellAQuarterClockwiseAndLeavesTheFrame() {
		var cell = Play("width 5", "height 7", "start").getCell(2, 3).GetComponent<CellControl>();
		for (int turn = 0; turn < 4; turn++) {
			float z = cell.transform.rotation.eulerAngles.z;
			var before = Enumerable.Range(0, 4).Select(cell.HasDirection).ToArray();
			scene.Command("click 2 3");
			// A clockwise quarter turn lowers z by 90, written as +270 so it stays in 0 to 360.
			// Rounding absorbs float error.
			Assert.Equal((Mathf.Round(z) + 270) % 360, Mathf.Round(cell.transform.rotation.eulerAngles.z) % 360);
			Assert.All(Enumerable.Range(0, 4), side => Assert.Equal(before[side], cell.HasDirection((side + 1) % 4)));
		}
		var frame = scene.Board().First(c => c.x == -1 && c.y == 0).cell;
		scene.Command("click -1 0");
		Assert.Equal(0, frame.transform.rotation.eulerAngles.z);
	}

	[Fact]
	public void MenuButtonTakesTheBoardAwayAndShowsTheMenu() {
		Play("width 5", "height 7", "start", "menu");
		Assert.Null(scene.Level);
		Assert.True(scene.Menu.gameObject.activeSelf);
		scene.Command("menu");
		Assert.NotNull(Play("start"));
	}

	[Fact]
	public void ExitEndsPlay() {
		scene.Command("exit");
		Assert.False(Application.isPlaying);
	}

	/// <summary>
	/// The steps to the neighbour on each side, in the same order as HasDirection's sides.
	/// </summary>
	static readonly int[] dx = { 0, 1, 0, -1 }, dy = { 1, 0, -1, 0 };

	// Whether two cells meet, an arm of one on the side of the other and an arm of the other back.
	static bool Joined(CellControl a, CellControl b) {
		return Enumerable.Range(0, 4).Any(side => b.x == a.x + dx[side] && b.y == a.y + dy[side] && a.HasDirection(side) && b.HasDirection((side + 2) % 4));
	}

	[Fact]
	public void AfterEachClickExactlyTheCellsJoinedToTheFrameAreLit() {
		var cells = Grid(Play("width 5", "height 7", "start"));
		foreach (var clicked in cells) {
			scene.Command($"click {clicked.x} {clicked.y}");
			// The seeds are cells with an arm pointing off the 5 by 7 grid, that is into the
			// frame. The loop re-reads Count, so cells appended while it runs are visited too.
			var joined = cells.Where(c => Enumerable.Range(0, 4).Any(side => c.HasDirection(side) && (c.x + dx[side] is < 0 or > 4 || c.y + dy[side] is < 0 or > 6))).ToList();
			for (int i = 0; i < joined.Count; i++) {
				joined.AddRange(cells.Where(c => !joined.Contains(c) && Joined(joined[i], c)).ToList());
			}
			Assert.All(cells, c => Assert.Equal(joined.Contains(c), c.IsLit));
		}
	}

	[Fact]
	public void TheUnrotatedBoardIsAllJoinedToTheFrame() {
		Assert.All(Unrotate(Play("width 5", "height 7", "tuning 3", "start")), c => Assert.True(c.IsLit));
	}

	[Fact]
	public void TrimsLeaveNoClosedSquare() {
		// Tuning 1 is used here. x stops at 3 and y at 5, so x + 1 and y + 1 stay on the grid.
		var at = Unrotate(Play("width 5", "height 7", "tuning 1", "start")).ToDictionary(c => (c.x, c.y));
		for (int x = 0; x < 4; x++) {
			for (int y = 0; y < 6; y++) {
				// All four joins around a 2 by 2 block would form a closed loop.
				Assert.False(Joined(at[(x, y)], at[(x + 1, y)]) && Joined(at[(x, y)], at[(x, y + 1)])
					&& Joined(at[(x + 1, y)], at[(x + 1, y + 1)]) && Joined(at[(x, y + 1)], at[(x + 1, y + 1)]));
			}
		}
	}
}
