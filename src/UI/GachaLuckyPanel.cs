/*
 * Shows a one-shot panel whose TweenAlpha on the panel root signals the end of its animation.
 * setFlowInstance stores the flow, hooks the tween's finish event, plays sound 33 and shows the
 * panel. Update then hides the panel once the tween has finished and moves to ACTING_DONE, which
 * IsDone reports. Before setFlowInstance, Update does nothing.
 */
using UnityEngine ;
using brivovio;
using UI.Equip;
using UnityEngine.Events;
using OutGame.Gacha;

namespace UI {
	public class GachaLuckyPanel : PanelBase
	{
		public enum State
		{
			INIT,
			ACTING_MAIN,
			ACTING_DONE,
			PANEL_END,
		}

		public enum Button
		{
			HOME,
			BACK,
		}

		#region Member fields
		public State _state;

		private int _frame;
		private bool _isAnimeDone;

		private GachaFlow _flow;
		#endregion


		/// <summary>
		/// 作成
		/// </summary>
		public override void Create(GameObject go)
		{
			base.Create(go);

			this._state = State.INIT ;
		}


		public override void Show(bool hide = false, int option = 0)
		{
			base.Show (hide, option);
		}

		public void panelOff()
		{
		}

		public bool IsDone()
		{
			return this._state == State.ACTING_DONE ;			
		}

		public void setFlowInstance(GachaFlow flow)
		{
			this._flow = flow;
			this._isAnimeDone = false;
			this._state = State.ACTING_MAIN;
			this._frame = 0;

			UITweener ut = this._panel.GetComponent<TweenAlpha>();
			// EventDelegate.Set replaces the finish list instead of adding to it, so calling
			// setFlowInstance again does not stack handlers. The panel root must carry a
			// TweenAlpha.
			EventDelegate.Set(ut.onFinished, SetAnimDone);
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (33);

			this.Show(false);
		}

		void SetAnimDone() 
		{
			this._isAnimeDone = true;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update()
		{		
			switch(this._state)
			{
			case State.INIT:
				break;
			// The tween callback only sets a flag; the hiding happens on the next Update.
			case State.ACTING_MAIN:
				if (this._isAnimeDone) 
				{
					this.Show(true);
					this._state = State.ACTING_DONE;
				}
				break;
			case State.ACTING_DONE:
				break;
			}
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		// button
		public void SetCallback(ISimpleCallback callback,Button state)
		{
			// Hands callback.Excute to the home or back button of the shared common button panel.
			switch(state)
			{
			case Button.HOME:
				ogComBtn panelComBtn = TBsingleton<OutGameManager>.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
				panelComBtn.SetButtonHome( new EventDelegate.Callback(callback.Excute) );
				break;
			case Button.BACK:
				ogComBtn panelComBtn2 = TBsingleton<OutGameManager>.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
				panelComBtn2.SetButtonBack( new EventDelegate.Callback(callback.Excute) );
				break;

			default:
				break;
			}
		}

		public void PanelExit() 
		{
			this.Show(true);
		}
	}
}
