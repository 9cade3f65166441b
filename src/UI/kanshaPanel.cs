/*
 * Runs the thanks scene. It shows the character and a background effect, then a per-frame state
 * machine types out one line for each nursing skinship id and finally asks ThanksFlow to open the
 * dialog. Calls must come in order: Create, then setThanksTimeData, which stores the character and
 * builds the skinship id list, then setFlowInstance, which shows that character, reads the text
 * speed, resets to INIT and lets Update run. Update goes INIT, WAIT, SERIF, SERIFWAIT, TOUCH, and
 * returns to WAIT for each id left. It ends in DIALOGWAIT, where it idles until panelOff clears
 * _panelRun.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OutGame.Thanks;
using Caltenex.WebNetwork;
using brivovio;

namespace UI
{
	/**
	 * お礼演出/会話パネル
	 */
	public class KanshaPanel : PanelBase
	{
		/// <summary>
		/// This is the base number of seconds per typed character; setFlowInstance scales it by the
		/// saved text speed.
		/// </summary>
		private const float SERIF_SPEED							= 0.06f;		// セリフ表示の速度
		private const int RENDER_QUEUE_EFFECT			= 3002;	// エフェクト描画Queue
		
		/// 状態
		public enum State
		{
			INIT = 0,			// 初期化
			WAIT,					// 待機
			SERIF,				// セリフ準備
			SERIFWAIT,		// セリフ
			TOUCH,				// タッチ待ち
			DIALOG,				// ダイアログ表示
			DIALOGWAIT,		// ダイアログ表示待ち
		};
		
		private ThanksFlow _thanksFlow = null;			// フローインスタンス
		private	bool	_panelRun = false;
		public State _state = State.INIT;					// 状態
		/// <summary>
		/// Counts down by Time.deltaTime in WAIT and SERIFWAIT, and the state advances once it
		/// reaches zero or less.
		/// </summary>
		private float _stateWait = 0;							// 状態内待ち
		/// <summary>
		/// The value 0 means the whole line is shown at once instead of being typed.
		/// </summary>
		private float _stateSpeed = 0;						// 状態内速度
		private int _charaId = 0;									// キャラクターＩＤ
		private NwoThankTimeData _thank_time = null;	// 親愛度情報
		private List<int> _nursingRewardList = null;	// Nursing親愛度情報
		private int skinshipCount;			// Nursing親愛度情報カウンタ
		private GameObject _charaPanel = null;
		private GameObject _ballonPanel = null;
		private GameObject _page_next = null;
		private UILabel _labelMessage = null;
		private string _serif = null;
		/// <summary>
		/// The number of leading characters of _serif that are currently shown.
		/// </summary>
		private int _serifLength = 0;
		/// <summary>
		/// The position from which the next '[' and ']' are searched in _serif.
		/// </summary>
		private int _serifIndex = 0;
		private Vector3 _CharaTopPos = Vector3.zero;
		private GameObject _CharaPos = null;
		private GameObject _ef_nursing_kansha_bg_00 = null;
		private Effect.NursingEffect _nursingKanshaBgEffect;
		
		private CharacterSkinship _charaSkinship;	// 親愛度

		/**
		 * コンストラクタ
		 */
		public	KanshaPanel() : base()
		{
		}

		/**
		 *	Panel生成
		 *	@param	go	生成対象のObject
		 */
		public override void Create(GameObject go)
		{
			base.Create(go);
			_charaPanel = TBmonoBehaviour.SearchAssignPass(_panel.transform, "BackUIset/ChrPanel");
			_ballonPanel = TBmonoBehaviour.SearchAssignPass(_panel.transform, "FrontPnl/balloonSet");
			_page_next = TBmonoBehaviour.SearchAssignPass(_ballonPanel.transform, "page_next");
			_labelMessage = TBmonoBehaviour.SearchAssignPass<UILabel>(_ballonPanel.transform, "Txt_balloon");
			_CharaPos = TBmonoBehaviour.SearchAssignPass(_charaPanel.transform, "Chr_position");
			_CharaTopPos = _CharaPos.transform.localPosition;
			_labelMessage.color = Color.white;
			
			// エフェクト生成
			GameObject parentObj = new GameObject("effect");
			parentObj.transform.SetParent(_panel.transform, false);
			// The instantiated copy belongs to this panel and is destroyed in Destroy.
			_ef_nursing_kansha_bg_00 = (GameObject)GameObject.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(71, false));
			_ef_nursing_kansha_bg_00.transform.SetParent(parentObj.transform, false);
			_nursingKanshaBgEffect = new Effect.NursingEffect(_ef_nursing_kansha_bg_00);
			
			_charaSkinship = new CharacterSkinship();
		}
		
		/**
		 *	ThanksFlowInstanceSet
		 *	@param	thanksFlow		ThanksFlowInstance
		 */
		public void setFlowInstance(ThanksFlow thanksFlow)
		{
			// _charaId must already be set by setThanksTimeData; otherwise the character shown and
			// the skinship data are created for id 0.
			_thanksFlow = thanksFlow;
			
			// キャラクターセット
			setChara(_charaId);
			
			// 親愛度生成
			_charaSkinship.Create(_charaId);
			
			_labelMessage.text = string.Empty;
			_stateSpeed = SERIF_SPEED;
			// With no saved value the default of 1 is used. Slow and Fast scale the base delay, so
			// a multiplier of 2 would give 0.12 s per character. Bulk sets 0, and any other value
			// keeps 0.06.
			switch((SaveDataValues.TextSpeed)SaveData.GetInt("MsgSpeed", 1))
			{
			case SaveDataValues.TextSpeed.Slow:
				_stateSpeed *= GameDataManager.messageSpeedSlowMag;
				break;
			case SaveDataValues.TextSpeed.Fast:
				_stateSpeed *= GameDataManager.messageSpeedFastMag;
				break;
			case SaveDataValues.TextSpeed.Bulk:
				_stateSpeed = 0;
				break;
			}
			// Resetting to INIT restarts the sequence from the 2 second pause; skinshipCount keeps
			// the value that setThanksTimeData gave it.
			_state = State.INIT;
			_panelRun = true;
		}
		
		/**
		 *	ThanksTimeInstanceSet
		 *	@param	thank_time	ThanksFlowInstance
		 */
		public void setThanksTimeData(NwoThankTimeData thank_time, int charaId)
		{
			_charaId = charaId;
			_thank_time = thank_time;
			
			int rewardId = _thank_time.reward_id;
			// The list is empty unless the reward row belongs to this character, and then WAIT
			// moves on to the dialog.
			_nursingRewardList = getNursingRewardList(_charaId, rewardId);
			skinshipCount = 0;
		}

		/**
		 *	毎フレームActionの取得
		 */
		public override void Update()
		{
			if(!_panelRun)
			{
				return;
			}
			
			switch(_state)
			{
			case State.INIT:
				// Sets the initial pause before the first line, in seconds.
				_stateWait = 2;
				_state = State.WAIT;
			 	break;
			case State.WAIT:
				_stateWait -= Time.deltaTime;
				// With an empty reward list the panel goes straight to the dialog.
				if(0 >= _stateWait)
				{
					if(_nursingRewardList != null && 0 < _nursingRewardList.Count)
					{
						_state = State.SERIF;
					}
					else
					{
						_state = State.DIALOG;
					}
				}
			 	break;
			case State.SERIF:
				{
					// skinshipCount selects the current skinship id, and ThanksAction turns it
					// into the message id for that line.
					ushort usMessId = TBsingleton<FavoriteCharacter>.Instance.ThanksAction(_nursingRewardList[skinshipCount]);
					// The blackCode prefix is part of _serif, so its characters are typed out like
					// the message itself.
					_serif = MessageManager.blackCode + TBsingleton<MessageManager>.Instance.GetMessage(usMessId);
					_serifIndex = 0;
					// Typing starts with one character visible.
					_serifLength = 1;
					if(_serif != null && 0 < _serif.Length)
					{
						if(0<_stateSpeed)
						{
							_stateWait = _stateSpeed;
							_state = State.SERIFWAIT;
						}
						else
						{
							_labelMessage.text = _serif;
							_state = State.TOUCH;
						}
					}
					else
					{
						_labelMessage.text = string.Empty;
						_state = State.TOUCH;
					}
				}
			 	break;
			case State.SERIFWAIT:
				_stateWait -= Time.deltaTime;
				if(0 >= _stateWait)
				{
					// セリフ変更
					string serif = _serif.Substring(0, _serifLength);
					int idx = serif.IndexOf('[', _serifIndex);
					if(0<=idx)
					{
						int idx2 = _serif.IndexOf(']', _serifIndex);
						if(0 < idx2)
						{
							if(_serif.Length - 1 > idx2)
							{
								// ふりがな
								_serifIndex = idx2 + 1;
								_serifLength = idx2 + 2;
								// Only the one character right after ']' is checked, so a second
								// bracket segment that follows directly is also skipped in the
								// same step.
								idx = _serif.IndexOf('[', _serifIndex, 1);
								if(0 < idx)
								{
									idx2 =  _serif.IndexOf(']', _serifIndex);
									if(0 < idx2)
									{
										_serifIndex = idx2 + 1;
										_serifLength = idx2 + 2;
									}
								}
								// The jump can run past the end of the line, so it is clamped to
								// the line length.
								if(_serif.Length < _serifLength)
								{
									_serifLength = _serif.Length;
								}
								serif = _serif.Substring(0, _serifLength);
							}
							else
							{
								// 最後のふりがな
								serif = _serif;
								_serifLength = _serif.Length;
							}
						}
					}
					_labelMessage.text = serif;
					
					// 送り判定
					if(_serif.Length > _serifLength)
					{
						_serifLength ++;
						_stateWait = _stateSpeed;
					}
					else
					{
						_state = State.TOUCH;
					}
				}
				else if(TBinput.TouchPhase.Began == TBinput.GetTouchPhase(0))
				{
					// すぐに表示
					if(2 < _serifLength)
					{
						_labelMessage.text = _serif;
						_state = State.TOUCH;
					}
				}
			 	break;
			case State.TOUCH:
				{
					TBinput.TouchPhase phase = TBinput.GetTouchPhase(0);
					if(TBinput.TouchPhase.Began == phase)
					{
						// Each tap moves to the next skinship id. Ids that remain go back to WAIT
						// with a cleared balloon and a 0.2 s pause, and after the last one the
						// state goes to DIALOG.
						skinshipCount++;
						if(skinshipCount < _nursingRewardList.Count)
						{
							_labelMessage.text = string.Empty;
							_stateWait = 0.2f;
							_state = State.WAIT;
						}
						else
						{
							_state = State.DIALOG;
						}
					}
				}
			 	break;
			case State.DIALOG:
				// dialogStart is reached once, because DIALOGWAIT does nothing after it.
				_thanksFlow.dialogStart();
				_state = State.DIALOGWAIT;
			 	break;
			case State.DIALOGWAIT:
				break;
			}
		}
		
		/**
		 * パネルの切り替え
		 */
		public void panelOff(bool off = false)
		{
			// Stopping Update comes first. Show(true) then hides the panel and the effect, and off
			// also deactivates the root object.
			_panelRun = false;
			Show(true, 0);
			
			if(off)
			{
				_panel.SetActive(false);
			}
		}
		
		/**
		 * Show
		 */
		public override void Show(bool hide = false, int option = 0)
		{
			base.Show(hide, option);
			
			// The effect follows the panel's visibility, and its render queue is applied again on
			// every showing.
			_ef_nursing_kansha_bg_00.SetActive(!hide);
			if(!hide)
			{
				_nursingKanshaBgEffect.SetRenderQueue(RENDER_QUEUE_EFFECT);
			}
		}
		
		/**
		 *	Panel削除
		 */
		public override void Destroy()
		{
			// The effect wrapper is released before its GameObject, and both are released before
			// base.Destroy.
			_nursingKanshaBgEffect.Destroy();
			_nursingKanshaBgEffect = null;
			GameObject.Destroy(_ef_nursing_kansha_bg_00);
			_ef_nursing_kansha_bg_00 = null;
			
			base.Destroy();
		}

		/**
		 * キャラクターのセット
		 */
		private void setChara(int charaId)
		{
			// Restoring the position saved in Create undoes any move left over from an earlier
			// showing.
			_CharaPos.transform.localPosition = _CharaTopPos;
			TBsingleton<FavoriteCharacter>.Instance.ShowCharacter(
				FavoriteCharacter.ShowScene.Nursing,
				charaId,
				_charaPanel.transform,
				_CharaPos.transform,
				_CharaPos.transform);
			UIWidget uiWidget = _CharaPos.GetComponent<UIWidget>();
			uiWidget.alpha = 1;
		}
		
		/**
		 * 世話親愛度データ取得
		 */
		private List<int> getNursingRewardList(int charaId, int rewardId)
		{
			// Returns an empty list when the reward row is for a different character. Otherwise it
			// reads up to five skinship ids and stops at the first zero, so ids 12, 7, 0 give [12,
			// 7].
			List<int> nursingRewardLsit = new List<int>();
			DBaccessor.NursingReward_accessor nrAccessor = TBsingleton<TBDBManager>.Instance._nursingRewardAccessor;
			if(charaId == nrAccessor.get_character(rewardId))
			{
				// DBにある場合のみ
				for(int n=0; n<5; n++)
				{
					int skinshipId = nrAccessor.get_characterSkinships(rewardId, n);
					if(skinshipId == 0)
					{
						break;
					}
					nursingRewardLsit.Add(skinshipId);
				}
			}
			return nursingRewardLsit;
		}
		
		/**
		 *	ThanksTimeInstanceGet
		 */
		public NwoThankTimeData getThankTimeData()
		{
			// Returns null until setThanksTimeData has run.
			return _thank_time;
		}
	}
}
