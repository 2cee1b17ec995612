/*
 * Drives the board through GameRun with text commands and checks three things: the printed log,
 * the last state line, and the live board objects. The commands include pack and level choice,
 * down/drag/up pointer strokes, keys, waits, hints, the tutorial and the editor. Each test begins
 * with GameRun.Start, so settings and pack records are reset first. Later GameRun.Run calls
 * continue the same session and return only what was printed since. Stroke coordinates are world
 * positions of the dots listed above Line. A LineController's progress, from 0 to 1, tells how
 * much of that line is drawn.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	// Pack 0: level 1 the square (-4,-1) (4,-1) (4,7) (-4,7) (-4,-1), level 3 the same with the line
	// of dot 1 one-way, level 4 (-8,-1) (0,-1) (0,7) (0,-1) (8,-1), level 5 (0,-1) (8,-1) (4,7)
	// (0,-1) (-8,-1).
	static LineController Line(int dot)
	{
		// Takes the first line leaving the given dot index, so Line(0) is the edge from dot 0 to
		// dot 1 in the order listed above.
		return GameHost.board.dotController[dot].lines[0].GetComponent<LineController>();
	}

	/// <summary>
	/// Presses on the first corner, drags through the other three and back to the start, then
	/// releases: all four lines of level 1 in one stroke.
	/// </summary>
	static string[] Square = { "down -4 -1", "drag 4 -1", "drag 4 7", "drag -4 7", "drag -4 -1", "up" };

	[Fact]
	public void DrawingEveryLineClearsTheStage()
	{
		string printed = GameRun.Start("pack 0", "play 1");
		printed = GameRun.Run(Square);
		// One for the first dot, one for each line.
		Assert.Equal(5, printed.Split('\n').Count(l => l == "log: sound: 11_dot_connect"));
		Assert.Contains("log: sound: 4_complete", printed);
		Assert.Contains("clear: level 1", printed);
		// drawn counts finished lines over the level's total; coins stays 0 because nothing is
		// bought or won here.
		Assert.Equal("state: pack=0 level=1 drawn=4/4 clear=yes coins=0 popup=-", GameRun.State(printed));
	}

	[Fact]
	public void StageClearsOnlyWhenTheLastLineIsWhole()
	{
		// The stroke stops at (-4,2), so 5 of the last 8-unit edge is covered (0.625), under the
		// seventy percent share; clearLock must still be false.
		GameRun.Start("pack 0", "play 1", "down -4 -1", "drag 4 -1", "drag 4 7", "drag -4 7", "drag -4 2");
		Assert.False(GameHost.board.clearLock);
		Assert.Contains("clear=yes", GameRun.Run("drag -4 -1"));
	}

	[Fact]
	public void LiftingMidLineErasesThatLine()
	{
		GameRun.Start("pack 0", "play 1", "down -4 -1", "drag 0 -1");
		// From x -4 to x 0 is 4 of the 8-unit edge, so progress reads 0.5 to two places; releasing
		// there resets it to 0 instead of keeping half a line.
		Assert.Equal(0.5f, Line(0).progress, 2);
		GameRun.Run("up");
		Assert.Equal(0f, Line(0).progress);
	}

	[Fact]
	public void PassingSeventyPercentCompletesTheLine()
	{
		// The share is checked on the frame after the pointer reaches it.
		GameRun.Start("pack 0", "play 1", "down -4 -1", "drag 1 -1", "drag 1 -1");
		// x 1 is 5 units along the 8-unit edge: 5/8 = 0.625, below 0.7, so the line stays partial.
		Assert.Equal(0.625f, Line(0).progress, 3);
		// x 1.8 is 5.8/8 = 0.725, over 0.7; the repeated drag is the frame that checks the share
		// and snaps the line to 1.
		GameRun.Run("drag 1.8 -1", "drag 1.8 -1");
		Assert.Equal(1f, Line(0).progress);
	}

	[Fact]
	public void DrawnLineCannotBeDrawnAgain()
	{
		GameRun.Start("pack 0", "play 1", "down -4 -1", "drag 4 -1", "drag -4 -1");
		// Dragging back over the line just drawn is refused, so one visit is kept and the last
		// visited dot stays at x 4.
		Assert.Single(GameHost.board.listVisit);
		Assert.Equal(4, GameHost.board.dotVisit.Last().transform.position.x);
	}

	[Fact]
	public void BezierLineIsDrawnAlongItsCurve()
	{
		GameRun.Start("pack 0", "play 2");
		// Halfway along the curve it bows down to y -5, off the straight chord at y -2.
		Assert.Equal(-5f, Line(0).GetPos(0.5f).y, 1);
		// The pointer follows the curve rather than the chord; at its low point (0,-5) the line is
		// about half drawn.
		string printed = GameRun.Run("down -6 -2", "drag -3 -4.25", "drag 0 -5");
		Assert.Equal(0.5f, Line(0).progress, 1);
		// Finishes the curve at (6,-2), then the two straight lines through (0,8) back to the
		// start.
		printed = GameRun.Run("drag 3 -4.25", "drag 6 -2", "drag 0 8", "drag -6 -2", "up");
		Assert.Contains("clear=yes", GameRun.State(printed));
	}

	[Fact]
	public void OneWayLineIsRefusedBackwardsAndDrawnForwards()
	{
		GameRun.Start("pack 0", "play 3");
		Assert.True(Line(1).arrowObj.activeSelf);
		Assert.False(Line(0).arrowObj.activeSelf);
		GameRun.Run("down -4 -1", "drag -4 7", "drag 4 7", "drag 4 -1");
		Assert.Equal(1f, Line(2).progress);
		Assert.Equal(0f, Line(1).progress);
		Assert.Contains(Object.FindObjectsOfType<WaveControl>(), w => w.GetComponent<SpriteRenderer>().color.g < 0.5f);
		GameRun.Run("up", "key w", "down -4 -1", "drag 4 -1", "drag 4 7");
		Assert.Equal(1f, Line(1).progress);
	}

	[Fact]
	public void SegmentPassedTwiceNeedsBothCopies()
	{
		string printed = GameRun.Start("pack 0", "play 4", "down -8 -1", "drag 0 -1", "drag 0 7");
		Assert.Equal(1f, Line(1).progress);
		Assert.Equal(0f, Line(2).progress);
		printed = GameRun.Run("drag 0 -1", "drag 8 -1", "up");
		Assert.Equal(1f, Line(2).progress);
		Assert.Contains("clear=yes", GameRun.State(printed));
	}

	[Fact]
	public void DeadEndWarnsAtThatDot()
	{
		string printed = GameRun.Start("pack 0", "play 5", "down 8 -1", "drag 4 7", "drag 0 -1", "drag -8 -1");
		Assert.Contains("log: sound: 7_warning", printed);
		Assert.Contains("clear=no", GameRun.State(printed));
		Assert.Same(Director.Instance.negativeSprite, GameHost.board.dotController[4].nailRenderer.sprite);
		Assert.NotSame(Director.Instance.negativeSprite, GameHost.board.dotController[1].nailRenderer.sprite);
	}

	[Fact]
	public void UndoErasesTheLastLineAndTheStrokeGoesOn()
	{
		// One undo leaves a single DestroyLater object; the line is rubbed out over time, part
		// drawn after 0.2 s and empty after 0.4 s.
		GameRun.Start("pack 0", "play 1", "down -4 -1", "drag 4 -1", "drag 4 7", "up", "key z");
		Assert.Single(Object.FindObjectsOfType<DestroyLater>());
		GameRun.Run("wait 0.2");
		Assert.True(Line(1).progress > 0f);
		GameRun.Run("wait 0.2");
		Assert.Equal(0f, Line(1).progress);
		Assert.Equal(1f, Line(0).progress);
		// The next stroke resumes at (4,-1), the end of the line that was kept.
		GameRun.Run("down 4 -1", "drag 4 7", "up");
		Assert.Equal(1f, Line(1).progress);
	}

	[Fact]
	public void UndoingTheFirstLineLeavesNoStroke()
	{
		GameRun.Start("pack 0", "play 1", "down -4 -1", "drag 4 -1", "up", "key z", "wait 0.5");
		Assert.Empty(GameHost.board.dotVisit);
		GameRun.Run("down 4 7", "drag 4 -1", "up");
		Assert.Equal(1f, Line(1).progress);
	}

	[Fact]
	public void KeysStepThroughLevelsAndStopAtTheLast()
	{
		// Pack 0 ends at level 30: key w restarts the current level, key e steps forward, key q
		// steps back. Stepping past 30 prints an error and stays put, and key q on level 1 reloads
		// level 1.
		GameRun.Start("pack 0", "play 29", "down -4 -1", "drag 4 -1");
		Assert.Contains("level=29 drawn=0/", GameRun.State(GameRun.Run("key w")));
		Assert.Contains("level=30", GameRun.State(GameRun.Run("key e")));
		string printed = GameRun.Run("key e");
		Assert.Contains("error: request not found at level at bin file31", printed);
		Assert.Contains("level=30", GameRun.State(printed));
		Assert.Contains("level=29", GameRun.State(GameRun.Run("key q")));
		string first = GameRun.Run("play 1", "key q");
		Assert.Contains("level: easy 1 (from 1)", first);
		Assert.Contains("level=1 drawn=0/4", GameRun.State(first));
	}

	[Fact]
	public void HintDrawsTheFirstLinesThenPlayGoesOn()
	{
		// With false, nothing is drawn after 0.5 s; two more seconds later the hint has drawn two
		// of four lines and play continues from (4,7).
		string printed = GameRun.Start("pack 0", "play 1", "hint 3 0 false", "wait 0.5");
		Assert.Contains("drawn=0/4", GameRun.State(printed));
		printed = GameRun.Run("wait 2");
		Assert.Contains("hint done", printed);
		Assert.Contains("drawn=2/4", GameRun.State(printed));
		printed = GameRun.Run("down 4 7", "drag -4 7", "drag -4 -1", "up");
		Assert.Contains("clear=yes", GameRun.State(printed));
	}

	[Fact]
	public void HintLetsGoOfItsPathWhenItEnds()
	{
		// With true the hint's lines are already drawn when the player's stroke starts at their
		// end.
		GameRun.Start("pack 0", "play 1", "hint 3 0 true", "down 4 7", "drag -4 7", "up");
		// Each undo takes one line, the player's first and then the two hint lines. After a new
		// hint and key w, a fresh stroke counts only its own line, so no hint path is left behind.
		Assert.Contains("drawn=2/4", GameRun.State(GameRun.Run("key z", "wait 1")));
		Assert.Contains("drawn=1/4", GameRun.State(GameRun.Run("key z", "wait 1")));
		Assert.Contains("drawn=0/4", GameRun.State(GameRun.Run("key z", "wait 1")));
		string printed = GameRun.Run("hint 3 0 true", "key w", "down -4 -1", "drag 4 -1");
		Assert.Contains("drawn=1/4", GameRun.State(printed));
	}

	[Fact]
	public void HintOverEveryLineClearsTheStage()
	{
		// The hint with 5 draws all four lines at once, which clears the level.
		string printed = GameRun.Start("pack 0", "play 1", "hint 5 0 true");
		Assert.Contains("clear: level 1", printed);
		Assert.Contains("drawn=4/4 clear=yes", GameRun.State(printed));
	}

	[Fact]
	public void TutorialHandRunsUntilTheStageClears()
	{
		GameRun.Start("pack 0", "play 1", "tutorial", "wait 1");
		Vector3 hand = GameHost.board.handObj.transform.position;
		Assert.True(GameHost.board.handObj.activeSelf);
		// After one second the hand is on the bottom edge, between its corners at x -4 and 4.
		Assert.Equal(-1f, hand.y, 3);
		Assert.True(hand.x > -4f && hand.x < 4f);
		string printed = GameRun.Run(Square);
		Assert.Contains("tutorial done", printed);
		Assert.False(GameHost.board.handObj.activeSelf);
	}

	[Fact]
	public void ScoringLogsTheAdjacencyAndAnOrder()
	{
		string printed = GameRun.Start("pack 0", "play 5", "key t");
		// key t on level 5 prints the adjacency block and a solve order; both are pinned as exact
		// text.
		Assert.Contains("error: ** path **4\n0:,1,2,3\n1:,0,2\n2:,0,1,3\n3:,0,2\n", printed);
		Assert.Contains("error: **** solve list ****\n0,1,2,3\n", printed);
	}

	[Fact]
	public void PathsRunFromEitherEndAndFromAStackedDot()
	{
		GameRun.Start("pack 0", "play 1");
		DotController[] dots = GameHost.board.dotController.ToArray();
		LineController last = Line(3);
		Assert.False(last.ApplyPath(dots[3]).inverse);
		Assert.Same(dots[4], last.ApplyPath(dots[3]).GetDestDot);
		Path2 back = last.ApplyPath(dots[0]);
		Assert.True(back.inverse);
		Assert.Same(dots[3], back.GetDestDot);
		Assert.Null(last.ApplyPath(dots[1]).from);
		Assert.Same(dots[3], last.GetPair(dots[0]));
		Assert.Same(dots[4], last.GetPair(dots[3]));
		Assert.True(last.GetPos(0f) == new Vector3(-4, 7, 0));
		Assert.True(last.GetPos(1f) == new Vector3(-4, -1, 0));
	}

	[Fact]
	public void EditorAddsGridDotsAndStackedCopies()
	{
		// Editor positions are offset by (4,1) from play ones, so (-4,-1) shows as (0,0). The
		// click at (12.3,3.8) snaps to (12,4) as new dot 5. The click on dot 2 at (8,8) adds a
		// stacked copy, 6.
		string printed = GameRun.Start("pack 0", "play 1", "editor", "down 12.3 3.8", "up", "down 8 8", "up");
		Assert.Contains("dots: 0(0,0) 1(8,0) 2(8,8) 3(0,8) 4(0,0) 5(12,4) 6(8,8)", printed);
		Assert.Single(GameHost.board.dotController[4].demos);
		Assert.Single(GameHost.board.dotController[5].demos);
		// Moving a dot redraws the added lines; it makes no new ones.
		GameRun.Run("down 3 27", "up", "down 12 4", "drag 12 3", "up");
		Assert.Single(GameHost.board.dotController[4].demos);
	}

	[Fact]
	public void EditorMovesDotsWithTheirCopiesAndBendsLines()
	{
		// Dragging dot 0 by (1,-2) moves its stacked copy 4 along with it.
		string printed = GameRun.Start("pack 0", "play 1", "editor", "down 3 27", "up", "down 0 0", "drag 1 -2", "up");
		Assert.Contains("dots: 0(1,-2) 1(8,0) 2(8,8) 3(0,8) 4(1,-2)", printed);
		DotController dot = GameHost.board.dotController[1];
		GameRun.Run("down 8 4", "up", "key d");
		Assert.True(dot.onBezierConnect);
		// key d bends the selected line of dot 1, putting its dial a third of the way up the edge
		// from (8,0) to (8,8): y 8/3.
		Assert.Equal(new Vector3(8, 8f / 3, 3), dot.dialA.position);
		GameRun.Run("down 8 2.67", "drag 12 2.67", "up");
		Assert.Equal(12f, dot.dialA.position.x);
		// With the dial dragged to x 12, point 50 of the drawn line bows past x 9; key f then
		// straightens it back to x 8.
		Assert.True(dot.demos[0].GetPosition(50).x > 9f);
		GameRun.Run("key f");
		Assert.False(dot.onBezierConnect);
		Assert.Equal(8f, dot.demos[0].GetPosition(50).x);
	}

	[Fact]
	public void EditorMarksOneWayTwoWayAndMovesTheAnchor()
	{
		// Level 4 loads with the lines of dots 1 and 2 (one segment, passed twice) two-way.
		GameRun.Start("pack 0", "play 4", "editor", "down 3 27", "up", "down 8 4", "up", "key v", "key b", "key left", "key up");
		DotController dot = GameHost.board.dotController[1];
		Assert.True(Line(1).arrowObj.activeSelf);
		Assert.Same(dot.RoadMaterial, dot.lines[0].material);
		DotController twin = GameHost.board.dotController[2];
		Assert.Same(twin.RoadMaterial, twin.lines[0].material);
		Assert.Empty(GameHost.board.dualWayList);
		GameRun.Run("key b");
		Assert.Same(dot.DashMaterial, dot.lines[0].material);
		Assert.Same(twin.DashMaterial, twin.lines[0].material);
		Assert.Equal("anchor : x -1,y 1", GameHost.board.txtAnchorInfo.text);
		GameRun.Run("key v");
		Assert.False(Line(1).arrowObj.activeSelf);
		// A line with no twin is marked alone.
		string printed = GameRun.Run("down 4 0", "up", "key b");
		Assert.DoesNotContain("exception", printed);
		Assert.Equal(new[] { 1, 2, 0 }, GameHost.board.dualWayList);
	}

	[Fact]
	public void EditorButtonsClearDropReloadSaveAndPlay()
	{
		// The editor writes under the current directory's Assets/Resources, so a fresh temp folder
		// with that path becomes the working directory and is restored and deleted afterwards.
		string dir = Path.Combine(Path.GetTempPath(), "editor-" + System.Guid.NewGuid());
		Directory.CreateDirectory(Path.Combine(dir, "Assets", "Resources"));
		string cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try
		{
			// The editor buttons sit on row y 27. At x 9 the last dot is dropped, at -9 the level
			// is saved to dummy1.txt, at -3 it is reloaded with dot 4 again, and at -15 every dot
			// is cleared.
			string printed = GameRun.Start("pack 0", "play 1", "editor", "down 9 27", "up");
			Assert.Contains("dots: 0(0,0) 1(8,0) 2(8,8) 3(0,8)\n", printed);
			GameRun.Run("down -9 27", "up");
			Level saved = JsonFx.Json.JsonReader.Deserialize<Level>(File.ReadAllText(Path.Combine(dir, "Assets", "Resources", "dummy1.txt")));
			Assert.Equal(new[] { 0, 8, 8, 0 }, saved.x);
			Assert.Equal(new[] { 0, 0, 8, 8 }, saved.y);
			Assert.Contains("dots: 0(0,0) 1(8,0) 2(8,8) 3(0,8) 4(0,0)\n", GameRun.Run("down -3 27", "up"));
			Assert.Contains("dots:\n", GameRun.Run("down -15 27", "up"));
			printed = GameRun.Run("key p");
			// key p returns to play mode and prints level 1's dots in play coordinates.
			Assert.Contains("dots: 0(-4,-1) 1(4,-1) 2(4,7) 3(-4,7) 4(-4,-1)", printed);
			Assert.Equal(MODE.PLAY, GameHost.board.Mode);
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			Directory.Delete(dir, true);
		}
	}
}
