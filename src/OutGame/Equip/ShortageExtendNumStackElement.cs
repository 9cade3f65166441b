// Stands in for the project's missing OutGame.Equip.Main.ShortageExtendNumStackElement: the dialog shown when the diamonds for a holder extension are short.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// 保有上限数拡張のダイヤ不足 スタック要素 (bare for now: its message ids are not in the code).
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
		}
	}
}
