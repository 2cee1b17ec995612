using Xunit;

public class PlayTests
{
	[Fact]
	public void DrawingEveryLineClearsTheStage()
	{
		string printed = GameRun.Start("pack 0", "play 1", "down -4 -1", "drag 4 -1", "drag 4 7", "drag -4 7", "drag -4 -1", "up");
		Assert.Contains("clear: level 1", printed);
		Assert.Equal("state: pack=0 level=1 drawn=4/4 clear=yes coins=0 popup=-", GameRun.State(printed));
	}
}
