/*
 * Plays a card-reveal panel through a fixed sequence: Create clones and hides the panel, Start
 * fills in the card image and name sprite and plays tween group 1, and Update advances INIT →
 * ACT_IN → ACT_WAIT → ACT_OUT → ACT_END. The sequence leaves ACT_IN and ACT_OUT only after
 * SetAnimeDone sets _isAnimeDone, which PlayAnime clears each time a group starts. It leaves
 * ACT_WAIT only when touch 0 ends. The two effect objects are created lazily, parented to the
 * panel, and released by ReleaseEffects from both Destroy and PanelExit.
 */
using brivovio;
using OutGame;

using TbDataBase;

namespace UI
{
	/// <summary>
	/// 出現レアリティごとのバーストアニメ基底クラス
	/// </summary>
	public class GachaOpenRareBase : PanelBase
	{
		/// <summary>
		/// アニメステート列挙子
		/// </summary>
		public enum State
		{
			INIT = 0,
			ACT_IN,
			ACT_WAIT,
			ACT_OUT,
			ACT_END
		}
        /// <summary>
        /// Drives Update; other panels poll it through IsDone, IsActWait and IsActOut rather than
        /// reading it directly.
        /// </summary>
        public State _state;			// ステート

		// カードイメージアサイン管理クラス
		protected UI.Equip.CardImageAssigner cardImageAssigner = null;

        protected GachaAnimeSet _anime = new GachaAnimeSet();				// 演出セット
		protected bool _isAnimeDone = false;		// アニメ完了フラグ
		protected GachaAnimeSet.Groups[] _animeGroups = null;	// 演出グループ

		protected UIAtlas _atlas = null;			// アトラス

		protected UnityEngine.GameObject hi;        //エフェクト親
		protected UnityEngine.GameObject hj;        //もじアップエフェクト親

		/// <summary>
		/// パネル作成
		/// </summary>
		/// <param name="go">生成するオブジェクト</param>
		public override void Create( UnityEngine.GameObject go )
		{
			// The clone keeps the prefab's name and keeps its local transform under the UI root
			// (SetParent with false). InitAnime runs before _atlas is fetched, so an override
			// cannot use the atlas.
			_panel = UnityEngine.Object.Instantiate( go );
			_panel.name = go.name;
			_panel.transform.SetParent( TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false );

			// 演出初期化
			InitAnime();

			// アトラス取得
			_atlas = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<UnityEngine.GameObject>( (int)AssetBundle.Kind.SPRITES_GACHA, false ).GetComponent<UIAtlas>();

			// 非表示
			_panel.SetActive( false );

            // ステートをINITに設定
            _state = State.INIT;
		}

		/// <summary>
		/// カード名を設定する
		/// </summary>
		/// <param name="text">カード名</param>
		public void SetCardName( string text )
		{
			// Finds the title object by name and writes the text only if that object carries a
			// UILabel.
			UnityEngine.Transform obj = _panel.transform.SearchTrnasform( "Txt_title" );
			UILabel label= obj.gameObject.GetComponent<UILabel>();
			if( label != null )
			{
				label.text = text;
			}
		}

		/// <summary>
		/// やばいでぇエフェクトを外す
		/// </summary>
		protected void ReleaseEffects()
		{
			// Nulling each field after Destroy lets SetOpenEffect and SetMojiUpEffect create a
			// fresh instance on their next call.
			if( hi != null )
			{
				UnityEngine.Object.Destroy( hi );
				hi = null;
			}

			if(hj != null)
			{
				UnityEngine.Object.Destroy(hj);
				hj = null;
			}
		}

        /// <summary>
        /// もじアップエフェクトを表示する
        /// </summary>
        protected void SetMojiUpEffect(int abNo)
        {
            // Creates the effect only once; while hj is set, later calls are ignored even with a
            // different abNo, until ReleaseEffects clears it.
            if (hj == null )
            {
                hj = UnityEngine.Object.Instantiate(brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<UnityEngine.GameObject>(abNo, false));
                hj.gameObject.transform.SetParent(_panel.gameObject.transform, false);
            }
        }

        /// <summary>
        /// やばいでぇエフェクトを表示する
        /// </summary>
        protected void SetOpenEffect(int abNo)
        {
            // Same create-once rule as SetMojiUpEffect, held by hi.
            if (hi == null)
            {
                hi = UnityEngine.Object.Instantiate(brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<UnityEngine.GameObject>(abNo, false));
                hi.gameObject.transform.SetParent(_panel.gameObject.transform, false);
            }
        }

        /// <summary>
        /// やばいでぇエフェクトを表示する
        /// </summary>
        protected virtual void SetOpenEffect()
        {
        }

		/// <summary>
		/// アニメ初期化
		/// </summary>
		public virtual void InitAnime()
		{
		}

		/// <summary>
		/// 状態取得 ( ゲームステート区別子 )
		/// </summary>
		public bool IsDone()
        {
            // True only after the ACT_OUT animation finished, the panel was hidden and the card
            // image was destroyed in Update.
            return _state == State.ACT_END;
		}
		/// <summary>
		/// バーストぺら出してくる処理のあれ
		/// </summary>
		public bool IsActWait()
		{
			return _state == State.ACT_WAIT;
		}

        public bool IsActOut()
        {
            return _state == State.ACT_OUT;
        }

		/// <summary>
		/// バースト開始
		/// </summary>
		/// <param name="cardID"></param>
		public virtual void Start(int cardID)
		{
			// Reset comes before PlayAnime so group 1 starts from its initial pose on repeated
			// reveals.
			ResetAnime();
			PlayAnime( 1 );
			_panel.SetActive( true );

			// テクスチャ設定
			UnityEngine.Transform tobj = _panel.transform.SearchTrnasform( "card" );
			if( tobj != null )
			{
				UnityEngine.GameObject obj = tobj.gameObject;
				cardImageAssigner = new UI.Equip.CardImageAssigner();
				UISprite image = obj.GetComponent<UISprite>();
				cardImageAssigner.Create(image, UI.Equip.CardImageAssigner.Type.Detail,null,"card_L_empty");
				cardImageAssigner.Set(cardID, null);
			}

            int charid_naive = GetCharID(cardID);


			// カード名テクスチャ設定
			tobj = _panel.transform.SearchTrnasform( "name" );
			if( tobj != null )
			{
				UnityEngine.GameObject obj = tobj.gameObject;
				UISprite image = obj.GetComponent<UISprite>();
				// For example, a character id of 7 gives "GachaOpen_name_Chr007", looked up in the
				// gacha atlas loaded in Create.
				string spriteName = "GachaOpen_name_Chr" + charid_naive.ToString("000");	// 画像名
				image.atlas = _atlas;
				image.spriteName = spriteName;
			}


			// Update now waits for _isAnimeDone before playing group 2.
			_state = State.ACT_IN;
		}

		/// <summary>
		/// 演出
		/// </summary>
		/// <param name="tweenGroup"></param>
		protected void PlayAnime( int tweenGroup )
		{
			// Clearing the flag here means a done-signal from a previous group cannot advance the
			// next state.
			_anime.Play( tweenGroup );
			_isAnimeDone = false;
		}

		/// <summary>
		/// 演出リセット
		/// </summary>
		protected void ResetAnime()
		{
			_anime.Reset();
		}

		/// <summary>
		/// 演出終了
		/// </summary>
		protected void SetAnimeDone()
		{
			_isAnimeDone = true;
		}


		/// <summary>
		/// 常時処理
		/// </summary>
		public override void Update()
		{
			// Each call performs at most one state transition, so every step takes at least one
			// frame.
			switch( _state )
			{
			case GachaOpenRareBase.State.INIT:			//				初期化;
				break;

			case GachaOpenRareBase.State.ACT_IN:		//				入場;
				if( _isAnimeDone == true )
				{
					PlayAnime( 2 );
					_state = State.ACT_WAIT;
					
                }
				break;

			case GachaOpenRareBase.State.ACT_WAIT:		//				待ち;

				// Only the end of touch 0 counts, so holding a finger down keeps the panel in
				// ACT_WAIT.
				brivovio.TBinput.TouchPhase touch = brivovio.TBinput.GetTouchPhase( 0 );
				if( brivovio.TBinput.TouchPhase.Ended == touch )
				{
					PlayAnime( 3 );
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( (int)SE.SE_SYS01 );
					_state = State.ACT_OUT;
				}
				break;

			case GachaOpenRareBase.State.ACT_OUT:		//				退場;
				if( _isAnimeDone == true )
				{
					// Hiding and ACT_END are set in the same frame, so IsDone turns true exactly
					// when the panel disappears.
					_panel.SetActive( false );
					_state = State.ACT_END;
					// Runs only when Start found a "card" object; without it cardImageAssigner is
					// null and is skipped.
					if( cardImageAssigner != null )
					{
						cardImageAssigner.Destroy();
					}
				}
				break;

            case GachaOpenRareBase.State.ACT_END:		//				終了;
                break;
			}
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public override void Destroy()
		{
			// パネル破棄
			base.Destroy();
			// The effects are parented to the panel, and ReleaseEffects still destroys them and
			// clears hi and hj.
			ReleaseEffects();
		}

		/// <summary>
		/// 非表示にしてエフェクトを外す
		/// </summary>
		public virtual void PanelExit()
		{
            // Show(true) hides the panel, as in GachaPanel.PanelExit, and ReleaseEffects then
            // clears both effects.
            Show(true);
            this.ReleaseEffects();
		}

		//name 系のやつがClassIDイッチしてないので仕方なく追加が必要になった
		public int GetCharID(int cardID)
		{
			// Takes the card's first charas entry (index 0) and maps it to the character's unique
			// id, which Start uses to build the name sprite name.
			var cardParam = brivovio.TBsingleton<TBDBManager>.Instance._cardParamAccessor;
			//CardParam.dat : charasの値はそのまま使えないので
			//CharacterParamから割り出している
			int tempid = cardParam.get_charas (cardID, 0);
			//CharacterParam.dat : Unique_Id
			int temp2id = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid (tempid);
			return temp2id;
		}
	}

}
