namespace UI.Equip.Sort
{
	public enum CategoryType
	{
		Level = 0,		// レベル
		Rarity = 1,		// レア度
		Get = 2,		// 入手日時
		TP = 3,			// TP
		Score = 4,		// スコア
		Skill = 5,		// スキル発動確率
		SkillValue = 6,	// スキル発動率
		BombValue = 7,	// ボム発動確率
		Dirt = 8,		// 汚れ
		Drop = 9,		// 装備捨てる時のみ
		Exp = 10,       // 現在の経験値
	}

	/// <summary>
	/// Implementers return one long per category so every category sorts numerically, including
	/// dates and rates.
	/// </summary>
	public interface GetSortValue
	{
		long GetSortValue( CategoryType type );
		long GetIndex();
	}

	/// <summary>
	/// DESC is zero, so a default OrderType value sorts descending.
	/// </summary>
	public enum OrderType
	{
		DESC = 0,
		ASC = 1,
	}
}
