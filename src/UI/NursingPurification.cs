//	NursingPurification.cs
//	お風呂洗浄クラス

using UnityEngine;
using System.Collections.Generic;
using System;

using brivovio;
using Kpi;
using Effect;
using UI.OutGame;

namespace UI
{
	/// <summary>
	/// Runs touch-wiping of a character's dirt. The owner calls setDirtData, then
	/// purificationStart, then Update every frame. Strokes wipe a 12x20 grid, and the result is
	/// folded back into the character's 60-entry dirt list. That list is sent through the
	/// NursingPanel, and receiveDirtData then starts the reward sequence.
	/// </summary>
	public class NursingPurification
	{
		/// <summary>
		/// Update moves through these in order: NONE, PRIF_START (wiping), PRIF_END, PRIF_END2,
		/// COMM, COMM_WAIT, SCCESS to SCCESS3, KIZUNA to KIZUNA3, and END. purificationCancel jumps
		/// to PRIF_CANCEL, which also lands in COMM_WAIT until receiveDirtData arrives.
		/// </summary>
		private enum State
		{
			NONE,

			PRIF_START,
			PRIF_END,
			PRIF_END2,
			PRIF_CANCEL,	// 汚れチェンジ

			BUCKET_START,
			BUCKET_END,

			COMM,			// 汚れデータ送信
			COMM_WAIT,
			SCCESS,			// お世話成功
			SCCESS2,		// エフェクト再生
			SCCESS3,
			
			KIZUNA,			// 絆レベルアップ演出
			KIZUNA2,		// エフェクト再生
			KIZUNA3,

			END,
		};

		[Serializable]
		public class DirtDataJson {
			/// <summary>
			/// The field name must stay dirtData, because getJson2DirtData wraps the stored list
			/// under that key before JsonUtility maps it by name.
			/// </summary>
			public List<byte> dirtData;
		}

		private const int TOUCH_BOX_SCALE = 2;
		private const float INK_ERASE_TIME = 1.0f;
		private const float EFFECT_ERASE_TIME = 1.0f;
		/// <summary>
		/// Render queues applied in purificationStart; the ink's higher queue makes Unity draw it
		/// after the background effect.
		/// </summary>
		private const int RENDER_QUEUE_BG_EFFECT = 3005;
		private const int RENDER_QUEUE_EFFECT = 3010;
		/// <summary>
		/// Seconds after a first Began touch in which another Began counts as a double tap.
		/// </summary>
		private const float THRESHOLD_DOUBLE_TAP_TIME = 0.2f;
		/// <summary>
		/// Seconds the clear effect stays visible after each drop in dirtLevel5.
		/// </summary>
		private const float CLEAR_TIME = 5.0f;
		private const float SCCESS_TIME = 0.5f;

		private State _state = State.NONE;
		/// <summary>
		/// Countdown in seconds shared by PRIF_END2, SCCESS2 and KIZUNA2; the state that sets it
		/// hands over to the one that reads it.
		/// </summary>
		private float _stateWait;

		private const float TOUCHSIZE = 0.12f;
		/// <summary>
		/// Virtual UI size taken from UIRoot.manualWidth and manualHeight; touch points are
		/// converted into this space before a grid cell is picked.
		/// </summary>
		private float _vScreenWidte;
		private float _vScreenHeight;
		private float _aspect;

		private NursingPanel _nursingPanel;
		private GameObject _go;
		private GameObject _ef_nursing_bg;
		private GameObject _ef_nursing_clear01;
		private GameObject _ef_nursing_dust00;
		private GameObject _ef_nursing_fin_00;
		private GameObject _ef_nursing_fin_01;
		private GameObject _ef_nursing_change;
		private GameObject _ef_nursing_kizunaup;
		private GameObject _ef_nursing_ink;

		private NursingEffect _nursingBgEffect;
		private NursingInkEffect _nursingInkEffect;
		private NursingSimpleEffect _nursingClear01Effect;
		private NursingSimpleEffect _nursingDust00Effect;
		private NursingSimpleEffect _nursingFin00Effect;
		private NursingSimpleEffect _nursingFin01Effect;
		private NursingSimpleEffect _nursingChangeEffect;
		private NursingSimpleEffect _nursingKizunaupEffect;

		private CarePanel _carePanel;
		private CareGreatPanel _careGreatPanel;

		private GameObject _handTowel;
		private GameObject _handTowelWK;
		private List<GameObject> _handTowelObj;
		private TrailRenderer _trailRenderer;
		private GameObject _effectHClear;

		private Camera _camera;

		private float _clearTime;
		private bool _panelRun;
		private bool _panelPause;
		private bool _dirtCancel;

		/// <summary>
		/// Coarse level from NursingData.getDirtLevel; touchControll ignores input while it is 5,
		/// and touchDirt only ever lowers it.
		/// </summary>
		public int dirtLevel5;
		/// <summary>
		/// Integer percentage of dirty cells over _dirtMax, recomputed by setDirtValue; reaching 0
		/// during PRIF_START ends the wiping.
		/// </summary>
		public int dirtLevel100;
		private int _dirtMax;
		/// <summary>
		/// Last 12x20 cell under the finger's centre; touchDirt runs only when this changes.
		/// </summary>
		private int _touchPos;
		/// <summary>
		/// 60 bytes, 6 columns by 10 rows; setCharData makes it the same list object the character
		/// data holds.
		/// </summary>
		private List<byte> _dirtData;
		/// <summary>
		/// 240 entries, 12 columns by 20 rows, each 0 or 1; every dirt cell owns a 2x2 block, and
		/// wiping drives entries to 0.
		/// </summary>
		private byte[] _touchData;
		private bool _touchStart;

		UserInfoManger.CHAR_DATA _currentCharData;
		private UnityEngine.Vector3 _lastTouchPos;
		private bool _startInk;

		private DirtPanel2 _dirtPanel;
		
		private float _tracePX;
		private float _traceTotalPX;
		private float _traceSePX;

		// 誤操作防止
		private bool _doubleTap;
		/// <summary>
		/// True only for the frame a touch began, and only outside NONE and PRIF_START; SCCESS3 and
		/// KIZUNA3 wait on it.
		/// </summary>
		private bool _singleTap;
		private float _doubleTapTime;

		private Rankup_kizunaPnl _rankupKizunaPnl;
		private int _receive_success;
		private int _receive_tie_exp;
		private Rankup_kizunaPnl.CharaData _receive_charaData;

		private int frame = 0; 


		public NursingPurification( NursingPanel nursingPanel, GameObject _go )
		{
			_nursingPanel = nursingPanel;

			// 画面サイズ取得
			UIRoot uiRoot = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot();
			// Without a UIRoot the constructor returns here, before any effect, panel or the
			// camera is assigned.
			if( null == uiRoot )
			{
				debLog("NursingPanel UIRoot UIRoot NG");
				return;
			}
			_vScreenWidte = uiRoot.manualWidth;
			_vScreenHeight = uiRoot.manualHeight;
			_aspect = _vScreenWidte / _vScreenHeight;

			// Each effect prefab is fetched from the asset bundle manager, instantiated and
			// parented under "Effect". The clear effect goes under "EffectH/Clear" instead, so
			// that touchDirt can move it with that node's TweenPosition.
			GameObject effect = TBmonoBehaviour.SearchAssignPass( _go.transform, "Effect" );
			_effectHClear = TBmonoBehaviour.SearchAssignPass( _go.transform, "EffectH/Clear" );

			_ef_nursing_bg = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( EfAssetList.EFFECT_LIST_IDX.EF_NURSING_BG, false );
			_ef_nursing_bg = GameObject.Instantiate( _ef_nursing_bg ) as GameObject;
			_ef_nursing_bg.transform.SetParent( effect.transform, false );
			_nursingBgEffect = new NursingEffect( _ef_nursing_bg );
			_nursingBgEffect.reset();

			_ef_nursing_clear01 = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( EfAssetList.EFFECT_LIST_IDX.EF_NURSING_CLEAR01, false );
			_ef_nursing_clear01 = GameObject.Instantiate( _ef_nursing_clear01 ) as GameObject;
			_ef_nursing_clear01.transform.SetParent( _effectHClear.transform, false );
			_nursingClear01Effect = new NursingSimpleEffect( _ef_nursing_clear01 );
			
			_ef_nursing_dust00 = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( EfAssetList.EFFECT_LIST_IDX.EF_NURSING_DUST00, false );
			_ef_nursing_dust00 = GameObject.Instantiate( _ef_nursing_dust00 ) as GameObject;
			_ef_nursing_dust00.transform.SetParent( effect.transform, false );
			_nursingDust00Effect = new NursingSimpleEffect( _ef_nursing_dust00 );
			
			_ef_nursing_fin_00 = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( EfAssetList.EFFECT_LIST_IDX.EF_NURSING_FIN_00, false );
			_ef_nursing_fin_00 = GameObject.Instantiate( _ef_nursing_fin_00 ) as GameObject;
			_ef_nursing_fin_00.transform.SetParent( effect.transform, false );
			_nursingFin00Effect = new NursingSimpleEffect( _ef_nursing_fin_00 );
			
			_ef_nursing_fin_01 = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( EfAssetList.EFFECT_LIST_IDX.EF_NURSING_FIN_01, false );
			_ef_nursing_fin_01 = GameObject.Instantiate( _ef_nursing_fin_01 ) as GameObject;
			_ef_nursing_fin_01.transform.SetParent( effect.transform, false );
			_nursingFin01Effect = new NursingSimpleEffect( _ef_nursing_fin_01 );

			_ef_nursing_change = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( EfAssetList.EFFECT_LIST_IDX.EF_NURSING_CHANGE, false );
			_ef_nursing_change = GameObject.Instantiate( _ef_nursing_change ) as GameObject;
			_ef_nursing_change.transform.SetParent( effect.transform, false );
			_nursingChangeEffect = new NursingSimpleEffect( _ef_nursing_change );

			_ef_nursing_kizunaup = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( EfAssetList.EFFECT_LIST_IDX.EF_NURSING_KIZUNA_UP, false );
			_ef_nursing_kizunaup = GameObject.Instantiate( _ef_nursing_kizunaup ) as GameObject;
			_ef_nursing_kizunaup.transform.SetParent( effect.transform, false );
			_nursingKizunaupEffect = new NursingSimpleEffect( _ef_nursing_kizunaup );
			
			_ef_nursing_ink = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( EfAssetList.EFFECT_LIST_IDX.EF_NURSING_INK, false );
			_ef_nursing_ink = GameObject.Instantiate( _ef_nursing_ink ) as GameObject;
			_ef_nursing_ink.transform.SetParent( effect.transform, false );
			_nursingInkEffect = new NursingInkEffect( _ef_nursing_ink );


			_carePanel = TBsingleton<OutGameManager>.Instance.GetPanelInstance<CarePanel>( OutGameManager.PanelID.NursingCare );
			_careGreatPanel = TBsingleton<OutGameManager>.Instance.GetPanelInstance<CareGreatPanel>( OutGameManager.PanelID.NursingCareGreat );

			_dirtPanel = TBsingleton<OutGameManager>.Instance.GetPanelInstance<DirtPanel2>( OutGameManager.PanelID.DirtPanel );
			// Both start as the panel's template towel; startDirt replaces _handTowelWK with each
			// new clone, and resetDirtPanel points it back at the template.
			_handTowel = _handTowelWK = _dirtPanel._handTowel;

			// ステージカメラ取得
			Transform UIRootTransform = uiRoot.transform;
			Transform cameraTransform = UIRootTransform.Find( "Camera" );

			// touchControll uses this camera to turn screen touches into world positions.
			_camera = cameraTransform.gameObject.GetComponent<Camera>();

			_rankupKizunaPnl = TBsingleton<CommonPanel>.Instance.GetPanelInstance<Rankup_kizunaPnl>( CommonPanel.PanelID.SystemRankupKizuna );
			
			purificationPanelOff();

			_state = State.NONE;
			_clearTime = 0;
			_panelRun = true;
			_dirtCancel = false;

			_touchStart = false;

			// 誤操作防止
			_doubleTap = false;
			_singleTap = false;
			_doubleTapTime = 0;
		}

		public void Destroy()
		{
			// Destroys the towel clones and rebuilds _dirtData from the touch grid before the
			// effects are released.
			resetDirtPanel();

			_state = State.NONE;
			
			_nursingBgEffect.Destroy();
			_nursingBgEffect = null;
			GameObject.Destroy( _ef_nursing_bg );
			_ef_nursing_bg = null;

			_nursingClear01Effect.Destroy();
			_nursingClear01Effect = null;
			GameObject.Destroy( _ef_nursing_clear01 );
			_ef_nursing_clear01 = null;

			_nursingDust00Effect.Destroy();
			_nursingDust00Effect = null;
			GameObject.Destroy( _ef_nursing_dust00 );
			_ef_nursing_dust00 = null;

			_nursingFin00Effect.Destroy();
			_nursingFin00Effect = null;
			GameObject.Destroy( _ef_nursing_fin_00 );
			_ef_nursing_fin_00 = null;

			_nursingFin01Effect.Destroy();
			_nursingFin01Effect = null;
			GameObject.Destroy( _ef_nursing_fin_01 );
			_ef_nursing_fin_01 = null;

			_nursingChangeEffect.Destroy();
			_nursingChangeEffect = null;
			GameObject.Destroy( _ef_nursing_change );
			_ef_nursing_change = null;

			_nursingKizunaupEffect.Destroy();
			_nursingKizunaupEffect = null;
			GameObject.Destroy( _ef_nursing_kizunaup );
			_ef_nursing_kizunaup = null;
			
			_nursingInkEffect.Destroy();
			_nursingInkEffect = null;
			GameObject.Destroy( _ef_nursing_ink );
			_ef_nursing_ink = null;
		}

		/* ------------------------------ public function ------------------------------ */
		public void purificationStart()
		{
			_nursingBgEffect.SetRenderQueue( RENDER_QUEUE_BG_EFFECT );
			_nursingInkEffect.SetRenderQueue( RENDER_QUEUE_EFFECT );

			_nursingBgEffect.reset();
			_nursingInkEffect.reset();

			_ef_nursing_bg.SetActive( true );

			// BGM
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( SoundManager.BGM_ID.NURSING_WASHING, true, 1.0f );

			_dirtCancel = false;
			
			// Update calls touchControll only in PRIF_START, so wiping begins with this
			// assignment.
			_state = State.PRIF_START;
			_panelPause = false;
			_panelRun = true;
		}
		
		public void purificationExit( bool kansha )
		{
			// Hides every effect. When a character was set, the touch grid is folded back into its
			// dirt list and the stain display is refreshed; with kansha true the main BGM is not
			// restarted.
			purificationPanelOff();
			
			if( null != _currentCharData )
			{
				setCharData();
				_dirtPanel.setDirtStainEffe( _currentCharData );
			}			

			// BGM
			if( !kansha ) {
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( SoundManager.BGM_ID.NURSING_MAIN_BGM, true, 1.0f );
			}
		}

		public void purificationPause()
		{
			// Fades the ink and stops the touch SE; Update then returns early until
			// purificationContinue or purificationCancel clears _panelPause.
			_nursingInkEffect.fadeoutOff( INK_ERASE_TIME );

			endDirt();

			_panelPause = true;
		}

		public void purificationContinue()
		{
			_panelPause = false;
		}

		public void purificationCancel()
		{
			_panelPause = false;
			// Kept so that the normal success panel is told about the cancel in SCCESS.
			_dirtCancel = true;
			_state = State.PRIF_CANCEL;
		}

		//------------------------
		//バケツ
		public void bucketStart()
		{
		}
		public void bucketExit( bool kansha )
		{
		}
		public void bucketCancel()
		{
		}
		//------------------------

		public void boyChangeStart()
		{
			_ef_nursing_change.SetActive( true );
		}
		public void boyChangeExit()
		{
			_ef_nursing_change.SetActive( false );
		}

		private void purificationPanelOff()
		{
			_ef_nursing_bg.SetActive( false );
			_ef_nursing_clear01.SetActive( false );
			_ef_nursing_dust00.SetActive( false );
			_ef_nursing_fin_00.SetActive( false );
			_ef_nursing_fin_01.SetActive( false );
			_ef_nursing_change.SetActive( false );
			_ef_nursing_kizunaup.SetActive( false );
			_ef_nursing_ink.SetActive( false );
		}

		private void setCharData()
		{
			byte[] data = touch2DirtData();
			// One new list is assigned to both the character data and _dirtData, so a later
			// in-place change to either shows in both.
			_currentCharData.dirtData = this._dirtData = new List<byte>( data );
			_currentCharData.dirtValue = dirtLevel100;
		}

		public void clearCharData()
		{
			// With every touch entry at 0, touch2DirtData yields all zeros whatever the threshold,
			// so the character is stored clean.
			for( int i = 0; i < _touchData.Length; ++i )
			{
				_touchData[i] = 0;
			}
			dirtLevel5 = 0;
			dirtLevel100 = 0;
			setCharData();
		}

		public void setDirtData( UserInfoManger.CHAR_DATA charData )
		{
			_currentCharData = charData;

			// セーブデータ用
			_dirtData = charData.dirtData;
			// A list shorter than 60 entries is passed to NursingData.addDirtLevelData and then
			// re-read from charData, since touch2DirtData reads 60 entries.
			if( 60 > _dirtData.Count ) {
				NursingData.addDirtLevelData( charData );
				_dirtData = charData.dirtData;
			}

			// 洗浄データ用
			_dirtMax = NursingData.getDirtMax( charData );
			dirtLevel100 = charData.dirtValue;
			dirtLevel5 = NursingData.getDirtLevel( charData.dirtValue );

			_touchData = dirt2TouchData();
			// -1 matches no cell, so the first move in touchControll always calls touchDirt.
			_touchPos = -1;
		}

		// 汚れ20x30⇒触り箇所12x20に変更
		private byte[] dirt2TouchData()
		{
			// Expands the 6x10 dirt grid into the 12x20 touch grid. Dirt row r (i = 6r) starts at
			// touch index 24r, and column j fills entries 2j and 2j+1 in that row and in the row
			// below (+12). Example: dirt index 7 (i=6, j=1) gives idxL 26, so touch entries 26,
			// 27, 38 and 39 get 1 when that byte is non-zero.
			byte[] p_byte = new byte[240];
			for( int i=0; i<_dirtData.Count; i+=6 )
			{
				for( int j=0; j<6; j++)
				{
					int idxL = i * 2 * 2 + j * 2;
					int idxH = idxL + ( 6 * 2 );
					byte dirt = _dirtData[ i + j ];
					if( 0 != dirt )
					{
						dirt = 1;
					}

					p_byte[ idxL ]		= dirt;
					p_byte[ idxL + 1 ]	= dirt;
					p_byte[ idxH ]		= dirt;
					p_byte[ idxH + 1 ]	= dirt;
				}
			}
			return p_byte;
		}
		
		// 触り箇所12x20⇒汚れ20x30に変更
		private byte[] touch2DirtData()
		{
			// Folds the touch grid back. A dirt cell stays dirty while enough of its four touch
			// entries remain, keeping its saved byte (or 1 without _dirtData); otherwise it
			// becomes 0.
			byte[] p_byte = new byte[ 60 ];
			
			for( int i=0; i<10; i++)
			{
				for( int j=0; j<6; j++)
				{
					int idxL = i * 6 * 2 * 2 + j * 2;
					int idxH = idxL + ( 6 * 2 );
					int dIdx = i * 6 + j;

					byte dirt = 0;
					// Sets how many of the 4 entries must remain: 1 when dirtLevel5 is 4 or more,
					// 2 for levels 2 and 3, and 3 below 2. Example: at dirtLevel5 3, a block with
					// two unwiped entries stays dirty, while a block with one is cleared.
					int level = 1;
					if( 4 > dirtLevel5 )
					{
						level = 2;
					}
					if( 2 > dirtLevel5 )
					{
						level = 3;
					}
					if( level <= ( _touchData[ idxL ] + _touchData[ idxL + 1 ] + _touchData[ idxH ] + _touchData[ idxH + 1 ] ) )
					{
						dirt = 1;
						if( null != _dirtData )
						{
							dirt = _dirtData[ dIdx ];
						}
					}
					p_byte[ dIdx ] = dirt;
				}
			}
			return p_byte;
		}

		public void touchControll( bool controll = true )
		{
			frame++;
			
			if( 5 == dirtLevel5 ) 
			{
				return ;
			}

			// タッチイベントのフェーズごとに分岐させる
			switch( TBinput.GetTouchPhase( 0 ) )
			{
			// タップの開始
			case TBinput.TouchPhase.Began:

				// Reset on every new touch; Moved wipes only after a Began with controll true has
				// set it.
				_startInk = false;

				Vector2 beganPosition = new Vector2();

				if( controll &&
				   TBinput.GetBeganPosition( 0, ref beganPosition ) )
				{
					Vector3 worldPosition = _camera.ScreenToWorldPoint( new Vector3( beganPosition.x, beganPosition.y, 0.0f ) );
					_startInk = true;

					worldPosition.z = 0f;
					//Instanceでタップに位置に生成するのをやめてとりあえずあらかじめ配置しとく方法も用意しときました

						_traceSePX = _traceTotalPX = 0;
					{
						_ef_nursing_ink.SetActive( true );
						_ef_nursing_ink.transform.position = worldPosition;
						
						_nursingInkEffect.reset();
						
						// Switching the dust effect off and on restarts it at the new point.
						_ef_nursing_dust00.SetActive( false );
						_ef_nursing_dust00.SetActive( true );
						_ef_nursing_dust00.transform.position = worldPosition;
					}
					startDirt( worldPosition );
					_lastTouchPos = worldPosition;
				}
				break;

			// タッチを指したまま移動させた
			// 	タッチを指したままほとんど移動させなかった
			case TBinput.TouchPhase.Moved:
			case TBinput.TouchPhase.Stationary:
				
				Vector2 movePosition = new Vector2();
				
				// タッチの位置座標を取得できない場合、append処理を行わない
				if( TBinput.GetMovePosition( 0, ref movePosition ) )
				{
					Vector3 worldPosition = _camera.ScreenToWorldPoint( new Vector3( movePosition.x, movePosition.y, 0.0f ) );

					//ScreenToWorldPoint()をした時のz座標はカメラの開始位置からの距離
					worldPosition.z = 0f;

					//------------------------
					//ここで触っている切れ端12x20座標を取得する予感はしている
					float screenRate = UnityEngine.Screen.height / _vScreenHeight;
					// Converts world coordinates into the virtual UI space. fx maps world x -1..1
					// to 0.._vScreenWidte when the screen aspect equals _aspect, and fy maps world
					// y 1 to 0 and -1 to _vScreenHeight, so rows grow downward. Example: y 0 with
					// a height of 1136 gives fy 568.
					float fx = ( UnityEngine.Screen.width / ( _aspect * UnityEngine.Screen.height ) ) * _vScreenWidte * worldPosition.x * 0.5f + _vScreenWidte * 0.5f;
					float fy = ( worldPosition.y * -1 + 1.0f ) * 0.5f * _vScreenHeight;
					int index = getTouchArea12x20( fx, fy );
					// Four diagonal samples, 12 units across and 8 units up or down from the
					// centre, widen the wipe beyond the finger's own cell.
					int ind_t = getTouchArea12x20( fx + 12, fy + 8 );
					int ind_b = getTouchArea12x20( fx + 12, fy - 8 );
					int ind_l = getTouchArea12x20( fx - 12, fy + 8 );
					int ind_lb = getTouchArea12x20( fx - 12, fy - 8 );

					//------------------------
					if( _startInk ) 
					{
						if( controll ) 
						{
							//タッチ位置間距離計測
							float tX = _lastTouchPos.x - worldPosition.x;
							float tY = _lastTouchPos.y - worldPosition.y;
							// Distance moved this frame in world units, added to both running
							// totals; moveDirt uses _traceSePX to time the repeated SE.
							_tracePX = Mathf.Sqrt( tX * tX + tY * tY );
							
							_traceTotalPX += _tracePX;
							_traceSePX += _tracePX;
							
							_lastTouchPos = worldPosition;

							//水スプレーエフェクト移動追加
							_ef_nursing_ink.transform.position = worldPosition;
							//追加分
							_ef_nursing_dust00.transform.position = worldPosition;
							
							moveDirt( worldPosition );

							bool bUpdate = false;

							// Entries are 0 or 1, so one pass clears them; if two samples hit the
							// same cell, the second finds 0 and changes nothing.
							if( 0 < _touchData[ index ] ) 
							{
								_touchData[ index ]--;
								bUpdate = true;
							}
							if( 0 < _touchData[ ind_t ] ) 
							{
								_touchData[ ind_t ]--;
								bUpdate = true;
							}
							if( 0 < _touchData[ ind_b ] ) 
							{
								_touchData[ ind_b ]--;
								bUpdate = true;
							}
							if( 0 < _touchData[ ind_l ] ) 
							{
								_touchData[ ind_l ]--;
								bUpdate = true;
							}
							if( 0 < _touchData[ ind_lb ] ) 
							{
								_touchData[ ind_lb ]--;
								bUpdate = true;
							}
							
							// タッチしたインデックスが触っている箇所と異なる場合、判定する
							if( _touchPos != index ) 
							{
								_touchPos = index;
								touchDirt();
							}

							// 汚れの少なくとも1箇所が0になっていたら、該当インデックスをフェードアウトさせる
							if( bUpdate ) 
							{
								// Rescans all 60 blocks and fades out each block whose four touch
								// entries are all 0, including blocks faded earlier.
								for( int t=0; t<10; t++ )
								{
									for( int r=0; r<6; r++)
									{
										int idxL = t * 6 * 2 * 2 + r * 2;
										int idxH = idxL + ( 6 * 2 );
										
										if( 1 > _touchData[ idxL ] + _touchData[ idxL + 1 ] + _touchData[ idxH ] + _touchData[ idxH + 1 ] ) 
										{
											_dirtPanel.dirtFadeOff( t * 6 + r );
										}
									}
								}
							}
						}
						else 
						{
							//最後の再生
							Vector3 center = (_lastTouchPos + worldPosition) / 2.0f;
							
							_ef_nursing_ink.transform.position = center;
							_ef_nursing_dust00.transform.position = center;
						}
					}
				}
				
				break;
				
				// タッチを離した
			case TBinput.TouchPhase.Ended:
				
				Vector2 endPosition = new Vector2();
				
				// タッチの位置座標を取得できない場合、append処理を行わない
				if( TBinput.GetMovePosition( 0, ref endPosition ) )
				{
					Vector3 worldPosition = _camera.ScreenToWorldPoint( new Vector3( endPosition.x, endPosition.y, 0.0f ) );
					worldPosition.z = 0f;
					
					//タッチ位置間距離計測
					float tX = _lastTouchPos.x - worldPosition.x;
					float tY = _lastTouchPos.y - worldPosition.y;
					_tracePX = Mathf.Sqrt( tX * tX + tY * tY );
					
					_traceTotalPX += _tracePX;
					_traceSePX += _tracePX;
					
					_lastTouchPos = worldPosition;
				}
				
				// The ink fade and SE stop run even when no end position was returned.
				_nursingInkEffect.fadeoutOff( INK_ERASE_TIME );

				//音消す
				endDirt();
				
				break;
				
				// タッチを指した後にタップ領域の外で指を離した & タップが無効になった
				// 使用しない場合はdefaultに登録
			case TBinput.TouchPhase.Canceled:
			case TBinput.TouchPhase.DoNot:
				break;
				
				// タップなし
			default:
				break;
			}
		}

		public void Update()
		{
			// While stopped or paused nothing advances, including tap tracking and the
			// clear-effect timer.
			if( _panelRun == false ||
			   _panelPause == true )
			{
				return;
			}

			//------------------------
			//シングルタップ判定
			if( State.NONE != _state &&
			   State.PRIF_START != _state ) 
			{
				_doubleTap = false;
				_singleTap = false;
				
				var phase = TBinput.GetTouchPhase( 0 );
				if( TBinput.TouchPhase.Began == phase ) 
				{
					_singleTap = true;
					if( 0 == _doubleTapTime ) 
					{
						_doubleTapTime = THRESHOLD_DOUBLE_TAP_TIME;
					}
					else 
					{
						_doubleTap = true;
					}
				}
				// The timer counts down and clamps at 0, which re-arms the first-tap branch.
				_doubleTapTime -= UnityEngine.Time.deltaTime;
				if( 0 > _doubleTapTime ) { _doubleTapTime = 0f; }
			}
			//------------------------
			switch( _state )
			{
				
			case State.PRIF_START:
				
				touchControll();
				
				break;
				
			case State.PRIF_END:
				// With controll false a new touch cannot start a stroke; a stroke already running
				// only moves the effects until it ends.
				touchControll( false );

				_nursingInkEffect.fadeoutOff( EFFECT_ERASE_TIME );
				_nursingBgEffect.fadeoutOff( EFFECT_ERASE_TIME );
				_dirtPanel.dirtPanelFade();

				// A 1.3 s pause for the fades before the mop SE and purificationEnd.
				_stateWait = 1.3f;
				_state = State.PRIF_END2;
				break;

			case State.PRIF_END2:
				touchControll( false );
				if( 0 < _stateWait ) {
					_stateWait -= UnityEngine.Time.deltaTime;
					if( 0 >= _stateWait )
					{
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SoundManager.SE_ID.OUTGAME_NURSING_MOP );
						_nursingPanel.purificationEnd();
						// Setting this to 0 makes COMM clear every saved dirt byte before sending.
						dirtLevel5 = 0;
						_state = State.COMM;
					}
				}
				break;

			// キャンセル時だけ呼ばれるはず
			case State.PRIF_CANCEL:
				touchControll( false );
				
				_state = State.COMM_WAIT;
				setCharData();
				// Sends the partial progress with true as the last argument; COMM sends false.
				_nursingPanel.sendDirtData( dirtLevel100, getDirtDataJson(), true );
				break;
				
			case State.COMM:
				
				// After a finished wash every byte is zeroed, so setCharData writes an all-zero
				// list whatever the touch grid holds.
				if( 0 == dirtLevel5 ) {
					for(int dirtIdx = 0; dirtIdx < _dirtData.Count; dirtIdx ++ ) {
						_dirtData[dirtIdx]	= (byte)0;
					}
				}

				touchControll( false );
				
				_state = State.COMM_WAIT;
				setCharData();
				_nursingPanel.sendDirtData( dirtLevel100, getDirtDataJson(), false );
				break;
				
			// Stays here until receiveDirtData switches the state to SCCESS.
			case State.COMM_WAIT:
				touchControll( false );
				break;

			case State.SCCESS:
				// Success 0 shows the normal care panel with the cancel flag; any other value
				// shows the great panel. Both display the experience as "+N".
				if( 0 == _receive_success )
				{
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SoundManager.SE_ID.OUTGAME_NURSING_SUCCESS1 );
					
					// ご褒美演出再生
					_ef_nursing_fin_00.SetActive( true );
					
					// 通常成功演出再生
					_carePanel.Show( false );
					_carePanel.setText( "+" + _receive_tie_exp );
					_carePanel.setCancel( _dirtCancel );
				}
				else
				{
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SoundManager.SE_ID.OUTGAME_NURSING_SUCCESS2 );
					
					_ef_nursing_fin_01.SetActive( true );
					
					_careGreatPanel.Show( false );
					_careGreatPanel.setText( "+" + _receive_tie_exp );
				}

				// The kizunaup effect needs positive experience and non-null chara data, the same
				// test KIZUNA uses for the rank-up panel.
				if( 0 < _receive_tie_exp && null != _receive_charaData )
				{
					_ef_nursing_kizunaup.SetActive( false );
					_ef_nursing_kizunaup.transform.position = new Vector3( -0.1834f, 0.7645f, 0.0f );
					_ef_nursing_kizunaup.SetActive( true );
				}

				// Seven seconds of reward display before a tap in SCCESS3 can close it.
				_stateWait = 7.0f;
				_state = State.SCCESS2;
				break;

			case State.SCCESS2:
				_stateWait -= UnityEngine.Time.deltaTime;
				if( 0 > _stateWait )
				{
					_state = State.SCCESS3;
				}
				break;

			case State.SCCESS3:
				if( _singleTap ) 
				{
					// ご褒美演出終了
					if( 0 == _receive_success )
					{
						_ef_nursing_fin_00.SetActive( false );
						_carePanel.Show( true );
					}
					else
					{
						_ef_nursing_fin_01.SetActive( false );
						_careGreatPanel.Show( true );
					}
					_state = State.KIZUNA;
				}
				break;

			case State.KIZUNA:
				// Shows the rank-up panel and sends the UnitLevelUp KPI with the experience value;
				// otherwise it goes straight to END.
				if( 0 < _receive_tie_exp && null != _receive_charaData )
				{
					List<Rankup_kizunaPnl.CharaData> charaDatas = new List<Rankup_kizunaPnl.CharaData>();
					charaDatas.Add( _receive_charaData );
					_rankupKizunaPnl.SetCharaList( charaDatas, Rankup_kizunaPnl.FlowState.Nursing );
					// 演出開始
					_rankupKizunaPnl.Show( false );
					
					// UnitLevelUpのKPIはここで送る
					KpiManager.sendKPI( KpiManager.EVENT.UnitLevelUp, "Level", _receive_tie_exp );
					
					_stateWait = 7.0f;
					_state = State.KIZUNA2;
				}
				else
				{
					_state = State.END;
				}
				break;
				
			case State.KIZUNA2:
				_stateWait -= UnityEngine.Time.deltaTime;
				if( 0 > _stateWait )
				{
					_state = State.KIZUNA3;
				}
				break;
				
			case State.KIZUNA3:
				if( _singleTap ) 
				{
					// エフェクト終了
					_rankupKizunaPnl.Show( true );
					_state = State.END;
				}
				break;

			case State.END:
				
				// The dirt panel is hidden and reset only when no dirt remains, so a cancelled
				// partial wash keeps its stains.
				if( 0 == dirtLevel100 ) {
					_dirtPanel.dirtPanelOff();
					_dirtPanel.resetDirtObj();
				}
				_nursingPanel.purificationExit();
				// Update does nothing more until purificationStart sets _panelRun again.
				_panelRun = false;
				break;
			}

			if( 0 < _clearTime ) {
				_clearTime -= UnityEngine.Time.deltaTime;
				if( 0 >= _clearTime ) {
					_clearTime = 0;
					_ef_nursing_clear01.SetActive( false );
				}
			}
		}
		
		private int getTouchArea12x20( float fx, float fy )
		{
			// Maps a virtual-space point to a 12x20 index. The outer 10% on each side is clamped
			// away, the rest is split into 12 columns, and the full height into 20 rows, so the
			// result stays in 0..239. Example: width 640 leaves 64..576 with columns 42.67 wide,
			// so fx 300 is column 5. Height 1136 gives rows 56.8 high, so fy 568 is row 10 and the
			// index is 125.
			float pMargineX			= _vScreenWidte * 0.1f;
			float pMargineRightX	= _vScreenWidte - pMargineX;
			float pScreenWidth		= pMargineRightX - pMargineX;

			if( pMargineX > fx )
			{
				fx = pMargineX;
			}
			else if( pMargineRightX <= fx )
			{
				// Subtracting 1 keeps the rightmost value inside column 11.
				fx = pMargineRightX - 1;
			}
			fx -= pMargineX;


			if( 0 > fy )
			{
				fy = 0;
			}
			else if( _vScreenHeight <= fy )
			{
				fy = _vScreenHeight - 1;
			}

			int tX	= (int)( fx / ( pScreenWidth / 12 ) );
			int tY	= (int)( fy / ( _vScreenHeight / 20 ) );
			int t12index = 12 * tY + tX;

			return t12index;
		}

		private void touchDirt()
		{
			// Recomputes dirtLevel100; each drop in the coarse level plays the clear effect and
			// the wipe SE once.
			setDirtValue();

			int dirt5 = NursingData.getDirtLevel( dirtLevel100 );
			if( dirtLevel5 > dirt5 )
			{
				dirtLevel5 = dirt5;
				
				_ef_nursing_clear01.SetActive( true );

				TweenPosition clearTw = _effectHClear.GetComponent<TweenPosition>();
				// The tween runs from the last world touch position scaled by Screen.height to the
				// fixed target (0, 650), restarting from its beginning each time.
				clearTw.from.x = _lastTouchPos.x * Screen.height;
				clearTw.from.y = _lastTouchPos.y * Screen.height;
				clearTw.to.x = 0;
				clearTw.to.y = 650;
				
				clearTw.ResetToBeginning();
				clearTw.PlayForward();
				_clearTime = CLEAR_TIME;
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SoundManager.SE_ID.OUTGAME_NURSING_WIPE );
			}
			
			// Reaching 0% while wiping sends Update into the ending sequence.
			if( 0 == dirtLevel100 && State.PRIF_START == _state )
			{
				_state = State.PRIF_END;
			}
		}

		private void startDirt( Vector3 pos )
		{
			// ハンドタオル
			GameObject towelO = GameObject.Instantiate(_handTowelWK) as GameObject;
			towelO.transform.parent = _handTowelWK.transform.parent;
			towelO.name = _handTowelWK.name;
			_handTowelWK = towelO;
			_handTowelObj.Add (towelO.gameObject);
			
			_trailRenderer = _handTowelWK.GetComponent<TrailRenderer>();

			// トレイルレンダラー設定
			_trailRenderer.startWidth = TOUCHSIZE;
			_trailRenderer.endWidth = TOUCHSIZE;
			_trailRenderer.transform.position = pos;
			// An infinite trail time keeps the whole stroke visible until the towel object is
			// destroyed.
			_trailRenderer.time = float.PositiveInfinity;
			_trailRenderer.sharedMaterial.shader = Shader.Find("00:Caltenex/TBMask");
			
			//音鳴らす
			_touchStart = true;
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SoundManager.SE_ID.OUTGAME_NURSING_TOUCH );
		}

		private void moveDirt( Vector3 pos )
		{
			if( _touchStart ) {
				//ハンドタオル移動
				_trailRenderer.transform.position = pos;
				
				//一定時間で再度SE
				if( 0.6f < _traceSePX )
				{
					if( !TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlaySE( (int)SoundManager.SE_ID.OUTGAME_NURSING_TOUCH ) ) 
					{
						_traceSePX = 0;
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SoundManager.SE_ID.OUTGAME_NURSING_TOUCH );
					}
				}
			}
		}

		private void endDirt()
		{
			// Acts once per stroke, so pause and touch release can both call it.
			if( _touchStart ) {
				// 音消す
				_touchStart = false;
				if( TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlaySE( (int)SoundManager.SE_ID.OUTGAME_NURSING_TOUCH ) ) {
					TBsingletonMonoBehaviour<SoundManager>.Instance.StopSE( (int)SoundManager.SE_ID.OUTGAME_NURSING_TOUCH );
				}
			}
		}

		public void receiveDirtData( int success, int tie_exp, Rankup_kizunaPnl.CharaData charaData )
		{
			// Stores the server result for the SCCESS and KIZUNA states and starts the reward
			// sequence.
			_receive_success = success;
			_receive_tie_exp = tie_exp;
			_receive_charaData = charaData;
			
			_state = State.SCCESS;
		}
		
		public void resetDirtPanel()
		{
			// The first call only creates the list. Later calls destroy every clone, rebuild
			// _dirtData from the touch grid when one exists, and return the working towel to the
			// template.
			if( null != _handTowelObj ) {
				for ( int i = 0; i < _handTowelObj.Count; ++i ) {
					GameObject.Destroy(_handTowelObj[i]);
				}
				_handTowelObj.Clear();

				if( null != _touchData ) {
					byte[] p_byte = touch2DirtData();
					_dirtData = new List<byte>( p_byte );
				}

				// ハンドタオル
				_handTowelWK = _handTowel;
			}
			else {
				_handTowelObj = new List<GameObject>();
			}
		}

		public void dirtPanelOn()
		{
			_dirtPanel.dirtPanelOn();
		}

		public void dirtPanelFade()
		{
			_dirtPanel.dirtPanelFade();
		}

		public void dirtPanelOff()
		{
			_dirtPanel.dirtPanelOff();
		}

		private void setDirtValue()
		{
			byte[] p_byte = touch2DirtData();
			int count = 0;
			for( int i = 0; i < p_byte.Length; ++i )
			{
				if( 0 < p_byte[i] )
				{
					count++;
				}
			}
			// Integer percentage; for example, 15 dirty cells with _dirtMax 30 gives 50. _dirtMax
			// must be above 0, since integer division by zero throws DivideByZeroException.
			dirtLevel100 = count * 100 / _dirtMax;
		}

		public string getDirtDataJson()
		{
			// Builds a brace-wrapped comma list such as "{1,0,2}"; an empty list gives "{}".
			// getJson2DirtData reverses this.
			String json = "{";
			for( int dirtLp = 0; dirtLp < _dirtData.Count; dirtLp ++ ) {
				json += _dirtData[dirtLp].ToString();
				if( dirtLp < _dirtData.Count - 1 ) {
					json += ",";
				}
			}
			json += "}";
			
			return json;
		}

		public List<byte> getJson2DirtData( String json )
		{
			try {
				// Rewrites "{1,0}" as {"dirtData":[1,0]} so JsonUtility can fill DirtDataJson; any
				// exception returns 60 zero bytes instead.
				json = json.Replace("{", "{\"dirtData\":[");
				json = json.Replace("}", "]}");

				DirtDataJson dirtDataJson = JsonUtility.FromJson<DirtDataJson>(json);
				return dirtDataJson.dirtData;
			}
			catch( System.Exception ) {
				byte[] p_byte = new byte[ 60 ];
				return new List<byte>( p_byte );
			}
		}


		private void debLog( string log )
		{
		}
	}
}
