using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The debug scene starts, run by name as the host runs them.
	/// </summary>
	public class DebugSceneTests
	{
		[Fact]
		public void TestEncodeGivesBackItsText()
		{
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try {
				using (var run = new GameRun(startScript: "TestEncode")) {
					run.RunUntil(() => log.ToString().Length > 0, 5f);
				}
			} finally {
				Console.SetOut(console);
			}
			Assert.Contains("速いアーカイバはなぜ嬉しいか。", log.ToString());
			Assert.Contains("復旧速度に効いてくるからである。", log.ToString());
		}

		[Fact]
		public void TestPaymentCreatesTheUserWithItsBirthDate()
		{
			using (var run = new GameRun(withServer: true, startScript: "TestPayment")) {
				string uuid = null;
				Assert.True(run.RunUntil(() => (uuid = SaveData.GetString("uuid", string.Empty)) != string.Empty
					&& run.Server.GetUser(uuid) != null && run.Server.GetUser(uuid).Birthday != null));
				var birthday = run.Server.GetUser(uuid).Birthday;
				Assert.Equal(new[] { 1970, 1, 1 }, new[] { birthday.year, birthday.month, birthday.day });
			}
		}
	}
}
