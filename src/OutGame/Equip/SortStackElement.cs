// Stands in for the project's missing OutGame.Equip.Main.SortStackElement: the element of the sort window.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// 並び替え スタック要素 (bare for now: the screen logic comes with the equip flow).
		/// </summary>
		public class SortStackElement : EquipElement
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public SortStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}
		}
	}
}
