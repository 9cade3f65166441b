// TbDataBase.AssetBundle: asset bundle labels the gacha panels load by name.
namespace TbDataBase
{
	public static class AssetBundle
	{
		public enum Kind
		{
			/// <summary>The gacha sprite atlas, preloaded with the gacha effects (100 to 102).
			/// Inferred.</summary>
			SPRITES_GACHA = 103,
		}
	}
}
