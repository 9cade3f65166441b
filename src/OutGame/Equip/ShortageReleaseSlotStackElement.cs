namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// スロット解放素材不足　スタック要素
		/// </summary>
		public class ShortageReleaseSlotStackElement : WaitWinStackElement
		{
			/// <summary>所持している素材数</summary>
			private int _have_item_num;

			/// <summary>必要な素材数</summary>
			private int _need_item_num;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			/// <param name="have_item_num">所持している素材数</param>
			/// <param name="need_item_num">必要な素材数</param>
			public ShortageReleaseSlotStackElement(StackManager stack, MainFlow owner, int have_item_num, int need_item_num)
				: base(stack, owner)
			{
				// The counts are only stored here and read when the element is pushed, so they
				// reflect the values at construction time.
				_have_item_num = have_item_num;
				_need_item_num = need_item_num;
			}

			/// <summary>
			/// スタック要素が積まれた時に直ぐ呼ばれる
			/// </summary>
			public override void PushInit()
			{
				_dlg_title = OutGameMessage.getMsgData(4469);
				// The have and need counts fill the message arguments in that order.
				_dlg_text = OutGameMessage.getMsgData(4470, _have_item_num, _need_item_num);
				base.PushInit();
			}
		}
	}
}
