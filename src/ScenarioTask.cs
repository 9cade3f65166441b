/*
 * Plays a scripted story scene by walking the scenario's records slot by slot and running one
 * state object per slot. The owner calls Execute each frame, which updates a state machine.
 * STaskReadTask reads the task code at (_recordno, _taskIndex), maps it through the scenario
 * parameter table to an index into _tasks, and switches to that state. Each task state applies its
 * effect in Enter, waits in Execute for a timer, load, tap or panel flag, then bumps _taskIndex
 * and returns to READ_TASK. Finished dialogue lines pass through a shared wait state first.
 * Playback ends when both counters become -1.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DBaccessor;
using brivovio;
using UI;

/// <summary>
/// Holds the playback position (_recordno, _taskIndex), the panels borrowed from the owning
/// Scenario and the background bundle now in use. The nested state classes read and change these
/// fields directly through their entity argument. Create it with MakeInstance, call Execute every
/// frame until it returns false, then call Final to release the background.
/// </summary>
public class ScenarioTask {

	/// <summary>
	/// Created in Initialize and set to null in Final, so Execute must not be called after Final.
	/// </summary>
	TBstateMachine< ScenarioTask >	_machine	= null;			// ステートマシンを所有して内部的に管理する.

	/// <summary>
	/// Index order matters: READ_TASK passes paramDB.get_value(taskCode) straight to ChangeState as
	/// an index into this array, so inserting or reordering entries changes which state each
	/// scenario code selects. Because the array is static, every ScenarioTask shares these state
	/// objects and the fields they keep between Enter and Execute, such as _dispTime.
	/// </summary>
	static TBstate< ScenarioTask >[] _tasks = new TBstate< ScenarioTask >[]
	{
		new STaskReadTask(),				// 0
		new STaskDispStory(),				// 1
		new STaskDispToBeContinued(),		// 2
		new STaskDispTitle(),				// 3
		new STaskDirectionQuake(),			// 4

		new STaskCharAllAction(),			// 5
		new STaskCharAllExpression(),		// 6
		new STaskCharAllEmotion(),			// 7
		new STaskShowMessage(),				// 8

		new STaskChar01Pos(),				// 9
		new STaskChar02Pos(),				// 10
		new STaskChar01InOut(),				// 11
		new STaskChar02InOut(),				// 12
		new STaskChar01Expression(),		// 13
		new STaskChar02Expression(),		// 14
		new STaskChar01Emotion(),			// 15
		new STaskChar02Emotion(),			// 16
		new STaskChar01Action(),			// 17
		new STaskChar02Action(),			// 18
		new STaskChar01Move(),				// 19
		new STaskChar02Move(),				// 20
		new STaskCharTalk(),				// 21
		new STaskScreenFade(),				// 22
		new STaskChangeBG(),				// 23
		new STaskChar01ChangingCostume(),	// 24
		new STaskChar02ChangingCostume(),	// 25
		new STaskClearMessage(),			// 26
	};

	/// <summary>
	/// The wait state is not in _tasks, so no table value can select it; it is reached only through
	/// ChangeWaitNextState, which STaskCharTalk calls when a line is fully shown.
	/// </summary>
	static TBstate< ScenarioTask > _waitNextTask= new STaskWaitNext();

	Scenario							_scenario;		// 所有者.
	ScenarioData						_scenarioData;	// 参照する台本.
	/// <summary>
	/// The four panels are copied from the owning Scenario in Initialize. The states use _panel for
	/// characters, text and background, _fadePnl for screen fades and as a second tap source,
	/// _startPnl for the opening title and _endPnl for the closing card.
	/// </summary>
	UI.sys_fadePnl						_fadePnl;
	UI.story_scenarioPnl				_panel;
	UI.scenario_startPnl				_startPnl;
	UI.scenario_endPnl					_endPnl;

	/// <summary>
	/// The background bundle now on screen. STaskChangeBG unloads the previous handle when it
	/// installs a new one, and Final unloads whatever is left at the end.
	/// </summary>
	internal	AssetBundleFileHandle	_asbfBG;

	[SerializeField]
	int									_recordno	= 0;
	[SerializeField]
	int									_taskIndex	= 0;

	/// <summary>
	/// Last stage position of the left (index 0) and right (index 1) character, written by the Pos
	/// and Move states. The Action states pass this position to the panel, and the Emotion states
	/// flip the effect when it is 1 to 5. The starting 0 gives no flip.
	/// </summary>
	int[]								_nowCharPoss= new int[2];

	/// <summary>
	/// Private so that instances come only from MakeInstance, which always runs Initialize before
	/// returning the object.
	/// </summary>
	ScenarioTask(){}

	// 自身のインスタンスを作成して渡す.
	public	static	ScenarioTask	MakeInstance(Scenario scenario)
	{
		var	ret	= new ScenarioTask();
		// Initialize reads the panels from scenario at once and calls into the fade panel, so the
		// Scenario must already have them assigned.
		ret.Initialize(scenario);
		return ret;
	}

	// 初期化.
	bool	Initialize(Scenario scenario)
	{
		_scenario		= scenario;
		_scenarioData	= scenario._scenarioData;

		_fadePnl		= scenario._fadePnl;
		_panel			= scenario._panel;
		_startPnl		= scenario._startPnl;
		_endPnl			= scenario._endPnl;

		_fadePnl.SetLayer(8);

		// Playback always starts at record 0, slot 0, whatever the scenario data holds.
		_recordno		= 0;
		_taskIndex		= 0;

		// ChangeState forwards to the machine, so the machine must be created first; selecting
		// READ_TASK here makes the first update read slot 0.
		_machine		= new TBstateMachine<ScenarioTask>( this );
		ChangeState( (int)TaskNo.READ_TASK );

		return true;
	}

	// 終了.
	public	void	Final()
	{
		// Only a loaded handle is unloaded. The field is cleared either way, so a second Final
		// skips this step.
		if(_asbfBG != null && _asbfBG.isLoaded())
		{
			AssetBundleFileManager.Instance.Unload(_asbfBG);
		}
		_asbfBG	= null;

		_machine	= null;
	}

    // 毎フレーム動く.
    public	bool	Execute( float delta_frame )
    {
		// States move the counters during this update, so the end check below already sees this
		// frame's step.
		_machine.Update( delta_frame );
		// Both counters are -1 only after READ_TASK saw a skip request or the end of the record
		// chain; returning false tells the caller that the scenario is over.
		if( _recordno == -1 && _taskIndex == -1 )
		{
			return false;
		}
		return true;
    }

	/// <summary>
	/// task is an index into _tasks, not a raw scenario task code; READ_TASK converts codes through
	/// the parameter table first.
	/// </summary>
	void	ChangeState(int task)
	{
		_machine.ChangeState( _tasks[task] );
	}

	void	ChangeWaitNextState()
	{
		_machine.ChangeState( _waitNextTask );
	}

	/***********************************************
     * ステート.
	 ***********************************************/

	// 背景切り替え.
	public	class	STaskChangeBG			: TBstate< ScenarioTask >
	{
		/// <summary>
		/// The background is loaded asynchronously: Enter starts the load by the bundle id that the
		/// parameter table gives for the slot's task param, and Execute waits for it before
		/// swapping, then runs the display timer.
		/// </summary>
		AssetBundleFileHandle	_abfh	= null;

		float	_dispTime	= 0.0f;

		/// <summary>
		/// False until the new atlas is on the panel; it splits Execute into a loading phase and a
		/// timing phase.
		/// </summary>
		bool	_changedBG	= false;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	tparam		= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
			var	id			= paramDB.get_assetBundleFile( tparam );
			_abfh			= AssetBundleFileManager.Instance.Load(id);

			// The timer counts down only after the swap, so a slow load adds to the time the scene
			// stays on this slot.
			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
			_changedBG	= false;
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			if(_changedBG == false)
			{
				if(_abfh.isLoaded() == false)
				{
					return;
				}

				// Takes the bundle's GameObject asset and hands its UIAtlas component to the
				// panel.
				GameObject	prefab	= _abfh.GetAsset<GameObject>();

				entity._panel.ChangeBG(prefab.GetComponent<UIAtlas>());

				// The previous background is released only after the panel has switched to the new
				// atlas. The entity then owns the new handle, which Final or the next background
				// change unloads.
				if(entity._asbfBG != null && entity._asbfBG.isLoaded())
				{
					AssetBundleFileManager.Instance.Unload(entity._asbfBG);
				}
				entity._asbfBG	= _abfh;

				_changedBG	= true;
			}
			else
			{
				// Timer example: a value param of 1.5 with delta_frame 0.5 gives 1.0, 0.5, 0.0 and
				// then -0.5, so the state leaves on the fourth timing tick, because the test is
				// strictly below zero.
				_dispTime -= delta_frame;
				if( _dispTime < 0.0f )
				{
					entity._taskIndex++;
					entity.ChangeState((int)TaskNo.READ_TASK);
				}
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		/// <summary>
		/// Like every state except READ_TASK and the wait state, this one reports its type by
		/// looking up its own ParamIndex entry in the scenario parameter table.
		/// </summary>
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.BGCHANGE );
			return type;
		}
	}

	// 左のキャラのアクション.
	public	class	STaskChar01Action		: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			// The slot's task param is a key into the parameter table, and its value is the action
			// number. The action targets the left position stored in _nowCharPoss[0], not a
			// character id, so it follows the last Pos or Move task for that side.
			var	actionType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
			var	actionNo	= paramDB.get_value( actionType );
			entity._panel.PlayCharacterAction( entity._nowCharPoss[ 0 ], actionNo );

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_01ACTION );
			return type;
		}
	}

	// 左のキャラの衣装替え.
	public	class	STaskChar01ChangingCostume	: TBstate< ScenarioTask >
	{
		float								_dispTime		= 0.0f;
		AssetBundleFileHandle				_oldAbfh		= null;
		AssetBundleFileHandle				_abfh			= null;
		int									_charId;
		int									_cosId;
		/// <summary>
		/// Stays true when there is nothing to change, so Execute goes straight to the timer. It is
		/// set false only when a new bundle load was started.
		/// </summary>
		bool								_changedCostume	= false;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			// The LEFT table value picks the character column to read from the record;
			// get_characters gives the character id, and 0 or less means no left character, which
			// skips the change.
			var	charNo		= paramDB.get_value( (int)ParamIndex.LEFT );
			_oldAbfh		= null;
			_abfh			= null;
			_changedCostume	= true;

			_charId			= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if( 0 < _charId )
			{
				_cosId			= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				// Only a costume that belongs to this character is loaded; otherwise nothing
				// changes but the timer still runs.
				bool	isCos	= CharaCostumeData.IsCharaCostume(_charId, _cosId);
				if(isCos)
				{
					AssetBundleFileHandle	oldAbfh		= null;
					// The character's current bundle is released and its entry removed before the
					// new one loads. If that handle had refCount 1, it is kept in _oldAbfh so
					// Execute can wait until it has fully unloaded before the new costume is used.
					if(entity._scenario._charResources.TryGetValue(_charId, out oldAbfh) == true)
					{
						if(oldAbfh.refCount == 1)
						{
							_oldAbfh	= oldAbfh;
						}
						AssetBundleFileManager.Instance.Unload(oldAbfh);
						entity._scenario._charResources.Remove(_charId);
					}

					var	costumeDB	= TBsingleton<TBDBManager>.Instance._characterCostumeAccessor;
					// The costume id picks the bundle through the costume table.
					var	bundleNo	= costumeDB.get_StandBase01Set(_cosId);
					_abfh			= AssetBundleFileManager.Instance.Load(bundleNo);
					_changedCostume	= false;
				}
			}

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			if(_changedCostume == false)
			{
				// Waits for the old bundle to reach UNLOADED. A handle that had more than one
				// reference was not kept, so it is not waited for.
				if(_oldAbfh != null && _oldAbfh.state != AssetBundleFileHandle.State.UNLOADED)
				{
					return;
				}

				// Then waits for the new bundle to finish loading.
				if(_abfh != null && _abfh.isLoaded() == false)
				{
					return;
				}

				// The old entry was removed in Enter, so this registers the new handle as the
				// character's resource before the panel switches costumes.
				entity._scenario._charResources.Add(_charId, _abfh);
				entity._panel.ChangeCostume(_charId, _cosId);
				_changedCostume	= true;
			}
			else
			{
				_dispTime -= delta_frame;
				if( _dispTime < 0.0f )
				{
					entity._taskIndex++;
					entity.ChangeState((int)TaskNo.READ_TASK);
				}
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
			// Clearing the handles keeps this shared state object from holding bundle references
			// after it finishes; the character resource table now holds the new one.
			_oldAbfh	= null;
			_abfh		= null;
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.LEFTCHANGINGCOSTUME );
			return type;
		}
	}

	// 左のキャラの表情.
	public	class	STaskChar01Emotion		: TBstate< ScenarioTask >
	{
		float	_dispTime		= 0.0f;
		bool	_flip			= false;
		int		_charId;
		int		_emotionId;
		/// <summary>
		/// _emotionLoop is true when the slot gave a positive display time; at timeout the emotion
		/// is then played again with the extra true argument.
		/// </summary>
		bool	_emotionLoop;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	charNo		= paramDB.get_value( (int)ParamIndex.LEFT );
			_charId			= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < _charId)
			{
				var	emotionType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				_emotionId		= paramDB.get_value( emotionType );
				_flip			= false;
				// Positions 1 to 5 flip the effect. For example, a character placed at position 3
				// by a Pos task gets _flip true, while position 0 or 6 does not.
				if(1 <= entity._nowCharPoss[0] && entity._nowCharPoss[0] <= 5)
				{
					_flip		= true;
				}
				entity._panel.PlayCharacterEmotion(_charId, _emotionId, _flip);

				_dispTime		= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
				_emotionLoop	= 0.0f<_dispTime ? true : false;
			}
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				// Looping emotions are issued again just before moving on; StopAllCharacterEmotion
				// in the wait state stops them.
				if(_emotionLoop)
				{
					entity._panel.PlayCharacterEmotion(_charId, _emotionId, _flip, true);
				}
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_01EMOTION );
			return type;
		}
	}

	// 左のキャラの顔.
	public	class	STaskChar01Expression	: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	charNo		= paramDB.get_value( (int)ParamIndex.LEFT );
			int	charID		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < charID)
			{
				var	expType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				var	expNo	= paramDB.get_value( expType );
				// The face changes at once; the timer only holds the scene on this slot.
				entity._panel.ChangeCharacterFace( charID, expNo );
			}

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_01EXPRESSION );
			return type;
		}
	}

	// 左のキャラのIn/Out.
	public	class	STaskChar01InOut		: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	charNo		= paramDB.get_value( (int)ParamIndex.LEFT );
			int	charID		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < charID)
			{
				var	inoutType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				// A raw param of 0 skips the table lookup and shows the character without a
				// silhouette.
				if(inoutType == 0)
				{
					entity._panel.SetCharacterSilhouette( charID, false );
					entity._panel.ShowCharacter( charID, true, 0.0f );
				}
				else
				{
					var	inout	= paramDB.get_value( inoutType );
					// Table values: 1 hides the character, 2 shows it as a silhouette, and any
					// other value shows it normally. Each show sets the silhouette flag first, so
					// an earlier silhouette does not carry over.
					if(inout == 1)
					{
						entity._panel.ShowCharacter( charID, false, 0.0f );
					}
					else if(inout == 2)
					{
						entity._panel.SetCharacterSilhouette( charID, true );
						entity._panel.ShowCharacter( charID, true, 0.0f );
					}
					else
					{
						entity._panel.SetCharacterSilhouette( charID, false );
						entity._panel.ShowCharacter( charID, true, 0.0f );
					}
				}
			}

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_01INOUT );
			return type;
		}
	}

	// 左のキャラの移動.
	public	class	STaskChar01Move			: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;
		int		_charId;
		int		_toPos;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	charNo		= paramDB.get_value( (int)ParamIndex.LEFT );
			_charId			= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < _charId)
			{
				var	posType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				// The table value is the target position. The slot's value param is passed to the
				// panel as the move duration instead of being counted down here.
				_toPos		= paramDB.get_value( posType );

				_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
				entity._panel.PlayCharMove(_charId, _toPos, _dispTime);
			}
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			// Polled every frame until CharMove returns false. The character is then set at the
			// exact target, and _nowCharPoss[0] is updated so that later Action and Emotion tasks
			// use the new place.
			if(entity._panel.CharMove(_charId, delta_frame) == false)
			{
				entity._panel.SetCharacterPos( _toPos, _charId );
				entity._nowCharPoss[ 0 ]	= _toPos;
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_O1MOVE );
			return type;
		}
	}

	// 左のキャラの位置.
	public	class	STaskChar01Pos			: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	charNo		= paramDB.get_value( (int)ParamIndex.LEFT );
			int	charID		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < charID)
			{
				var	posType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				var	pos		= paramDB.get_value( posType );
				// _nowCharPoss[0] is updated only when a left character exists.
				entity._panel.SetCharacterPos( pos, charID );
				entity._nowCharPoss[ 0 ] = pos;
			}

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_01POSITION );
			return type;
		}
	}

	// 右のキャラのアクション.
	public	class	STaskChar02Action		: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	actionType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
			var	actionNo	= paramDB.get_value( actionType );
			// Same as the left action, but it uses the right position in _nowCharPoss[1].
			entity._panel.PlayCharacterAction( entity._nowCharPoss[ 1 ], actionNo );

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_02ACTION );
			return type;
		}
	}

	// 右のキャラの衣装替え.
	public	class	STaskChar02ChangingCostume	: TBstate< ScenarioTask >
	{
		float								_dispTime		= 0.0f;
		AssetBundleFileHandle				_oldAbfh		= null;
		AssetBundleFileHandle				_abfh			= null;
		int									_charId;
		int									_cosId;
		bool								_changedCostume	= false;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			// Identical to the left costume change, except that the character column comes from
			// the RIGHT table value.
			var	charNo		= paramDB.get_value( (int)ParamIndex.RIGHT );
			_oldAbfh		= null;
			_abfh			= null;
			_changedCostume	= true;

			_charId			= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if( 0 < _charId )
			{
				_cosId			= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				bool	isCos	= CharaCostumeData.IsCharaCostume(_charId, _cosId);
				if(isCos)
				{
					AssetBundleFileHandle	oldAbfh		= null;
					if(entity._scenario._charResources.TryGetValue(_charId, out oldAbfh) == true)
					{
						if(oldAbfh.refCount == 1)
						{
							_oldAbfh	= oldAbfh;
						}
						AssetBundleFileManager.Instance.Unload(oldAbfh);
						entity._scenario._charResources.Remove(_charId);
					}

					var	costumeDB	= TBsingleton<TBDBManager>.Instance._characterCostumeAccessor;
					var	bundleNo	= costumeDB.get_StandBase01Set(_cosId);
					_abfh			= AssetBundleFileManager.Instance.Load(bundleNo);
					_changedCostume	= false;
				}
			}

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			if(_changedCostume == false)
			{
				if(_oldAbfh != null && _oldAbfh.state != AssetBundleFileHandle.State.UNLOADED)
				{
					return;
				}

				if(_abfh != null && _abfh.isLoaded() == false)
				{
					return;
				}

				entity._scenario._charResources.Add(_charId, _abfh);
				entity._panel.ChangeCostume(_charId, _cosId);
				_changedCostume	= true;
			}
			else
			{
				_dispTime -= delta_frame;
				if( _dispTime < 0.0f )
				{
					entity._taskIndex++;
					entity.ChangeState((int)TaskNo.READ_TASK);
				}
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
			_oldAbfh	= null;
			_abfh		= null;
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.RIGHTCHANGINGCOSTUME );
			return type;
		}
	}

	// 右のキャラの表情.
	public	class	STaskChar02Emotion		: TBstate< ScenarioTask >
	{
		float	_dispTime		= 0.0f;
		bool	_flip			= false;
		int		_charId;
		int		_emotionId;
		bool	_emotionLoop;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			// Mirror of the left emotion state: RIGHT column, and the flip is tested on
			// _nowCharPoss[1].
			var	charNo		= paramDB.get_value( (int)ParamIndex.RIGHT );
			_charId			= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < _charId)
			{
				var	emotionType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				_emotionId		= paramDB.get_value( emotionType );
				_flip			= false;
				if(1 <= entity._nowCharPoss[1] && entity._nowCharPoss[1] <= 5)
				{
					_flip		= true;
				}
				entity._panel.PlayCharacterEmotion(_charId, _emotionId, _flip);

				_dispTime		= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
				_emotionLoop	= 0.0f<_dispTime ? true : false;
			}
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				if(_emotionLoop)
				{
					entity._panel.PlayCharacterEmotion(_charId, _emotionId, _flip, true);
				}
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_02EMOTION );
			return type;
		}
	}

	// 右のキャラの顔.
	public	class	STaskChar02Expression	: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			// Mirror of the left face change, using the RIGHT column.
			var	charNo		= paramDB.get_value( (int)ParamIndex.RIGHT );
			int	charID		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < charID)
			{
				var	expType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				var	expNo	= paramDB.get_value( expType );
				entity._panel.ChangeCharacterFace( charID, expNo );
			}

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_02EXPRESSION );
			return type;
		}
	}

	// 右のキャラのIn/Out.
	public	class	STaskChar02InOut		: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			// Mirror of the left In/Out state, with the same 0, 1 and 2 handling for the right
			// character.
			var	charNo		= paramDB.get_value( (int)ParamIndex.RIGHT );
			int	charID		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < charID)
			{
				var	inoutType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				if(inoutType == 0)
				{
					entity._panel.SetCharacterSilhouette( charID, false );
					entity._panel.ShowCharacter( charID, true, 0.0f );
				}
				else
				{
					var	inout	= paramDB.get_value( inoutType );
					if(inout == 1)
					{
						entity._panel.ShowCharacter( charID, false, 0.0f );
					}
					else if(inout == 2)
					{
						entity._panel.SetCharacterSilhouette( charID, true );
						entity._panel.ShowCharacter( charID, true, 0.0f );
					}
					else
					{
						entity._panel.SetCharacterSilhouette( charID, false );
						entity._panel.ShowCharacter( charID, true, 0.0f );
					}
				}
			}

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_02INOUT );
			return type;
		}
	}

	// 右のキャラの移動.
	public	class	STaskChar02Move			: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;
		int		_charId;
		int		_toPos;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	charNo		= paramDB.get_value( (int)ParamIndex.RIGHT );
			_charId			= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < _charId)
			{
				var	posType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				_toPos		= paramDB.get_value( posType );

				_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
				// Mirror of the left move; at the end it records the target in _nowCharPoss[1].
				entity._panel.PlayCharMove(_charId, _toPos, _dispTime);
			}
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			if(entity._panel.CharMove(_charId, delta_frame) == false)
			{
				entity._panel.SetCharacterPos( _toPos, _charId );
				entity._nowCharPoss[ 1 ]	= _toPos;
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_O2MOVE );
			return type;
		}
	}

	// 右のキャラの位置.
	public	class	STaskChar02Pos			: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	charNo		= paramDB.get_value( (int)ParamIndex.RIGHT );
			int	charID		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < charID)
			{
				var	posType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
				var	pos		= paramDB.get_value( posType );
				entity._panel.SetCharacterPos( pos, charID );
				// Only the right slot of _nowCharPoss is written here, and only when a right
				// character exists.
				entity._nowCharPoss[ 1 ] = pos;
			}

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CHAR_02POSITION );
			return type;
		}
	}

	// 両方のキャラのアクション.
	public	class	STaskCharAllAction		: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	actionType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
			var	actionNo	= paramDB.get_value( actionType );
			// The same action number plays at both stored positions; neither side is checked for a
			// character.
			entity._panel.PlayCharacterAction( entity._nowCharPoss[ 0 ], actionNo );
			entity._panel.PlayCharacterAction( entity._nowCharPoss[ 1 ], actionNo );

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.ACTION );
			return type;
		}
	}

	// 両方のキャラの表情.
	public	class	STaskCharAllEmotion		: TBstate< ScenarioTask >
	{
		float	_dispTime		= 0.0f;
		/// <summary>
		/// Per-side ids and flips are kept so that the replay at timeout uses what Enter found.
		/// </summary>
		bool[]	_flips			= new bool[2];
		int[]	_charIds		= new int[2];
		int		_emotionId;
		bool	_emotionLoop;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	emotionType		= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
			var	paramDB			= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			// One emotion id from the slot applies to both sides; each side with an id of 0 or
			// less is skipped in Enter.
			_emotionId			= paramDB.get_value( emotionType );

			var	charNo			= paramDB.get_value( (int)ParamIndex.LEFT );
			_charIds[0]			= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < _charIds[0])
			{
				_flips[0]		= false;
				if(1 <= entity._nowCharPoss[0] && entity._nowCharPoss[0] <= 5)
				{
					_flips[0]	= true;
				}
				entity._panel.PlayCharacterEmotion(_charIds[0], _emotionId, _flips[0]);
			}

			charNo				= paramDB.get_value( (int)ParamIndex.RIGHT );
			_charIds[1]			= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < _charIds[1])
			{
				_flips[1]		= false;
				if(1 <= entity._nowCharPoss[1] && entity._nowCharPoss[1] <= 5)
				{
					_flips[1]	= true;
				}
				entity._panel.PlayCharacterEmotion(_charIds[1], _emotionId, _flips[1]);
			}

			_dispTime		= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
			_emotionLoop	= 0.0f<_dispTime ? true : false;
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				if(_emotionLoop)
				{
					entity._panel.PlayCharacterEmotion(_charIds[0], _emotionId, _flips[0], true);
					entity._panel.PlayCharacterEmotion(_charIds[1], _emotionId, _flips[1], true);
				}
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.EMOTION );
			return type;
		}
	}

	// 両方のキャラの顔.
	public	class	STaskCharAllExpression	: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	expType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
			var	paramDB	= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			// One expression number is applied to whichever sides have a character.
			var	expNo	= paramDB.get_value( expType );

			var	charNo		= paramDB.get_value( (int)ParamIndex.LEFT );
			int	charID		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < charID)
			{
				entity._panel.ChangeCharacterFace( charID, expNo );
			}

			charNo		= paramDB.get_value( (int)ParamIndex.RIGHT );
			charID		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, charNo );
			if(0 < charID)
			{
				entity._panel.ChangeCharacterFace( charID, expNo );
			}

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.EXPRESSION );
			return type;
		}
	}

	// セリフ.
	public	class	STaskCharTalk			: TBstate< ScenarioTask >
	{
		/// <summary>
		/// talkPos is the number of message characters shown on the next tick; it runs from 0 to
		/// one past the message length.
		/// </summary>
		int								talkPos;
		float							_waitLetter		= 0.0f;
		float							_dispTime		= 0.0f;
		/// <summary>
		/// _touch is set by a tap on the root UI or the fade panel, or preset by the Bulk text
		/// speed; it makes the next tick show the whole line.
		/// </summary>
		bool							_touch			= false;
		string							_message;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			// セリフの話者キャラクターが誰かによって、左右のキャラクターのオーダーを切り替える.
			var	ntype		= paramDB.get_value( (int)ParamIndex.LEFT );
			var	left		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, ntype );

			ntype		= paramDB.get_value( (int)ParamIndex.RIGHT );
			var	right		= entity._scenarioData._scenarioDataAccessor.get_characters( entity._recordno, ntype );

			var	speaker		= entity._scenarioData._scenarioDataAccessor.get_speaker( entity._recordno );
			var	speakerName	= string.Empty;
			// speaker is a message id; 0 leaves the name empty.
			if( speaker != 0 )
			{
				speakerName = TBsingleton<MessageManager>.Instance.GetMessage(speaker);
			}
			// For speaker 71 the looked-up text is used as a format string filled with the left
			// and right characters' names, and the draw order is left as it is.
			if(speaker == 71)
			{
				var	name0Str	= TBsingleton<MessageManager>.Instance.GetMessage(TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(left));
				var	name1Str	= TBsingleton<MessageManager>.Instance.GetMessage(TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(right));
				speakerName	= string.Format(speakerName, name0Str, name1Str);
			}
			else
			{
				var	name0	= TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(left);
				var	name1	= TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(right);
				// Otherwise the speaker id is compared with each side's name id. The matching side
				// gets order 1 and the other side 0; if neither matches, the order is unchanged.
				if(speaker == name0)
				{
					entity._panel.SetCharacterOrder( left, 1 );
					entity._panel.SetCharacterOrder( right, 0 );
				}
				else if(speaker == name1)
				{
					entity._panel.SetCharacterOrder( right, 1 );
					entity._panel.SetCharacterOrder( left, 0 );
				}
			}
			entity._panel.ShowSpeakerName(speakerName);

			int			talkType	= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
			int			talkWay		= paramDB.get_value( talkType );
			// The talk param maps through the table to the balloon style passed to ShowBalloon.
			entity._panel.ShowBalloon(true, talkWay);

			var	message		= entity._scenarioData._scenarioDataAccessor.get_message( entity._recordno );
			_message		= TBsingleton<MessageManager>.Instance.GetMessage(message);
			talkPos			= 0;
			// The record's per-character delay, before the text speed setting scales it.
			_waitLetter		= entity._scenarioData._scenarioDataAccessor.get_waitLetter( entity._recordno );
			_touch			= false;

			// Handlers are added on every entry and removed only when the line finishes in
			// Execute.
			TBsingletonMonoBehaviour< UIRootPanelManager >.Instance.onClick	+= OnClick;
			entity._fadePnl.onClick		+= OnClick;

			// 文字送り
			switch((SaveDataValues.TextSpeed)SaveData.GetInt("MsgSpeed", 1))
			{
				// MsgSpeed defaults to 1 when no value is saved. Slow and Fast scale the delay by
				// the GameDataManager factors; Bulk removes the delay and presets _touch, so the
				// full line appears on the first tick; any other value keeps the record's delay.
				case SaveDataValues.TextSpeed.Slow:		_waitLetter	*= GameDataManager.messageSpeedSlowMag;		break;
				case SaveDataValues.TextSpeed.Fast:		_waitLetter	*= GameDataManager.messageSpeedFastMag;		break;
				case SaveDataValues.TextSpeed.Bulk:		_waitLetter	= 0.0f; _touch = true;						break;
						default:																					break;
			}

			// The first reveal waits one full delay.
			_dispTime	= _waitLetter;
			Debug.Log("Scenario talk: " + _message);
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			// Nothing is revealed or timed until the panel reports the balloon as shown.
			if(entity._panel.IsShowBalloon() == false)
			{
				return;
			}

			_dispTime -= delta_frame;
			// A skip request or a tap jumps straight to the full text on this tick.
			if( entity._panel.skipMessage || _touch )
			{
				talkPos		= _message.Length;
				_dispTime	= 0.0f;
			}
			if( _dispTime <= 0.0f )
			{
				// Shows the first talkPos characters, then counts one more. The first tick shows
				// an empty string: a 3-character line shows 0, 1, 2 and 3 characters, after which
				// talkPos is 4 and the line ends.
				string	dispStr	= _message.Substring( 0, talkPos++ );

				// 入力カット.
				{
					// If the character just revealed is '[', the whole bracketed run up to and
					// including the matching ']' appears in the same tick. Example with "ab[xy]c":
					// at talkPos 3, dispStr is "ab[" and talkPos becomes 4; lindex 2 equals 4-2,
					// rindex is 5, talkPos grows by 5-2-1 to 6, and "ab[xy]" is shown.
					var		lindex	= dispStr.LastIndexOf('[');
					if( -1 != lindex && lindex == talkPos - 2)
					{
						// 直近で見つかった'['に対応する']'を探す.
						var		rindex = _message.IndexOf(']', lindex);
						talkPos += rindex - lindex - 1;
						dispStr	= _message.Substring( 0, talkPos );
					}
				}

				entity._panel.TalkSpeaker( dispStr );
				// True only after the full message was shown, since talkPos is then Length+1; a
				// skip or tap gets here in a single tick.
				if( _message.Length < talkPos )
				{
					// The handlers are removed before leaving, so later taps don't set the flag on
					// this shared state.
					entity._fadePnl.onClick -= OnClick;
					TBsingletonMonoBehaviour< UIRootPanelManager >.Instance.onClick	-= OnClick;
					// A finished line goes to the shared wait state rather than straight back to
					// READ_TASK, so the player has to tap, or auto-feed has to fire, before the
					// next task runs. The wait state advances _taskIndex when it moves on.
					entity.ChangeWaitNextState();
				}
				else
				{
					// Restarts the delay for the next character.
					_dispTime	= _waitLetter;
				}
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.TALK );
			return type;
		}

		void	OnClick()
		{
			// Only sets the flag; the reveal happens in the next Execute.
			_touch		= true;
		}
	}

	// セリフのクリア.
	public	class	STaskClearMessage		: TBstate< ScenarioTask >
	{
		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			// Clears the name and the text and hides the balloon; Execute then waits until the
			// panel reports the balloon hidden before moving on.
			entity._panel.ShowSpeakerName(string.Empty);
			entity._panel.TalkSpeaker(string.Empty);
			entity._panel.ShowBalloon(false, 1);
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			if(entity._panel.IsShowBalloon() == false)
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.CLEARMESSAGE );
			return type;
		}
	}

	// 方向演出で震える動作.
	public	class	STaskDirectionQuake		: TBstate< ScenarioTask >
	{
		Camera	_camera		= null;
		float	_min		= 0;
		float	_max		= 0;
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	tparam		= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
			var	num			= paramDB.get_value( tparam );
			// A table value of 1 gives a shake range of ±30, and anything else ±10.
			if(num == 1)
			{
				_min		= -30.0f;
				_max		=  30.0f;
			}
			else
			{
				_min		= -10.0f;
				_max		=  10.0f;
			}

			_dispTime		= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );

			var	uiroot		= TBsingletonMonoBehaviour< UIRootPanelManager >.Instance.GetUIRoot();
			// Finds the camera under the UI root by the path "Camera" each time the state is
			// entered.
			_camera			= uiroot.transform.SearchAssignPass<Camera>( "Camera" );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			// Each frame the camera jumps to a new random x and y within the range, keeping its z,
			// so the shake lasts as long as the timer.
			var	x			= UnityEngine.Random.Range( _min, _max );
			var	y			= UnityEngine.Random.Range( _min, _max );
			_camera.transform.localPosition	= new Vector3(x, y, _camera.transform.localPosition.z);

			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				// x and y return to 0 at the end, not to whatever position the camera had before.
				_camera.transform.localPosition	= new Vector3(0.0f, 0.0f, _camera.transform.localPosition.z);
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.DIRECTIONQUAKE );
			return type;
		}
	}

	// 方向演出でペインを映す動作.
	public	class	STaskDispStory			: TBstate< ScenarioTask >
	{
		bool		_touch	= false;
		float		_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			_touch	= false;
			// Taps are counted from entry, so a tap made while the timer still runs counts once
			// the panel is ready.
			TBsingletonMonoBehaviour< UIRootPanelManager >.Instance.onClick	+= OnClick;

			// Title and subtitle come from the scenario table by the scenario's id, not from the
			// current record.
			var		subID	= TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_subtitle( entity._scenarioData.scnarioId );
			entity._startPnl.SetSubtitle(TBsingleton<MessageManager>.Instance.GetMessage(subID));
			var		titleID	= TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_title( entity._scenarioData.scnarioId );
			entity._startPnl.SetTitle(TBsingleton<MessageManager>.Instance.GetMessage(titleID));
			entity._startPnl.Show( false, 0 );

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			// All three are needed: the start panel ready, the timer below zero and at least one
			// tap.
			if( entity._startPnl.ready && _dispTime < 0.0f && _touch == true )
			{
				entity._startPnl.Show( true, 0 );
				// The tap handler is removed only on this exit path.
				TBsingletonMonoBehaviour< UIRootPanelManager >.Instance.onClick	-= OnClick;
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.DISPSTORY );
			return type;
		}

		void	OnClick()
		{
			_touch	= true;
		}
	}

	// 方向演出でタイトルを映す動作.
	public	class	STaskDispTitle			: TBstate< ScenarioTask >
	{
		float		_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			// The record's speaker field is read here as the stage name message id.
			var	stageNameID	= entity._scenarioData._scenarioDataAccessor.get_speaker( entity._recordno );
			entity._panel.SetStageName(TBsingleton<MessageManager>.Instance.GetMessage(stageNameID));
			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.DISPTITLE );
			return type;
		}
	}

	// 方向演出で幕を映す動作.
	public	class	STaskDispToBeContinued	: TBstate< ScenarioTask >
	{
		/// <summary>
		/// Sub-steps run in order across frames: ask the panel to cancel skipping, wait for the
		/// dialog to close, set up the end panel, then wait for it.
		/// </summary>
		enum IState
		{
			CancelSkipMessage = 0,
			WaitCancelSkipMessage,
			Init,
			Update,
		}

		IState		_iState;
		bool		_touch	= false;
		float		_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			_iState	= IState.CancelSkipMessage;
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			switch(_iState)
			{
				case IState.CancelSkipMessage:		IStateCancelSkipMessage(entity, delta_frame);	break;
				case IState.WaitCancelSkipMessage:	IStateWaitCancelSkipMessage(entity, delta_frame);	break;
				case IState.Init:					IStateInit(entity, delta_frame);				break;
				case IState.Update:					IStateUpdate(entity, delta_frame);				break;
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.DISPTOBECONTINUED );
			return type;
		}

		void	OnClick()
		{
			_touch	= true;
		}

		void	IStateCancelSkipMessage(ScenarioTask entity, float delta_frame)
		{
			entity._panel.CallCancelSkipMessage();
			// Runs once; the next frame starts polling for the dialog to close.
			_iState = IState.WaitCancelSkipMessage;
		}

		void	IStateWaitCancelSkipMessage(ScenarioTask entity, float delta_frame)
		{
			// Init runs only after UIDialogManager reports the dialog hidden.
			if(UIDialogManager.Instance.IsHideDialog(true))
			{
				_iState	= IState.Init;
			}
		}

		void	IStateInit(ScenarioTask entity, float delta_frame)
		{
			_touch	= false;
			// Taps come from the end panel itself, unlike the start card, which listens on the
			// root UI.
			entity._endPnl.onClick	+= OnClick;
			entity._endPnl.Show( false, 0 );

			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );
			_iState		= IState.Update;
		}

		void	IStateUpdate(ScenarioTask entity, float delta_frame)
		{
			_dispTime -= delta_frame;
			// As with the start card: the panel ready, the timer expired and a tap, after which
			// the end panel handler is removed.
			if( entity._endPnl.ready && _dispTime < 0.0f && _touch == true )
			{
				entity._endPnl.onClick	-= OnClick;
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
	}

	// 次のタスク取得.
	public	class	STaskReadTask			: TBstate< ScenarioTask >
	{
		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			// 何もしない	
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			// A skip request ends the scenario at once without reading further slots, which makes
			// ScenarioTask.Execute return false.
			if(entity._panel.skipMessage)
			{
				entity._recordno = -1;
				entity._taskIndex = -1;
				return;
			}

			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			// Each record holds 10 task slots, indices 0 to 9.
			int			taskMax	= 10;
			var			db		= entity._scenarioData._scenarioDataAccessor;

			// Past the last slot, follow the record's next link. Example: record 12 whose next is
			// 13 continues at record 13, slot 0; a next of 0 cancels skipping on the panel and
			// ends playback.
			if(taskMax <= entity._taskIndex)
			{
				var		next	= db.get_nextMessage( entity._recordno );
				if(next == 0)
				{
					entity._panel.CallCancelSkipMessage();
					// ここでシナリオの終わり
					entity._recordno	= -1;
					entity._taskIndex	= -1;
					return;
				}
				// change next recordno.
				else
				{
					entity._taskIndex	= 0;
					entity._recordno	= next;
				}
			}

			int			nextState		= 0;

			// get_task gives the raw task code for this slot.
			var	task		= entity._scenarioData._scenarioDataAccessor.get_task( entity._recordno, entity._taskIndex );

			// Only task codes 5 through 30 are mapped, through the parameter table, to an index
			// into _tasks. Any other nonzero code is skipped: READ_TASK is entered again on the
			// next slot.
			if(5 <= task && task <= 30)
			{
				nextState = paramDB.get_value( task );

				// サウンドの設定.
				var		soundLabelID	= entity._scenarioData._scenarioDataAccessor.get_soundLabel( entity._recordno, entity._taskIndex );
				// Sound is chosen by label range when the task starts: 86 to 110 play BGM, 111
				// stops BGM, 113 to 2117 play a voice, and every other label above 0, including
				// 112, plays a sound effect.
				if(0 < soundLabelID)
				{
					if(85 < soundLabelID && soundLabelID < 111)
					{
						SoundManager.Instance.PlayBGM(soundLabelID);
					}
					else if(soundLabelID == 111)
					{
						SoundManager.Instance.StopBGM();
					}
					else if(112 < soundLabelID && soundLabelID < 2118)
					{
						SoundManager.Instance.PlayVoice(soundLabelID);
					}
					else
					{
						SoundManager.Instance.PlaySE(soundLabelID);
					}
				}
			}
			else if(task == 0)
			{
				// Code 0 marks the rest of the record as empty: setting _taskIndex to 10 makes the
				// next READ_TASK pass move to the next record.
				nextState = 0;
				entity._taskIndex = taskMax;
			}
			else
			{
				entity._taskIndex++;
			}

			// For mapped codes the selected state bumps _taskIndex later itself; READ_TASK
			// advances it only for code 0 and for unmapped codes.
			entity.ChangeState( nextState );
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			// Returns 0 instead of reading the table.
			return 0;
		}
	}

	// 画面演出でフェードアウトする動作.
	// 画面演出でホワイトアウトする動作.
	// 画面演出でフェードインする動作.
	// 画面演出でホワイトインする動作.
	public	class	STaskScreenFade			: TBstate< ScenarioTask >
	{
		float	_dispTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			var	tparam		= entity._scenarioData._scenarioDataAccessor.get_taskParam( entity._recordno, entity._taskIndex );
			var	tval		= paramDB.get_value( tparam );
			_dispTime	= entity._scenarioData._scenarioDataAccessor.get_valueParam( entity._recordno, entity._taskIndex );

			// Table values 1 and 2 use black, 3 and 4 white; 1 and 3 call Show with false, 2 and 4
			// with true. Any other value changes nothing and only the timer runs.
			if(tval == 1 || tval == 2)
			{
				entity._fadePnl.SetColor( Color.black );
				entity._fadePnl.Show(tval == 1 ? false: true, 0);
			}
			else if(tval == 3 || tval == 4)
			{
				entity._fadePnl.SetColor( Color.white );
				entity._fadePnl.Show(tval == 3 ? false: true, 0);
			}
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			// The timer is separate from the fade panel's own progress.
			_dispTime -= delta_frame;
			if( _dispTime < 0.0f )
			{
				entity._taskIndex++;
				entity.ChangeState((int)TaskNo.READ_TASK);
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.SCREENFADE );
			return type;
		}
	}

	// シナリオ上の指示を待つための動作.
	public	class	STaskWaitNext			: TBstate< ScenarioTask >
	{
		bool		_touch	= false;
		float		_waitTime	= 0.0f;

		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
			// Entered from STaskCharTalk after a line is fully shown; it shows the next icon and
			// listens for taps on the root UI and on the fade panel.
			_touch		= false;
			TBsingletonMonoBehaviour< UIRootPanelManager >.Instance.onClick	+= OnClick;
			entity._fadePnl.onClick	+= OnClick;
			entity._panel.ShowNextIcon(true);

			// Without auto feed the wait is 0, but moving on still needs a tap or a skip, because
			// aut is taken only from autoFeed.
			_waitTime	= 0.0f;
			if(entity._panel.autoFeed)
			{
				_waitTime	= GameDataManager.storyAutoFeedWaitTime;
			}
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			var		aut		= false;
			_waitTime -= delta_frame;
			// Auto feed fires once the wait has passed and no voice is playing. With a wait of 2.0
			// it cannot fire before the timer drops below zero, and it keeps waiting while a voice
			// still plays.
			if(0.0f > _waitTime)
			{
				aut		= entity._panel.autoFeed;
				if(aut && TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayVoice())
				{
					// ボイス再生中は流さない.
					aut	= false;
				}
			}

			if( _touch || aut || entity._panel.skipMessage )
			{
				// Nothing moves on while IsFinishedSkipMessage reports true, even after a tap.
				if(entity._panel.IsFinishedSkipMessage() == false)
				{
					// ボイスが残っているかもしれないので止める.
					TBsingletonMonoBehaviour<SoundManager>.Instance.StopVoice();

					// キャラクターのエモーションを停止.
					entity._panel.StopAllCharacterEmotion();
					entity._panel.ShowNextIcon(false);

					entity._fadePnl.onClick	-= OnClick;
					TBsingletonMonoBehaviour< UIRootPanelManager >.Instance.onClick	-= OnClick;
					// This is where the talk slot's _taskIndex is advanced.
					entity._taskIndex++;
					entity.ChangeState((int)TaskNo.READ_TASK);
				}
			}
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			// A fixed value, not read from the parameter table.
			return 100000;
		}

		void	OnClick()
		{
			_touch		= true;
		}
	}

	// シナリオ上で画面表示を行う動作.
	public	class	STaskShowMessage		: TBstate< ScenarioTask >
	{
		// パネルへのデータ設定.
		public	override	void	Enter( ScenarioTask entity )
		{
		}
		// パネル解除のタイミングを待つ.
		public	override	void	Execute( ScenarioTask entity, float delta_frame )
		{
			// It has no effect of its own and moves to the next slot on its first update.
			entity._taskIndex++;
			entity.ChangeState((int)TaskNo.READ_TASK);
		}
		public	override	void	Exit( ScenarioTask entity )
		{
		}
		public	override	int		GetStateType()
		{
			var	paramDB		= TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
			var	type		= paramDB.get_value( (int)ParamIndex.SHOWMESSAGE );
			return type;
		}
	}
}
