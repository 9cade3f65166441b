// OutGame.Equip.Main.ShortageExtendNumStackElement: the dialog shown when the diamonds for a holder extension are short.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// 保有上限数拡張のダイヤ不足 スタック要素. Its own message ids are not in the code, so it
		/// shows the extension's title (4484) and the price text of the extend window (4479).
		/// </summary>
		public class ShortageExtendNumStackElement : WaitWinStackElement
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public ShortageExtendNumStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			public override void PushInit()
			{
				TBdb._CommonKeyValueTableAccesser key_value = TBDBManager.Instance._commonKeyValueTableAccessor;
				int price = key_value.get_value((uint)KeyValueTable.EnumType.CARD_EXTEND_DIAMOND);
				int max_num = key_value.get_value((uint)KeyValueTable.EnumType.CARD_EXTEND_MAX);
				_dlg_title = OutGameMessage.getMsgData(4484);
				_dlg_text = OutGameMessage.getMsgData(4479, price, max_num);
				base.PushInit();
			}
		}
	}
}
