using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using brivovio;
using UI;

//通信中のアニメーション表示する
public class ConnectingAnime : TBsingleton< ConnectingAnime >
{
	enum Request
	{ 
		Play,
		Stop,
	}

	private struct RequestInfo
	{
		public Request _request;
		public bool _enableBg;

		public RequestInfo( Request request, bool enableBg )
		{
			_request = request;
			_enableBg = enableBg;
		}
	}

	/// <summary>
	/// Requests run in order; the front one stays queued until the panel reaches the state it
	/// needs.
	/// </summary>
	private Queue< RequestInfo > _execQueue;
	private sys_loadPnl _panel;
	private bool _initilized = false;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	public static ConnectingAnime CreateInstance ()
	{
		// Initialize only starts loading; wait for initialized before calling Play, Stop or
		// Excute.
		var res = ConnectingAnime.Instance;
		res.Initialize();
		return res;
	}
	
	// 初期化
	private IEnumerator InitialSetupCoroutine(){

		_execQueue = new Queue<RequestInfo>();
		
		AssetBundleFileHandle abfHandle = AssetBundleFileManager.Instance.Load( AssetBundleFileConfig._loadPnl, true );

		int error = 0;
		while( !AssetBundleFileManager.Instance.IsLoaded(AssetBundleFileConfig._loadPnl, out error, true)){
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		GameObject go = abfHandle.GetAsset<GameObject>();
		_panel = new UI.sys_loadPnl();
		_panel.Create(go);
		_panel.SetName(typeof(ConnectingAnime).ToString());

		_initilized = true;
	}
    
	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	private bool Initialize()
	{
		_initilized = false;
		TaskWorker.Instance.AddTask( InitialSetupCoroutine(), false );
		return true;
	}

	//初期化の状態を取得
	public bool initialized
	{
		get{ return _initilized; }
	}

	//-------------------------------------

	// 指定周期で呼び出される
	public void Excute( float deltaTime )
	{
		// Returns early until the setup coroutine has created the queue.
		if( null == _execQueue || 0 >= _execQueue.Count ) { return; }
		
		RequestInfo currentRequestInfo = _execQueue.Peek();
		switch( currentRequestInfo._request )
		{
		case Request.Play:
			// Play waits for a full hide and Stop waits for a full show (a Stop on a hidden panel
			// is done at once), so quick Play/Stop pairs never cut an animation short.
			if( IsStop )
			{
				InnerPlay( currentRequestInfo._enableBg );
				_execQueue.Dequeue();
			}
			else if( IsPlay )
			{
				_execQueue.Dequeue();
			}
			break;

		case Request.Stop:
			if( IsPlay || IsStop )
			{
				InnerStop();
				_execQueue.Dequeue();
			}
			break;
		}
	}

	/// <summary>
	/// 制御内部的な再生処理
	/// </summary>
	private void InnerPlay( bool enableBg )
	{
		// Skips only when already shown or showing; the request is still taken off the queue.
		if ( _panel.ready ) { return; }
		//制御内部の処理で再生中の場合はアニメーションの再生処理しない
		if ( _panel.active ) { return; }

		_panel.SetBGActive( enableBg );
		_panel.Show();
	}

	/// <summary>
	/// 制御内部的な停止処理
	/// </summary>
	public void InnerStop()
	{
		//アニメーションの状態で判定
		if ( !_panel.active ) { return; }

		_panel.Show( true );
	}
	
	/// <summary>
	/// 通信アイコンの再生リクエスト
	/// </summary>
	/// <param name="enableBg">背景</param>
	public void Play(bool enableBg = true)
	{
		// Throws if called before setup has created the queue.
		_execQueue.Enqueue( new RequestInfo(Request.Play, enableBg));
	}
	
	// 再生中か
	public bool IsPlay{
		get{
			return _panel.IsShow();
		}
	}

	/// <summary>
	/// 再生要求終了
	/// </summary>
	public void Stop()
	{
		_execQueue.Enqueue( new RequestInfo(Request.Stop, false));
	}

	// 停止中か
	public bool IsStop{
		get{
			return _panel.IsHide();
		}
	}
}
