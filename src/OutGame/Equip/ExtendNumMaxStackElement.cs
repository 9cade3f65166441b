/*
 * Reads a maximum value from the common key-value table and shows it in the title and body text of
 * a wait-window stack element, then hands off to the base PushInit.
 */
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// 保有上限数拡張の上限到達　スタック要素
		/// </summary>
		public class ExtendNumMaxStackElement : WaitWinStackElement
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public ExtendNumMaxStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			/// <summary>
			/// スタック要素が積まれた時に直ぐ呼ばれる
			/// </summary>
			public override void PushInit()
			{
				// Stays 0 when the table accessor is null, so the message is still built and
				// shown.
				int max_num = 0;
				if (TBDBManager.Instance._commonKeyValueTableAccessor != null)
				{
					max_num = TBDBManager.Instance._commonKeyValueTableAccessor.get_value(15);
				}

				_dlg_title = OutGameMessage.getMsgData(4484);
				_dlg_text = OutGameMessage.getMsgData(4485, max_num);
				base.PushInit();
			}
		}
	}
}
