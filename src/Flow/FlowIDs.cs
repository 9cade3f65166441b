namespace Flow
{
	/// <summary>
	/// フローID
	/// </summary>
	public class FlowIDs
	{
		public FlowID flowID;

		/// <summary>
		/// フローID
		/// </summary>
		public enum FlowID
		{
			/// <summary>
			/// Returned by GetNowFlowID before any flow has been created.
			/// </summary>
			Invalid = -1,

			//----------------
			// アウトゲーム系
			//----------------
			Advertise,		// 広告
			Title,			// タイトル
			Download,		// ダウンロード
			InitializeGame,	// ゲーム初期化
			Prologue,			// プロローグ
			MainMenu,			// メインメニュー
			MissionSelect,	// クエスト選択
			Thanks,			// サンクス
			Nursing,			// 隠子
			Shop,				// ショップ
			Story,				// ストーリーイベント
			StoryMain,			// ストーリーイベント	メイン
			StoryBoy,			// ストーリーイベント	ボーイズ
			StoryEvent,			// ストーリーイベント	イベント
			Option,			// オプション
			RewardTree,		// 報酬ツリー
			Equip,				// 装備編集
			Formation,			// 上書き陣形

			Gacha,				// ガチャ

			//----------------
			// インゲーム系
			//----------------
			InGame,			// インゲーム

			//----------------
			// 二箇所で動いているフロー
			//----------------
			ToTitle,	//タイトルに戻る

			/// <summary>
			/// Count of real IDs; not a flow, so CreateFlow returns null for it.
			/// </summary>
			Num,
		}
	}
}
