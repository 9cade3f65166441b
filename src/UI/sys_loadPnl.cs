/*
 * A loading panel with an optional black background that tracks its own show and hide progress
 * with counters. Create instantiates the prefab inactive under the UI root. Through the base
 * AddInOutTweenr it gathers in, out and loop tweens from the "kotatsu" and "load" children, plus
 * in and out tweens from "black", each with finish callbacks. Show(false) sets each counter to its
 * list size and plays; each finish decrements the counter, and at zero the panel becomes ready.
 * Show(true) plays the out tweens and deactivates the panel when they are done. ConnectingAnime
 * polls IsShow and IsHide to order its requests.
 */
using System.Collections.Generic;
using UnityEngine;
using brivovio;

namespace UI
{
	public class sys_loadPnl : PanelBase
	{
		private GameObject _black;					//黒テクスチャ
		protected List<UITweener> _uiTwBlackIns;	//黒画像アニメtype = 1
		protected List<UITweener> _uiTwBlackOuts;	//黒画像アニメtype = 2
		private bool _enableBlack;					//黒アニメ再生
		private bool _blackReady;					//黒アニメ再生完了
		/// <summary>
		/// Each counter is set to the size of a tween list at Show and decremented by each finish
		/// callback. For example, with two black in tweens the count goes 2, then 1, then 0, and
		/// only then is _blackReady set.
		/// </summary>
		private int _inBlackAnimeCount;				//黒アニメ件数
		private int _outBlackAnimeCount;			//黒アニメ件数

		//panel生成
		public override void Create(GameObject go)
		{
			//プレハブからpanelを作成
			_panel = GameObject.Instantiate(go) as GameObject;
			_panel.name = go.name;

			//UIルートに追加
			_panel.transform.SetParent(UIRootPanelManager.Instance.GetUIRoot().transform, false);

			//非表示
			_panel.SetActive(false);

			//完了情報を保存
			_uipanel = _panel.GetComponent<UIPanel>();

			//初期化
			_ready = false;
			_uiTwLoops = null;
			_uiTwIns = null;
			_uiTwOuts = null;
			_userInCallback = null;
			_userOutCallback = null;

			//黒テクスチャを取得
			_black = TBmonoBehaviour.SearchAssignPass(_panel.transform, "black");
			_black.SetActive(false);
			_uiTwBlackIns = new List<UITweener>();
			_uiTwBlackOuts = new List<UITweener>();
			// The black tweens get no loop list and have their own counters, so they never touch
			// _ready.
			AddInOutTweenr(_black, _uiTwBlackIns, _uiTwBlackOuts, null, new EventDelegate.Callback(this.OnInBlackAnimeFinished), new EventDelegate.Callback(this.OnOutBlackAnimeFinished));

			//Tweener取得
			_uiTwLoops = new List<UITweener>();
			_uiTwIns = new List<UITweener>();
			_uiTwOuts = new List<UITweener>();
			GameObject go1 = TBmonoBehaviour.SearchAssignPass(_panel.transform, "kotatsu");									//『こたつ』文字全体
			// Both children share the same callbacks, so _inAnimeCount and _outAnimeCount count
			// the tweens of both together.
			AddInOutTweenr(go1, _uiTwIns, _uiTwOuts, _uiTwLoops, new EventDelegate.Callback(this.OnInLoadingAnimeFinished), new EventDelegate.Callback(this.OnOutLoadingAnimeFinished));
			GameObject go2 = TBmonoBehaviour.SearchAssignPass(_panel.transform, "load");										//『らめ』文字全体
			AddInOutTweenr(go2, _uiTwIns, _uiTwOuts, _uiTwLoops, new EventDelegate.Callback(this.OnInLoadingAnimeFinished), new EventDelegate.Callback(this.OnOutLoadingAnimeFinished));
		}
		
		//表示
		public override void Show( bool hide = false, int option = 0 )
		{
			//非完了
			_ready = false;
			
			// _ready is cleared before either branch, so IsShow stays false until the in tweens
			// have all finished again.
			if(hide == false)
			{
				//黒アニメの再生状況
				if(_enableBlack)
				{
					//アニメーション件数を取得
					_inBlackAnimeCount = this._uiTwBlackIns.Count;

					//黒アニメ再生状態
					this._blackReady = false;

					//表示
					_black.SetActive(true);
					//アニメ再生
					PlayAnimation(PLAY.INIT, this._uiTwBlackIns);
				}else
				{
					//非表示
					_black.SetActive(false);
				}

				//アニメーション件数を取得
				_inAnimeCount = this._uiTwIns.Count;
					
				//表示
				_panel.SetActive(true);

				//アニメ再生
				PlayAnimation( PLAY.INIT, _uiTwIns );
				// Loop tweens play alongside but are not counted.
				PlayAnimation( PLAY.LOOP, _uiTwLoops );
			}else
			{
				//黒アニメの再生状況
				if(_black.activeSelf)
				{
					//黒アニメ再生状態
					this._blackReady = false;

					//アニメーション件数を取得
					this._outBlackAnimeCount = this._uiTwBlackOuts.Count;

					//アニメ再生
					PlayAnimation(PLAY.INIT, this._uiTwBlackOuts);
				}

				//アニメーション件数を取得
				_outAnimeCount = this._uiTwOuts.Count;

				//アニメ再生
				PlayAnimation( PLAY.FINISH, _uiTwOuts );
			}
		}

		//黒テクスチャの再生状況
		public void SetBGActive(bool active)
		{
			// Read by Show(false) and by IsShow, so it should be set before showing;
			// ConnectingAnime calls it just before Show.
			_enableBlack = active;
		}

		//名前の設定
		public void SetName(string name)
		{
			this._panel.name = name;
		}

		//表示完了
		public bool IsShow()
		{
			//黒アニメの再生状況
			bool blackIsPlayed = true;
			if(_enableBlack)
			{
				//判定
				blackIsPlayed = _blackReady;
			}

			//全てのアニメ状況を返す
			return active && this.ready && blackIsPlayed;
		}

		//非表示完了
		public bool IsHide()
		{
			// Only the base active flag decides this; the black out tweens are not waited for.
			return !active;
		}

		//再生完了
		private void OnInLoadingAnimeFinished()
		{
			//アニメーション件数を減算
			if( 0 >= --_inAnimeCount )
			{
				//ここが再生終了位置
				//アニメ再生完了を取得。
				_ready = true;

				//ユーザー側のコールバック
				if(_userInCallback != null)
				{
					// Runs only after _ready has been set, so the callback sees the panel as
					// ready.
					_userInCallback();
				}
			}
		}
		
		//終了完了
		private void OnOutLoadingAnimeFinished()
		{
			//アニメーション件数を減算
			if( 0 >= --_outAnimeCount )
			{
				//ここが終了位置
				//パネル非表示
				_panel.SetActive(false);

				//ユーザー側のコールバック
				if(_userOutCallback != null)
				{
					// Runs after the panel has been deactivated.
					_userOutCallback();
				}
			}
		}

		//黒の再生完了
		private void OnInBlackAnimeFinished()
		{
			//アニメーション件数を減算
			if (0 >= --_inBlackAnimeCount)
			{
				//アニメ再生完了を取得。
				this._blackReady = true;
			}
		}
		
		//黒の終了完了
		private void OnOutBlackAnimeFinished()
		{
			//アニメーション件数を減算
			if (0 >= --_outBlackAnimeCount)
			{
			}
		}
	}
}
