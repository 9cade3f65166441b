// Stands in for the project's missing OutGame.Equip.Main.EquipStackElement: the element of the card list that fills the equip slots.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// 装備カード一覧 スタック要素 (bare for now: the screen logic comes with the equip flow).
		/// </summary>
		public class EquipStackElement : EquipElement
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public EquipStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}
		}
	}
}
