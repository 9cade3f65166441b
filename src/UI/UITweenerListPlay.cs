/*
 * Plays, fast-forwards or resets only those tweens of a list whose tweenGroup equals a given id;
 * the list is kept by reference.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

namespace UI
{
	public class UITweenerListPlay
	{
		private List<UITweener> _uw_list;

		public UITweenerListPlay( List<UITweener> uw_list )
		{
			this._uw_list	= uw_list;
		}
		
		public void Play( int target_group_id )
		{
			UITweener uw;
			for(int i=0;i<this._uw_list.Count;i++)
			{
				uw	= this._uw_list[i];
				if( target_group_id == uw.tweenGroup )
				{
					uw.enabled	= true;
					uw.tweenFactor	= 0f;//距離を０にして、再生する事で始点から再生する
					uw.PlayForward();
				}
			}
		}

		public bool IsPlaying()
		{
			// Ignores the group: the result is true when any Once-style tween is still enabled,
			// and Loop or PingPong tweens never count.
			for(int i=0;i<this._uw_list.Count;i++)
			{
				//IN以外は使ってないのでめんどくさいけどIN以外はとりあえず無視、コールしてるほうが対応してちょ
				if( this._uw_list[i].style == UITweener.Style.Once && this._uw_list[i].enabled )
					return	true;
			}
			return	false;
		}


		public void Reset( int target_group_id )
		{
			UITweener uw;
			for(int i=0;i<this._uw_list.Count;i++)
			{
				uw	= this._uw_list[i];
				if( target_group_id == uw.tweenGroup )
				{
					uw.tweenFactor	= 0f;//距離を０にして、再生する事で始点から再生する
					
					//↓の関数で表示状態を戻す
					uw.Sample(0f, true);
					
					//これ書いとかないと挙動がおかしくなるかも
					uw.enabled = false;
				}
			}
		}

		public void FastPlay( int target_group_id )
		{
			UITweener uw;
			for(int i=0;i<this._uw_list.Count;i++)
			{
				uw	= this._uw_list[i];;
				if( target_group_id == uw.tweenGroup )
				{
					ChangeFastPlayState( uw );
				}
			}
		}

		/// <summary>
		/// Shows a tween's end state at once. It sets tweenFactor to 1 and zeroes delay and
		/// duration so that PlayForward applies the end value immediately, then restores delay and
		/// duration.
		/// </summary>
		public static void ChangeFastPlayState( UITweener uw )
		{
			uw.enabled = false;
							
			//距離を１にしてから、再生して、距離と持続時間戻す事でサンプル状態とする
			uw.tweenFactor = 1f;
	
			float	d = uw.delay;
			float	s = uw.duration;
	
			uw.delay = 0;	// 即値の為
			uw.duration = 0;// 即値の為

			uw.PlayForward();

			uw.delay = d;
			uw.duration = -1;// UITWeenから持って来たのでこれやると良いみたいです
			// a is never used; the getter is read while duration is -1, before the real duration
			// is restored.
			float a = uw.amountPerDelta;	// 即値の為 //どうやら持続時間とかが変わると、速度をリセットしないといけないようなので

			uw.duration = s;
		}

	}
}
