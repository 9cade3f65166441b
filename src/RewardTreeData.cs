/*
 * Decides the state of a reward-tree square for a user. Each public check takes square_label as a
 * row index into the reward square table and reads the square's tree id, square id and type from
 * that row. Each one returns false for type-1 rows and for squares that are already opened.
 * CanOpen then requires the release condition and an opened parent, IsStateOfDontOpenByWay reports
 * a square blocked only by its unopened parent, and IsLockSpCon reports one held back by an unmet
 * bond level. The parent's row comes from RewardTreeDBUtility, so these checks depend on it having
 * been initialized.
 */
using brivovio;

public static class RewardTreeData
{
	/// <summary>Release conditions (as UI.RewardTree.ConditionTypeId): items only, bond only.</summary>
	public enum CondType
	{
		itemDependent = 1,
		idDependent = 3,
	}

	public static bool IsLockSpCon(UserInfoManger.USER_DATA userData, int square_label)
	{
		uint treeId = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_treeId(square_label);
		uint id = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_squareId(square_label);
		int type = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_type(square_label);
		if (!RewardTreeData.CanOpenProcess(type))
		{
			return false;
		}
		if (userData.treeData.IsOpened(treeId, id))
		{
			return false;
		}
		// Only a release condition of 2 or 3 with an unmet bond level reaches the true return
		// below; item shortfalls are not considered here.
		if (RewardTreeData.IsMeetSpComOnly(userData, square_label))
		{
			return false;
		}
		return true;
	}

	public static bool IsStateOfDontOpenByWay(UserInfoManger.USER_DATA userData, int square_label)
	{
		uint treeId = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_treeId(square_label);
		uint id = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_squareId(square_label);
		int type = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_type(square_label);
		if (!RewardTreeData.CanOpenProcess(type))
		{
			return false;
		}
		if (userData.treeData.IsOpened(treeId, id))
		{
			return false;
		}
		uint parentId = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_parentSquare(square_label);
		// Without the lookup the parent row can't be found, so the square is reported as not
		// blocked.
		if (!RewardTreeDBUtility.IsInited)
		{
			return false;
		}
		// If the parent id isn't registered for the tree this returns 0, and row 0's type is
		// checked.
		uint squareLabel = RewardTreeDBUtility.GetSquareLabel(treeId, parentId);
		int parentType = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_type((int)squareLabel);
		if (!RewardTreeData.CanOpenProcess(parentType))
		{
			return false;
		}
		if (userData.treeData.IsOpened(treeId, parentId))
		{
			return false;
		}
		return true;
	}

	public static bool CanOpen(UserInfoManger.USER_DATA userData, int square_label)
	{
		uint treeId = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_treeId(square_label);
		uint id = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_squareId(square_label);
		int type = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_type(square_label);
		if (!RewardTreeData.CanOpenProcess(type))
		{
			return false;
		}
		if (userData.treeData.IsOpened(treeId, id))
		{
			return false;
		}
		if (!RewardTreeData.IsMeetCon(userData, square_label))
		{
			return false;
		}
		uint parentId = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_parentSquare(square_label);
		if (!RewardTreeDBUtility.IsInited)
		{
			return false;
		}
		uint squareLabel = RewardTreeDBUtility.GetSquareLabel(treeId, parentId);
		int parentType = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_type((int)squareLabel);
		// A parent of type 1 counts as no obstacle; otherwise the parent must already be opened.
		return !RewardTreeData.CanOpenProcess(parentType) || userData.treeData.IsOpened(treeId, parentId);
	}

	private static bool CanOpenProcess(int type)
	{
		// Type 1 marks squares that can't be opened; every other value passes.
		return type != 1;
	}

	private static bool IsMeetSpComOnly(UserInfoManger.USER_DATA userData, int square_label)
	{
		int releaseCondition = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_releaseCondition(square_label);
		bool result;
		// Conditions 0 and 1, and any value outside 0–3, count as met; only 2 and 3 depend on the
		// bond level.
		if (releaseCondition != 0 && releaseCondition != 1)
		{
			if (releaseCondition != 2 && releaseCondition != 3)
			{
				result = true;
			}
			else
			{
				bool meetsFateLv = RewardTreeData.IsMeetConFateLv(userData, square_label);
				if (!meetsFateLv)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
		}
		else
		{
			result = true;
		}
		return result;
	}

	private static bool IsMeetCon(UserInfoManger.USER_DATA userData, int square_label)
	{
		int releaseCondition = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_releaseCondition(square_label);
		bool result;
		// Codes: 0 none, 1 items, 2 items and bond level, 3 bond level; unknown codes fail, unlike
		// in IsMeetSpComOnly.
		switch (releaseCondition)
		{
		case 0:
			result = true;
			return result;
		case 1:
			if (!RewardTreeData.IsMeetConItems(userData, square_label))
			{
				result = false;
				return result;
			}
			result = true;
			return result;
		case 2:
		{
			bool meetsItems = RewardTreeData.IsMeetConItems(userData, square_label);
			bool meetsFateLv = RewardTreeData.IsMeetConFateLv(userData, square_label);
			if (!meetsFateLv || !meetsItems)
			{
				result = false;
				return result;
			}
			result = true;
			return result;
		}
		case 3:
			if (!RewardTreeData.IsMeetConFateLv(userData, square_label))
			{
				result = false;
				return result;
			}
			result = true;
			return result;
		}
		result = false;
		return result;
	}

	private static bool IsMeetConItems(UserInfoManger.USER_DATA userData, int square_label)
	{
		for (int i = 0; i < 4; i++)
		{
			if (i >= 4)
			{
				return false;
			}
			int itemCondParam = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_ItemCondParam(square_label, i);
			// An item id of 0 marks an empty slot and is skipped, so a square with no item entries
			// passes.
			if (itemCondParam != 0)
			{
				int itemCondNum = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_ItemCondNum(square_label, i);
				int owned = 0;
				// An item absent from itemList fails just like too few; for example 2 owned
				// against 3 required returns false.
				if (userData.itemList.TryGetValue(itemCondParam, out owned))
				{
					if (owned < itemCondNum)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
		}
		return true;
	}

	private static bool IsMeetConFateLv(UserInfoManger.USER_DATA userData, int square_label)
	{
		int specialCondNum = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_specialCondNum(square_label);
		uint id = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_treeId(square_label);
		// The tree id is used as the row index into the tree info table to find the character
		// whose bond level counts.
		int csvId = TBsingleton<TBDBManager>.Instance._RewardTreeInfoTableAccessor.get_CharaId((int)id);
		int bondsLevel = 0;
		UserInfoManger.CHAR_DATA charData;
		// A character missing from charList counts as bond level 0, so a requirement of 0 or less
		// still passes.
		if (userData.charList.TryGetValue(csvId, out charData))
		{
			bondsLevel = charData.bondsLevel;
		}
		if (bondsLevel < specialCondNum)
		{
			return false;
		}
		return true;
	}
}
