/*
 * Remembers which tweens the last Play or FastPlay touched, so that Reset undoes only those. Both
 * methods first Reset the previous set, then run every tween of the requested group and record it.
 * active_mode also turns the matching GameObjects on when they are played and off when they are
 * reset.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

namespace UI
{
	public class UITweenerListPlayState
	{
		private bool			_is_played;
		private List<UITweener> _uw_list;
		private List<UITweener>	_played_uw_list;//再生したUITweenリスト 再生終了したら解除する
		
		public UITweenerListPlayState( List<UITweener> uw_list )
		{
			_is_played		= false;
			this._uw_list	= uw_list;
			_played_uw_list	= new List<UITweener>();
		}

		public bool IsPlayed
		{
			get
			{
				return	_is_played;
			}
		}

		public bool isEmpty
		{
			get
			{
				return this._uw_list.Count == 0;
			}
		}
		
		public bool Play( int target_group_id, bool active_mode = false )
		{
			// Reset gets this call's active_mode, so the previous set is deactivated only if the
			// current call passes true.
			Reset( active_mode );

			// IsPlayed becomes true even when no tween matches, while the return value reports
			// whether any did; for example, group 3 with no group-3 tweens returns false but
			// leaves IsPlayed true.
			this._is_played = true;
			bool	is_played = false;
			UITweener uw;
			for(int i=0;i<this._uw_list.Count;i++)
			{
				uw	= this._uw_list[i];
				if( target_group_id == uw.tweenGroup )
				{
					is_played = true;
					uw.enabled	= true;
					uw.tweenFactor	= 0f;//距離を０にして、再生する事で始点から再生する
					uw.PlayForward();
					_played_uw_list.Add( uw );
					if( active_mode )
					{
						uw.gameObject.SetActive( true );
					}
				}
			}

			return	is_played;
		}
		
		public bool FastPlay( int target_group_id, bool active_mode = false )
		{
			Reset( active_mode );
			this._is_played = true;
			bool	is_played = false;
			UITweener uw;
			for(int i=0;i<_uw_list.Count;i++)
			{
				uw	= this._uw_list[i];
				if( target_group_id == uw.tweenGroup )
				{
					is_played = true;
					UITweenerListPlay.ChangeFastPlayState( uw );
					_played_uw_list.Add( uw );
					if( active_mode )
					{
						uw.gameObject.SetActive( true );
					}
				}
			}

			return	is_played;
		}
		
		public void Reset( bool active_mode = false )
		{
			this._is_played = false;
			UITweener uw;
			for(int i=0;i<this._played_uw_list.Count;i++)
			{
				uw	= this._played_uw_list[i];
				uw.tweenFactor	= 0f;//距離を０にして、再生する事で始点から再生する
						
				//↓の関数で表示状態を戻す
				uw.Sample(0f, true);
						
				//これ書いとかないと挙動がおかしくなるかも
				uw.enabled = false;
				if( active_mode )
				{
					uw.gameObject.SetActive( false );
				}
			}
			// Cleared so the next Reset does not touch these tweens again.
			_played_uw_list.Clear();
		}


	}
}
