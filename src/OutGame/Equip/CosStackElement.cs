// Stands in for the project's missing OutGame.Equip.Main.CosStackElement: the element of the costume card list.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// コスチューム一覧 スタック要素 (bare for now: the screen logic comes with the equip flow).
		/// </summary>
		public class CosStackElement : EquipElement
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="stack">管理用スタック</param>
			/// <param name="owner">生成メインフロー</param>
			public CosStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}
		}
	}
}
