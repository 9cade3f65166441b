// Stands in for the project's missing OutGame.Equip.Main.SellCardStackElement: the element of the card sell window.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// カード売却 スタック要素 (bare for now: the screen logic comes with the equip flow).
		/// </summary>
		public class SellCardStackElement : EquipElement
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public SellCardStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}
		}
	}
}
