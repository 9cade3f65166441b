/*
 * Pairs InitUITweenerListPlay, which plays every tween in one list, with a
 * UITweenersFinishLightCallbacker built over the list whose completion matters. When that
 * callbacker reports completion, EndCallback stops it and raises this class's own event. Play and
 * FastPlay start the callbacker before the tweens, Rest stops it and returns the tweens to their
 * start, and Destory unhooks and drops all the parts.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

namespace UI
{
	/// <summary>
	/// オブジェクトの再生と再生完了のコールバックをセットにする
	/// </summary>
	public class UITWPlayerAndCallbacker
	{
		private List<UITweener>	_ut_list;
		private InitUITweenerListPlay	_ut_play;
		private UITweenersFinishLightCallbacker	_callbacker;
		
		/// <summary>
		/// 完了コールバックに含むUITweenerとUITweenerの再生が出来るほうとで配列が違う場合に使います 
		/// </summary>
		public UITWPlayerAndCallbacker( List<UITweener> once_ut_list, List<UITweener> all_ut_list )
		{
			this._ut_list		= all_ut_list;
			this._ut_play		= new	InitUITweenerListPlay( all_ut_list );
			// Only once_ut_list is handed over for completion; tweens that are only in all_ut_list
			// are played but not waited for.
			this._callbacker	= new	UITweenersFinishLightCallbacker( once_ut_list );
			this._callbacker.EventRegister( EndCallback );
		}

		/// <summary>
		/// 完了コールバックに含むUITweenerとUITweenerの再生が出来るほうと配列が同じ場合はこっち
		/// Cancel関数は意識的に削除しました
		/// </summary>
		public UITWPlayerAndCallbacker( List<UITweener> ut_list )
		{
			this._ut_list		= ut_list;
			this._ut_play		= new	InitUITweenerListPlay( ut_list );
			this._callbacker	= new	UITweenersFinishLightCallbacker( ut_list );
			this._callbacker.EventRegister( EndCallback );
		}
		
		private event VoidDelegateCallback _event;

		public void Destory()
		{
			this._ut_list = null;
			this._event	=null;
			this._ut_play =	null;
			this._callbacker.EventRemove( EndCallback );
			this._callbacker.Destroy();
			this._callbacker = null;
		}
		
		public int	GetFinisherNum()
		{
			// Passes the callbacker's count straight through.
			return	this._callbacker.GetFinisherNum();
		}
		
		//通常再生
		public void Play()
		{
			this._callbacker.CallbackStart();
			this._ut_play.Play();
		}

		//一瞬で再生すますパターン
		public void FastPlay( bool callback_enable )
		{
			// With callback_enable true, the callbacker is started before the instant play so
			// completion can be reported; with false it is stopped so nothing is raised.
			if( callback_enable )//擬似的に再生するけど、再生していないので処理が返って来ないパターン
			{
				this._callbacker.CallbackStart();
			}
			else
			{
				this._callbacker.CallbackStop();
			}
			this._ut_play.FastPlay();
		}

		public void Rest()
		{
			this._callbacker.CallbackStop();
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
			// The callbacker is stopped before the listeners run, so a listener can call Play
			// again and start fresh.
			this._callbacker.CallbackStop();
			if( this._event != null )
			{
				this._event();
			}
		}
	}

}
