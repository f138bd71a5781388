using Xunit;

namespace MIRELIX.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void MenuThenSkirmish()
		{
			string menu = GameDriver.Game.Send("wait 2");
			Assert.Contains("sprite UI/Menus/MainScreen", menu);
			BattleGameState battle = GameDriver.Game.NewSkirmish();
			Assert.Equal(17, World.Instance.SquadListByCombatSide[0].Count);
		}
	}
}
