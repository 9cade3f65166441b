/*
 * Two facts: one boots the game from GameRun's default start script until the title flow is on top
 * with message group 0 loaded; the other fires two tweens' onFinished lists by hand to drive both
 * tween finish callbackers through two rounds.
 */
using System.Collections.Generic;
using brivovio;
using UnityEngine;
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

		/// <summary>
		/// A tween group's finish event may start the next round from within it: that round
		/// completes only when all its tweens have finished again.
		/// </summary>
		[Fact]
		public void ATweenGroupsNextRoundStartedFromItsFinishWaitsForAllItsTweens()
		{
			var tweens = new List<UITweener> { new GameObject("a").AddComponent<TweenAlpha>(), new GameObject("b").AddComponent<TweenAlpha>() };
			var active = new UI.UITweenersActiveFinishCallbacker();
			active.AddRange(tweens);
			var light = new UI.UITweenersFinishLightCallbacker(tweens);
			int activeDone = 0, lightDone = 0;
			// Each finish handler counts a round and re-arms its callbacker from inside the event,
			// so round 2 is seen only if that re-arm takes effect.
			active.EventRegister(() => { activeDone++; active.FinishCallbackStart(); });
			light.EventRegister(() => { lightDone++; light.CallbackStart(); });
			active.FinishCallbackStart();
			light.CallbackStart();
			for (int round = 1; round <= 2; round++) {
				EventDelegate.Execute(tweens[0].onFinished);
				// With one tween finished, both counts still show the previous round: in round 2
				// they are 1 and 1.
				Assert.Equal(new[] { round - 1, round - 1 }, new[] { activeDone, lightDone });
				EventDelegate.Execute(tweens[1].onFinished);
				Assert.Equal(new[] { round, round }, new[] { activeDone, lightDone });
			}
		}
	}
}
