// CharaCostumeData (global): which costume a character wears, and its stand bundles.

/// <summary>
/// A costume comes from the costume card equipped on the character (CardParam costume), else the
/// character's default (CharacterParam costume). The stand bundle is the costume's
/// StandBase01Set.
/// </summary>
public static class CharaCostumeData
{
	/// <summary>The costume the user set on the character: its costume card's, else the default.</summary>
	public static int GetUserSettingCostumeId(int chara_id)
	{
		UserInfoManger.CHAR_DATA char_data = UserInfoManger.Instance.GetCharData(chara_id);
		if (char_data != null && char_data.costumeCardDataId != 0)
		{
			UserInfoManger.CARD_DATA card = UserInfoManger.Instance.GetCardDataByDataid(char_data.costumeCardDataId);
			if (card != null && card.dataId != 0)
			{
				int costume_id = GetCostumeIdByCardLid(card.lid);
				if (costume_id != 0)
				{
					return costume_id;
				}
			}
		}
		return TBDBManager.Instance._characterParamAccessor.get_costume(chara_id);
	}

	/// <summary>The costume a card gives; 0 when it gives none.</summary>
	public static int GetCostumeIdByCardLid(int card_lid)
	{
		return TBDBManager.Instance._cardParamAccessor.get_costume(card_lid);
	}

	/// <summary>Bundle of the character's stand in the costume the user set.</summary>
	public static int GetCostumedAbLabel(int chara_id)
	{
		return TBDBManager.Instance._characterCostumeAccessor.get_StandBase01Set(GetUserSettingCostumeId(chara_id));
	}

	/// <summary>
	/// Bundle of the dirt mask for that stand. No column names it, so this is the stand's own
	/// bundle.
	/// </summary>
	public static int GetCostumedDirtMaskAbLabel(int chara_id)
	{
		return GetCostumedAbLabel(chara_id);
	}

	/// <summary>
	/// Whether the character can wear the costume: its default, or the costume of a card whose
	/// first character is this one (the costume list's rule).
	/// </summary>
	public static bool IsCharaCostume(int chara_id, int costume_id)
	{
		if (costume_id == 0)
		{
			return false;
		}
		if (TBDBManager.Instance._characterParamAccessor.get_costume(chara_id) == costume_id)
		{
			return true;
		}
		DBaccessor.CardParam_accessor cards = TBDBManager.Instance._cardParamAccessor;
		for (int i = 0; i < cards.GetSize(); i++)
		{
			if (cards.get_charas(i, 0) == chara_id && cards.get_costume(i) == costume_id)
			{
				return true;
			}
		}
		return false;
	}
}
