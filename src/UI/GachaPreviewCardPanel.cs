/*
 * Shows a preview of one card on a Unity NGUI panel. Create finds the child widgets by path under
 * the panel root and keeps references to them. InitData then fills those widgets from the card
 * parameter tables for a given card id. Show toggles the panel together with a half-black
 * backdrop. Back-button and card taps are passed to callbacks that the caller registers, so Create
 * must run before InitData, Show or any callback can do anything.
 */
using UnityEngine;
using System.Collections.Generic;
using brivovio;

//ガチャの結果プレビューパネルクラス.
namespace UI
{
	/// <summary>
	/// Holds only references and flags; all widgets belong to the panel that the base class
	/// creates, and Destroy drops the references.
	/// </summary>
	public class GachaPreviewCardPanel : PanelBase
	{
		//カードタップ時のコールバックデリゲート.
		public delegate void CardCallback(int card_data_id);

		private VoidDelegeteCallback _back_btn_callback = null;	//戻るボタンコールバック.
		private CardCallback _card_tap_callback         = null;	//カードタップコールバック.

		private UILabel _card_name_label	 = null;		//カード名ラベル.
		private GameObject _costume_icon_go  = null;		//コスチュームアイコンゲームオブジェクト.

		private Equip.CarDateilEffectObj[] _effect_objs = null;	//エフェクトオブジェクトたち.

		private UILabel _comment_txt_label = null;						//詳細コメントラベル.
		private List<UITweener> _comment_none_animes = null;			//詳細コメント無しアニメーションリスト.
		private List<UITweener> _comment_exist_animes = null;			//詳細コメント有りアニメーションリスト.

		private UIEventListener _card_liner	    = null;			//カード詳細リスナー.
		private GameObject _comment_go          = null;			//コメントゲームオブジェクト.

		private bool _is_show = false;				//表示フラグ.
		private Equip.CardImageAssigner _card_detail	= null;		//カード詳細.

		private int _depth = 0;		//深度.

		private const int EFFECT_OBJ_NUM = 4;							//エフェクトオブジェクトの数.

		private int _card_data_id = 0;		//カードのデータID.

		private int _cardID = 0;		//カードのデータID.
		
		//生成
		public override void Create(GameObject go)
		{
			// Clears any earlier state first, so calling Create again on the same instance
			// rebuilds from nothing.
			Destroy();
			
			base.Create(go);
			
			if (_panel != null)
			{
				//深度を取得しとく.
				UIPanel up = _panel.GetComponent<UIPanel>();
				
				if (up != null)
				{
					// Kept so Show can put the backdrop one depth below this panel.
					_depth = up.depth;
				}
			}
			
			//汎用メッセージの設定.
			OutGameMessage.setMsgData(_panel,"GameObject/plate/header_effect/title",4041);
			OutGameMessage.setMsgData(_panel,"GameObject/plate/comment/header_comment/title",4042);

			_card_name_label = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform,"GameObject/window/Description/cardname");	//カード名ラベル.
			
			_costume_icon_go = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject/window/Description/dif");					//コスチュームアイコンゲームオブジェクト.
			
			UIButton back_btn = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform,"GameObject/window/btn_back");				//戻るボタン.

			UISprite card_sprite = TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform,"GameObject/card_L");					//カードスプライト.
			if (card_sprite != null)
			{
				// Blanks the card sprite so no earlier image shows before the image assigner sets
				// one.
				card_sprite.spriteName = string.Empty;
			}
			
			//エフェクトオブジェクトたちの設定.
			_effect_objs = new Equip.CarDateilEffectObj[EFFECT_OBJ_NUM];
			
			for (int i = 0; i < EFFECT_OBJ_NUM; ++i)
			{
				// Child names are padded to two digits, so i = 0 looks up "effect01" and i = 3
				// looks up "effect04".
				Transform tra = _panel.transform.Find("GameObject/plate/effect" + (i + 1).ToString("D2"));
				
				if (tra != null)
				{
					// A missing child leaves its slot null, and SetupEffectData skips null slots.
					_effect_objs[i] = new Equip.CarDateilEffectObj(tra);
				}
			}

			_comment_go = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject/plate/comment");										//コメントゲームオブジェクト.
			_comment_txt_label = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform,"GameObject/plate/comment/comment_txt");			//詳細コメントラベル.

			List<UITweener> tws = new List<UITweener>();
			// Gathers every tweener under the panel; the two lists below keep only those with the
			// matching tag.
			TBmonoBehaviour.SearchTrnasform<UITweener>(_panel.transform,ref tws);																//アニメーション.

			//詳細コメント無しアニメ.
			_comment_none_animes = new List<UITweener>();
			_comment_none_animes.AddRange(UITweeners.Get(tws,(int)CardPreviewAnimeTag.COMMENT_NONE_IN));
			
			//詳細コメント有りアニメ.
			_comment_exist_animes = new List<UITweener>();
			_comment_exist_animes.AddRange(UITweeners.Get(tws,(int)CardPreviewAnimeTag.COMMENT_EXIST_IN));

			_card_detail = new Equip.CardImageAssigner();
			// card_sprite may be null here; the listener below is added only when it exists.
			_card_detail.Create(card_sprite,Equip.CardImageAssigner.Type.Detail,null,"card_L_empty");

			//カードリスナー.
			if (card_sprite != null)
			{
				_card_liner = UIEventListener.Get(card_sprite.gameObject);
				_card_liner.onClick += OnCardTap;
			}
			
			if (back_btn != null)
			{
				//戻るボタン.
				EventDelegate.Add(back_btn.onClick, OnBackBtnTap);
			}
			
			_is_show = false;
		}
		
		//エフェクトデータのセットアップ.
		void SetupEffectData()
		{
			if (_effect_objs == null)
			{
				return;
			}
			
			int set_skill_type = 1; //1にしておくと説明が出る下限が0以下の値にはならない

			CardUtility.EffectData[] datas = CardUtility.GetEffectData(new CardUtility.CardData(_cardID,set_skill_type));

			for (int i = 0; i < _effect_objs.Length; ++i)
			{
				Equip.CarDateilEffectObj obj = _effect_objs[i];

				if (obj != null)
				{
					//一つ目は無条件で非適用.
					if (i != 0 && datas != null)
					{
						// Slot i shows datas[i - 1], so slot 0 never gets data; with two entries,
						// slots 1 and 2 get data and slots 0 and 3 are set to none.
						if (i - 1 < datas.Length && i - 1 >= 0)
						{
							CardUtility.EffectData data = datas[i - 1];
							
							//オブジェクトに表示させるエフェクトの設定.
							obj.SetEffectEnable(data);
							// Skips SetNoneEnable so the effect just set stays shown.
							continue;
						}
					}

					obj.SetNoneEnable();
				}
			}
		}
		
		//破棄.
		public override void Destroy()
		{
			// Runs while _card_detail is still set, so its own Reset is called before the
			// reference is dropped.
			Reset();
			
			_back_btn_callback = null;	//戻るボタンコールバック.
			_card_tap_callback = null;	//カードタップコールバック.
			
			_card_name_label			= null;		//カード名ラベル.
			_costume_icon_go			= null;		//コスチュームアイコンゲームオブジェクト.

			_comment_txt_label = null;				//詳細コメントラベル.

			_comment_none_animes = null;			//詳細コメント無しアニメーションリスト.
			_comment_exist_animes = null;			//詳細コメント有りアニメーションリスト.

			_card_liner					= null;		//カード詳細リスナー.
			_comment_go					= null;		//コメントゲームオブジェクト.
			
			if (_card_detail != null)
			{
				_card_detail.Destroy();
			}
			_card_detail = null;
			
			_depth = 0;
			
			_is_show = false;
			
			// Calls the base class last, after this class's references are cleared.
			base.Destroy();
		}
		
		//リセット.
		public void Reset()
		{
			if (_card_detail != null)
			{
				_card_detail.Reset();
			}

			_card_data_id = 0;
		}
		
		//ファイナルリセット.
		public void FinalReset()
		{
			//リセット.
			Reset();
		}
		
		//データ初期化.
		public bool InitData(int card_id)
		{
			// Stored before the checks, so a rejected id still stays in _cardID, but the widgets
			// keep their earlier content.
			_cardID = card_id;
			
			Reset();

			if (TBDBManager.Instance._cardParamAccessor == null)
			{
				return false;
			}

			// Valid ids run from 0 to GetSize() - 1; any other id returns false before any widget
			// is touched.
			if (_cardID < 0 || _cardID >= TBDBManager.Instance._cardParamAccessor.GetSize())
			{
				return false;
			}
			
			_card_detail.Set(_cardID);

			if (_card_name_label != null)
			{
				ushort name_msg = TBDBManager.Instance._cardParamAccessor.get_name(_cardID);	//カード名のメッセージID.
				_card_name_label.text = MessageManager.Instance.GetMessage(name_msg);
			}

			//コスチュームの有無.
			int costume = TBDBManager.Instance._cardParamAccessor.get_costume(_cardID);	//コスチューム数(0:無し).

			bool have = false;

			// Any nonzero costume count shows the costume icon; zero hides it.
			if (0 != costume)
			{
				have = true;
			}
			else
			{
				have = false;
			}
			
			if (_costume_icon_go != null)
			{
				_costume_icon_go.SetActive(have);	
			}
			
			//詳細説明のレアリティ条件.
			int rarity = TBDBManager.Instance._cardParamAccessor.get_rarity(_cardID);										//レアリティ.
			// The comment section shows when rarity is at least this table value; for example,
			// rarity 4 with a value of 4 shows it, and rarity 3 hides it.
			int explain_rarity = TBDBManager.Instance._commonKeyValueTableAccessor.get_value(13);	//詳細説明を開くのに必要なレアリティ係数.
			
			//詳細説明ありなし.
			if (rarity >= explain_rarity)
			{
				// Plays one set of layout tweens and disables the other, so only the tweens for
				// the chosen layout run.
				ListAnimeSet(_comment_exist_animes,true);
				ListAnimeSet(_comment_none_animes,false);
				
				//詳細説明ゲームオブジェクトの表示.
				if (_comment_go != null)
				{
					_comment_go.SetActive(true);
				}
				
				if (_comment_txt_label != null)
				{
					ushort comment_message = TBDBManager.Instance._cardParamAccessor.get_comment(_cardID);
					_comment_txt_label.text = MessageManager.Instance.GetMessage(comment_message);
				}
			}
			else
			{
				// The comment text is not updated on this path, because the whole comment object
				// is hidden.
				ListAnimeSet(_comment_exist_animes, false);
				ListAnimeSet(_comment_none_animes, true);
				
				//詳細説明ゲームオブジェクトの非表示.
				if (_comment_go != null)
				{
					_comment_go.SetActive(false);
				}
			}

			// Runs last, once _cardID is known to be inside the table range.
			SetupEffectData();
			
			return true;
		}
		
		//表示.
		public override void Show(bool hide = false,int option = 0)
		{
			// Acts only on a real change: when hidden and asked to show (both false), or when
			// shown and asked to hide (both true); repeat calls do nothing, so the backdrop
			// animation is not replayed.
			if (_is_show == hide)
			{
				if (!hide)
				{
					// Depth - 1 draws the half-black backdrop just behind this panel.
					TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_depth - 1);
				}
				else
				{
					TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
				}

				base.Show(hide,option);
				
				// Saved only after base.Show, so _is_show always tracks the last change that was
				// applied.
				_is_show = !hide;
			}
		}
		
		//更新.
		public override void Update()
		{
			// Adds nothing; it only defers to the base update.
			base.Update();
		}
		
		//コールバックの設定関連.
		//戻るボタン.
		public void SetBackBtnCallback(VoidDelegeteCallback callback)
		{
			_back_btn_callback = callback;
		}

		public void SetCardTapCallback(CardCallback callback)
		{
			_card_tap_callback = callback;
		}

		//アニメーションリストの設定.
		void ListAnimeSet(List<UITweener> list,bool play)
		{
			if (list == null)
			{
				return;
			}
			
			for (int i = 0; i < list.Count; ++i)
			{
				UITweener tw = list[i];
				
				if (tw == null)
				{
					continue;
				}
				
				if (play)
				{
					// Enabled before PlayForward so the tween runs from its start; disabled tweens
					// stop updating and stay where they are.
					tw.enabled = true;
					tw.PlayForward();
				}
				else
				{
					tw.enabled = false;
				}
			}
		}

		//戻るボタンタップ.
		void OnBackBtnTap()
		{
			// With no callback set, the tap is ignored.
			if (_back_btn_callback != null)
			{
				_back_btn_callback();
			}
		}

		//カードタップ時.
		void OnCardTap(GameObject go)
		{
			if (_card_tap_callback != null)
			{
				// Sends _card_data_id, which Reset sets to 0.
				_card_tap_callback(_card_data_id);
			}
		}
	};
}
