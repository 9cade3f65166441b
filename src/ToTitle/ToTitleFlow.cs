using System.Collections.Generic;
using brivovio;
using Flow;
using UnityEngine;

namespace ToTitle
{
	/// <summary>
	/// Tears the out-game state down (panels, background, message groups, the user) and returns
	/// to the title with nothing else on the flow stack.
	/// </summary>
	public class ToTitleFlow : TBflow
	{
		enum State
		{
			Fade,
			Unload,
			Wait,
		}

		State _state;

		public ToTitleFlow()
		{
		}

		public override bool Init()
		{
			_state = State.Fade;
			FadeManager.Instance.Request(FadeManager.Type.In);
			ConnectingAnime.Instance.Stop();
			SoundManager.Instance.StopBGM();
			SoundManager.Instance.StopVoice();
			return true;
		}

		public override void Update(float deltaTime)
		{
			switch (_state) {
			case State.Fade:
				if (FadeManager.Instance.fadeEnd) {
					OutGameManager.Instance.Destroy();
					BGPanel.Instance.Destory();
					BGPanel.Instance.UnloadAssetBundle();
					for (int group = 1; group < TBDBManager.Instance._messageGroupAccessor.GetSize(); group++) {
						MessageManager.Instance.UnloadGroup(group);
					}
					UserInfoManger.Instance.Initialize();
					PopupManager.Instance.RequestInfo();
					_state = State.Unload;
				}
				break;
			case State.Unload:
				if (!OutGameManager.Instance.waitDestory && BGPanel.Instance.IsUnloaded()) {
					// A jump replaces only the top entry, so the flows under this one are freed
					// and dropped here.
					List<TBflowManager.TBflowInfo> stack = TBflowManager.Instance.GetFlowStack();
					while (1 < stack.Count) {
						if (!stack[0].isFree) {
							stack[0].flow.Free();
						}
						stack.RemoveAt(0);
					}
					TBflowManager.Instance.nextFlowID = FlowIDs.FlowID.Title;
					TBflowManager.Instance.JumpFlow();
					_state = State.Wait;
				}
				break;
			}
		}

		public override void Free()
		{
		}

		public override void ExecFinalize()
		{
		}
	}
}
