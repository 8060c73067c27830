using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheSaveMenuOpensAtTheStart()
		{
			string screen = PlayerRun.Run(PlayerRun.NewSaveDir(), "frames 5", "screen", "quit");
			Assert.Contains("返回", screen);
		}
	}
}
