/*
 * Drives NGUI tween animations under one GameObject in numbered groups, with one callback per
 * group. Init collects, for each requested group, the child UITweeners whose tweenGroup matches,
 * stores that group's factor and callback, and points each collected tweener's finish event at one
 * shared handler. Play restarts a group and counts its tweeners. The shared handler counts down
 * and, at zero, calls the callback of the group played last. Init must run before Play, Stop or
 * Reset, which read the arrays and the root object it fills.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	public class GachaAnimeSet
	{
		List<UITweener>[] _tweeners;
		EventDelegate.Callback[] _finishedCallbackes;
		EventDelegate.Callback _finishedCallback;
		int[] _groups;

		int _animeTweenerCount; // アニメーションが設定されたTweener数をカウント：0となった時にコールバック

		GameObject _gameObj;

		public GachaAnimeSet() { }

		public void Init(GameObject go, Groups[] groups)
		{
			_tweeners = new List<UITweener>[groups.Length];
			_finishedCallbackes = new EventDelegate.Callback[groups.Length];
			_groups = new int[groups.Length];

			_gameObj = go;	// Resetを呼べるように記録しておく・・・

			for(int i=0; i<groups.Length; ++i) {
				_tweeners[i] = new List<UITweener>();
				_groups[i] = groups[i]._group;

				_finishedCallbackes[i] = groups[i]._callbackFunc;

				// AddTweener disables every child tweener on each pass, not only the matching
				// ones, so after Init all tweeners stay disabled until Play.
				AddTweener( go, groups[i]._group, _tweeners[i], groups[i]._factor, OnFinishedCB ) ;
			}
		}


		void AddTweener( GameObject go, int twGroup, List<UITweener> uiTws, float twFactor, EventDelegate.Callback OnFinished )
		{
			var tws = go.GetComponentsInChildren<UITweener>() ;
			if (tws!=null && 0<tws.Length ) {
				for(int i=0; i<tws.Length ; ++i ) {
					UITweener at = tws[i] ;
					at.enabled = false ;
					at.ignoreTimeScale = false ;
					if( twGroup == at.tweenGroup ) {
						at.tweenFactor = twFactor ;
						at.ignoreTimeScale = false ;

						at.SetOnFinished( OnFinished );

						uiTws.Add( at ) ;
					}
				}
			}
		}

		/// <summary>
		/// Every group's tweeners share this handler. With a group of three tweeners, the callback
		/// fires on the third finish.
		/// </summary>
		void OnFinishedCB()
		{
			// Tweenerに渡したコールバックから呼ばれる
			_animeTweenerCount -= 1;
			if(_animeTweenerCount==0) {
				if (_finishedCallback!=null) {
					_finishedCallback();
				}
			}
		}

		/// <summary>
		/// Returns the list of the first matching group, or null when the group was not passed to
		/// Init; GetCallback uses the same lookup.
		/// </summary>
		List<UITweener> GetTweener(int group)
		{
			for(int i=0; i<_groups.Length; ++i) {
				if (_groups[i] == group) {
					return _tweeners[i];
				}
			}
			return null;
		}

		EventDelegate.Callback GetCallback(int group)
		{
			for(int i=0; i<_groups.Length; ++i) {
				if (_groups[i] == group) {
					return _finishedCallbackes[i];
				}
			}
			return null;
		}

		public void Play(int group)
		{
			var uiTws = GetTweener(group);
			if (uiTws!=null) {
				_finishedCallback = GetCallback (group);
				// Resetting here means that a Play made before the previous group finished drops
				// that group's pending count. A group with no tweeners leaves the count at zero,
				// and its callback is never called.
				_animeTweenerCount = 0;

				for (int i = 0; i < uiTws.Count; ++i) {
					UITweener at = uiTws [i];
					at.enabled = true;
					at.tweenFactor = 0.0f; // animeStart!
					at.ResetToBeginning ();
					at.PlayForward ();

					_animeTweenerCount += 1;
				}
			}
		}
		public void Stop(int group)
		{
			var uiTws = GetTweener(group);
			if (uiTws != null) {
				for (int i = 0; i < uiTws.Count; ++i) {
					UITweener at = uiTws [i];
					if (at.tweenGroup == group) {
						at.enabled = false;
					}
				}
			}
		}

		public void Reset()
		{
			GameObject go = _gameObj ;
			UITweener[] tws = go.GetComponentsInChildren<UITweener>() ;
			if( tws != null && 0<tws.Length ) {
				for( int i=0 ; i<tws.Length ; ++i )
				{
					UITweener at = tws[i] ;
					at.ResetToBeginning() ;
					at.enabled = false ;
					at.ignoreTimeScale = false ;
				}
			}
		}


		public class Groups
		{
			public int _group;
			public float _factor;
			public EventDelegate.Callback _callbackFunc;
			public Groups(int group, float factor, EventDelegate.Callback cbFunc) {
				this._group = group;
				this._factor = factor;
				this._callbackFunc = cbFunc;
			}
		}
	}
}
