using Xunit;

namespace Game.Tests
{
	public class TitleTests
	{
		[Fact]
		public void FirstLaunchCreatesTheUserWithNameAndBirthDateThenReachesTheMainMenu()
		{
			using (var run = new GameRun(withServer: true)) {
				run.ToMainMenu("Tester");
				string uuid = UserInfoManger.Instance.GetUUID();
				var user = run.Server.GetUser(uuid);
				Assert.Equal("Tester", user.Name);
				Assert.Equal(1990, user.Birthday.year);
				Assert.Equal(5, user.Birthday.day);
				Assert.Equal("Tester", UserInfoManger.Instance.GetName());
				Assert.Equal(user.Units.Count, UserInfoManger.Instance.GetCharIdList().Count);
				Assert.Equal(SaveData.GetString("uuid", ""), uuid);
			}
		}
	}
}
