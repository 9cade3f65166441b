/*
 * Joins playback of one tweener list with completion tracking over another list, or over the same
 * list. InitUITweenerListPlay plays all the tweens while a UITweenersActiveFinishCallbacker
 * watches the tracked ones. Once every tracked tween that was active when tracking started has
 * finished or been disabled, the callbacker calls EndCallback, which disarms tracking and raises
 * this class's own event.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

namespace UI
{
	public class UITWPlayerAndActiveCallbacker
	{
		private List<UITweener>	_ut_list;
		private InitUITweenerListPlay	_ut_play;
		private UITweenersActiveFinishCallbacker	_callbacker;
		
		// UIの再生と完了を管理するクラス
		// 完了コールバックに含むUITweenerとUITweenerの再生が出来るほうとで配列が違う場合に使います 
		public UITWPlayerAndActiveCallbacker( List<UITweener> once_ut_list, List<UITweener> all_ut_list )
		{
			this._ut_list		= all_ut_list;
			this._ut_play		= new	InitUITweenerListPlay( all_ut_list );
			this._callbacker	= new	UITweenersActiveFinishCallbacker();

			// Only once_ut_list counts toward completion; tweens that are only in all_ut_list are
			// played but never waited for.
			this._callbacker.AddRange( once_ut_list );
			this._callbacker.EventRegister( EndCallback );
		}

		// UIの再生と完了を管理するクラス
		// 完了コールバックに含むUITweenerとUITweenerの再生が出来るほうと配列が同じ場合はこっち
		// Cancel関数は意識的に削除しました
		public UITWPlayerAndActiveCallbacker( List<UITweener> ut_list )
		{
			this._ut_list		= ut_list;
			this._ut_play		= new	InitUITweenerListPlay( ut_list );
			this._callbacker	= new	UITweenersActiveFinishCallbacker();

			this._callbacker.AddRange( ut_list );
			this._callbacker.EventRegister( EndCallback );
		}
		
		private event VoidDelegateCallback _event;

		public void Destory()
		{
			this._ut_list = null;
			this._event	=null;
			this._ut_play =	null;
			// The handler is removed before the callbacker's own Destroy unhooks its finishers.
			this._callbacker.EventRemove( EndCallback );
			this._callbacker.Destroy();
			this._callbacker = null;
		}
		
		//通常再生
		public void Play()
		{
			// Tracking is armed before the tweens start, and it only takes in objects that are
			// active at that moment.
			this._callbacker.FinishCallbackStart();
			this._ut_play.Play();
		}

		//一瞬で再生すますパターン
		public void FastPlay( bool callback_enable )
		{
			// With callback_enable true, tracking is armed before the instant play so its finishes
			// can raise the event; with false, tracking is disarmed so the instant play raises
			// nothing.
			if( callback_enable )//擬似的に再生するけど、再生していないので処理が返って来ないパターン
			{
				this._callbacker.FinishCallbackStart();
			}
			else
			{
				this._callbacker.FinishCallbackReset();
			}
			this._ut_play.FastPlay();
		}

		public void Rest()
		{
			this._callbacker.FinishCallbackReset();
			this._ut_play.Reset();
		}
		
		
		//-------------------------------------
		//UITweenerネットワーク
		//-------------------------------------
		public void EventRegister( VoidDelegateCallback callback )
		{
			this._event += callback;
		}

		public void EventRemove( VoidDelegateCallback callback )
		{
			this._event -= callback;
		}
		
		public void EventClear()
		{
			this._event = null;
		}
		
		//UITweenのぴったし賞の参加者が全員終了した場合
		private void EndCallback()
		{
			// Tracking is disarmed before the listeners run, so a listener may call Play again to
			// start a new round.
			this._callbacker.FinishCallbackReset();
			if( this._event != null )
			{
				this._event();
			}
		}
	}
}
