/*
 * Declares the plain data classes that API requests and responses use for user, unit, card, item,
 * event, gacha, product, present and transfer records, mostly marked [Serializable]. They hold
 * public fields, constants and one enum only, with no methods. A few fields get non-zero or
 * non-null initial values, which hold for any instance created with new. Several types nest
 * others: NwoCardInfo holds NwoCardData, NwoGachaData holds NwoGachaButtonData,
 * NwoNormalMissionData holds NwoKnowData, NwoProductData holds NwoContentData, and NwoUserData
 * holds NwoBirthdayData.
 */
using System;
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// NWOデータクラス
	/// </summary>
    [Serializable]
    public class NwoBeginnerData
    {
        public const uint STATE_UNACHIEVED = 0U;
        /// <summary>
        /// Defined relative to STATE_UNACHIEVED, giving 0, 1 and 2 as the three named values for
        /// state.
        /// </summary>
        public const uint STATE_ACHIEVED = STATE_UNACHIEVED + 1U;
        public const uint STATE_RECEIVED = STATE_UNACHIEVED + 2U;
        public ulong id;				// ビギナーズID
        public int mission_id;			// クリアミッションID
        public uint value;				// 現在地
        public uint state;				// プレゼント進捗度
        public long received_at;		// ！クリア日時
    }
    //！生年月日
	[Serializable]
	public class NwoBirthdayData
	{
		/// <summary>
		/// Initial values make a new instance 1970-01-01 rather than year, month and day all 0; the
		/// ranges in the comments are not checked anywhere in these classes.
		/// </summary>
		public int year = 1970;			//西暦年		1970 ～ 2099
		public int month = 1;			//月			1 ～ 12
		public int day = 1;				//日			1 ～ 31
	}
  
    //！カードデータ
    [Serializable]
    public class NwoCardData
    {
		public long 			id;					//カードデータID
		public int 				card_id;			//カードID
		public int 				exp;				//経験値
		/// <summary>
		/// Starts at 1, so a card created without a level reads as level 1, not 0.
		/// </summary>
		public int 				level = 1;			//レベル
		public int 				tp;					//技力
		public int				equip_unit;			//装備ユニット(0=なし)
		public int				created_at;			//取得日時
    }

    [Serializable]
	public class NwoCardInfo
	{
		public long[]					new_info;				//新規で入手してるかどうか
		public List<NwoCardData>		card_list;
		/// <summary>
		/// -1 until assigned, so readers can tell an unset count from a real count of 0.
		/// </summary>
		public int						card_num = -1;				//エラー値-1
		
	}
    
	[Serializable]
	public class NwoCashpointData
	{
		/// <summary>
		/// Free and paid balances are kept apart; both are unsigned, so neither can hold a negative
		/// value.
		/// </summary>
		public uint free_cash_point;
		public uint paid_cash_point;
	}
    
    [Serializable]
    public class NwoConsumedItemProductData
    {
        public int 						lid;							
        public int                      uid;                            
        public int                      paymentItemCategory;            
        public int                      numOfPayments;                    
                                            
        /// <summary>
        /// Each entry is a category, item and amount triple (NwoProductSetData).
        /// </summary>
        public List<NwoProductSetData>  product_set_list;             
                                            
        public ushort                   prodcutName;                    
        public ushort                   productDetail;                  
        public long						end_time;						
    }

    
    
	[Serializable]
	public class NwoEventBanner
	{
	    /// <summary>
	    /// Field types and order match BannerManager.Info's constructor parameters one for one:
	    /// byte, int, float, string, string, long, long.
	    /// </summary>
	    public byte		priority;					//優先度
		public int		transition;					//画面遷移
		public float	disp_time;					//自動画面遷移時間
		public string	banner_file;				//バナー画像ファイル名
		public string	urn;						//URN
		public long		start_date;					//表示開始時間
		public long		end_date;					//表示終了時間
	}
	
	[Serializable]
	public class NwoEventMissionData
	{
		public ulong							id;							//ID
        public int                              difficulty_lid;             //難易度LID
		public int 								new_chars_count;			//新キャラ登場数
		public int								unread_event_story_count;	//未読キャラ数
		public string 							banner_file;				//イベントバナー画像
		public string 							detail_url;					//詳細URL
        public ushort							reward_message_id;	        //報酬賞与テキスト        
		public int 								total_score;				//現在のイベントスコア
		public int 								next_reward_score;			//次のランクになるまでに必要なスコア
		public long 							start_date;					//開始日時
		public long 							end_date;					//終了日時
		/// <summary>
		/// Score thresholds paired with rewards; each entry has the four NwoEventRewardData fields
		/// plus acquired.
		/// </summary>
		public List<NwoEventMissionRewardData>	reward_list;		//リワードリスト
	}
	
	[Serializable]
	public class NwoEventMissionRewardData
	{
		public int 		target_score;			//必要なスコア
		public int 		category_lid;			//賞与カテゴリーID
		public int 		item_lid;				//商品LID/カードLID
		public int 		item_num;				//商品数
		/// <summary>
		/// The only field NwoEventMissionRewardData has beyond NwoEventRewardData; the other four
		/// match it by name and type.
		/// </summary>
		public int  	acquired;				//武勲上げた時のポインツ？
	}
	
	[Serializable]
	public class NwoEventPopup
	{
	    public int		uid;				//ユニークID
	    public byte		priority;			//優先度
		public int		type;				//種類
		public string	urn;				//URN
		public ushort	message;			//ポップアップ本文
		public long		start_date;			//表示開始時間
		public long		end_date;			//表示終了時間
	}
	
	[Serializable]
	public class NwoEventRewardData
	{
		public int 		target_score;			//必要なスコア
		public int 		category_lid;			//賞与カテゴリーID
		public int 		item_lid;				//商品LID/カードLID
		public int 		item_num;				//商品数
	}
	
	[Serializable]
	public class NwoGachaData
	{
		public ulong 							id;
		public int 								gacha_id;
		public int 								priority;
		public int 								title;
		public int 								explain_text;
		public int 								mascot_text;
		public List<NwoGachaButtonData> 		gacha_button;
		public uint 							end_time;
		/// <summary>
		/// Empty-string initial values keep these two non-null on a new instance; gacha_type starts
		/// at 1.
		/// </summary>
		public string 							top_image_url = string.Empty;
		public string 							provide_url = string.Empty;
		public int 								gacha_type = 1;
	}
	
	[Serializable]
	public class NwoGachaButtonData
	{
		public int 		sprite_id;				//ボタン表示アイコンID
		public int 		cost_type;				//通貨種別
		public int 		button_id;				//ガチャボタンID
		public int 		cost;					//ガチャ実行コスト
		public int 		obtain_card_num;		//カードを引く枚数
		/// <summary>
		/// Null unless assigned, since nothing here allocates the array.
		/// </summary>
		public int[]	ticket_list;			//実行できるチケット
		public int 		executable_count = 1;	//実行可能上限回数
	}
	
	[Serializable]
	public class NwoGachaResultData
	{
		public int 	card_id;
		public int 	rarity;
		public int 	state;
	}
	
	//！アイテムデータ
	[Serializable]
	public class NwoItemData
	{
	    public ulong id;							//データID
	    public int item_id;							//アイテムLID
	    public int item_num;							//所持数
	}
	
	[Serializable]
	public class NwoKnowData
	{
		public ulong 	id;						//ID
		public int 		know_lid;				//達人ミッションLID
		/// <summary>
		/// Explicit zeros equal the C# defaults for int.
		/// </summary>
		public int 		state = 0;				//状態
		public int 		progress = 0;			//進捗値
	}

	[Serializable]
	public class NwoNormalMissionData
	{
		public ulong 					id;						//テーブルレコードID
		public int 						mission_lid;			//ミッションLID
		public long 					start_date;				//開催日時
		public long 					end_date;				//終了日時
		/// <summary>
		/// Master missions under this mission, each with its own state and progress.
		/// </summary>
		public List<NwoKnowData> 		know_list;				//達人ミッションリスト
	}

	//！イベント参加状況		
    [Serializable]
    public class NwoParticipateStatusData
    {
        public int		event_lid;			//イベントLID
        public int		login_days;			//連続ログイン日数
        public int		elapsed_days_since_last;	//前回ログインからの経過日数
    }

    //！パーティデータ
    [Serializable]
    public class NwoPartyData
    {
        /// <summary>
        /// Per its comment the range is 0 to 4 with 0 as the main party; the class itself does not
        /// enforce it.
        /// </summary>
        public int				party_id;           // パーティID   0-4	メインパーティは常に0
        /// <summary>
        /// Each element is a unit id, the same ulong type as NwoUnitData.id.
        /// </summary>
        public ulong[]          member;             // パーティメンバー各要素はユニットID
    }

	[Serializable]
	public class NwoPresentList
	{
		public ulong		id;
		public int			category_id;		//カテゴリ
		public int			item_id;			//アイテムID
		public int			item_num;			//数
		public string		message;			//メッセージ
		public int			state;				//状態
		public long			period;				//受け取り期限
		public long			created_at;			//送信日時
	}
    
	[Serializable]
	public class NwoProductData
	{
	    /// <summary>
	    /// Enum name used as declared; values run 0 to 3 on an int base.
	    /// </summary>
	    public enum retail_price_unit : int{
            TIER = 0,
            ALTERNATE_TIER = 1,
            JPY = 2,
            SGD_CENT = 3
        }
		
        public int						id;                    //リレーションあり				// 商品mID	
        public string					identifier_in_pf;      //PFM内識別文字列                        
        public string					name;                                                   
        public int			            retail_price;                                           
        /// <summary>
        /// Stored as int, unlike the long date fields elsewhere in this file; active_to has the
        /// same type.
        /// </summary>
        public int						active_from;           //利用可開始日     date型	みれるようになるのと、課金できるようになる日                  
        public int						active_to;             //利用可終了日（＊

        public int                      event_flag;            // 通常のイベントか、先行を扱うのか管理用

        public int						display_order;
        public int						icon_image_index;
        public string					comment;				//おじさんのつぶやき
        public int                      flag_add1;
        public int                      flag_add2;

        public List<NwoContentData>     content_list;
	}

    [Serializable]
    public class NwoContentData
    {
        public int id;                 // 商品に紐づくコンテンツのmID
        /// <summary>
        /// Per its comment, its values follow NwoRewardItemData.
        /// </summary>
        public int content_type;       // NwoRewardItemData参照
        public int content_id;
        public int amount;
        public int sales_price;        // 個数ごとの金額
    }
    
    [Serializable]
    public class NwoProductSetData
    {
        public int category;        //!< @brief カテゴリー
        public int item;            //!< @brief アイテム
        public int amount;          //!< @brief 個数
    }
    
    public class NwoReceiptedData
    {
        public int	category_id;
        public int	item_id;
        public int	item_num;
    }
    
    //！引き継ぎデータ
    [Serializable]
    public class NwoRemovalData
    {
        public ulong id;                            
        public ulong user_id;                       
        /// <summary>
        /// Empty strings rather than null on a new instance.
        /// </summary>
        public string code = string.Empty;          
        public string password = string.Empty;      
    }

    [Serializable]
    public class NwoRewardItemData
    {
        public int category_id;		//カテゴリー
        public int item_id;				//アイテムID
        public int item_num;				//数
    }

    [Serializable]
    public class NwoShopSaleData
    {
        public string	balloon_text;			//吹き出しテキスト表示
        public long		start_date;				//バルーンテキスト表示開始時間
        public long		end_date;				//バルーンテキスト表示終了時間
    }

	[Serializable]
    public class NwoStoryData
    {
        public ulong id;                           // ストーリーデータμid
        public int   episode_id;                   // エピソードID
        public int   state;                        // 進行度
    }
    
    [Serializable]
    public class NwoThankTimeData
    {
        public int reward_id;
        public List<NwoRewardItemData> reward_item_list;
    }

    //　！ツリー登録情報
    [Serializable]
    public class NwoTreeData
    {
        public int tree_id;
        public int square_id;
    }
	
    //！ユニットデータ
    [Serializable]
	public class NwoUnitData
	{
		public ulong 							id;						// ユニットID
		public int 								unit_id;				// キャラクタID
		/// <summary>
		/// nickname and dirt_data both start as empty strings, never null on a new instance.
		/// </summary>
		public string 							nickname = string.Empty;// 愛称
		public int 								tie_level;				// Tie ランク
		public int 								tie_exp;				// Tie 経験値
		public int 								use_count;				// キャラクタ使用回数
		public int 								costume_id;				// きせかえ
		public long[] 							deck; 					// デッキ
		public int 								dirt_value; 			// よごれ値
		public string							dirt_data = string.Empty;// よごれデータ
	}

    //// ユーザー情報
	[Serializable]
	public class NwoUserData
	{
		/// <summary>
		/// Per its comment 0 means active and 1 withdrawn; 0 is also the default.
		/// </summary>
		public int status;				// 将来的に利用するかもしれないために初期値を0で用意しておく 0 = 生存	1 = 退会
		public string name = string.Empty;				// ユーザー名
		/// <summary>
		/// Null unless assigned; NwoBirthdayData's 1970-01-01 values apply only once an instance
		/// exists.
		/// </summary>
		public NwoBirthdayData birthday;          // 生年月日
		public int level;                         // 提督レベル
		public int exp;                           // 現在の経験値
		public ulong fav_unit;                    // お気に入りユニット
		public int play_days;                     // 累積プレイ日数
		public int play_count;                    // 総プレイ回数
		public int nursing_count;                 // 総看護回数
		public int card_holder;                   // カードホルダー数
		public int ap;                            // ボリューム	現在のボリューム値
		public int ap_plus;                       // 回復率	アクションポイントの回復値
		public long ap_updated_at;                         // 最終更新時刻	最終更新日時
		public long last_login;                            // 最終ログイン時刻	最終ログイン日時
		public int invite_code;                   // 招待コード
		/// <summary>
		/// long here, while NwoRemovalData.user_id is ulong.
		/// </summary>
		public long user_id;                                   // UID	
		public long created_at;                               // 登録日時
	}
	
    //！おきにいりユニットの台詞
    [Serializable]
    public class NwoVoiceData
    {
        /// <summary>
        /// ulong, the unit id type used by NwoUnitData.id and NwoPartyData.member.
        /// </summary>
        public ulong id;                        // ユニットID
        public int voice_id;
    }
	
    
}
