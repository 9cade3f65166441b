// Stands in for the project's missing OutGame.Equip.Main.DetailStackElement: the element of the card detail window.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// カード詳細 スタック要素 (bare for now: the screen logic comes with the equip flow).
		/// </summary>
		public class DetailStackElement : EquipElement
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public DetailStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}
		}
	}
}
