using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartReachesTheTitle()
	{
		Start();
		Assert.Equal(GameSettings.GAME_STATE_MAIN_MENU, Core.gameState);
	}
}
