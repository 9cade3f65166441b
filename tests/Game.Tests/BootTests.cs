/*
 * Starts the game through GameRun and steps frames until SystemManager has initialised and the
 * flow manager's top flow is Title. It then checks that message group 0 is ready and that message
 * 85 reads "Clear cache".
 */
using brivovio;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void StartScriptBootsTheManagersAndJumpsToTitle()
		{
			using (var run = new GameRun()) {
				Assert.True(run.RunUntil(() => SystemManager.InstanceExist() && SystemManager.Instance.IsInitialize()));
				Assert.True(run.RunUntil(() => {
					var top = TBflowManager.Instance.GetTopFlowInfo();
					return top != null && top.GetFlowID() == Flow.FlowIDs.FlowID.Title;
				}));
				Assert.True(MessageManager.Instance.IsReadyGroup(0));
				Assert.Equal("Clear cache", MessageManager.Instance.GetMessage(85));
			}
		}
	}
}
