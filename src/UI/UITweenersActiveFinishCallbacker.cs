/*
 * Fires callbacks once every tracked tween that was active when tracking started has either
 * finished or had its GameObject disabled. Each tween gets a Finisher that stays subscribed to the
 * tween's onFinished and to the shared MonoBehaviourEventListener's disable event, and it forwards
 * only while its callbacks are set. FinishCallbackStart arms the active finishers and records them
 * as pending. OnFinished marks each one done; when none is pending, it clears the round and calls
 * finishedCallback, finishedVoidDelegateCallback and the registered event, in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

namespace UI
{
	/// <summary>
	/// UITweenerのリストのリストを管理する(activeの状態で判断)
	/// 全部が再生されたらコールバックを呼びます
	/// </summary>
	public class UITweenersActiveFinishCallbacker
	{
		private event VoidDelegateCallback _event;

		public VoidDelegateCallback	finishedVoidDelegateCallback;	//全てのUITweenerが再生されたら呼ばれるコールバック
		public ISimpleCallback		finishedCallback;				//全てのUITweenerが再生されたら呼ばれるコールバック

		//-------------------------------------
		//継承先に持たせておくと遅延不要でいいです
		//-------------------------------------
		private List<Finisher>	_finisher_list;
		/// <summary>
		/// Holds only the finishers armed this round, with false while pending and true once
		/// finished or disabled.
		/// </summary>
		private Dictionary<Finisher,bool>	_finsh_callback_state_dict;

		//コンストラクタ
		public UITweenersActiveFinishCallbacker()
		{
			_finisher_list = new	List<Finisher>();
			_finsh_callback_state_dict		= new	Dictionary<Finisher,bool>();
		}
		
		public void Add( UITweener uw )
		{
			Finisher finish = new	Finisher( uw );	
			_finisher_list.Add( finish );
		}

		public void AddRange( List<UITweener> uws )
		{
			for(int i=0;i<uws.Count;i++)
			{
				Add( uws[i] );
			}
		}

		public void Destroy()
		{
			for( int i=0;i<_finisher_list.Count;i++)
			{
				_finisher_list[i].Destroy();
				_finisher_list[i]=null;
			}
			_finisher_list.Clear();
			_finsh_callback_state_dict.Clear();
		}


		//-------------------------------------
		//コールバック処理
		//-------------------------------------
		public void FinishCallbackStart()
		{
			// Resetting first drops the previous round; without it, Add would throw for finishers
			// still in the dictionary.
			FinishCallbackReset();

			for( int i=0;i<_finisher_list.Count;i++)
			{
				// Inactive objects are not armed, so they never hold up the round; if no object is
				// active, the dictionary stays empty and nothing fires.
				if( _finisher_list[i].IsActive() )
				{
					// A disable counts the same as a finish, so an object hidden mid-tween still
					// completes the round.
					_finisher_list[i].SetDiableCallback( OnFinished );
					_finisher_list[i].SetFinishedCallback( OnFinished );
					_finsh_callback_state_dict.Add( _finisher_list[i], false );
				}
			}
		}

		public void FinishCallbackReset()
		{
			_finsh_callback_state_dict.Clear();
			for( int i=0;i<_finisher_list.Count;i++)
			{
				_finisher_list[i].SetDiableCallback( null );
				_finisher_list[i].SetFinishedCallback( null );
			}
		}

		private void OnFinished( Finisher ut )
		{
			// Disarming keeps a second signal, such as a disable after the finish, from adding
			// this finisher back to a cleared dictionary and firing again. Example: three
			// finishers are armed; two finish, giving true, true, false; the third is disabled,
			// all three are true, the dictionary is cleared and the callbacks run.
			ut.SetDiableCallback( null );
			ut.SetFinishedCallback( null );
			_finsh_callback_state_dict[ut]=true;

			// The Count check stops an empty dictionary from firing; once everything is done the
			// dictionary is cleared before the callbacks, so each round fires once and a callback
			// may start the next round.
			if( !_finsh_callback_state_dict.ContainsValue( false ) &&
				_finsh_callback_state_dict.Count > 0 )
			{
				_finsh_callback_state_dict.Clear();

				if( finishedCallback != null )
				{
					finishedCallback.Excute();
				}
				if( finishedVoidDelegateCallback != null )
				{
					finishedVoidDelegateCallback();
				}
				if( this._event != null )
				{
					this._event();
				}
			}
		}

		/// <summary>
		/// オブジェクト非表示になったら、UITweenの再生が終わるより先にコールバックが来た場合の対処
		/// </summary>
		private class Finisher
		{
			private GameObject							_go;
			private UITweener							_uw;
			private MonoBehaviourEventListener			_listener;
			private Callback							_finished_callback;
			private Callback							_disable_callback;
		
			public delegate void Callback( Finisher owner );



			//コンストラクタ
			public Finisher(UITweener uw)
			{
				// The subscriptions made here stay until Destroy removes them.
				this._go		= uw.gameObject;
				this._uw		= uw;
				this._listener	= MonoBehaviourEventListener.Get( uw.gameObject );
				
				EventDelegate.Add( this._uw.onFinished, OnFinished );
				this._listener.on_disable_event += OnDisable;
			}

			public void Destroy()
			{
				EventDelegate.Remove( this._uw.onFinished, OnFinished );
				this._listener.on_disable_event -= OnDisable;
				this._go				= null;
				this._uw				= null;
				this._listener			= null;
				_finished_callback		= null;
				_disable_callback		= null;
			}
			
			private void OnFinished()
			{
				if( this._finished_callback != null )
				{
					this._finished_callback( this );
				}
			}
			
			private void OnDisable()
			{
				if( this._disable_callback != null )
				{
					this._disable_callback( this );
				}
			}

			//パブリック関数
			public bool IsActive()
			{
				return	this._go.activeInHierarchy && this._go.activeSelf;
			}
			public void SetFinishedCallback( Callback callback )
			{
				this._finished_callback	= callback;
			}
			public void SetDiableCallback( Callback callback )
			{
				this._disable_callback	= callback;
			}
		}
		
		//-------------------------------------
		//Event Call
		//-------------------------------------
		public void EventRegister( VoidDelegateCallback callback )
		{
			this._event += callback;
		}

		public void EventRemove( VoidDelegateCallback callback )
		{
			this._event -= callback;
		}
	}

}
