// RewardTreeUtility (global): names and ids of reward tree square rewards.

/// <summary>
/// Reads a square's reward (category, type) from the square table. Categories: items 2-6, 13,
/// 16, 18; voice 10; story 12; card 14; song 17.
/// </summary>
public static class RewardTreeUtility
{
	/// <summary>
	/// Name of the square's reward: the item, card, voice, song or story title; empty for other
	/// categories. is_open_panel is true from the open panel; the text is the same.
	/// </summary>
	public static string GetRewardNameByLabel(int square_label, bool is_open_panel)
	{
		int category = TBDBManager.Instance._RewardSquareIdTableAccessor.get_rewardItemCategory(square_label);
		int type = TBDBManager.Instance._RewardSquareIdTableAccessor.get_rewardItemType(square_label);
		ushort msg_id = 0;
		switch (category)
		{
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 13:
			case 16:
			case 18:
				msg_id = TBDBManager.Instance._itemParamAccessor.get_name(type);
				break;
			case 10:
				msg_id = TBDBManager.Instance._voiceListAccessor.get_title(type);
				break;
			case 12:
				msg_id = TBDBManager.Instance._scnarioAccessor.get_title(type);
				break;
			case 14:
				msg_id = TBDBManager.Instance._cardParamAccessor.get_name(type);
				break;
			case 17:
				msg_id = TBDBManager.Instance._songListAccessor.get_title(type);
				break;
		}
		if (msg_id == 0)
		{
			return string.Empty;
		}
		return MessageManager.Instance.GetMessage(msg_id);
	}

	/// <summary>Name of the character who speaks the voice.</summary>
	public static string GetCharacterNameByVoice(int voice_id)
	{
		int chara_id = TBDBManager.Instance._voiceListAccessor.get_character(voice_id);
		return MessageManager.Instance.GetMessage(TBDBManager.Instance._characterParamAccessor.get_name(chara_id));
	}

	/// <summary>Scenario id a story square opens (its reward type); 0 for other squares.</summary>
	public static int GetScenariolid(int square_label)
	{
		if (TBDBManager.Instance._RewardSquareIdTableAccessor.get_rewardItemCategory(square_label) != 12)
		{
			return 0;
		}
		return TBDBManager.Instance._RewardSquareIdTableAccessor.get_rewardItemType(square_label);
	}
}
