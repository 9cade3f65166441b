/*
 * Applies one operation to every tweener of a list it keeps by reference, with no group filter.
 * Play restarts each tween from its start, FastPlay jumps each to its end through
 * UITweenerListPlay.ChangeFastPlayState, Reset returns each to its start pose and disables it, and
 * Stop only disables, leaving the current pose.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

namespace UI
{
	//UIWEEnerのプレイ系の関数をまとめたクラス
	//全部再生でOK
	public class InitUITweenerListPlay
	{
		private List<UITweener> _uw_list;
		
		public InitUITweenerListPlay( List<UITweener> uw_list )
		{
			this._uw_list	= uw_list;
		}

		//全てのUITweenerを再生する
		public void Play()
		{
			UITweener uw;
			for(int i=0;i<this._uw_list.Count;i++)
			{
				uw	= this._uw_list[i];

				uw.enabled	= true;
				uw.tweenFactor	= 0f;//距離を０にして、再生する事で始点から再生する
				uw.PlayForward();
			}
		}
		
		public void FastPlay()
		{
			UITweener uw;
			for(int i=0;i<this._uw_list.Count;i++)
			{
				uw	= this._uw_list[i];
				
				UITweenerListPlay.ChangeFastPlayState( uw );
			}
		}

		public void Reset()
		{
			UITweener uw;
			for(int i=0;i<this._uw_list.Count;i++)
			{
				uw	= this._uw_list[i];

				uw.tweenFactor	= 0f;//距離を０にして、再生する事で始点から再生する
						
				//↓の関数で表示状態を戻す
				uw.Sample(0f, true);
						
				//これ書いとかないと挙動がおかしくなるかも
				uw.enabled = false;
			}
		}

		public void Stop()
		{
			UITweener uw;
			for(int i=0;i<this._uw_list.Count;i++)
			{
				uw	= this._uw_list[i];
				uw.enabled = false;
			}
		}


	}

}
